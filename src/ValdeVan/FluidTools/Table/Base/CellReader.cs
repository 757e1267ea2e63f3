/*
 * Builds a cell from an XML node, a TextCell when the node has a "text" child and otherwise a
 * SubCell with a null argument, and then lets that cell load itself from the node.
 */
using System.Xml;
using System.Diagnostics;
using System;

namespace ValdeVan.FluidTools.Table.Base
{
    //--------------------------------------------------------------
    public class CellReader
    {
        public CellBase CreateFromXML(XmlNode node)
        {
            CellBase ptr = new SubCell(null);
            try
            {
                if (node.SelectSingleNode("text") != null)
                {
                    ptr = new TextCell();
                }

                ptr.Load(node);
            }
            catch (Exception exception)
            {
                // Failures, a null node included, are only traced, so the caller still gets a
                // cell, possibly unloaded.
                Trace.WriteLine("Exception in CellReader.CreateFromXML: " + exception.Message);
            }

            return ptr;
        }
    }

}
