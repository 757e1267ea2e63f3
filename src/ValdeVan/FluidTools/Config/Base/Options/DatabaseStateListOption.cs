/*
 * Holds a nullable list of DatabaseState entries as an option. Lists are copied element by element
 * and compared position by position, and visitors implementing IDatabaseStateListOptionVisitor get
 * their own Visit call. The constructor registers DatabaseStateTypeConverter with TypeDescriptor
 * for List<DatabaseState>. Empty text clears the list instead of being passed to the base parser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class DatabaseStateListOption : GenericOption<List<DatabaseState>>
    {
        public static readonly string Identifier = "database-state-list";

        public DatabaseStateListOption( string ident )
            : base( ident, new List<DatabaseState>(), new List<DatabaseState>() )
        {
            IsNullable = true;
            // TypeDescriptor.AddAttributes acts on the list type for the whole process, not on
            // this instance, so every construction adds the converter attribute to
            // List<DatabaseState> again.
            TypeDescriptor.AddAttributes(
                typeof( List<DatabaseState> ),
                new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute(typeof( DatabaseStateTypeConverter )) });
        }

        protected DatabaseStateListOption( DatabaseStateListOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new DatabaseStateListOption( this );
            return copy;
        }

        protected override List<DatabaseState> CreateCopyOf( List<DatabaseState> value )
        {
            if ( value == null )
                return null;
            else
            {
                // Each entry in the copy is the result of that entry's own CreateCopy rather than
                // a shared reference, kept in the original order.
                List<DatabaseState> copy = new List<DatabaseState>();
                foreach ( DatabaseState state in value )
                    copy.Add( state.CreateCopy() );
                return copy;
            }
        }

        public override bool IsEqualTo( IOption other )
        {
            try
            {
                // Checks run in this order: type, same instance, exactly one side null, differing
                // counts. Two null lists skip the element loop and go on to the base comparison.
                if ( !( other is DatabaseStateListOption that ) )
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
                    // Entries are paired by index, so the same entries in another order are
                    // unequal; [A, B] against [B, A] already fails at index 0.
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
                // Any exception during the comparison is logged, and the options are then reported
                // as not equal.
                Trace.WriteLine( "Exception in DatabaseStateListOption.IsEqualTo(IOption): " + exc.Message );
            }
            return false;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            if ( visitor is IDatabaseStateListOptionVisitor databaseStateListOptionVisitor )
                databaseStateListOptionVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool SetNewValue( string newValue )
        {
            if ( string.IsNullOrEmpty( newValue ) )
            {
                // Empty text clears the list in place; a null Value is already clear.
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
