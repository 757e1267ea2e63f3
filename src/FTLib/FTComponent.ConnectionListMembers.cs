using System;

namespace FTLib
{
    // Members that FTCircuit.PartsDataAndTranslation, .PartsLists and .ConnectionLists use on a component and that no piece of FTComponent holds under
    // any name (plain members of the type their uses show).
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        // Marks the placeholder terminal FTCircuit.ConnectionLists adds to a connection-list page that paging left empty.
        public bool IsNEPComponent = false;

        public partial class ComponentGraphics
        {
            /// <summary>
            /// Levels a terminal's connlink can carry (FTCircuit.PartsDataAndTranslation counts a component whose connlink
            /// level is not Fluid as a "bad" fluid component).
            /// </summary>
            public static class GraphicalLevel
            {
                // Its value shows nowhere in the files: 1 is the level a connlink has when the file
                // gives none (XMLInOut.ComponentAttributesReader reads 1 by default, XMLInOut.ComponentWriter writes only other levels).
                public const int Fluid = 1;
            }

            /// <summary>
            /// Resizes the component to rect: rect's X and Y shift the origin, its size becomes the
            /// extent (FTCircuit.PartsLists fits a table component to its border this way).
            /// </summary>
            public void _f3571_(RectangleD rect)
            {
                origin = new PointD(origin.X + rect.X, origin.Y + rect.Y);
                extent = new SizeD(rect.Width, rect.Height);
            }

            public partial class FTTextBox
            {
                // A tube list: XMLInOut.ComponentReader/.ComponentWriter read and write TextType._e188_ under the name "tube-list".
                public bool attached
                {
                    get { return text_type == TextType._e188_; }
                }

                // A wiring list: TextType._e187_ is read and written under the name "wiring-list".
                public bool subCircuit
                {
                    get { return text_type == TextType._e187_; }
                }
            }
        }
    }
}
