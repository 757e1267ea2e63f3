using ValdeVan.FluidTools.Config.Base.IO;

using System;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary>
  /// Placeholder option with an empty ident and value; it is never visible or saved, and it ignores
  /// every value and visitor.
  /// </summary>
  public class NullOption : GenericOption<string>
  {
    #region procedural interface

    #endregion

    #region - IOption overrides -

    public override bool Visible
    {
      get
      {
        // Always hidden; the setter ignores assignments so the option can never be made visible.
        return false;
      }
      set
      {
        return;
      }
    }

    public override bool ShouldBeSaved
    {
      get
      {
        // Always excluded from saving, even when a product formation marks it saveable.
        return false;
      }
      set
      {
        return;
      }
    }

    #endregion

    #region - constructors of option -

    public NullOption()
      : base( string.Empty, string.Empty, string.Empty )
    {
      // Has no effect, because the overridden setter discards the value.
      Visible = false;
    }

    protected NullOption( NullOption copy )
      : base( copy )
    {
    } //: end copy ctor

    #endregion - constructors of option -

    #region - IOption overrides -

    public override IOption CreateCopy()
    {
      // A new instance is returned, since a null option carries no state to copy.
      IOption copy = new NullOption();
      return copy;
    } //: end CreateCopy

    protected override string CreateCopyOf( string value )
    {
      string copiedValue = value;
      return copiedValue;
    }

    public override void Accept( IOptionVisitor visitor )
    {
    }

    #region overriden getter methods

    /// <summary>
    /// Reports success without storing anything, so callers that apply values never fail on this
    /// option.
    /// </summary>
    public override bool SetNewValue( string valueToConvert )
    {
      // everything is ok!
      bool success = true;

      return success;
    }

    /// <summary>
    /// Reads from a given xml-node.
    /// </summary>
    /// <param name="xmlNode">The xml-node to be read from.</param>
    public override void LoadValue( XmlNode xmlNode )
    {
    }

    /// <summary>
    /// Gets the string-value of the option.
    /// </summary>
    /// <returns>String, representing the value of the option.</returns>
    public override string GetValue()
    {
      string valueString = string.Empty;
      return valueString;
    }

    /// <summary>
    /// For the null option, there is no value, so we return an empty string.
    /// </summary>
    /// <returns>Empty string.</returns>
    public override string GetChangedFlagAsInvariantString()
    {
      // Empty, so no changed flag is written for this option.
      string changedFlag = string.Empty;
      return changedFlag;
    }

    /// <summary>
    /// Returns the type-specific string to be stored in xml-node.
    /// </summary>
    /// <returns>Type-specific string.</returns>
    public override string GetTypeName()
    {
      // Type tag written to the xml-node for this option.
      string returnValue = "null";
      return returnValue;
    }
    #endregion

    protected override string ConvertToInvariantString( string valueToConvert )
    {
      string invariantString = string.Empty;
      return invariantString;
    }

    protected override bool ConvertFromInvariantString( string valueToConvert, string defaultValue,
        out string valueInT )
    {
      // Any input converts successfully to an empty string.
      valueInT = string.Empty;
      bool success = true;
      return success;
    }
    #endregion
  } //: end clas NullOption
}
