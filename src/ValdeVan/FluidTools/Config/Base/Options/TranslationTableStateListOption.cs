/*
 * Holds a nullable list of TranslationTableState entries as an option. Copies are built entry by
 * entry, equality pairs entries by index, and visitors implementing
 * ITranslationTableStateListOptionVisitor get their own Visit call. The constructor registers
 * TranslationTableStateTypeConverter with TypeDescriptor for the list type. Empty text clears the
 * list instead of being parsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class TranslationTableStateListOption : GenericOption<List<TranslationTableState>>
    {
        public static readonly string Identifier = "translation-table-state-list";

        public TranslationTableStateListOption( string ident )
            : base( ident, new List<TranslationTableState>(), new List<TranslationTableState>() )
        {
            IsNullable = true;
            // The registration applies to List<TranslationTableState> for the whole process and is
            // repeated on every construction, not held per instance.
            TypeDescriptor.AddAttributes(
                typeof( List<TranslationTableState> ),
                new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute(typeof( TranslationTableStateTypeConverter )) });
        }

        protected TranslationTableStateListOption( TranslationTableStateListOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new TranslationTableStateListOption( this );
            return copy;
        }

        protected override List<TranslationTableState> CreateCopyOf( List<TranslationTableState> value )
        {
            if ( value == null )
                return null;
            else
            {
                // Entries are not shared with the source: each one in the copy comes from that
                // entry's CreateCopy, in the same order.
                List<TranslationTableState> copy = new List<TranslationTableState>();
                foreach ( TranslationTableState state in value )
                    copy.Add( state.CreateCopy() );
                return copy;
            }
        }

        public override bool IsEqualTo( IOption other )
        {
            try
            {
                // Checks run as type, same instance, exactly one side null, then count. Two null
                // lists skip the loop and are decided by the base comparison.
                if ( !( other is TranslationTableStateListOption that ) )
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
                    // Order matters: entries are matched index by index, so [A, B] and [B, A]
                    // differ at index 0.
                    for ( int i = 0; i < that.Value.Count; i++ )
                    {
                        if ( Value[i] == null && that.Value[i] != null )
                            return false;
                        else if ( Value[i] != null && !Value[i].IsEqualTo( that.Value[i] ) )
                            return false;
                    }
                }
                return base.IsEqualTo( that );

            }
            catch ( Exception exc )
            {
                // A thrown exception is logged and treated as inequality.
                Trace.WriteLine( "Exception in TranslationTableStateListOption.IsEqualTo(IOption): " + exc.Message );
            }
            return false;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            if ( visitor is ITranslationTableStateListOptionVisitor translationTableStateListOptionVisitor )
                translationTableStateListOptionVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool SetNewValue( string newValue )
        {
            if ( string.IsNullOrEmpty( newValue ) )
            {
                // Empty or null text clears the existing list and reports success; a null list
                // stays null.
                Value?.Clear();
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
