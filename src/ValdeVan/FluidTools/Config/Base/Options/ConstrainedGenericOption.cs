/*
 * Extends GenericOption with comparable lower and upper bounds. Callers see them both as typed
 * MinValue and MaxValue and through the IBoundedOption methods, which forward to abstract members
 * where subclasses say whether a bound exists and give it as a double. Bounds come from the
 * constructor and are copied through CreateCopyOf in the copy constructor. LoadDefinition may
 * replace them from the min and max attributes, after the base definition is loaded. GetValue with
 * a detail string reports the bounds as text, and equality compares both bounds before the base
 * comparison.
 */
using System;
using System.Diagnostics;
using System.Xml;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public abstract class ConstrainedGenericOption<T> : GenericOption<T>, IBoundedOption where T : IComparable<T>
    {
        protected static class XmlTags
        {
            public static string Min = "min";
            public static string Max = "max";
        }

        public virtual T MinValue { get; set; }
        public virtual T MaxValue { get; set; }

        public abstract bool HasMaxValue();
        public abstract bool HasMinValue();
        public abstract double GetMinValueAsDouble();
        public abstract double GetMaxValueAsDouble();

        /// <summary>
        /// These IBoundedOption members only forward to the abstract and virtual members of this
        /// class, so subclasses define bound behaviour in one place.
        /// </summary>
        public bool HasMinimum() { return this.HasMinValue(); }
        public bool HasMaximum() { return this.HasMaxValue(); }
        public double GetMinimum() { return this.GetMinValueAsDouble(); }
        public double GetMaximum() { return this.GetMaxValueAsDouble(); }
        public string GetMinimumAsString() { return this.GetMinValueAsString(); }
        public string GetMaximumAsString() { return this.GetMaxValueAsString(); }

        public ConstrainedGenericOption( string ident, T value, T defaultValue, T minValue, T maxValue )
            : base( ident, value, defaultValue )
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        protected ConstrainedGenericOption( ConstrainedGenericOption<T> copy )
            : base( copy )
		{
            // The base copy constructor has already copied the value, default, range and names;
            // the bounds are copied with the same per-type copying rule.
            this.MinValue = this.CreateCopyOf( copy.MinValue );
            this.MaxValue = this.CreateCopyOf( copy.MaxValue );
        }

        public override bool IsEqualTo( IOption other )
        {
            try
            {
                ConstrainedGenericOption<T> option = other as ConstrainedGenericOption<T>;
                if( option == null )
                    return false;

                if( ReferenceEquals( option, this ) )
                    return true;

                // A bound missing here but present in the other option makes the two unequal. A
                // present bound must compare as zero with the other's bound through CompareTo.
                if( this.MinValue == null && option.MinValue != null )
                    return false;
                if( this.MinValue != null && this.MinValue.CompareTo( option.MinValue ) != 0 )
                    return false;

                if( this.MaxValue == null && option.MaxValue != null )
                    return false;
                if( this.MaxValue != null && this.MaxValue.CompareTo( option.MaxValue ) != 0 )
                    return false;

                return base.IsEqualTo( option );
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in ConstrainedGenericOption.IsEqualTo(Option): " + ex.Message );
            }

            return false;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            var typedVisitor = visitor as IConstrainedGenericOptionVisitor;
            if( typedVisitor != null )
                typedVisitor.Visit<T>( this );
            else
                base.Accept( visitor );
        }

        public override void LoadDefinition( XmlNode xmlNode )
        {
            // Base attributes such as value-range are parsed first. The bounds then use the same
            // converter, with the current Value as conversion context. An absent, empty or
            // unparsable attribute leaves the bound as it was.
            base.LoadDefinition( xmlNode );

            string min = xmlNode.GetAttributeAsString( XmlTags.Min, string.Empty );
            if( !string.IsNullOrEmpty( min ) )
            {
                T minValue;
                if( ConvertFromInvariantString( min, this.Value, out minValue ) )
                    this.MinValue = minValue;
            }

            string max = xmlNode.GetAttributeAsString( XmlTags.Max, string.Empty );
            if( !string.IsNullOrEmpty( max ) )
            {
                T maxValue;
                if( ConvertFromInvariantString( max, this.Value, out maxValue ) )
                    this.MaxValue = maxValue;
            }
        }

        public override string GetValue( string detail )
        {
            if( string.IsNullOrEmpty( detail ) )
            {
                return this.GetValue();
            }

            // MinMax is tested before Min and Max because it contains both substrings. With bounds
            // 0 and 10 the result is "0 .. 10", with only a maximum of 10 it is "10", and with
            // neither it is empty.
            if( detail.Contains( "MinMax" ) )
            {
                string m = "";
                if( this.HasMinValue() )
                {
                    m += this.GetMinValueAsString();
                }
                if( ( this.HasMinValue() && this.HasMaxValue() ) )
                {
                    m += " .. ";
                }
                if( this.HasMaxValue() )
                {
                    m += this.GetMaxValueAsString();
                }

                return m;
            }
            // A detail that names a bound which does not exist falls through to the end and yields
            // an empty string.
            if( detail.Contains( "Min" ) && this.HasMinValue() )
            {
                return this.GetMinValueAsString();
            }
            if( detail.Contains( "Max" ) && this.HasMaxValue() )
            {
                return this.GetMaxValueAsString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same invariant conversion as the value, so a null bound gives an empty string.
        /// </summary>
        public virtual string GetMinValueAsString()
        {
            string text = this.ConvertToInvariantString( this.MinValue );
            return (text);
        }

        public virtual string GetMaxValueAsString()
        {
            string text = this.ConvertToInvariantString( this.MaxValue );
            return (text);
        }
    }
}
