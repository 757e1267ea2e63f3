/*
 * Generic base for typed configuration options. It holds an identifier, a current and a default
 * value of type T, display flags, and an optional list of allowed values with matching display
 * names. All text conversion goes through the TypeDescriptor converter for T, in invariant
 * culture, with an OptionContext carrying the current value. Loading runs in two steps:
 * LoadDefinition reads allowed values and names from attributes, then LoadValue parses the node
 * text through SetNewValue and takes a copy of the result as the default. Subclasses supply
 * CreateCopy and CreateCopyOf, which the copy constructor uses to duplicate values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
	public abstract partial class GenericOption<T> : IOption , IListBasedOption
    {
        /// <summary>
        /// Being a static field of a generic class, each closed GenericOption&lt;T&gt; has its own
        /// NullOption. The factory hands out GenericOption&lt;object&gt;.Empty for unknown types.
        /// </summary>
        public static readonly NullOption Empty = new NullOption();
        protected static class XmlTags
        {
            public static string ValueRange = "value-range";
            public static string ValueNames = "value-names";
        }

		public string Ident { get; protected set; }
        public virtual bool ReadOnly { get; set; }
		public virtual bool Visible { get; set; }
        /// <summary>
        /// Virtual so subclasses can intercept assignment; PathOption normalizes paths in its
        /// setter.
        /// </summary>
        public virtual T Value { get; set; }
        public virtual T DefaultValue { get; set; }

        /// <summary>
        /// When non-empty, SetNewValue accepts only values equal to one of these entries. Null or
        /// empty means unrestricted.
        /// </summary>
        public List<T> ValueRange { get; set; }
        public List<string> ValueNames { get; set; }

        public bool Indeterminate { get; set; }

        public abstract IOption CreateCopy();
        protected abstract T CreateCopyOf( T value );

        /// <summary>
        /// The virtual Value and DefaultValue setters run here, so an override executes before the
        /// subclass constructor body does.
        /// </summary>
        public GenericOption( string ident, T value, T defaultValue )
		{
			this.Ident = ident;
            this.DefaultValue = defaultValue;
			this.Value = value;
            this.ReadOnly = false;
			this.Visible = true;
            this.Indeterminate = false;
		}

		/// <summary>
		/// Calls the virtual CreateCopyOf while the new object is still being constructed, so
		/// overrides must not rely on fields their own constructor sets. Range values are copied
		/// one by one, and names, being strings, are added as they are.
		/// </summary>
		protected GenericOption( GenericOption<T> copy )
		{
			this.Ident = copy.Ident;
            this.Value = this.CreateCopyOf( copy.Value );
            this.DefaultValue = this.CreateCopyOf( copy.DefaultValue );
            this.ReadOnly = copy.ReadOnly;
            this.Visible = copy.Visible;
            this.Indeterminate = copy.Indeterminate;
            if( copy.ValueRange != null )
            {
                this.ValueRange = new List<T>();
                foreach( T v in copy.ValueRange )
                {
                    this.ValueRange.Add( this.CreateCopyOf( v ) );
                }
            }
            if( copy.ValueNames != null )
            {
                this.ValueNames = new List<string>();
                foreach( string vn in copy.ValueNames )
                {
                    this.ValueNames.Add( vn );
                }
            }
		}

		/// <summary>
		/// Visitors that do not implement IGenericOptionVisitor are ignored. Subclasses try their
		/// specific interface first and fall back here.
		/// </summary>
		public virtual void Accept( IOptionVisitor visitor )
		{
            var typedVisitor = visitor as IGenericOptionVisitor;
            if( typedVisitor != null )
                typedVisitor.Visit<T>( this );
		}

        /// <summary>
        /// If parsing fails, for example on empty text or a value outside ValueRange, Value keeps
        /// what it had, and the default is still set to a copy of it.
        /// </summary>
        public virtual void LoadValue( System.Xml.XmlNode xmlNode )
        {
            string value = xmlNode.InnerText;
            this.SetNewValue( value );
            this.DefaultValue = this.CreateCopyOf( this.Value );
        }

        public virtual void LoadDefinition( System.Xml.XmlNode xmlNode )
        {
            // When the attribute is absent the current range is kept; when it is present it
            // replaces the range entirely.
            string valueRange = xmlNode.GetAttributeAsString( XmlTags.ValueRange, string.Empty );
            if( !string.IsNullOrEmpty( valueRange ) )
            {
                if( this.ValueRange != null )
                    this.ValueRange.Clear();
                else
                    this.ValueRange = new List<T>();

                // For example, "1,2,,5" splits into "1", "2" and "5". Each token is converted with
                // the current Value as context, and tokens that fail to convert are dropped
                // without notice.
                string[] tokens = valueRange.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                foreach( string token in tokens )
                {
                    T valueOfT;
                    if( this.ConvertFromInvariantString( token, this.Value, out valueOfT ) )
                        this.ValueRange.Add( valueOfT );
                }
            }
            string names = xmlNode.GetAttributeAsString( XmlTags.ValueNames, string.Empty );
            if( !string.IsNullOrEmpty( names ) )
            {
                if( this.ValueNames != null )
                    this.ValueNames.Clear();
                else
                    this.ValueNames = new List<string>();

                // Names are split the same way but are stored as text and not matched against the
                // range entries.
                this.ValueNames.AddRange( names.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) );
            }
        }

        public virtual bool SetNewValue( string newText )
        {
            try
            {
                T newValue;
                // Empty or unconvertible text returns false and leaves Value unchanged.
                if( !this.ConvertFromInvariantString( newText, this.Value, out newValue ) )
                    return false;

                if( this.ValueRange != null && this.ValueRange.Count > 0 )
                {
                    // Membership uses T's default equality. With a range of 1,2,5, the text "3"
                    // converts but is rejected, and Value is kept.
                    if( this.ValueRange.Contains( newValue ) )
                        this.Value = newValue;
                    else
                        return false;
                }
                else
                    this.Value = newValue;

                return true;
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in GenericOption<T>.SetNewValue: " + ex.Message );
            }

            return false;
        }

        public virtual string GetValue()
        {
            string text = this.ConvertToInvariantString( this.Value );
            return text;
        }

        /// <summary>
        /// The base type knows no detail strings, so any non-empty detail yields an empty string.
        /// </summary>
        public virtual string GetValue( string detail )
        {
            if( string.IsNullOrEmpty( detail ) )
                return this.GetValue();

            return string.Empty;
        }

        public virtual string GetDefaultValue()
        {
            string text = this.ConvertToInvariantString( this.DefaultValue );
            return text;
        }

        public virtual string GetDefaultValue( string detail )
        {
            if( string.IsNullOrEmpty( detail ) )
            {
                return this.GetDefaultValue();
            }
            else
                return string.Empty;
        }

        public virtual bool IsDefault()
        {
            // Compares the invariant string forms ordinally, so two values that format identically
            // count as the default.
            return string.Equals( this.GetValue(), this.GetDefaultValue(), StringComparison.Ordinal );
        }
        
        public virtual void Reset()
        {
            // Goes through SetNewValue, so the default is reconverted and checked against
            // ValueRange. A null default converts to an empty string, which SetNewValue rejects,
            // and Value stays unchanged.
            if( !this.IsDefault() )
                this.SetNewValue( this.GetDefaultValue() );
        }

        public virtual string GetTypeName()
        {
            // For int this gives "System.Int32". Subclasses override it with the short names the
            // factory matches against the XML type attribute.
            string fullName = string.Format( "{0}", typeof( T ).ToString() );
            return fullName;
        }
        
        public virtual List<string> GetValueRange()
        {
            try
            {
                // Precedence is an explicit ValueRange, then the names of an enum T, then a Value
                // that lists its own range. Otherwise, and after a traced exception, the result is
                // an empty list.
                if( this.ValueRange != null && this.ValueRange.Count > 0 )
                {
                    return new List<string>( Array.ConvertAll<T, string>( this.ValueRange.ToArray(), delegate( T item ) { return this.ConvertToInvariantString( item ); } ) );
                }
                else if( typeof( T ).BaseType == typeof( Enum ) )
                {
                    return new List<string>( Enum.GetNames( typeof( T ) ) );
                }
                else if( this.Value is IListBasedOption )
                {
                    return ( ( IListBasedOption )this.Value ).GetValueRange();
                }
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in " + "GenericOption.GetValueRange: " + ex.Message );
            }
            return new List<string>();
        }

        public virtual string GetValueRangeAsCommaSeparatedString()
        {
            try
            {
                if( this.ValueRange != null && this.ValueRange.Count > 0 )
                {
                    return string.Join( ",", Array.ConvertAll<T, string>( this.ValueRange.ToArray(), delegate( T item ) { return this.ConvertToInvariantString( item ); } ) );
                }
                else if( typeof( T ).BaseType == typeof( Enum ) )
                {
                    return string.Join( ",", Enum.GetNames( typeof( T ) ) );
                }
                else if (this.Value is IListBasedOption)
                {
                    return (( IListBasedOption )this.Value ).GetValueRangeAsCommaSeparatedString();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in " + "GenericOption.GetValueRangeAsCommaSeparatedString: " + ex.Message);
            }
            return string.Empty;
        }
        
        public virtual List<string> GetValueNames()
        {
            if( this.ValueNames != null && this.ValueNames.Count > 0 )
            {
                // Returned as a new list, so callers cannot alter ValueNames through it.
                return new List<string>( this.ValueNames );
            }
            else if( this.Value is IListBasedOption )
            {
                return ( ( IListBasedOption )this.Value ).GetValueNames();
            }
            
            return new List<string>();
        }

        public virtual string GetValueNamesAsCommaSeparatedString()
        {
            try
            {
                if (this.ValueNames != null && this.ValueNames.Count > 0)
                {
                    return string.Join(",", this.ValueNames.ToArray());
                }
                else if (this.Value is IListBasedOption)
                {
                    return ((IListBasedOption)this.Value).GetValueNamesAsCommaSeparatedString();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in " + "GenericOption.GetValueNamesAsCommaSeparatedString: " + ex.Message);
            }
            return string.Empty;
        }

        public override string ToString()
		{
			string result = this.GetTypeName() + ", Value:'" + this.GetValue() + "'";
			return(result);
		}

        protected virtual string ConvertToInvariantString( T valueToConvert )
        {
            try
            {
                // Null values and conversion failures both produce an empty string.
                if( valueToConvert != null )
                {
                    TypeConverter converter = TypeDescriptor.GetConverter( typeof( T ) );
                    return converter.ConvertToInvariantString( valueToConvert );
                }
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in " + "GenericOption.ConvertToInvariantString: " + ex.Message );
            }
            return string.Empty;
        }

        protected virtual bool ConvertFromInvariantString( string valueToConvert, T value, out T valueInT )
        {
            valueInT = default( T );

            try
            {
                if( !string.IsNullOrEmpty( valueToConvert ) )
                {
                    TypeConverter converter = TypeDescriptor.GetConverter( typeof( T ) );
                    // The context lets a converter read the current value through its Instance
                    // property while parsing.
                    valueInT = ( T )converter.ConvertFromInvariantString( new OptionContext<T>( value ), valueToConvert );
                    return true;
                }
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Exception in " + "GenericOption.ConvertFromInvariantString: " + ex.Message );
            }
            return false;
        }
	}
}
