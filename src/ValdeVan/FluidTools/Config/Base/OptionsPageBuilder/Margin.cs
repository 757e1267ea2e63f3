namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
    /// <summary>
    /// The logical equivalent to all &lt;margin&gt; tags in the view definition XML.
    /// </summary>
    public class Margin : Spacing
    {
        /// <summary>
        /// Writes its spacing under the element name "margin".
        /// </summary>
        public Margin() 
            : base("margin") { 
        }
    }
}
