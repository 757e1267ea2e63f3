/*
 * Holds a string array as an option. Arrays are copied when Value or DefaultValue is assigned and
 * when the option is copied, so callers never share the stored array, and a stored null is
 * reported as an empty array.
 */
using System;
using System.ComponentModel;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class StringArrayOption : GenericOption<string[]>
    {
        public static readonly string Identifier = "string-array";

        public override string[] Value
        {
            // A stored null is read as a fresh empty array, so Value never yields null even though
            // IsNullable is true.
            get { return base.Value ?? new string[0]; }
            set { base.Value = CreateCopyOf( value ); }
        }

        public override string[] DefaultValue
        {
            // Only the setter is overridden and the inherited getter stays in use. Assigned
            // defaults are copied, so later changes to the caller's array do not alter the
            // default.
            set { base.DefaultValue = CreateCopyOf( value ); }
        }

        public StringArrayOption( string ident )
            : base( ident, new string[0], new string[0] )
        {
            IsNullable = true;
            TypeDescriptor.AddAttributes(
                typeof( string[] ),
                new Attribute [] { new TypeConverterAttribute( typeof( StringArrayTypeConverter ) ) } );
        }

        protected StringArrayOption( StringArrayOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new StringArrayOption( this );
            return copy;
        }

        protected override string[] CreateCopyOf( string[] value )
        {
            if ( value == null )
                return null;
            else if ( value.Length == 0 )
                return new string[0];
            else
            {
                string[] copy = new string[value.Length];
                Array.Copy( value, copy, value.Length );
                return copy;
            }
        }

        public override bool IsEqualTo( IOption other )
        {
            if ( !( other is StringArrayOption that ) )
                return false;
            else if ( ReferenceEquals( that, this ) )
                return true;
            else if ( Value == null && that.Value != null )
                return false;
            else if ( Value != null && that.Value == null )
                return false;
            else if ( Value != null && Value.Length != that.Value.Length )
                return false;
            else if ( Value != null && that.Value != null )
            {
                // Once the lengths match, elements are compared ordinally by position, so
                // {"a","b"} and {"b","a"} are unequal.
                for ( int i = 0; i < Value.Length; ++i )
                {
                    if ( !string.Equals( Value[i], that.Value[i], StringComparison.Ordinal ) )
                        return false;
                }
            }
            return base.IsEqualTo( other );
        }

        public override bool SetNewValue( string newValue )
        {
            if ( string.IsNullOrEmpty( newValue ) )
            {
                // Null text stores null, which Value then reads as empty; empty text stores an
                // empty array. Both count as success without calling the base parser.
                if ( newValue == null )
                    Value = null;
                else
                    Value = new string[0];
                return true;
            }
            else
                return base.SetNewValue( newValue );
        }

        public override string GetTypeName()
        {
            return Identifier;
        }
    }
}
