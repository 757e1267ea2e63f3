/*
 * Holds a free-text setting whose initial value is also its default, and stores and reads text
 * unchanged, with no parsing or formatting step. A copy shares the same string instance, which is
 * harmless because .NET strings are immutable.
 */
using System;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary/>
  public class StringOption : GenericOption<String>
  {
    /// <summary/>
    public StringOption(string ident, String value) : base(ident, value, value) { }

    /// <summary/>
    public StringOption(string ident) : this(ident, String.Empty) { }

    #region Constructors...
    /// <summary/>
    protected StringOption(StringOption copy) : base(copy) { }
    #endregion

    #region Methods...
    /// <summary/>
    public override IOption CreateCopy() { return new StringOption(this); }
    /// <summary/>
    protected override String CreateCopyOf(String value) { return value; }
    /// <summary/>
    public override string GetTypeName() { return TypeName; }
    /// <summary/>
    protected override string ConvertToInvariantString(String valueToConvert) { return valueToConvert; }
    /// <summary/>
    protected override bool ConvertFromInvariantString(String valueToConvert, String referenceValue, out String valueInT)
    {
      // Every input, including an empty string, is accepted as given, so parsing never fails and
      // the reference value is ignored.
      valueInT = valueToConvert;
      return true;
    }
    #endregion

    /// <summary/>
    public static readonly String TypeName = @"string";
  }
}
