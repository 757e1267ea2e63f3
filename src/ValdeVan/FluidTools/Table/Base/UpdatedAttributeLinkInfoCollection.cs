/*
 * Stores link-update records grouped by object ID in a dictionary of lists. It refuses null
 * records, records with an empty old link, and duplicates within the same ID. Lookups find records
 * either by ID, which returns that ID's stored list, or by old link, which scans every list into a
 * new one. Enumeration flattens the groups, taking IDs in dictionary order and records within an
 * ID in the order they were added. Exceptions are logged through Trace and reported as false or
 * null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Table.Base
{
    public class UpdatedAttributeLinkInfoCollection : IEnumerable<UpdatedAttributeLinkInfo>
    {
        //==================================================================================
        // 
        //==================================================================================

        private readonly Dictionary<long, List<UpdatedAttributeLinkInfo>> m_UpdateInfos
            = new Dictionary<long, List<UpdatedAttributeLinkInfo>>();

        //==================================================================================
        // 
        //==================================================================================

        public bool IsEmpty
        {
            get
            {
                // Add creates a list only together with adding its first record. So, as long as
                // callers do not empty a list returned by GetEntriesFor(long), a zero key count
                // means no records.
                var ret = ( 0 == m_UpdateInfos.Count );
                return ret;
            }
        }

        //==================================================================================
        // 
        //==================================================================================

        public bool Add( UpdatedAttributeLinkInfo updatedAttributeLinkInfo )
        {
            if ( updatedAttributeLinkInfo is null)
                return false;

            // A null or empty old link is refused, so a default-constructed record can never be
            // stored.
            if ( string.IsNullOrEmpty( updatedAttributeLinkInfo.OldTextualLink ) )
                return false;

            try
            {
                List<UpdatedAttributeLinkInfo> updateInfos;
                if ( m_UpdateInfos.TryGetValue( updatedAttributeLinkInfo.ObjectID, out updateInfos ) )
                {
                    foreach ( var updateInfo in updateInfos )
                    {
                        // Duplicates are only looked for among records with the same ID; the same
                        // pair of links under another ID is stored as a separate record.
                        if ( updateInfo.IsEqualTo( updatedAttributeLinkInfo ) )
                            return false;
                    }
                }
                else
                {
                    updateInfos = new List<UpdatedAttributeLinkInfo>();
                    // A new ID gets its list here, and the record is added to it below. The
                    // duplicate check is skipped for a new ID.
                    m_UpdateInfos[ updatedAttributeLinkInfo.ObjectID ] = updateInfos;
                }

                updateInfos.Add( updatedAttributeLinkInfo );
                return true;
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in UpdatedAttributeLinkInfoCollection.Add: " + e.Message );
            }

            return false;
        }

        //----------------------------------------------------------------------------------

        public void Clear()
        {
            try
            {
                m_UpdateInfos.Clear();
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in UpdatedAttributeLinkInfoCollection.Clear: " + e.Message );
            }
        }

        //==================================================================================
        // 
        //==================================================================================

        public List<UpdatedAttributeLinkInfo> GetEntriesFor( string oldTextualLink )
        {
            try
            {
                // Returns null for a null or empty link, whereas a link with no matches yields an
                // empty list.
                if ( string.IsNullOrEmpty( oldTextualLink ) )
                    return null;

                var resList = new List<UpdatedAttributeLinkInfo>();
                foreach ( var updateInfo in m_UpdateInfos.Values )
                {
                    foreach ( var info in updateInfo )
                    {
                        if ( string.Equals( oldTextualLink, info.OldTextualLink, StringComparison.Ordinal ) )
                            resList.Add( info );
                    }
                }

                return resList;
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in UpdatedAttributeLinkInfoCollection.GetEntriesFor(string): " + e.Message );
            }

            return null;
        }

        //----------------------------------------------------------------------------------

        public List<UpdatedAttributeLinkInfo> GetEntriesFor( long objectID )
        {
            try
            {
                // Returns the stored list itself, not a copy, so changes made through it change
                // the collection and bypass the checks in Add. An unknown ID yields null.
                if ( m_UpdateInfos.TryGetValue( objectID, out var updateInfos ) )
                    return updateInfos;
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in UpdatedAttributeLinkInfoCollection.GetEntriesFor(long): " + e.Message );
            }

            return null;
        }

        //==================================================================================
        // 
        //==================================================================================

        public IEnumerator<UpdatedAttributeLinkInfo> GetEnumerator()
        {
            // Yields lazily, walking the stored lists themselves rather than a snapshot.
            foreach ( var entry in m_UpdateInfos )
            {
                foreach ( var updateInfo in entry.Value )
                {
                    yield return updateInfo;
                }
            }
        }

        //----------------------------------------------------------------------------------

        IEnumerator IEnumerable.GetEnumerator()
        {
            var ret = GetEnumerator();
            return ret;
        }
    }
}
