// Stand-in for FTIdent._c14d_ of the ident-code engine (not in the sources): the reader of the
// variants database (X_VARIANTS.db, X_VARIANTS2D.db) that maps ident codes to symbol circuits.
// Only the members FTIdentCode calls; a plain stand-in that finds no entry.
namespace FTIdent
{
    public class _c14d_
    {
        public _c14d_(string databaseFile, string tableName, bool readOnly)
        {
        }

        /// <summary>The circuit text stored for an ident code; null: no entry.</summary>
        public string _f2bd5_(string identCode)
        {
            return null;
        }

        /// <summary>The circuit text stored for an ident code in a domain; null: no entry.</summary>
        public string _f2bd5_(string identCode, string domain)
        {
            return null;
        }

        /// <summary>Releases what the last lookup held.</summary>
        public void _f2bd7_()
        {
        }

        public string[] FindSymDomains(string domain, string section, string symbolName)
        {
            return new string[0];
        }
    }
}
