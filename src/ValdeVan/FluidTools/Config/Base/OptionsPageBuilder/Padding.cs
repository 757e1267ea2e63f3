namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
    /// <summary>
    /// The logical equivalent to all &lt;padding&gt; tags in the view definition XML.
    /// </summary>
    public class Padding : Spacing
    {
        /// <summary>
        /// Writes its spacing under the element name "padding".
        /// </summary>
        public Padding()
            : base("padding") {
        }
    }
}
