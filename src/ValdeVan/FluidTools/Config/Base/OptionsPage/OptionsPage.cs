/*
 * Models an option-dialog page. IOptionsPage covers its identity, display text, help reference,
 * the XML fragment that describes its body, and a visibility flag. IOptionsPageEventConsumer
 * covers callbacks for cell creation, clicks, and the moments before and after an option value
 * changes. OptionsPage implements both interfaces, and all its event handlers are empty virtual
 * methods, so a derived page overrides only the events it needs.
 */
using ValdeVan.FluidTools.Config.Base.Options;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPage
{
    public interface IOptionsPageEventConsumer
    {
        void OptionCellCreated(object sender, OptionChangedEventArgs eventArgs);

        void OptionClicked(object sender, OptionChangedEventArgs eventArgs);

        void AfterOptionValueChanged(object sender, OptionChangedEventArgs eventArgs);

        void BeforeOptionValueChanged (object sender, OptionChangedEventArgs eventArgs);
    }


    /// <summary>
    /// All options view definitions and respective child elements need this interface.
    /// </summary>
    public interface IOptionsPage
    {
        string Ident { get; }

        string DisplayName { get; set; }

        string HelpLinkRef { get; set; }

        XmlNode InnerXmlNode { get; set; }

        bool Visible { get; set; }
    }


    public class OptionsPage : IOptionsPage, IOptionsPageEventConsumer
    {
        /// <summary>
        /// Shared invisible sentinel with a null Ident, which lookups return wrapped in a node
        /// instead of null. It is a single instance with settable properties, so any change to it
        /// shows up in every place that holds it.
        /// </summary>
        public static readonly OptionsPage Empty = new OptionsPage(null) { Visible = false };

        public string Ident { get; private set; }

        public string DisplayName { get; set; }

        public string HelpLinkRef { get; set; }

        public XmlNode InnerXmlNode { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// The ident can only be set here because its setter is private, and every new page starts
        /// visible.
        /// </summary>
        public OptionsPage(string ident) {
            Ident = ident;
            Visible = true;
        }

        /// <summary>
        /// Every default handler does nothing, so a page that overrides none of them ignores all
        /// option events.
        /// </summary>
        public virtual void OptionCellCreated(object sender, OptionChangedEventArgs eventArgs) {
        }

        public virtual void OptionClicked(object sender, OptionChangedEventArgs eventArgs) {
        }

        public virtual void AfterOptionValueChanged (object sender, OptionChangedEventArgs eventArgs) {
        }

        public virtual void BeforeOptionValueChanged(object sender, OptionChangedEventArgs eventArgs) {
        }
    }
}
