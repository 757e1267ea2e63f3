/*
 * Writes drawing primitives, knowledge-base parameters, jump-link events and component attributes
 * as XML elements through the shared output writer, with each method opening and closing its own
 * element. Most optional attributes are written only when they differ from a default value, so a
 * typical element carries just the values that were changed. When both is_compressed and
 * output_binary_as_hex are set, line and polyline coordinates are not written as text attributes
 * but as hex-encoded binary content. That content is written last in its element, because no
 * attribute can follow element content. Parameters in some units are converted on a cloned object
 * before writing, and the original value and unit are recorded next to the converted ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Drawing;

namespace FTLib
{
    public partial class XMLInOut
    {
        // write an xml element for a graphics primitive, using the proper number formatting
        private void XMLWriteLayerItem(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim, Dictionary<string, int> bin_ref, Hashtable id_names)
        {
            // Dispatches on the shape type. Each case opens one element, writes its required
            // geometry, then writes style attributes only when they differ from the defaults:
            // standard line width, black outline, transparent fill, standard line style and no end
            // cap. A shape type with no case here writes nothing.
            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType type = prim.shape_type;
            switch (type)
            {
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line:
                    {
                        WriteStartElem(_f4541_);
                        // In text mode the start point is always written, but the second x or y
                        // value is left out when FTCompare.IsEqual finds it equal to the first.
                        // For example, a line from (0,5) to (10,5) writes no second y attribute.
                        if (is_compressed == false || output_binary_as_hex == false)
                        {
                            XMLWriteAttribute(_f4543_, prim.x1);
                            XMLWriteAttribute(_f4544_, prim.y1);
                            if (!FTCompare.IsEqual(prim.x1, prim.x2))
                                XMLWriteAttribute(_f4545_, prim.x2);
                            if (!FTCompare.IsEqual(prim.y1, prim.y2))
                                XMLWriteAttribute(_f4546_, prim.y2);
                        }
                        // Floating values are compared through FTCompare.IsEqual rather than ==,
                        // so the check against the standard width goes through that helper's
                        // comparison.
                        if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                            XMLWriteAttribute(_f4547_, prim.thickness);
                        // Colors are compared by ARGB value, so any color whose four channels
                        // match black counts as the default, however it was created.
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim.style != LineStyle.STY_STDLINE)
                            XMLWriteAttribute(_f4550_, prim.style);
                        if (prim._f345a_ != LineEndCap.CAP_NONE)
                            WriteLineEndCap(_f4551_, prim._f345a_);
                        if (prim._f345b_ != LineEndCap.CAP_NONE)
                            WriteLineEndCap(_f4552_, prim._f345b_);
                        // This flag is written only when set, since false is the default and is
                        // left out.
                        if (prim._f35f7_)
                            XMLWriteAttribute(_f46dc_, true);
                        // The binary coordinates go last because WriteBinHex writes element
                        // content, and XmlWriter accepts no further attributes once content has
                        // started.
                        if (is_compressed == true && output_binary_as_hex == true)
                        {
                            // The blob order is x1, x2, y1, y2, which differs from the x1, y1, x2,
                            // y2 order of the text attributes. Its length is 4 × sizeof(long) = 32
                            // bytes, the size of four 8-byte doubles, and all four coordinates are
                            // stored even when the end point equals the start.
                            double[] tmpcoord = new double[4];
                            tmpcoord[0] = prim.x1;
                            tmpcoord[1] = prim.x2;
                            tmpcoord[2] = prim.y1;
                            tmpcoord[3] = prim.y2;
                            int coordlen = (sizeof(long) * 4);
                            output.WriteBinHex(_f4924_(tmpcoord, coordlen), 0, coordlen);
                        }
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Marker:
                    {
                        // Markers always carry their position. Color is written only when it is
                        // not black, and the comment only when it is non-null and non-empty.
                        WriteStartElem(_f455a_);
                        XMLWriteAttribute(_f4543_, prim.x1);
                        XMLWriteAttribute(_f4544_, prim.y1);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim.comment != null && prim.comment.Length > 0)
                            WriteStringAttribute(_f4624_, prim.comment);
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle:
                    {
                        // Position and size are always written. Line width, outline color, fill
                        // color and line style follow the same default-skipping rules as the other
                        // shapes.
                        WriteStartElem(_f4553_);
                        XMLWriteAttribute(_f4543_, prim.x1);
                        XMLWriteAttribute(_f4544_, prim.y1);
                        XMLWriteAttribute(_f4554_, prim.w);
                        XMLWriteAttribute(_f4555_, prim.h);
                        if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                            XMLWriteAttribute(_f4547_, prim.thickness);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                            XMLWriteAttribute(_f4556_, prim._f2dd5_);
                        // The second background color is written only when it is not transparent
                        // and differs from the first. For example, a red first fill with a red
                        // second fill writes nothing here.
                        if (prim.bg_color2.ToArgb() != Color.Transparent.ToArgb() && prim._f2dd5_.ToArgb() != prim.bg_color2.ToArgb())
                            XMLWriteAttribute(_f46fc_, prim.bg_color2);
                        if (prim.style != LineStyle.STY_STDLINE)
                            XMLWriteAttribute(_f4550_, prim.style);
                        // The gradient direction is dropped when the two background colors have
                        // equal ARGB values, even if a direction other than None is set.
                        if (prim._f35f8_ != FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.None && prim._f2dd5_.ToArgb() != prim.bg_color2.ToArgb())
                            XMLWriteAttribute(_f46fa_, prim._f35f8_);
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle:
                    {
                        WriteStartElem(_f459c_);
                        XMLWriteAttribute(_f4543_, prim.x1);
                        XMLWriteAttribute(_f4544_, prim.y1);
                        XMLWriteAttribute(_f4554_, prim.w);
                        XMLWriteAttribute(_f4555_, prim.h);
                        // With the flag set, the image is referenced by its link string. Otherwise
                        // the link is looked up in bin_ref and written as _f4680_ followed by the
                        // stored index, so index 3 appends "3". A null bin_ref or a link missing
                        // from the map writes no reference.
                        if (prim._f103e_)
                        {
                            WriteStringAttribute(_f459d_, prim.image_link);
                        }
                        else
                        {
                            if (bin_ref != null && bin_ref.ContainsKey(prim.image_link))
                            {
                                WriteStringAttribute(_f467d_, _f4680_ + bin_ref[prim.image_link].ToString());
                            }
                            // This string is written only in the non-link branch, and only when it
                            // is non-empty.
                            if (!string.IsNullOrEmpty(prim._f35f5_))
                            {
                                WriteStringAttribute(_f4721_, prim._f35f5_);
                            }
                        }
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline:
                    {
                        // A polyline with fewer than two entries in either coordinate array
                        // produces no element at all, not even an empty one.
                        if (prim._f3600_.Length > 1 && prim._f3601_.Length > 1)
                        {
                            WriteStartElem(_f4566_);
                            if (is_compressed == false || output_binary_as_hex == false)
                            {
                                // The capacity reserves about 20 characters per point, which
                                // reduces buffer growth while the list is built.
                                StringBuilder all_values = new StringBuilder(prim._f3600_.Length * 20);
                                for (int i = 0; i < prim._f3600_.Length; i++)
                                {
                                    // The separator goes before every point except the first, so
                                    // the list has no leading or trailing space.
                                    if (i > 0)
                                        all_values.Append(" ");
                                    // Each point is written as "x,y" using the number_format format
                                    // provider, and points are separated by single spaces, for
                                    // example "1.5,2 3,4". The comma splits the pair, so the
                                    // provider must not use a comma as its decimal separator.
                                    all_values.AppendFormat(number_format, "{0:G},{1:G}", prim._f3600_[i], prim._f3601_[i]);
                                }
                                WriteStringAttribute(_f4567_, all_values.ToString());
                            }
                            if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                                XMLWriteAttribute(_f4547_, prim.thickness);
                            if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                                XMLWriteAttribute(_f4548_, prim._f3292_);
                            if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                                XMLWriteAttribute(_f4556_, prim._f2dd5_);
                            if (prim.style != LineStyle.STY_STDLINE)
                                XMLWriteAttribute(_f4550_, prim.style);
                            if (prim._f345a_ != LineEndCap.CAP_NONE)
                                WriteLineEndCap(_f4551_, prim._f345a_);
                            if (prim._f345b_ != LineEndCap.CAP_NONE)
                                WriteLineEndCap(_f4552_, prim._f345b_);
                            // In binary mode the point count is written as an attribute before the
                            // two blobs, since attributes must come before content. The x array
                            // follows, then the y array, each Length × 8 bytes long; 5 points give
                            // two 40-byte blobs.
                            if (is_compressed == true && output_binary_as_hex == true)
                            {
                                int blobSize = prim._f3600_.Length * sizeof(double);
                                XMLWriteAttribute(_f4617_, prim._f3600_.Length);
                                output.WriteBinHex(_f4924_(prim._f3600_, blobSize), 0, blobSize);
                                output.WriteBinHex(_f4924_(prim._f3601_, blobSize), 0, blobSize);
                            }
                            output.WriteEndElement();
                        }
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Circle:
                    {
                        // Circles write their center and radius under attribute names different
                        // from the x/y names used by lines and rectangles.
                        WriteStartElem(_f4559_);
                        XMLWriteAttribute(_f455b_, prim.x1);
                        XMLWriteAttribute(_f455c_, prim.y1);
                        XMLWriteAttribute(_f455d_, prim.r1);
                        if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                            XMLWriteAttribute(_f4547_, prim.thickness);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                            XMLWriteAttribute(_f4556_, prim._f2dd5_);
                        if (prim.style != LineStyle.STY_STDLINE)
                            XMLWriteAttribute(_f4550_, prim.style);
                        // When this flag is set, the attribute is written with the value false. An
                        // unset flag leaves the attribute out.
                        if (prim._f35fc_)
                            XMLWriteAttribute(_f46e3_, false);
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc:
                    {
                        // Arcs add _f2eef_ and end to the circle's fields and, unlike circles, can
                        // carry end caps.
                        WriteStartElem(_f455e_);
                        XMLWriteAttribute(_f455b_, prim.x1);
                        XMLWriteAttribute(_f455c_, prim.y1);
                        XMLWriteAttribute(_f455d_, prim.r1);
                        XMLWriteAttribute(_f455f_, prim._f2eef_);
                        XMLWriteAttribute(_f4560_, prim.end);
                        if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                            XMLWriteAttribute(_f4547_, prim.thickness);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                            XMLWriteAttribute(_f4556_, prim._f2dd5_);
                        if (prim.style != LineStyle.STY_STDLINE)
                            XMLWriteAttribute(_f4550_, prim.style);
                        if (prim._f345a_ != LineEndCap.CAP_NONE)
                            WriteLineEndCap(_f4551_, prim._f345a_);
                        if (prim._f345b_ != LineEndCap.CAP_NONE)
                            WriteLineEndCap(_f4552_, prim._f345b_);
                        if (prim._f35fc_)
                            XMLWriteAttribute(_f46e3_, false);
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse:
                    {
                        // Ellipses write two radius values under their own attribute names.
                        // _f35fb_ is written only when it is not 0.
                        WriteStartElem(_f4561_);
                        XMLWriteAttribute(_f455b_, prim.x1);
                        XMLWriteAttribute(_f455c_, prim.y1);
                        XMLWriteAttribute(_f4562_, prim.r1);
                        XMLWriteAttribute(_f4563_, prim._f35f9_);
                        if (!FTCompare.IsEqual(prim._f35fb_, 0.0f))
                            XMLWriteAttribute(_f4564_, prim._f35fb_);
                        if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                            XMLWriteAttribute(_f4547_, prim.thickness);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                            XMLWriteAttribute(_f4556_, prim._f2dd5_);
                        if (prim.style != LineStyle.STY_STDLINE)
                            XMLWriteAttribute(_f4550_, prim.style);
                        if (prim._f35fc_)
                            XMLWriteAttribute(_f46e3_, false);
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc:
                    {
                        // Elliptic arcs combine the ellipse fields with the arc's _f2eef_ and end
                        // values, and they support end caps like lines and arcs.
                        WriteStartElem(_f4565_);
                        XMLWriteAttribute(_f455b_, prim.x1);
                        XMLWriteAttribute(_f455c_, prim.y1);
                        XMLWriteAttribute(_f4562_, prim.r1);
                        XMLWriteAttribute(_f4563_, prim._f35f9_);
                        XMLWriteAttribute(_f455f_, prim._f2eef_);
                        XMLWriteAttribute(_f4560_, prim.end);
                        if (!FTCompare.IsEqual(prim._f35fb_, 0.0f))
                            XMLWriteAttribute(_f4564_, prim._f35fb_);
                        if (!FTCompare.IsEqual(prim.thickness, SharedResources.StandardLineWidth))
                            XMLWriteAttribute(_f4547_, prim.thickness);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                            XMLWriteAttribute(_f4556_, prim._f2dd5_);
                        if (prim.style != LineStyle.STY_STDLINE)
                            XMLWriteAttribute(_f4550_, prim.style);
                        if (prim._f345a_ != LineEndCap.CAP_NONE)
                            WriteLineEndCap(_f4551_, prim._f345a_);
                        if (prim._f345b_ != LineEndCap.CAP_NONE)
                            WriteLineEndCap(_f4552_, prim._f345b_);
                        if (prim._f35fc_)
                            XMLWriteAttribute(_f46e3_, false);
                        output.WriteEndElement();
                        break;
                    }
                case FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text:
                    {
                        // Text reuses the line position attribute names but takes the values from
                        // _f1167_ and _f1175_. It writes _f10d9_ under the name that rectangles
                        // use for height.
                        WriteStartElem(_f4568_);
                        XMLWriteAttribute(_f4543_, prim._f1167_);
                        XMLWriteAttribute(_f4544_, prim._f1175_);
                        XMLWriteAttribute(_f4555_, prim._f10d9_);
                        WriteStringAttribute(_f456a_, prim.font_name);
                        // Font style shares the attribute name that other shapes use for line
                        // style. Regular is the default and is left out.
                        if (prim._f242_ != System.Drawing.FontStyle.Regular)
                            XMLWriteAttribute(_f4550_, prim._f242_);
                        // Horizontal alignment defaults to Left and vertical alignment to Center,
                        // and only other values are passed to the alignment helpers.
                        if (prim._f35b3_ != FTComponent.ComponentGraphics._f354f_.Left)
                            WriteCompGraphicAlignH(_f456c_, prim._f35b3_);
                        if (prim._f35b4_ != FTComponent.ComponentGraphics._f3550_.Center)
                            WriteCompGraphicAlignV(_f456d_, prim._f35b4_);
                        if (!FTCompare.IsEqual(prim._f35fb_, 0.0f))
                            XMLWriteAttribute(_f4564_, prim._f35fb_);
                        // These two values default to 1.0 and are compared with FTCompare.IsEqual,
                        // so only values that helper considers different from 1.0 are written.
                        if (!FTCompare.IsEqual(prim._f35c9_, 1.0f))
                            XMLWriteAttribute(_f456e_, prim._f35c9_);
                        if (!FTCompare.IsEqual(prim._f35ff_, 1.0f))
                            XMLWriteAttribute(_f4704_, prim._f35ff_);
                        if (prim._f3292_.ToArgb() != Color.Black.ToArgb())
                            XMLWriteAttribute(_f4548_, prim._f3292_);
                        if (prim._f2dd5_.ToArgb() != Color.Transparent.ToArgb())
                            XMLWriteAttribute(_f4556_, prim._f2dd5_);
                        // The name is written only for a positive _f3fc_ that id_names contains.
                        // Zero or negative ids, a null table or a missing key write nothing.
                        if (id_names != null && prim._f3fc_ > 0 && id_names.ContainsKey(prim._f3fc_))
                            WriteStringAttribute(_f45d4_, (string)id_names[prim._f3fc_]);
                        // The flag is written only when true, so false is never stored.
                        if (prim._f35fe_)
                            XMLWriteAttribute(_f46ee_, prim._f35fe_);
                        // This is written after all plain attributes, so whatever WriteString emits
                        // must not come before them.
                        if (prim._f2f81_ != null)
                            WriteString(_f4568_, prim._f2f81_);
                        output.WriteEndElement();
                        break;
                    }
            }
        }

        // function to write a FTKB parameter element
        private void _f492e_(FTKB.FTClass.FTParameter param)
        {
            // Parameters of Static kind are never written.
            if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Static)
            {
                // An Output parameter is written only when it has OPC data, a non-empty _f161d_ or
                // _f1619_, or a unit. Every other non-static kind is always written.
                if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output || param.opc_data != null
                    || !string.IsNullOrEmpty(param._f161d_) || !string.IsNullOrEmpty(param.unit.GetUnitString()) || !string.IsNullOrEmpty(param._f1619_))
                {
                    // The element name comes from the parameter kind, and the name attribute is
                    // always present.
                    output.WriteStartElement(param.GetKindString());
                    output.WriteAttributeString(_f45cf_, param.name);
                    // unit_str ends up holding the unit used for the value, unit and slider
                    // attributes below. The conversion branches that follow may replace it.
                    string unit_str = param.unit.GetUnitString();
                    // change certain units
                    if (unit_str == "cfm" || unit_str == "scfm")
                    {
                        // Reassigning param to the result of Clone means ChangeUnit acts on that
                        // object rather than the one passed in. The value and unit are recorded
                        // before the conversion. For example, a non-output parameter in cfm writes
                        // its cfm value under _f473d_ and "cfm" under _f473e_; after conversion to
                        // US gallons per minute, the converted value and unit are written further
                        // down.
                        param = param.Clone();
                        // Output parameters record only their original unit, not a value.
                        if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output)
                            output.WriteAttributeString(_f473d_, param.GetValueString(-1));
                        if (!string.IsNullOrEmpty(unit_str))
                            output.WriteAttributeString(_f473e_, unit_str);
                        unit_str = FTConvert.GetUnitFlowStr(FTUnitFlow.Unit_us_gal_min);
                        param.ChangeUnit(unit_str);
                    }
                    else if (unit_str == "in3" || unit_str == "ft3")
                    {
                        // Same pattern as above: the in3 or ft3 value and unit are recorded, then
                        // converted to US gallons.
                        param = param.Clone();
                        if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output)
                            output.WriteAttributeString(_f473d_, param.GetValueString(-1));
                        if (!string.IsNullOrEmpty(unit_str))
                            output.WriteAttributeString(_f473e_, unit_str);
                        unit_str = FTConvert.GetUnitVolumeStr(FTUnitVolume.Unit_US_gal);
                        param.ChangeUnit(unit_str);
                    }
                    else if (unit_str == "mmHg")
                    {
                        // Same pattern: the mmHg value and unit are recorded, then converted to
                        // MPa.
                        param = param.Clone();
                        if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output)
                            output.WriteAttributeString(_f473d_, param.GetValueString(-1));
                        if (!string.IsNullOrEmpty(unit_str))
                            output.WriteAttributeString(_f473e_, unit_str);
                        unit_str = FTConvert.GetUnitPressureStr(FTUnitPressure.Unit_MPa);
                        param.ChangeUnit(unit_str);
                    }
                    else if (unit_str == "inHg")
                    {
                        // Same pattern: the inHg value and unit are recorded, then converted to
                        // psi.
                        param = param.Clone();
                        if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output)
                            output.WriteAttributeString(_f473d_, param.GetValueString(-1));
                        if (!string.IsNullOrEmpty(unit_str))
                            output.WriteAttributeString(_f473e_, unit_str);
                        unit_str = FTConvert.GetUnitPressureStr(FTUnitPressure.Unit_psi);
                        param.ChangeUnit(unit_str);
                    }
                    else if (unit_str == "rpm")
                    {
                        // Same pattern: the rpm value and unit are recorded, then converted to the
                        // FTUnitRot.Unit_Rot unit string.
                        param = param.Clone();
                        if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output)
                            output.WriteAttributeString(_f473d_, param.GetValueString(-1));
                        if (!string.IsNullOrEmpty(unit_str))
                            output.WriteAttributeString(_f473e_, unit_str);
                        unit_str = FTConvert.GetUnitRotStr(FTUnitRot.Unit_Rot);
                        param.ChangeUnit(unit_str);
                    }
                    // Output parameters get no value attribute, but their unit is still written
                    // below.
                    if (param.Kind != FTKB.FTClass.FTParameter.ParameterKind.Output)
                    {
                        // Some State real parameters store their value as a boolean string. This
                        // applies when the name starts with "out" and the short name with "Q", or
                        // the name starts with "in" and the short name with "I". A GetMoUnitValue
                        // of 0 writes "False" and any other value writes "True"; for example, name
                        // "out2", short name "Q2" and value 1 writes "True".
                        if (param.Kind == FTKB.FTClass.FTParameter.ParameterKind.State && param.name != null && param.ShortName != null && param is FTKB.FTClass.FTParameterReal
                            && ((param.name.StartsWith("out") && param.ShortName.StartsWith("Q")) || (param.name.StartsWith("in") && param.ShortName.StartsWith("I"))))
                        {
                            output.WriteAttributeString(_f45e0_, param.GetMoUnitValue() == 0 ? "False" : "True");
                        }
                        else
                            output.WriteAttributeString(_f45e0_, param.GetValueString(-1));
                    }
                    // After a conversion, this is the new unit string rather than the original
                    // one.
                    if (!string.IsNullOrEmpty(unit_str))
                        output.WriteAttributeString(_f4685_, unit_str);
                    if (!string.IsNullOrEmpty(param._f161d_))
                        output.WriteAttributeString(_f4584_, param._f161d_);
                    if (!string.IsNullOrEmpty(param._f1619_))
                        output.WriteAttributeString(_f45e9_, param._f1619_);
                    // NaN marks an unset controller limit, so only set limits are written.
                    if (!double.IsNaN(param.controller_min))
                        XMLWriteAttribute(_f45ea_, param.controller_min);
                    if (!double.IsNaN(param.controller_max))
                        XMLWriteAttribute(_f45eb_, param.controller_max);
                    // Any positive stepwise_control value is stored only as a true flag. Zero or a
                    // negative value writes nothing.
                    if (param.stepwise_control > 0)
                        XMLWriteAttribute(_f46f1_, true);
                    // The OPC attributes use fixed literal names. Blank or whitespace-only strings
                    // are skipped, and factor 1, offset 0 and active true are defaults that are
                    // left out.
                    if (param.opc_data != null)
                    {
                        // store the OPC block information
                        if (!string.IsNullOrWhiteSpace(param.opc_data.server_name))
                            output.WriteAttributeString("opc-server-name", param.opc_data.server_name);
                        if (!string.IsNullOrWhiteSpace(param.opc_data.server_url))
                            output.WriteAttributeString("opc-server-url", param.opc_data.server_url);
                        if (!string.IsNullOrWhiteSpace(param.opc_data.variable_name))
                            output.WriteAttributeString("opc-var", param.opc_data.variable_name);
                        if (param.opc_data.factor != 1d)
                            XMLWriteAttribute("opc-factor", param.opc_data.factor);
                        if (param.opc_data.offset != 0d)
                            XMLWriteAttribute("opc-offset", param.opc_data.offset);
                        if (param.opc_data.active == false)
                            XMLWriteAttribute("opc-active", false);
                    }
                    // Inside this branch HasDisplayValue is true, so the value written under
                    // _f46e6_ is false. Real parameters also get their display value under
                    // "recommended".
                    if (param.HasDisplayValue)
                    {
                        XMLWriteAttribute(_f46e6_, !param.HasDisplayValue);
                        if (param is FTKB.FTClass.FTParameterReal)
                            output.WriteAttributeString("recommended", ((FTKB.FTClass.FTParameterReal)(object)param).GetDisplayValueString(-1));
                    }

                    // Slider bounds are written only when the slider range is not a single point,
                    // and each bound only when it differs from the parameter's own minimum or
                    // maximum. They are formatted in unit_str, so a converted unit applies to them
                    // too. For example, a slider of 0..50 on a parameter range of 0..100 writes
                    // only the maximum.
                    if (param.GetSliderMoUnitMinValue() != param.GetSliderMoUnitMaxValue())
                    {
                        if (param.GetSliderMoUnitMinValue() != param.GetMoUnitMinValue())
                            output.WriteAttributeString(_f45ec_, param.GetSliderMinString(unit_str, -1));
                        if (param.GetSliderMoUnitMaxValue() != param.GetMoUnitMaxValue())
                            output.WriteAttributeString(_f45ed_, param.GetSliderMaxString(unit_str, -1));
                    }
                    output.WriteEndElement(); // end of parameter
                }
            }
        }

        // function to write out an xml element of an event
        private void _f492f_(FTComponent.JumpLink ev)
        {
            // The event element is always written. A trigger or action with no matching case just
            // leaves that attribute out.
            output.WriteStartElement(_f466a_);

            // Each trigger value maps to one fixed string under the same attribute name.
            switch (ev.jump_trigger)
            {
                case FTComponent.JumpLink.JumpTrigger._e194_:
                    output.WriteAttributeString(_f4576_, _f466b_);
                    break;
                case FTComponent.JumpLink.JumpTrigger._e195_:
                    output.WriteAttributeString(_f4576_, _f466c_);
                    break;
                case FTComponent.JumpLink.JumpTrigger._e196_:
                    output.WriteAttributeString(_f4576_, _f466d_);
                    break;
                case FTComponent.JumpLink.JumpTrigger._e197_:
                    output.WriteAttributeString(_f4576_, _f466e_);
                    break;
                case FTComponent.JumpLink.JumpTrigger._e198_:
                    output.WriteAttributeString(_f4576_, _f466f_);
                    break;
            }

            // handle the different actions on the target
            switch (ev.jump_action)
            {
                // GotoObject, ObjectProperties and DisplayToolTip write ev.obj under _f45d2_,
                // while the two page actions write it under _f4678_.
                case FTComponent.JumpLink.JumpAction.GotoObject:
                    output.WriteAttributeString(_f467a_, _f4670_);
                    output.WriteAttributeString(_f45d2_, ev.obj);
                    break;
                case FTComponent.JumpLink.JumpAction.GotoPage:
                    output.WriteAttributeString(_f467a_, _f4671_);
                    output.WriteAttributeString(_f4678_, ev.obj);
                    break;
                case FTComponent.JumpLink.JumpAction.ObjectProperties:
                    output.WriteAttributeString(_f467a_, _f4672_);
                    output.WriteAttributeString(_f45d2_, ev.obj);
                    break;
                case FTComponent.JumpLink.JumpAction.PageProperties:
                    output.WriteAttributeString(_f467a_, _f4673_);
                    output.WriteAttributeString(_f4678_, ev.obj);
                    break;
                case FTComponent.JumpLink.JumpAction.DisplayToolTip:
                    output.WriteAttributeString(_f467a_, _f4674_);
                    output.WriteAttributeString(_f45d2_, ev.obj);
                    break;
            }

            output.WriteEndElement(); // end of event
        }

        // function to write a component attribute
        private void XMLWriteUserAttribute(FTComponent.ComponentAttribute attrib, bool save_selection_flag)
        {
            // check if attribute is actually used
            bool b_id = !string.IsNullOrEmpty(attrib.id);
            // b_id_and_name requires both the name and _f3880_ to be non-empty.
            bool b_name = !string.IsNullOrEmpty(attrib.name);
            bool b_id_and_name = b_name && !string.IsNullOrEmpty(attrib._f3880_);

            // An attribute that has a value or comment but no id and no name is dropped entirely.
            if (b_id || b_name)  // only add, if attribute has some data
            {
                output.WriteStartElement(_f45de_);
                if (b_id)
                    output.WriteAttributeString(_f45cf_, attrib.id);
                if (b_name)
                {
                    // When both are present, name goes under _f45d1_ and _f3880_ under _f45ee_.
                    // When only the name is present, it takes the _f45ee_ slot; for example, name
                    // "Width" with an empty _f3880_ writes only _f45ee_="Width".
                    if (b_id_and_name)
                    {
                        output.WriteAttributeString(_f45d1_, attrib.name);
                        output.WriteAttributeString(_f45ee_, attrib._f3880_);
                    }
                    else
                        output.WriteAttributeString(_f45ee_, attrib.name);
                }
                if (!string.IsNullOrEmpty(attrib.value))
                    output.WriteAttributeString(_f45e0_, attrib.value);
                // Both flags are written only when true, since false is the default and is left
                // out.
                if (attrib._f3884_ == true)
                    XMLWriteAttribute(_f4625_, attrib._f3884_);
                if (attrib.inherited == true)
                    XMLWriteAttribute(_f4626_, attrib.inherited);
                if (!string.IsNullOrEmpty(attrib.comment))
                    output.WriteAttributeString(_f4624_, attrib.comment);

                if (attrib.text_component != null) 
                {
                    // The linked text component is referenced as "O" followed by its ID, so ID 12
                    // writes "O12".
                    output.WriteAttributeString(_f45d3_, "O" + attrib.text_component.ID.ToString());
                }        

                // The ID is written for every attribute element that is emitted, after all the
                // optional fields.
                XMLWriteAttribute(_f45d0_, attrib.ID);
                output.WriteEndElement(); // end of attribute
            }

        }
    }
}
