/*
 * Holds a true/false setting whose initial value also serves as its default, and writes it out as
 * lower-case invariant text. A detail string containing "Negate" lets callers read the inverted
 * value instead of the stored one.
 */
using System;
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary/>
  public class BooleanOption : GenericOption<bool>
  {
    /// <summary/>
    public BooleanOption(string ident, bool value) : base(ident, value, value) { }

    /// <summary>
    /// The internal form starts at false, which also becomes the default that Reset returns to.
    /// </summary>
    internal BooleanOption(string ident) : this(ident, false) { }

    #region Constructors...
    /// <summary/>
    protected BooleanOption(BooleanOption copy) : base(copy) { }
    #endregion

    #region Methods...
    /// <summary/>
    public override IOption CreateCopy() { return new BooleanOption(this); }
    /// <summary/>
    protected override bool CreateCopyOf(bool value) { return value; }
    /// <summary/>
    public override string GetValue(string detail)
    {
      // With no detail the plain value comes back; a detail containing "Negate" gives the
      // lower-cased text of the opposite value, so Value true is read as false; any other detail
      // yields an empty string.
      if (String.IsNullOrEmpty(detail)) { return GetValue(); }
      else if (detail.Contains(@"Negate")) { return ConvertToInvariantString(!Value); }
      return String.Empty;
    }
    /// <summary/>
    public override bool IsDefault() { return (Value.Equals(DefaultValue)); }
    /// <summary/>
    public override void Reset() { Value = DefaultValue; }
    /// <summary/>
    public override string GetTypeName() { return TypeName; }
    /// <summary/>
    protected override string ConvertToInvariantString(bool valueToConvert)
    {
      return base.ConvertToInvariantString(valueToConvert).ToLowerInvariant();
    }
    #endregion

    /// <summary/>
    public static readonly String TypeName = @"bool";
  }
}
