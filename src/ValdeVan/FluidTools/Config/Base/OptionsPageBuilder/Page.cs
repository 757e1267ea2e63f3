using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
	/// <summary>
	/// Represents a logical container of content.
	/// </summary>
	public class Page
	{
		/// <summary>
		/// Tag names used when this page is written as XML; the dialog host reads these names, so
		/// renaming one changes the output format.
		/// </summary>
		protected static class XmlTags
		{
			public static String Page = "page";
			public static String Ident = "ident";
			public static String DisplayName = "display-name";
			public static String HelpLink = "help-link-ref";
			public static String Columns = "columns";
			public static String Styles = "styles";
			public static String Style = "style";
			public static String VisibilityMapping = "option-mapping";
			public static String Option = "option";
			public static String Visible = "visible";			
		}


		#region Public properties
		/// <summary>
		/// String identification of this page to distinguish it from others. This has to be unique.
		/// </summary>
		public string Ident { get; protected set; }

		/// <summary>
		/// Name of the page displayed to the user.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// Link to an online help-page site.
		/// </summary>
		public string HelpLink { get; set; }

    /// <summary>
    /// Numbers of columns this page is split into. This is required to correctly align things like
    /// numeric up/down controls and buttons.
    /// </summary>
    public int Columns
    {
      // Always at least 1: the setter clamps zero and negative values to 1.
      get { return _columns; }
      set
      {
        if(value > 1)
          _columns = value;
        else
          _columns = 1;
      }
    }
    private int _columns;

		/// <summary>
		/// Gets or sets the configured header. This may not be null. If it is set to null, then a new group header
		/// will be created implicitly.
		/// </summary>
		public Group_Header Header
		{
			// Created lazily on first read, so this getter never returns null; a page whose header
			// was never read or set writes no header element.
			get { return _header ?? (_header = new Group_Header()); }
			set { _header = value; }
		}
		private Group_Header _header;

		/// <summary>
		/// Gets or sets the body content of this page. This may not be null. If it is set to null, then a new
		/// <see cref="Group"/> body will be created implicitly.
		/// </summary>
		public Group_Body Body
		{
			get { return _body ?? (_body = new Group_Body()); }
			set { _body = value; }
		}
		private Group_Body _body;

		/// <summary>
		/// Gets or sets the footer content of this page. This may not be null. If it is set to null, then a new
		/// <see cref="Group"/> footer will be created implicitly.
		/// </summary>
		public Group_Footer Footer
		{
			get { return _footer ?? (_footer = new Group_Footer()); }
			set { _footer = value; }
		}
		private Group_Footer _footer;

		/// <summary>
		/// Each entry becomes an option element, with the key as its ident and the value as its
		/// visible attribute. Null or an empty list writes no option-mapping element.
		/// </summary>
		public List<KeyValuePair<string, string>> VisibilityParameterMapping;

		#endregion

		#region Ctors
		/// <summary>
		/// Pages start with 4 columns until Columns is set.
		/// </summary>
		public Page(string ident)
		{
			this.Ident = ident;
			this.Columns = 4;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns null for a null or empty ident. The new page is owned by this page and is only
		/// written when sub pages are requested.
		/// </summary>
		public Page AddSubPage(string ident)
		{
			if(string.IsNullOrEmpty(ident))
				return null;

			try {
				var newPage = new Page(ident);
				_subPages.Add(newPage);
				newPage._parent = this;
				return newPage;
			} catch(Exception ex) {
				System.Diagnostics.Trace.WriteLine("Exception in Page.AddSubPage(string): " + ex.Message);
			}

			return null;
		}

		public bool AddSubPage(Page page)
		{
			// Rejects null and self, so a page can never be its own sub page.
			if(page == null || ReferenceEquals(page, this))
				return false;

			// Make sure we are not adding it to one of the parents
			var node = this;
			while(node != null) {
				node = node._parent;
				if(ReferenceEquals(node, page))
					return false;
			}

			try {
				// Duplicates are not checked, so the same page can be added twice and is then
				// written twice. A page moved here from another parent stays in that parent's
				// list.
				_subPages.Add(page);
				page._parent = this;
				return true;
			} catch(Exception ex) {
				System.Diagnostics.Trace.WriteLine("Exception in Page.AddSubPage(Page): " + ex.Message);
			}

			return false;
		}

		public Style AddStyle(string ident)
		{
			// Null or empty idents are refused because the style element is referenced by its
			// ident.
			if(string.IsNullOrEmpty(ident))
				return null;

			try
			{
				var newStyle = new Style(ident);
				_styles.Add(newStyle);
				return newStyle;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in Page.AddStyle(string): " + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Adds the <paramref name="style"/> to the styles of this page.
		/// </summary>
		/// <param name="style">The style to add. This may not be null!</param>
		/// <returns>True if the style was added, or false if the <paramref name="style"/> was null or has no
		/// ident.</returns>
		public bool AddStyle(Style style)
		{
			// Duplicate idents are not detected; both styles are written.
			if(style == null || String.IsNullOrEmpty(style.Ident))
				return false;

			try {
				_styles.Add(style);
				return true;
			} catch(Exception ex) {
				System.Diagnostics.Trace.WriteLine("Exception in Page.AddStyle(Style): " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Creates an XML node representing the full content of this page. If the first XML element is needed, then
		/// this class has to be used.
		/// </summary>
		/// <returns>A new XmlNode with the content of the <see cref="Page"/>, or null in case of an error.</returns>
		public XmlNode CreateXmlNode(bool withSubPages = false)
		{
			try
			{
				// Fragment conformance lets the writer start without an XML declaration or
				// document element.
				var settings = new XmlWriterSettings
				{
					ConformanceLevel = ConformanceLevel.Fragment
				};

				var doc = new XmlDocument();

				using(MemoryStream ms = new MemoryStream())
				{
					using(XmlWriter writer = XmlWriter.Create(ms, settings))
					{
						// The writer must be flushed and closed before the stream is rewound;
						// otherwise part of the output could still be buffered and missing when
						// the document loads.
						this.WriteTo(writer, withSubPages);
						writer.Flush();
						writer.Close();

						ms.Seek(0, SeekOrigin.Begin);
						doc.Load(ms);
					}
				}

				// The page element is the document element, so its sub pages come back as its
				// children. Any failure is traced and null is returned.
				return doc.DocumentElement;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in Page.CreateXmlNode(): " + ex.Message);
			}

			return null;
		}
		#endregion

		#region Private fields

		private Page _parent;
		private List<Style> _styles = new List<Style>();
		private List<Page> _subPages = new List<Page>();
		#endregion

		#region Content methods

		internal void WriteTo(XmlWriter writer, bool withSubPages)
		{
			if(writer == null)
				return;

			// Ident is always written, even when it is null.
			writer.WriteStartElement(XmlTags.Page);
			writer.WriteAttributeString(XmlTags.Ident, Ident);

			if(!string.IsNullOrEmpty(DisplayName))
				writer.WriteAttributeString(XmlTags.DisplayName, DisplayName);

			if (!String.IsNullOrEmpty(HelpLink))
				writer.WriteAttributeString(XmlTags.HelpLink, HelpLink);

			// Invariant culture keeps the number free of culture-specific formatting.
			writer.WriteAttributeString(XmlTags.Columns, Columns.ToString(CultureInfo.InvariantCulture));

      if(_styles != null && _styles.Count > 0)
			{
        writer.WriteStartElement(XmlTags.Styles);

				// Each style is written as a style element and receives its Ident through the
				// ident attribute, not through a style attribute.
				foreach(Style style in _styles)
				{
					writer.WriteStartElement(XmlTags.Style);
					style.WriteTo(writer, XmlTags.Ident);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			// Child content follows the attributes and the styles block, so the page element is
			// closed only after everything nested in it is written.
			WriteContentTo(writer, withSubPages);

			writer.WriteEndElement();
		}

		/// <summary> 
		/// Writes the groups, the visibility mapping and optionally the sub pages of this page.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> to work on.</param>
		internal void WriteContentTo(XmlWriter writer, bool withSubPages)
		{
			if(writer == null)
				return;

			// Uses the backing fields rather than the properties, so groups that were never
			// touched are not created here and write nothing.
			if(_header != null)
				_header.WriteTo(writer);

			if(_body != null)
				_body.WriteTo(writer);

			if(_footer != null)
				_footer.WriteTo(writer);

			if(VisibilityParameterMapping != null && VisibilityParameterMapping.Count > 0)
			{
				writer.WriteStartElement(XmlTags.VisibilityMapping);
				foreach(var visibleOption in VisibilityParameterMapping)
				{
					writer.WriteStartElement(XmlTags.Option);
					writer.WriteAttributeString(XmlTags.Ident, visibleOption.Key);
					writer.WriteAttributeString(XmlTags.Visible, visibleOption.Value);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			if(withSubPages)
			{
				// Sub pages are written recursively inside this page element, each with its own
				// sub pages.
				foreach(Page subPage in _subPages)
				{
					subPage.WriteTo(writer, withSubPages);
				}
			}
		}
		#endregion
  }
}
