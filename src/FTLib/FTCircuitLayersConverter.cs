/*
 * Converts an array of circuit layers to and from one string for designer and property-grid use.
 * Layers are joined with '|', and the five fields of each layer with ';'. ConvertTo writes a null
 * layer as the word default, and ConvertFrom turns that word back into a null slot, so null
 * entries keep their positions through a round trip. Only string is handled as source or
 * destination; other types fall to the base TypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ValdeVan.Common;

namespace FTLib
{
    public class FTCircuitLayersConverter : TypeConverter
    {
        /// <summary>
        /// Separates the five fields of one layer, while delim_layer separates whole layers.
        /// </summary>
        static char delim_cs = ';';
        static char delim_layer = '|';
        
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Empty segments are dropped here, so the array length counts only non-empty
                // entries.
                String[] rawlayers = DelimitedString.Split(value as String, delim_layer, StringSplitOptions.RemoveEmptyEntries);

                FTCircuit.FTCircuitLayer[] layers = new FTCircuit.FTCircuitLayer[rawlayers.Length];

                for (int i = 0; i < rawlayers.Length; ++i)
                {
                    // A default entry (matched ignoring case) leaves layers[i] null, mirroring how
                    // ConvertTo writes a null layer.
                    if (String.Equals("default",rawlayers[i],StringComparison.OrdinalIgnoreCase)) continue;
                    layers[i] = new FTCircuit.FTCircuitLayer();
                    // Fields are read by position: name, scaled-image start point, position, show,
                    // render-only-bottom. Every non-default entry needs at least five fields,
                    // since raws[4] is read without a length check.
                    String[] raws = DelimitedString.Split(rawlayers[i], delim_cs, StringSplitOptions.None);
                    layers[i]._layerName = raws[0];
                    layers[i]._startFromScaledImage = XMLInOut.StringToPointF(raws[1], layers[i]._startFromScaledImage);
                    layers[i].pos = XMLInOut.StringToPoint(raws[2], layers[i].pos);
                    bool result;
                    // Text that does not parse as a bool leaves the flag at the value the new
                    // layer already holds.
                    if (bool.TryParse(raws[3], out result))
                        layers[i].show = result;
                    if (bool.TryParse(raws[4], out result))
                        layers[i]._renderOnlyBottom = result;
                }

                return layers;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is FTCircuit.FTCircuitLayer[])
            {
                FTCircuit.FTCircuitLayer[] layers = value as FTCircuit.FTCircuitLayer[];

                List<String> rawlayers = new List<string>(layers.Length);
                for (int i = 0; i < layers.Length; ++i)
                {
                    if (layers[i] == null)
                        rawlayers.Add("default");
                    else
                    {
                        // A null name is written as an empty string. bool.ToString gives True or
                        // False, which bool.TryParse in ConvertFrom reads back.
                        rawlayers.Add(DelimitedString.Join(delim_cs, new String[] { layers[i]._layerName ?? String.Empty, 
                        XMLInOut.PointFToString(layers[i]._startFromScaledImage),
                        XMLInOut.PointToString(layers[i].pos),
                        layers[i].show.ToString(),
                        layers[i]._renderOnlyBottom.ToString()}));
                    }

                }
                // For example, a null layer followed by a layer named A gives default|A;… with A's
                // other four fields after its name.
                String rt = DelimitedString.Join(delim_layer, rawlayers.ToArray());
                return rt;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
