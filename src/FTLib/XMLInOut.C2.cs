using System.Collections.Generic;
using System.Xml;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Reads one symbol element (the reader stands on it) into a new ComponentGraphics: each
        /// symbol-layer child becomes a layer named by its ident, as WritePictureLayer writes it,
        /// and its content is read by _f47e8_. Import_FT2 (as Parse_Symbol_Graphics) and the
        /// clipboard reader _f4922_ call it.
        /// </summary>
        private FTComponent.ComponentGraphics _f4800_(List<_s5b_> _f48e9_, Dictionary<string, string> _f49d1_, Dictionary<string, string> old_designation_mapping)
        {
            FTComponent.ComponentGraphics graphics = new FTComponent.ComponentGraphics();
            if (input.IsEmptyElement)
                return graphics;
            while (input.Read())
            {
                if (input.NodeType == XmlNodeType.Element)
                {
                    if (input.Name == _f458c_)
                    {
                        FTComponent.ComponentGraphics._c1a8_ layer = graphics.AddLayer(ReadString(_f45cf_, ""));
                        layer.description = ReadString(_f4612_, "");
                        if (!input.IsEmptyElement)
                            _f47e8_(graphics, layer, _f48e9_, _f49d1_, old_designation_mapping);
                    }
                    else
                        SkipElement();
                }
                else if (input.NodeType == XmlNodeType.EndElement)
                    break;
            }
            return graphics;
        }
    }
}
