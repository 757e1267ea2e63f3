using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.IO;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary>
  /// Option whose value, default and limits are Measures sharing one unit and unit converter.
  /// </summary>
  public class MeasureOption : ConstrainedGenericOption<Measure>
  {
    #region procedural interface

    public MeasureOption( string ident, double value, string unit, double min, double max,
        IUnitConverter unitConverter )
      : base( ident, new Measure( value, unit, unitConverter ), new Measure( value, unit, unitConverter ),
          new Measure( min, unit, unitConverter ), new Measure( max, unit, unitConverter ) )
    {
    }

    public MeasureOption( string ident, double value, string unit, IUnitConverter unitConverter )
      : this( ident, value, unit, double.MinValue, double.MaxValue, unitConverter )
    {
    }

    protected MeasureOption( MeasureOption copy )
      : base( copy )
    {
    } //: end copy ctor

    #endregion

    #region - IOption overrides -

    public override IOption CreateCopy()
    {
      IOption copy = new MeasureOption( this );
      return copy;
    } //: end CreateCopy

    protected override Measure CreateCopyOf( Measure value )
    {
      // Measure is copied explicitly so that the copy does not share the value object with this
      // option.
      Measure copiedValue = value.CreateCopy();
      return copiedValue;
    }

    public override void Accept( IOptionVisitor visitor )
    {
      if (visitor is IMeasureOptionVisitor)
      {
        ((IMeasureOptionVisitor) visitor).Visit( this );
      }
      else
      {
        base.Accept( visitor );
      }
    } //: end Accept

    /// <summary>
    /// Reads from a given xml-node. If the option has a unit, the unit must be converted BEFORE the value
    /// is assigned, so the value is converted right on setting, but the unit is lost during this process.
    /// To avoid this we pass the orginal unit, assigned to the value before
    /// assigning the invariant value string.
    /// </summary>
    /// <param name="xmlNode">The xml-node to be read from.</param>
    public override void LoadValue( XmlNode xmlNode )
    {
      // A missing unit attribute yields an empty string.
      string unit = xmlNode.GetAttributeAsString( XmlTags.Unit, string.Empty );

      // The unit is set first, so that the value read next is taken in this unit and not converted
      // from the stored one.
      SetNewValue( unit );

      base.LoadValue( xmlNode );
    }

    public override bool SetNewValue( string valueToConvert )
    {
      if ( !string.IsNullOrEmpty( valueToConvert ) )
      {
        // Commas become points; this also touches a unit string that contains a comma.
        return base.SetNewValue( valueToConvert.Replace( ',', '.' ) );
      }
      else
      {
        return base.SetNewValue( valueToConvert );
      }
    }

    /// <summary>
    /// Gets the string-value of the option.
    /// </summary>
    /// <returns>String, representing the value of the option.</returns>
    public override string GetValue( string detail )
    {
      if ( string.IsNullOrEmpty( detail ) )
      {
        return GetValue();
      }

      try
      {
        // Checks use Contains and run in this order, so "MinMax" must be tested before "Min" and
        // "Max", and a detail holding "Value" matches before any of them.
        if ( detail.Contains( "Value" ) )
        {
          return Value.Value.ToString( CultureInfo.InvariantCulture );
        }

        if ( detail.Contains( "Unit" ) )
        {
          return Value.Unit;
        }

        if ( detail.Contains( "MinMax" ) )
        {
          string valueString = "";
          if ( HasMinValue() )
          {
              Measure minValue = this.MinValue.CreateCopy();
              // Setting Unit on the copy expresses the limit in the current value's unit; the
              // stored limit stays untouched.
              minValue.Unit = this.Value.Unit;
              // G4 keeps four significant digits, e.g. 12.3456 becomes "12.35", giving a form like
              // "0.5 .. 12.35".
              valueString += minValue.Value.ToString( "G4", CultureInfo.InvariantCulture );
          }
          if ( HasMinValue() && HasMaxValue() )
          {
            valueString += " .. ";
          }
          if ( HasMaxValue() )
          {
              Measure maxValue = this.MaxValue.CreateCopy();
              maxValue.Unit = this.Value.Unit;
              valueString += maxValue.Value.ToString( "G4", CultureInfo.InvariantCulture );
          }

          return valueString;
        }

        // If the matching limit is not set, the method falls through and returns an empty string.
        if ( detail.Contains( "Min" ) && HasMinValue() )
        {
            Measure minValue = this.MinValue.CreateCopy();
            minValue.Unit = this.Value.Unit;
            return minValue.Value.ToString( CultureInfo.InvariantCulture );
        }
        if ( detail.Contains( "Max" ) && HasMaxValue() )
        {
            Measure maxValue = this.MaxValue.CreateCopy();
            maxValue.Unit = this.Value.Unit;
            return maxValue.Value.ToString( CultureInfo.InvariantCulture );
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in MeasureOption.GetValue(string detail): " + ex.Message );
      }

      // Unknown details, missing limits and exceptions all return an empty string.
      return string.Empty;
    }
    
    /// <summary>
    /// A measure option is NOT default, if anyone of its internal values differ from the default value.
    /// </summary>
    /// <returns>True, if option is default.</returns>
    public override bool IsDefault()
    {
      if ( Value == null && DefaultValue != null )
      {                
        return false;
      }

      if ( Value != null && DefaultValue == null ) 
      {
        return false;
      }

      if ( Value == null && DefaultValue == null ) 
      {
        return true;
      }

      // Same unit: compared directly. Other unit: a copy of the value is moved into the default's
      // unit so that, for example, a value and a default naming one length in two units can count
      // as default.
      if ( string.Equals( Value.Unit, DefaultValue.Unit, StringComparison.Ordinal ) )
      {
        return Value.IsEqualTo( DefaultValue );
      }
      else
      {
        Measure valueCopy = Value.CreateCopy();
        valueCopy.Unit = DefaultValue.Unit;
        return valueCopy.IsEqualTo( DefaultValue );        
      }
    }

    /// <summary>
    /// Resets to default value.
    /// </summary>
    public override void Reset()
    {
      // A copy is assigned so that later changes to Value do not change DefaultValue.
      Value = DefaultValue.CreateCopy();
    }

    public override bool HasMinValue()
    {
      // The limit sentinels are checked on the raw Value, in whatever unit the limit was stored.
      bool hasMinValue = ( MinValue.Value != double.MinValue );
      return hasMinValue;
    }

    public override bool HasMaxValue()
    {
      bool hasMaxValue = ( MaxValue.Value != double.MaxValue );
      return hasMaxValue;
    }

    public override double GetMinValueAsDouble()
    {
        double minimumValue = MinValue.Value;
        return minimumValue;
    }

    public override double GetMaxValueAsDouble()
    {
        double maximumValue = MaxValue.Value;
        return maximumValue;
    }

    public override string GetMinValueAsString()
    {
        Measure minValue = this.MinValue.CreateCopy();
        minValue.Unit = this.Value.Unit;
        string minimumValueString = minValue.ToString();
        return minimumValueString;
    }

    public override string GetMaxValueAsString()
    {
        Measure maxValue = this.MaxValue.CreateCopy();
        maxValue.Unit = this.Value.Unit;
        string maximumValueString = maxValue.ToString();
        return maximumValueString;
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
    /// Gets a list of all supported units for the unit converter assigned to this option,
    /// or an empty list, if no unit converter is assigned or an exception is thrown.
    /// </summary>
    /// <returns>List of names of all supported units or empty.</returns>
    public override List<string> GetValueRange()
    {
      List<string> valueNames = new List<string>();

      try
      {
        if ( Value != null && Value.UnitConverter != null )
        {
          // An exception from the converter is logged and gives the list gathered so far.
          valueNames.AddRange( Value.UnitConverter.GetSupportedUnits() );
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in MeasureOption.GetValueNames: " + ex.Message );
      }

      return valueNames;
    }

    /// <summary>
    /// Gets a comma-separated string of all supported units for the unit converter assigned to this option,
    /// or string.Empty, if no unit converter is assigned or an exception is thrown.
    /// </summary>
    /// <returns>Comma-separated string of names of all supported units or empty.</returns>
    public override string GetValueRangeAsCommaSeparatedString()
    {
      try
      {
        if ( Value != null && Value.UnitConverter != null )
        {
          return string.Join( ",", Value.UnitConverter.GetSupportedUnits() );
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in MeasureOption.GetValueRange: " + ex.Message );
      }

      return string.Empty;
    }

    /// <summary>
    /// Same as GetValueRange.
    /// </summary>
    /// <returns>List of names of all supported units or empty.</returns>
    public override List<string> GetValueNames()
    {
      List<string> valueNames = GetValueRange();
      return valueNames;
    }

    /// <summary>
    /// Same as GetValueRangeAsCommaSeparatedString.
    /// </summary>
    /// <returns>Comma-separated string of names of all supported units or empty.</returns>
    public override string GetValueNamesAsCommaSeparatedString()
    {
      string valueNames = GetValueRangeAsCommaSeparatedString();
      return valueNames;
    }

    /// <summary>
    /// Converts a string to an invariant version of type Measure.
    /// </summary>
    /// <param name="valueToConvert">The value to convert.</param>
    /// <param name="defaultValue">If conversion fails, the default value is returned.</param>
    /// <param name="valueInT">The converted value.</param>
    /// <returns>True, if conversion was successfully, false otherwise.</returns>
    protected override bool ConvertFromInvariantString( string valueToConvert, Measure defaultValue,
        out Measure valueInT )
    {
      // Preset so every failed path hands back the default unchanged.
      valueInT = defaultValue;

      try
      {
        if (!string.IsNullOrEmpty( valueToConvert ) && ( defaultValue != null ))
        {
          // get the value encoded in the string
          string actValueToConvert = valueToConvert;

          // if the value string contains a unit, the value and the unit are separated by "||"
          bool valueEncodesUnit = valueToConvert.Contains( "||" );
          if (valueEncodesUnit)
          {
            // Only the number before "||" is parsed; the unit after it is dropped, and the unit of
            // the copied default is kept.
            actValueToConvert = valueToConvert.Substring( 0, valueToConvert.IndexOf( "||" ) );
          }

          Measure convertedValue = defaultValue.CreateCopy();
          // SetNewValue on the copy does the parsing, so a failed parse leaves the caller's
          // default untouched.
          if (convertedValue.SetNewValue( actValueToConvert ))
          {
            valueInT = convertedValue;
            return true;
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine( "Exception in UnitOption.ConvertFromInvariantString: " + ex.Message );
      }

      return false;
    }

    /// <summary>
    /// Converts a value of type Measure to an invariant string.
    /// </summary>
    /// <param name="valueToConvert">Value to convert.</param>
    /// <returns>String value.</returns>
    protected override string ConvertToInvariantString( Measure valueToConvert )
    {
      string invariantString = valueToConvert.ToString();
      return invariantString;
    }

    /// <summary>
    /// Type-specific-string for unit-option.
    /// </summary>
    public static readonly string TypeSpecificString = "double";

    /// <summary>
    /// Xml-tags for option.
    /// </summary>
    protected static class XmlTags
    {
      /// <summary>
      /// The attribute name for the unit in option xml-nodes.
      /// </summary>
      public static string Unit = "unit";
    }
    #endregion
  } //: end clas MeasureOption
}
