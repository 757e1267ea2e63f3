// Stand-in for FTIdent.Main and imx.IMXArtikel of the ident-code engine (not in the sources): the
// lookup of articles (part numbers) by ident code. Only the members FTIdentCode calls; a plain
// stand-in that finds no article.
using System.Collections.Generic;

namespace FTIdent
{
    public static class Main
    {
        /// <summary>Articles for the two ident codes; Item1 true: none found.</summary>
        public static (bool, List<imx.IMXArtikel>) _f399e_(string identCode, string identCode2)
        {
            return (true, new List<imx.IMXArtikel>());
        }
    }
}

namespace imx
{
    public class IMXArtikel
    {
        public string Artikelnummer { get; set; }
    }
}
