/*
 * Declares the Group class, with its constructors kept elsewhere, and three subclasses that Page
 * keeps as its header, body and footer. Each subclass only fixes the first Group constructor
 * argument ("page-header", "page-body" or "page-footer") and passes text and style through.
 */
namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
	/// <summary>
	/// Represents a logical container of content.
	/// </summary>
	public partial class Group : GroupElement
	{

		#region Public properties
    #endregion

		#region Ctors
    // The constructors are in Group.cs.
		#endregion

		#region Public methods

    #endregion

		#region Content methods

    #endregion

    #region Static 
    #endregion
  }

  public class Group_Body : Group { 
    public Group_Body(string text, string style) : base ("page-body", text, style)
    {
      
    }
    /// <summary>
    /// Passes null text and style; Page's Header, Body and Footer getters call this form when no
    /// section has been set.
    /// </summary>
    public Group_Body() : this(null, null){
    }
  }

  public class Group_Header : Group { 
    public Group_Header(string text, string style) : base ("page-header", text, style)
    {
      
    }
    public Group_Header() : this(null, null){
    }
  }

  public class Group_Footer : Group { 
    public Group_Footer(string text, string style) : base ("page-footer", text, style)
    {
      
    }
    public Group_Footer() : this(null, null){
    }
  }
}
