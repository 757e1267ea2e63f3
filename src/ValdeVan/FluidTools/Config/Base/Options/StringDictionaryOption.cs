/*
 * Holds a nullable string-to-string dictionary as an option. Copies are built entry by entry,
 * equality compares the value of every key ordinally, and visitors implementing
 * IStringDictionaryOptionVisitor get their own Visit call. The constructor registers
 * StringDictionaryConverter with TypeDescriptor for Dictionary<string, string>. Empty text clears
 * the dictionary instead of being parsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class StringDictionaryOption : GenericOption<Dictionary<string, string>>
    {
        public static readonly string Identifier = "string-dictionary";

		public StringDictionaryOption(string ident)
            : base( ident, new Dictionary<string, string>(), new Dictionary<string, string>() )
        {
            IsNullable = true;
            // The attribute is added to the dictionary type itself, for the whole process, each
            // time an option is constructed.
            TypeDescriptor.AddAttributes(
                typeof( Dictionary<string, string> ),
                new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute(typeof( StringDictionaryConverter )) });
        }

        protected StringDictionaryOption( StringDictionaryOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new StringDictionaryOption( this );
            return copy;
        }

        protected override Dictionary<string, string> CreateCopyOf( Dictionary<string, string> value )
        {
            if ( value == null )
                return null;
            else
            {
                // The copy uses the default key comparer and holds the same string references,
                // which is enough because strings are immutable.
                Dictionary<string, string> copy = new Dictionary<string, string>();
                foreach ( KeyValuePair<string, string> kvp in value )
                    copy.Add( kvp.Key, kvp.Value );
                return copy;
            }
        }

        public override bool IsEqualTo( IOption other )
        {
            try
            {
                if ( !( other is StringDictionaryOption that ) )
                    return false;
                else if ( ReferenceEquals( that, this ) )
                    return true;
                else if ( Value == null && that.Value != null )
                    return false;
                else if ( Value != null && that.Value == null )
                    return false;
                else if ( Value != null && Value.Count != that.Value.Count )
                    return false;
                else if ( Value != null && that.Value != null )
                {
                    // With equal counts, each key of the other dictionary is looked up in this
                    // one, and a missing key makes the indexer throw. For example, {a:1} against
                    // {b:1} passes the count check and ends in the catch block.
                    foreach ( string key in that.Value.Keys )
                    {
                        if ( !string.Equals( Value[key], that.Value[key], System.StringComparison.Ordinal ) )
                            return false;
                    }
                }
                return base.IsEqualTo( that );

            }
            catch ( Exception exc )
            {
                // Logged exceptions, including a missing key, make the options compare as unequal.
                Trace.WriteLine( "Exception in StringDictionaryOption.IsEqualTo(IOption): " + exc.Message );
            }
            return false;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            // Visitors without the dictionary interface go to the base dispatch.
            if ( visitor is IStringDictionaryOptionVisitor stringDictionaryOptionVisitor )
                stringDictionaryOptionVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool SetNewValue( string newValue )
        {
            if ( string.IsNullOrEmpty( newValue ) )
            {
                // Empty text clears the current dictionary in place; a null Value is replaced
                // with an empty dictionary.
                if ( Value == null )
                    Value = new Dictionary<string, string>();
                else
                    Value.Clear();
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
