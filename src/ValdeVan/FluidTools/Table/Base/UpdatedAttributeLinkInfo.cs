/*
 * Records that a textual link of the object with a given ID changed from an old value to a new
 * one, and compares such records by content. IsEqualTo treats two records as equal when both links
 * match under ordinal comparison and the IDs are the same. UpdatedAttributeLinkInfoCollection uses
 * IsEqualTo to reject duplicates.
 */
using System;
using System.Diagnostics;
// ReSharper disable ConvertToAutoProperty
namespace ValdeVan.FluidTools.Table.Base
{
    public class UpdatedAttributeLinkInfo
    {
        //==================================================================================
        // 
        //==================================================================================

        public String OldTextualLink { get; set; }
        public String NewTextualLink { get; set; }
        public long   ObjectID       { get; set; }

        //----------------------------------------------------------------------------------

        public UpdatedAttributeLinkInfo( String oldTextualLink, String newTextualLink, long objectID )
        {
            OldTextualLink = oldTextualLink;
            NewTextualLink = newTextualLink;
            ObjectID       = objectID;
        }

        //----------------------------------------------------------------------------------

        public UpdatedAttributeLinkInfo()
            : this( string.Empty, string.Empty, default( long ) )
        {
        }

        //==================================================================================
        // 
        //==================================================================================

        public bool IsEqualTo( UpdatedAttributeLinkInfo other )
        {
            try
            {
                // This class defines no == overload, so this is a reference check, and comparing a
                // record with itself returns true at once.
                if ( other == this )
                    return true;
                
                if ( other is null )
                    return false;

                // Ordinal comparison is case sensitive, and a null link differs from an empty one.
                if ( !string.Equals( OldTextualLink, other.OldTextualLink, StringComparison.Ordinal ) )
                    return false;

                if ( !string.Equals( NewTextualLink, other.NewTextualLink, StringComparison.Ordinal ) )
                    return false;

                if ( ObjectID != other.ObjectID )
                    return false;

                return true;
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in UpdatedAttributeLinkInfo.IsEqualTo: " + e.Message );
            }

            return false;
        }

        //----------------------------------------------------------------------------------

        public override string ToString()
        {
            // Gives, for example, Old: 'x', New: 'y', ID: 7.
            var ret = string.Format( @"Old: '{0}', New: '{1}', ID: {2}", OldTextualLink, NewTextualLink, ObjectID );
            return ret;
        }
    }
}
