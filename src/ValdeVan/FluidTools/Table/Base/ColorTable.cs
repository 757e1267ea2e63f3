/*
 * Holds five lists of table formatting values: background colours, text colours, font names, text
 * sizes and font styles.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ValdeVan.FluidTools.Table.Base
{
    public class ColorTable
    {
        //==================================================================================
        // 
        //==================================================================================

        public List<Color>     BackColors  { get; set; }
        public List<Color>     TextColors  { get; set; }
        public List<string>    TextFonts   { get; set; }
        public List<double>    TextSizes   { get; set; }
        public List<FontStyle> FontStyles  { get; set; }

        //==================================================================================
        // 
        //==================================================================================

        public ColorTable()
        {
            // Each list starts empty with room for one entry, so all five properties are non-null
            // after construction unless a caller assigns null through a setter.
            BackColors = new List<Color>     ( 1 );
            TextColors = new List<Color>     ( 1 );
            TextFonts  = new List<string>    ( 1 );
            TextSizes  = new List<double>    ( 1 );
            FontStyles = new List<FontStyle> ( 1 );
        }
    }
}
