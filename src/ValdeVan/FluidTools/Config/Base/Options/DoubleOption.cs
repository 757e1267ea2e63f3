using ValdeVan.FluidTools.Config.Base.IO;

using System;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary>
  /// Defines a Double-Option-Type.
  /// </summary>
  public class DoubleOption : ConstrainedGenericOption<double>
  {
    #region procedural interface

    /// <summary>
    /// -1 means no rounding; any value of 0 or more rounds every assignment to that many decimal
    /// places.
    /// </summary>
    public int DecimalPlaces { get; set; } = -1;

    /// <summary>
    /// Gets/sets the current value of the saved internal setting. In the getter, if the internal saved setting is uninitialized,
    /// it will be initialized with the default value.
    /// </summary>
    public override double Value {
      get {
        return base.Value;
      }
      set {
        if (DecimalPlaces < 0)
        {
          base.Value = value;
        }
        else
        {
          // For example, with DecimalPlaces 2, assigning 1.005 stores Math.Round(1.005, 2), which
          // uses banker's rounding on the binary double.
          base.Value = Math.Round( value, DecimalPlaces );
        }
      }
    }

    public override double DefaultValue
    {
      get
      {
        return base.DefaultValue;
      }
      set
      {
        if ( DecimalPlaces < 0 )
        {
          base.DefaultValue = value;
        }
        else
        {
          base.DefaultValue = Math.Round( value, DecimalPlaces );
        }
      }
    }

    #endregion procedural interface

    #region - constructors of option -

    public DoubleOption( string ident, double value, double min, double max, int decimalPlaces )
      : base( ident, value, value, min, max )
    {
      // The base constructor ran before DecimalPlaces was set, so both values were stored
      // unrounded.
      DecimalPlaces = decimalPlaces;

      // Any negative count other than -1 also passes this test and makes Math.Round throw.
      if (DecimalPlaces != -1)
      {
        // Self-assignment sends the stored values through the rounding setters, e.g. 3.14159 with
        // 2 places becomes 3.14.
        Value        = Value;
        DefaultValue = DefaultValue;
      }
    }

    public DoubleOption( string ident, double value, double min, double max )
      : this( ident, value, min, max, -1 )
    {
    }
    
    public DoubleOption( string ident, double value, int decimalPlaces )
        : this
        (
            ident, 
            value, 
            double.MinValue,
            double.MaxValue, 
            decimalPlaces
        )
    { }
    
    public DoubleOption( string ident, double value )
        : this
        (
            ident, 
            value, 
            double.MinValue,
            double.MaxValue 
        )
    {
    }

    internal DoubleOption( string ident ) : this( ident, 0.0 )
    {
    }

    protected DoubleOption( DoubleOption copy )
      : base( copy )
    {
      // Copied after the base copy, so rounding is not applied again to the values taken from the
      // source.
      DecimalPlaces = copy.DecimalPlaces;
    } //: end copy ctor

    #endregion - constructors of option -

    #region - IOption overrides -

    public override IOption CreateCopy()
    {
      IOption copy = new DoubleOption( this );
      return copy;
    } //: end CreateCopy

    protected override double CreateCopyOf( double value )
    {
      double copiedValue = value;
      return copiedValue;
    }

    public override void Accept( IOptionVisitor visitor )
    {
      if (visitor is IDoubleOptionVisitor)
      {
        ((IDoubleOptionVisitor) visitor).Visit( this );
      }
      else
      {
        base.Accept( visitor );
      }
    } //: end Accept

    public override bool SetNewValue( string valueToConvert )
    {
      if ( !string.IsNullOrEmpty( valueToConvert ) )
      {
        // A comma decimal separator is turned into a point before parsing, e.g. "1,5" becomes
        // "1.5".
        return base.SetNewValue( valueToConvert.Replace( ',', '.' ) );
      }
      else
      {
        return base.SetNewValue( valueToConvert );
      }
    }

    /// <summary>
    /// A double option is NOT default, if anyone of its internal values differ from the default value.
    /// </summary>
    /// <returns>True, if option is default.</returns>
    public override bool IsDefault()
    {
      // Exact double comparison, so a value that differs only in the last bit is not default.
      bool isDefault = ( Value == DefaultValue );

      return isDefault;
    }

    /// <summary>
    /// Resets to default value.
    /// </summary>
    public override void Reset()
    {
      Value = DefaultValue;
    }

    public override bool HasMinValue()
    {
        // double.MinValue and double.MaxValue mean no limit; these are what the constructors
        // without min and max pass in.
        bool hasMinValue = ( MinValue != double.MinValue );
        return hasMinValue;
    }

    public override bool HasMaxValue()
    {
        bool hasMaxValue = ( MaxValue != double.MaxValue );
        return hasMaxValue;
    }

    public override double GetMinValueAsDouble()
    {
        double minimumValue = MinValue;
        return minimumValue;
    }

    public override double GetMaxValueAsDouble()
    {
        double maximumValue = MaxValue;
        return maximumValue;
    }

    /// <summary>
    /// Returns the type-specific string to be stored in xml-node.
    /// </summary>
    /// <returns>Type-specific string.</returns>
    public override string GetTypeName()
    {
      string returnValue = TypeSpecificString;
      return returnValue;
    }

    /// <summary>
    /// Type-specific-string for double-option.
    /// </summary>
    public static readonly string TypeSpecificString = "double";

    #endregion
  } //: end clas DoubleOption
}
