using FTIdent;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml;

namespace FTLib
{
    /// <summary>
    /// Contains methods for reading the whole FluidTools project including circuits and diagrams.
    /// </summary>
    public partial class XMLInOut
    {
        #region reading

        /// <summary>
        /// Iterates through the Xml elements of a connector and calls the according handlers.
        /// </summary>
        /// <param name="con"></param> The connector element that shall be filled with the information.
        /// <param name="displayAttributes"></param>
        void _f48e1_(FTConnector con, List<_c26d_> displayAttributes)
        {
            // Reads the connector's children until the first end tag, which closes the connector,
            // so every branch must consume its child through that child's end tag.
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {

                    if (input.Name == _f45fb_)
                    {
                        // An empty element has no content and no end tag, so the reader is not
                        // called and the existing user attributes stay unchanged.
                        if (!input.IsEmptyElement) con.UserAttributes = Parse_Attributes();
                    }
                    else if (input.Name == "text-display")
                    {
                        if (!input.IsEmptyElement) _f4815_(con, 8d, 8d);
                    }
                    else
                        SkipElement();

                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
        }


        /// <summary>
        /// Reads a circuit in the background in order to perform ressource intensive tasks without GUI freezing.
        /// </summary>
        /// <returns>Task to be awaited with <see cref="FTCircuit"/> object for retrieving the View/Diagram.</returns>
        public static async Task<FTCircuit> XMLReadCircuitAsync(FTKB _f12fb_, string _f1c73_, FTCircuit tmp_circ, string _f490e_)
        { 
            // The read runs on a thread-pool thread so the GUI stays responsive. A new reader is
            // made per call so no reader state is shared.
            FTCircuit circuit = null;
            await Task.Run(() =>
            {
                FTLib.XMLInOut reader = new XMLInOut(_f12fb_);

                circuit = reader.Import_FT2(_f1c73_, null);
            });
            
            return circuit;
        }

        public FTCircuit Import_FT2(string filename, string _f1c73_, Dictionary<string, FTCircuit> sym_lib_graphics)
        {
            // No background worker is passed here.
            return Import_FT2(filename, _f1c73_, sym_lib_graphics, false, (BackgroundWorker)null);
        }

        public FTCircuit Import_FT2(string filename, string _f1c73_)
        {
            return Import_FT2(filename, _f1c73_, (Dictionary<string, FTCircuit>)null, false, (BackgroundWorker)null);
        }
        #endregion
    }
}
