/*
 * Holds a whole-number setting limited by a minimum and a maximum, with the initial value also
 * serving as the default. Int32.MinValue and Int32.MaxValue mark a missing bound: the two-argument
 * constructor passes them, and HasMinValue and HasMaxValue report false while a bound still equals
 * its marker. Both bounds are also returned as doubles.
 */
using System;
using System.ComponentModel;
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary/>
  public class IntegerOption : ConstrainedGenericOption<int>
  {
    /// <summary/>
    public IntegerOption(string ident, int value, int min, int max) : base(ident, value, value, min, max) { }

    /// <summary/>
    public IntegerOption(string ident, int value) : base(ident, value, value, Int32.MinValue, Int32.MaxValue) { }

    /// <summary>
    /// Starts at 0 with no bounds, so 0 is also the default.
    /// </summary>
    internal IntegerOption(string ident) : this(ident, 0) { }

    #region Constructors...
    /// <summary/>
    protected IntegerOption(IntegerOption copy) : base(copy) { }
    #endregion

    #region Methods...
    /// <summary/>
    public override IOption CreateCopy() { return new IntegerOption(this); }
    /// <summary/>
    protected override int CreateCopyOf(int value) { return value; }
    /// <summary/>
    public override void Accept(IOptionVisitor visitor)
    {
      // Visitors that implement the integer-specific interface get the typed call; all other
      // visitors go through the base dispatch.
      if (visitor is IIntegerOptionVisitor) { (visitor as IIntegerOptionVisitor).Visit(this); }
      else { base.Accept(visitor); }
    }
    /// <summary/>
    public override bool IsDefault() { return Value.Equals(DefaultValue); }
    /// <summary/>
    public override void Reset() { Value = DefaultValue; }
    /// <summary/>
    public override bool HasMinValue() { return (MinValue != Int32.MinValue); }
    /// <summary/>
    public override bool HasMaxValue() { return (MaxValue != Int32.MaxValue); }
    /// <summary/>
    public override double GetMinValueAsDouble() { return MinValue; }
    /// <summary/>
    public override double GetMaxValueAsDouble() { return MaxValue; }
    /// <summary/>
    public override string GetTypeName() { return TypeName; }
    #endregion

    /// <summary/>
    public static readonly String TypeName = @"int";
  }
}
