/*
 * Converts between in-memory values and XML text. The Write helpers emit attributes or text
 * through the shared output writer. The Read helpers pull attributes or text from the shared input
 * reader and fall back to a caller-supplied default when an attribute is missing. Most
 * enumerations travel as fixed string fields, and the line end caps, library kinds, designating
 * systems and date-times each have a writer and a reader that use the same strings, so changing a
 * string on one side needs the same change on the other. Writers that return bool catch exceptions
 * and report false instead. Doubles read through ReadDoubleAttribute also pass through
 * CorrectForXmlImprecision when UseXmlRounding is set.
 */
using System;
using System.Linq;


namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Writes one of three strings for the horizontal alignment. Center shares _f4524_ with the
        /// vertical Center in WriteCompGraphicAlignV, so the string alone does not tell which axis
        /// it came from. Any value not listed writes no attribute and still returns true; false
        /// comes only from an exception thrown by output.
        /// </summary>
        private bool WriteCompGraphicAlignH(string internal_name, FTComponent.ComponentGraphics._f354f_ value)
        {
            try
            {
                if (value == FTComponent.ComponentGraphics._f354f_.Left)
                {
                    output.WriteAttributeString(internal_name, _f4523_);
                }
                else if (value == FTComponent.ComponentGraphics._f354f_.Center)
                {
                    output.WriteAttributeString(internal_name, _f4524_);
                }
                else if (value == FTComponent.ComponentGraphics._f354f_.Right)
                {
                    output.WriteAttributeString(internal_name, _f4525_);
                }
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// The vertical counterpart of WriteCompGraphicAlignH, with four cases instead of three and
        /// the same return rule.
        /// </summary>
        private bool WriteCompGraphicAlignV(string internal_name, FTComponent.ComponentGraphics._f3550_ value)
        {
            try
            {
                if (value == FTComponent.ComponentGraphics._f3550_.Top)
                {
                    output.WriteAttributeString(internal_name, _f4526_);
                }
                else if (value == FTComponent.ComponentGraphics._f3550_.Center)
                {
                    output.WriteAttributeString(internal_name, _f4524_);
                }
                else if (value == FTComponent.ComponentGraphics._f3550_.Baseline)
                {
                    output.WriteAttributeString(internal_name, _f4527_);
                }
                else if (value == FTComponent.ComponentGraphics._f3550_.Bottom)
                {
                    // Bottom is written as _f4528_ and Baseline as _f4527_. Any value not listed
                    // writes nothing and still returns true.
                    output.WriteAttributeString(internal_name, _f4528_);
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Maps a library kind to its file string, and returns null for any kind not listed, NA
        /// among them. Electric and ElectricSinglePole both map to _f452c_, so CompLibStringToEnum
        /// reads either back as Electric.
        /// </summary>
        public static string CompLibTextToString(FTObject.Domain value)
        {
            try
            {
                if (value == FTObject.Domain.Pneumatic)
                {
                    return _f4529_;
                }
                else if (value == FTObject.Domain.Hydraulic)
                {
                    return _f452a_;
                }
                else if (value == FTObject.Domain.Electric)
                {
                    return _f452c_;
                }
                else if (value == FTObject.Domain.ElectricSinglePole)
                {
                    return _f452c_;
                }
                else if (value == FTObject.Domain.ElectricLabel)
                {
                    return _f452d_;
                }
                else if (value == FTObject.Domain.PropElectricLabel)
                {
                    return _f452e_;
                }
                else if (value == FTObject.Domain.Digital)
                {
                    return _f452f_;
                }
                else if (value == FTObject.Domain.Grafcet)
                {
                    return _f4530_;
                }
                else if (value == FTObject.Domain.Mechanical)
                {
                    return _f4531_;
                }
                else if (value == FTObject.Domain.MechanicalLabel)
                {
                    return _f4532_;
                }
                else if (value == FTObject.Domain.Rotational)
                {
                    return _f46d6_;
                }
                else if (value == FTObject.Domain.RotationalLabel)
                {
                    return _f46fb_;
                }
                else if (value == FTObject.Domain.ContactConnection)
                {
                    return _f4734_;
                }
                else if (value == FTObject.Domain.Mechanical1d)
                {
                    return _f4745_;
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Unlike the alignment writers, this one returns false and writes nothing when
        /// CompLibTextToString gives null or empty, which covers NA and any kind that method does
        /// not list. For example, both Electric and ElectricSinglePole write _f452c_ and return
        /// true.
        /// </summary>
        private bool WriteCompLibType(string internal_name, FTObject.Domain value)
        {
            try
            {
                string str = CompLibTextToString(value);
                if (!string.IsNullOrEmpty(str))
                {
                    output.WriteAttributeString(internal_name, str);
                }
                else
                {
                    return false;
                }
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Each of the ten listed caps maps to one string, and ReadLineEndCap maps the same strings
        /// back, so a cap added here needs a matching branch there. CAP_NONE writes _f4537_, the
        /// same string that text frame None and expand option None use. Unlisted values write
        /// nothing and return true.
        /// </summary>
        private bool WriteLineEndCap(string internal_name, LineEndCap value)
        {
            try
            {
                if (value == LineEndCap.CAP_NONE)
                {
                    output.WriteAttributeString(internal_name, _f4537_);
                }
                else if (value == LineEndCap.CAP_ARROW1)
                {
                    output.WriteAttributeString(internal_name, _f453b_);
                }
                else if (value == LineEndCap.CAP_ARROW2)
                {
                    output.WriteAttributeString(internal_name, _f453c_);
                }
                else if (value == LineEndCap.CAP_ARROW3)
                {
                    output.WriteAttributeString(internal_name, _f453d_);
                }
                else if (value == LineEndCap.CAP_ARROW1R)
                {
                    output.WriteAttributeString(internal_name, _f470f_);
                }
                else if (value == LineEndCap.CAP_ARROW2R)
                {
                    output.WriteAttributeString(internal_name, _f4710_);
                }
                else if (value == LineEndCap.CAP_ARROW3R)
                {
                    output.WriteAttributeString(internal_name, _f4711_);
                }
                else if (value == LineEndCap.CAP_BLIND_PLUG0)
                {
                    output.WriteAttributeString(internal_name, _f4664_);
                }
                else if (value == LineEndCap.CAP_BLIND_PLUG1)
                {
                    output.WriteAttributeString(internal_name, _f4665_);
                }
                else if (value == LineEndCap.CAP_BLIND_PLUG2)
                {
                    output.WriteAttributeString(internal_name, _f4666_);
                }
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Writes the identifier attribute _f4599_ from a 32-bit hash and the current UTC time. It
        /// is skipped when filename is null or SuppressDatabaseID is set. Every exception is
        /// caught, so a failure leaves the attribute out without any signal to the caller.
        /// </summary>
        private void WriteDatabaseID(string filename)
        {
            try
            {
                if (filename != null && !SuppressDatabaseID)
                {
                    DateTime dt = DateTime.UtcNow;
                    // ToBinary of a UTC time holds the tick count with the Kind marker in its top
                    // two bits, so these 16 hex digits change from one call to the next.
                    long ticks = dt.ToBinary();
                    // The hash comes from SharedResources.fo_locale when that is non-empty;
                    // otherwise it comes from filename.
                    int part1 = (SharedResources.fo_locale != null && SharedResources.fo_locale.Length > 0) ? SharedResources.fo_locale.GetHashCode() : filename.GetHashCode();
                    // XOR with int.MaxValue flips the low 31 bits and leaves the sign bit.
                    // Example: part1 = 5 becomes 0x7FFFFFFA, so the data starts with 7FFFFFFA
                    // followed by the 16 digits of ticks, 24 hex characters in all.
                    string data = string.Format("{0:X8}{1:X16}", part1 ^= int.MaxValue, ticks);
                    WriteStringAttribute(_f4599_, data);
                }
            }
            catch { }
        }
        /// <summary>
        /// None writes _f452b_ and Electric writes _f452c_, the same string as the Electric library
        /// kind; ReadCompDesignatingSystem reads the same pairs back.
        /// </summary>
        private bool WriteCompDesignatingSystem(string internal_name, FTComponent.DesignatingSystem value)
        {
            try
            {
                if (value == FTComponent.DesignatingSystem.None)
                {
                    output.WriteAttributeString(internal_name, _f452b_);
                }
                else if (value == FTComponent.DesignatingSystem.Electric)
                {
                    output.WriteAttributeString(internal_name, _f452c_);
                }
                else if (value == FTComponent.DesignatingSystem.UserDefined)
                {
                    output.WriteAttributeString(internal_name, _f4533_);
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Converting to UTC before ToBinary makes the stored long independent of the writer's time
        /// zone; ToUniversalTime treats an Unspecified kind as local. ReadDateTime reverses this
        /// with DateTime.FromBinary and gets back a value of kind Utc.
        /// </summary>
        private bool WriteDateTime(string internal_name, DateTime value)
        {
            try
            {
                XMLWriteAttribute(internal_name, value.ToUniversalTime().ToBinary());
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// A null value skips the attribute, but an empty string is written as an empty attribute.
        /// ReadString then returns that as "" rather than its default. WriteStringXAttribute below
        /// leaves out both null and empty.
        /// </summary>
        private bool WriteStringAttribute(string internal_name, string value)
        {
            try
            {
                if (value != null)
                {
                    output.WriteAttributeString(internal_name, value);
                }
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Because empty strings are left out, a later ReadString of this attribute returns its
        /// default rather than "".
        /// </summary>
        private bool WriteStringXAttribute(string internal_name, string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    output.WriteAttributeString(internal_name, value);
                }
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Writes the lines as the element's text, joined by "\n"; {"a","b"} becomes "a\nb". A null
        /// array makes string.Join throw, which returns false. An empty array writes an empty
        /// string, which ReadStringArray reads back as its default or as an empty array.
        /// </summary>
        private bool WriteString(string internal_name, string[] value)
        {
            try
            {
                string str = string.Join("\n", value);
                output.WriteString(str);
            }
            catch { return false; }
            return true;
        }
        /// <summary>
        /// Opens an element on output and returns false only if the writer throws. The matching end
        /// element is not written here.
        /// </summary>
        private bool WriteStartElem(string internal_name)
        {
            try
            {
                output.WriteStartElement(internal_name);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applied to every successfully parsed value in ReadDoubleAttribute, and only when
        /// UseXmlRounding is set. Magnitudes below 1e-8 become exactly 0; 5e-9 becomes 0.0. A value
        /// that agrees at 6 and at 10 decimals is rounded to 9 decimals; any other value is
        /// returned as it is.
        /// </summary>
        private double CorrectForXmlImprecision(double x)
        {
            if (!UseXmlRounding)
                return x;
            // Very close to zero -> 0.
            if (Math.Abs(x) < 1e-8)
            {
                return 0.0;
            }
            // If the values are the same to 6 digits and to 10 digits,
            // then round off at 9 digits
            if (Math.Round(x, 6) == Math.Round(x, 10))
            {
                // Example: 0.30000000000000004 rounds to 0.3 at both 6 and 10 digits, so 0.3 is
                // returned. 0.1234567 gives 0.123457 and 0.1234567, which differ, so it is
                // returned unchanged.
                return Math.Round(x, 9);
            }
            return x;
        }
        private double ReadDoubleAttribute(string internal_name, double default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                try
                {
                    double value;
                    // NumberStyles.Float accepts a sign, a decimal point, an exponent and
                    // surrounding whitespace, but no group separators. number_format supplies the
                    // symbols, so the result does not depend on the current culture.
                    if (double.TryParse(attribute, System.Globalization.NumberStyles.Float,
                            number_format, out value))
                    {
                        // Infinity or NaN is replaced by default_value, and that default then also
                        // passes through CorrectForXmlImprecision.
                        if (double.IsInfinity(value)||double.IsNaN(value))
                        {
                            value = default_value;
                        }
                        return CorrectForXmlImprecision(value);
                    }
                    // Text that does not parse as a number but reads true or false in any letter
                    // case gives 1 or 0, with no rounding correction. Any other text falls through
                    // to default_value.
                    if (attribute.ToLower() == "true")
                        return (1);
                    if (attribute.ToLower() == "false")
                        return (0);
                }
                catch
                {
                }
            }
            return default_value;
        }
        /// <summary>
        /// Any result smaller than 0.0001 in magnitude becomes 1.0. This includes a near-zero
        /// default_value used when the attribute is missing. Examples: "0" gives 1.0, "-0.00005"
        /// gives 1.0 and "0.5" stays 0.5.
        /// </summary>
        private double ReadZeroDoubleAttribute(string internal_name, double default_value)
        {
            double value = ReadDoubleAttribute(internal_name, default_value);
            if (Math.Abs(value) < 0.0001)
            {
                value = 1.0;
            }
            return value;
        }
        /// <summary>
        /// Reads the attribute named internal_name followed by num in decimal, so "p" with 3 reads
        /// "p3". Both a missing and an unparseable entry return 0; end lets the caller tell them
        /// apart from a real 0. double.Parse here uses its default styles, which also accept group
        /// separators. This overload neither filters NaN or Infinity nor applies
        /// CorrectForXmlImprecision.
        /// </summary>
        private double ReadDoubleAttribute(string internal_name, int num, out bool end)
        {
            end = false;
            string attribute = input.GetAttribute(internal_name + num.ToString());

            if (attribute != null)
            {
                double f;
                try
                {
                    f = double.Parse(attribute, number_format);
                }
                catch
                {
                    end = true;
                    return (0);
                }

                return (f);
            }
            end = true;
            return (0);
        }
        /// <summary>
        /// Each coordinate is read and defaulted on its own, so a missing attribute replaces only
        /// its own value with its default.
        /// </summary>
        private PointD ReadPointD(string internal_name1, double default_value1, string internal_name2, double default_value2)
        {
            PointD p = new PointD(ReadDoubleAttribute(internal_name1, default_value1), ReadDoubleAttribute(internal_name2, default_value2));
            return p;
        }
        /// <summary>
        /// Reads the same way as ReadPointD but builds a SizeD from the two values.
        /// </summary>
        private SizeD ReadPointF(string internal_name1, double default_value1, string internal_name2, double default_value2)
        {
            SizeD p = new SizeD(ReadDoubleAttribute(internal_name1, default_value1), ReadDoubleAttribute(internal_name2, default_value2));
            return p;
        }
        /// <summary>
        /// Splits on spaces and tabs, skipping empty tokens, so "1  2.5\t3" gives {1, 2.5, 3}. A
        /// missing, empty or all-whitespace attribute gives default_value. If any token fails to
        /// parse, as in "1 x", the whole default is returned instead of a partial array. There is
        /// no rounding correction.
        /// </summary>
        private double[] ReadDoubleArray(string internal_name, double[] default_value)
        {
            string attribute = input.GetAttribute(internal_name);

            try
            {
                if (attribute != null)
                {
                    string[] values = attribute.Split(" \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > 0)
                    {
                        double[] returns = new double[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            returns[i] = double.Parse(values[i], number_format);
                        }
                        return returns;
                    }
                }
            }
            catch { }

            return default_value;
        }
        /// <summary>
        /// An attribute that is present but empty returns ""; only a missing attribute gives
        /// default_value.
        /// </summary>
        private string ReadString(string internal_name, string default_value = null)
        {
            string attribute = input.GetAttribute(internal_name);

            if (attribute != null)
            {
                return (attribute);
            }

            return default_value;
        }
        /// <summary>
        /// Reads the element's text content with input.ReadString rather than an attribute, which
        /// moves the reader past that text. This is the reading side of WriteString. Both '\n' and
        /// '\r' act as separators, so "a\nb" gives {"a","b"}. Empty or missing text gives
        /// default_value, or an empty array when no default is given, so the result is never null.
        /// </summary>
        private string[] ReadStringArray(string internal_name, string[] default_value = null)
        {
            string[] returns = new string[1];
            string lines = input.ReadString();

            if ((lines != null) && (lines.Length > 0))
            {
                returns = lines.Split(new char[] { '\n', '\r' });
                return returns;
            }
            else
            {
                if (default_value != null)
                {   //Set to default value set by application
                    returns = default_value;
                }
                else
                {   //Return empty array in case none is given
                    returns = new string[0];
                }
                return returns;
            }
        }
        /// <summary>
        /// A missing or empty attribute gives default_value. Any other string goes through
        /// CompLibStringToEnum, so an unknown non-empty string yields NA rather than the default.
        /// </summary>
        private FTObject.Domain ReadCompLibType(string internal_name, FTObject.Domain default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (string.IsNullOrEmpty(attribute))
            {
                return default_value;
            }
            return FTLib.XMLInOut.CompLibStringToEnum(attribute);
        }
        /// <summary>
        /// Exact, case-sensitive match. The none style shares the _f4537_ string with line end caps
        /// and expand options.
        /// </summary>
        public static FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle StringToTextFrameStyle(string value,
            FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle default_value)
        {
            if (value == _f4553_)
            {
                return (FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect);
            }
            else if (value == _f4561_)
            {
                return (FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Ellipse);
            }
            else if (value == _f472e_)
            {
                return (FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle._e18a_);
            }
            else if (value == _f472f_)
            {
                return (FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.StadiumShape);
            }
            else if (value == _f4585_)
            {
                return (FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default);
            }
            else if (value == _f4537_)
            {
                return (FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None);
            }
            return default_value;
        }
        /// <summary>
        /// A missing or empty attribute gives default_value. Unknown text also ends in the default,
        /// because StringToTextFrameStyle returns it when nothing matches.
        /// </summary>
        public FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle ReadTextFrameStyle(string internal_name, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (!string.IsNullOrEmpty(attribute))
            {
                return StringToTextFrameStyle(attribute, default_value);
            }
            return default_value;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Null, or any string not listed, gives NA rather
        /// than throwing.
        /// </summary>
        public static FTObject.Domain CompLibStringToEnum(string value)
        {
            if (value != null)
            {
                if (value == _f4529_)
                {
                    return FTObject.Domain.Pneumatic;
                }
                else if (value == _f452a_)
                {
                    return FTObject.Domain.Hydraulic;
                }
                else if (value == _f452c_)
                {
                    return FTObject.Domain.Electric;
                }
                else if (value == _f452d_)
                {
                    return FTObject.Domain.ElectricLabel;
                }
                else if (value == _f452e_)
                {
                    return FTObject.Domain.PropElectricLabel;
                }
                else if (value == _f452f_)
                {
                    return FTObject.Domain.Digital;
                }
                else if (value == _f4530_)
                {
                    return FTObject.Domain.Grafcet;
                }
                else if (value == _f4531_)
                {
                    return FTObject.Domain.Mechanical;
                }
                else if (value == _f4532_)
                {
                    return FTObject.Domain.MechanicalLabel;
                }
                else if (value == _f46d6_)
                {
                    return FTObject.Domain.Rotational;
                }
                else if (value == _f46fb_)
                {
                    return FTObject.Domain.RotationalLabel;
                }
                else if (value == _f4734_)
                {
                    return FTObject.Domain.ContactConnection;
                }
                else if (value == _f4745_)
                {
                    return FTObject.Domain.Mechanical1d;
                }
            }
            return FTObject.Domain.NA;
        }
        /// <summary>
        /// Reverses WriteCompDesignatingSystem with exact, case-sensitive matches. Unlike
        /// ReadCompLibType, an unknown string gives default_value, and so does a missing attribute.
        /// </summary>
        private FTComponent.DesignatingSystem ReadCompDesignatingSystem(string internal_name, FTComponent.DesignatingSystem default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                if (attribute == _f452b_)
                {
                    return FTComponent.DesignatingSystem.None;
                }
                else if (attribute == _f452c_)
                {
                    return FTComponent.DesignatingSystem.Electric;
                }
                else if (attribute == _f4533_)
                {
                    return FTComponent.DesignatingSystem.UserDefined;
                }
            }
            return default_value;
        }
        private DateTime ReadDateTime(string internal_name, DateTime default_value)
        {
            try
            {
                // For a missing or unparseable attribute, ReadLongAttribute returns
                // default_value.ToBinary(), which FromBinary turns back into the same instant as
                // default_value. A stored long that FromBinary rejects throws, and the catch then
                // returns default_value.
                long ticks = ReadLongAttribute(internal_name, default_value.ToBinary());
                return DateTime.FromBinary(ticks);
            }
            catch { }

            return default_value;
        }
        /// <summary>
        /// The line-end and line-join attributes are read by those fixed names, whatever
        /// internal_name is. Each one equal to "flat", case-sensitive, adds its flag, and the flags
        /// are ORed into both a recognised style and the default. Example: style _f451a_ with
        /// line-end="flat" gives STY_DASH | STY_FLAT_END; a missing style with line-join="flat"
        /// gives default_value | STY_FLAT_JOIN.
        /// </summary>
        private LineStyle ReadLineStyle(string internal_name, LineStyle default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            string attribute_lse = input.GetAttribute("line-end");
            string attribute_ljs = input.GetAttribute("line-join");
            LineStyle extra_squared = (attribute_lse != null && attribute_lse == "flat" ? LineStyle.STY_FLAT_END : 0)
                | (attribute_ljs != null && attribute_ljs == "flat" ? LineStyle.STY_FLAT_JOIN : 0);
            if (attribute != null)
            {
                if (attribute == _f4518_)
                {
                    return LineStyle.STY_STDLINE | extra_squared;
                }
                else if (attribute == _f4519_)
                {
                    return LineStyle.STY_DOT | extra_squared;
                }
                else if (attribute == _f451a_)
                {
                    return LineStyle.STY_DASH | extra_squared;
                }
                else if (attribute == _f451b_)
                {
                    return LineStyle.STY_DASHDOT | extra_squared;
                }
            }
            return default_value | extra_squared;
        }

        /// <summary>
        /// Expects whole degrees as exact text, in 45-degree steps counterclockwise from east: "0"
        /// is E, "90" is N and "270" is S. Any other text, such as "360" or "90.0", gives
        /// default_value.
        /// </summary>
        private FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection ReadGratientDirection(string internal_name, FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                if (attribute == "0")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.E;
                }
                else if (attribute == "45")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.NE;
                }
                else if (attribute == "90")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.N;
                }
                else if (attribute == "135")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.NW;
                }
                else if (attribute == "180")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.W;
                }
                else if (attribute == "225")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.SW;
                }
                else if (attribute == "270")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.S;
                }
                else if (attribute == "315")
                {
                    return FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.GratientDirection.SE;
                }
            }
            return default_value;
        }

        /// <summary>
        /// The text is lowered before the exact comparison. A missing attribute gives
        /// default_value, while any other non-null text, even empty, gives Individual. _f4537_ is
        /// the same string used for CAP_NONE.
        /// </summary>
        private FTCircuit.ApplyScope ReadExpandOptions(string internal_name, FTCircuit.ApplyScope default_value)
        {
            string value = input.GetAttribute(internal_name);
            if (value != null)
            {
                value = value.ToLower();
                if (value == _f453a_)
                {
                    return FTCircuit.ApplyScope.All;
                }
                else if (value == _f4537_)
                {
                    return FTCircuit.ApplyScope.None;
                }
                else
                {
                    return FTCircuit.ApplyScope.Individual;
                }
            }
            return default_value;
        }

        /// <summary>
        /// Follows the same pattern as ReadExpandOptions: the text is lowered, two strings are
        /// matched, and any other non-null text gives Individual.
        /// </summary>
        private FTCircuit.MasterDescription ReadMasterDescription(string internal_name, FTCircuit.MasterDescription default_value)
        {
            string value = input.GetAttribute(internal_name);
            if (value != null)
            {
                value = value.ToLower();
                if (value == _f4612_)
                {
                    return FTCircuit.MasterDescription.Description;
                }
                else if (value == _f4539_)
                {
                    return FTCircuit.MasterDescription.LikeProduct;
                }
                else
                {
                    return FTCircuit.MasterDescription.Individual;
                }
            }
            return default_value;
        }
        /// <summary>
        /// Compares the lowered text with each member's name, also lowered, so matching is
        /// case-insensitive and numeric text never matches. Adding or renaming a TriConStyle member
        /// therefore changes which strings are accepted. Text that matches no name gives
        /// default_value.
        /// </summary>
        private FTComponent.ComponentGraphics.TriConStyle ReadTriConStyle(string internal_name, FTComponent.ComponentGraphics.TriConStyle default_value)
        {
            string value = input.GetAttribute(internal_name);
            if (value == null)
            {
                return default_value;
            }
            value = value.ToLower();
            foreach (FTComponent.ComponentGraphics.TriConStyle tri in
                     (FTComponent.ComponentGraphics.TriConStyle[])Enum.GetValues(typeof(FTComponent.ComponentGraphics.TriConStyle)))
            {
                if (tri.ToString().ToLower() == value)
                {
                    return tri;
                }
            }
            return default_value;
        }
        /// <summary>
        /// After lowering, only _f455e_ gives Arc. Any other non-null text, including empty, gives
        /// None; only a missing attribute gives default_value.
        /// </summary>
        private FTCircuit.CircuitConnectionStyle ReadCircuitConnectionStyle(string internal_name, FTCircuit.CircuitConnectionStyle default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                attribute = attribute.ToLower();
                if (attribute == _f455e_)
                {
                    return FTCircuit.CircuitConnectionStyle.Arc;
                }
                else
                {
                    return FTCircuit.CircuitConnectionStyle.None;
                }
            }
            return default_value;
        }
        /// <summary>
        /// Every unit reader below hands any present attribute, even an empty one, to the matching
        /// FTConvert method, so the result for unknown text is decided there. Only a missing
        /// attribute returns default_value.
        /// </summary>
        private FTUnitLength ReadFTUnitLength(string internal_name, FTUnitLength default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitLength(attribute);
            }
            return default_value;
        }
        private FTUnitAngle ReadFTUnitAngle(string internal_name, FTUnitAngle default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitAngle(attribute);
            }
            return default_value;
        }
        private FTUnitTime ReadFTUnitTime(string internal_name, FTUnitTime default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitTime(attribute);
            }
            return default_value;
        }
        private FTUnitPressure ReadFTUnitPressure(string internal_name, FTUnitPressure default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitPressure(attribute);
            }
            return default_value;
        }
        private FTUnitForce ReadFTUnitForce(string internal_name, FTUnitForce default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitForce(attribute);
            }
            return default_value;
        }
        private FTUnitFlow ReadFTUnitFlow(string internal_name, FTUnitFlow default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitFlow(attribute);
            }
            return default_value;
        }
        private FTUnitVolume ReadFTUnitVolume(string internal_name, FTUnitVolume default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitVolume(attribute);
            }
            return default_value;
        }
        private FTUnitTemperature ReadFTUnitTemperature(string internal_name, FTUnitTemperature default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitTemperature(attribute);
            }
            return default_value;
        }
        /// <summary>
        /// Reads an FTUnitSpeed through FTConvert.GetFTUnitSpeed, following the same pattern as the
        /// other unit readers.
        /// </summary>
        private FTUnitSpeed ReadFTUnitVelocity(string internal_name, FTUnitSpeed default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitSpeed(attribute);
            }
            return default_value;
        }
        private FTUnitMass ReadFTUnitMass(string internal_name, FTUnitMass default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitMass(attribute);
            }
            return default_value;
        }
        private FTUnitArea ReadFTUnitArea(string internal_name, FTUnitArea default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitArea(attribute);
            }
            return default_value;
        }
        private FTUnitVoltage ReadFTUnitVoltage(string internal_name, FTUnitVoltage default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                return FTConvert.GetFTUnitVoltage(attribute);
            }
            return default_value;
        }
        /// <summary>
        /// Maps back the ten strings that WriteLineEndCap writes, using exact, case-sensitive
        /// matches. Unknown text or a missing attribute gives default_value.
        /// </summary>
        private LineEndCap ReadLineEndCap(string internal_name, LineEndCap default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                if (attribute == _f4537_)
                {
                    return LineEndCap.CAP_NONE;
                }
                else if (attribute == _f453b_)
                {
                    return LineEndCap.CAP_ARROW1;
                }
                else if (attribute == _f453c_)
                {
                    return LineEndCap.CAP_ARROW2;
                }
                else if (attribute == _f453d_)
                {
                    return LineEndCap.CAP_ARROW3;
                }
                else if (attribute == _f470f_)
                {
                    return LineEndCap.CAP_ARROW1R;
                }
                else if (attribute == _f4710_)
                {
                    return LineEndCap.CAP_ARROW2R;
                }
                else if (attribute == _f4711_)
                {
                    return LineEndCap.CAP_ARROW3R;
                }
                else if (attribute == _f4664_)
                {
                    return LineEndCap.CAP_BLIND_PLUG0;
                }
                else if (attribute == _f4665_)
                {
                    return LineEndCap.CAP_BLIND_PLUG1;
                }
                else if (attribute == _f4666_)
                {
                    return LineEndCap.CAP_BLIND_PLUG2;
                }
            }
            return default_value;
        }
        /// <summary>
        /// Matches are exact. Any other text, or a missing attribute, gives default_value.
        /// </summary>
        private FTComponent.ComponentGraphics.ZLocation ReadCompZLocation(string internal_name, FTComponent.ComponentGraphics.ZLocation default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            if (attribute != null)
            {
                if (attribute == _f469a_)
                {   // foreground
                    return FTComponent.ComponentGraphics.ZLocation.Foreground;
                }
                else if (attribute == _f469c_)
                {   // symbols
                    return FTComponent.ComponentGraphics.ZLocation.Symbols;
                }
                else if (attribute == _f469b_)
                {   // background
                    return FTComponent.ComponentGraphics.ZLocation.Background;
                }
            }
            return default_value;
        }
        /// <summary>
        /// A leading "#" means hexadecimal, so "#FF" is 255 and "#FFFFFFFF" is -1 because the hex
        /// parse fills all 32 bits. Bad hex text throws and the catch returns default_value. Other
        /// text is parsed as decimal with TryParse, which also falls back to the default.
        /// </summary>
        private int ReadIntegerAttribute(string internal_name, int default_value)
        {
            string attribute = input.GetAttribute(internal_name);
            try
            {
                if (attribute != null)
                {
                    int value;
                    if (attribute.StartsWith("#"))
                    {
                        value = int.Parse(attribute.Substring(1), System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                        if (!int.TryParse(attribute, out value))
                    {
                        value = default_value;
                    }
                    return value;
                }
            }
            catch { }
            return default_value;
        }
        /// <summary>
        /// Tokens are split on spaces and tabs and must be plain decimal; unlike
        /// ReadIntegerAttribute there is no "#" hex form. One bad token returns the whole
        /// default_value.
        /// </summary>
        private int[] ReadIntegerArray(string internal_name, int[] default_value)
        {
            string attribute = input.GetAttribute(internal_name);

            try
            {
                if (attribute != null)
                {
                    string[] values = attribute.Split(" \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > 0)
                    {
                        int[] returns = new int[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            returns[i] = int.Parse(values[i]);
                        }
                        return returns;
                    }
                }
            }
            catch { }

            return default_value;
        }
        /// <summary>
        /// Works like ReadIntegerAttribute but with 64 bits; "#7FFFFFFFFFFFFFFF" is long.MaxValue.
        /// Bad decimal text throws into the catch and gives the same default, which is 0 when none
        /// is passed. ReadDateTime reads its binary value through this method.
        /// </summary>
        private long ReadLongAttribute(string internal_name, long default_value = 0)
        {
            string attribute = input.GetAttribute(internal_name);

            try
            {
                if (attribute != null)
                {
                    long value;
                    if (attribute.StartsWith("#"))
                    {
                        value = long.Parse(attribute.Substring(1), System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        value = long.Parse(attribute);
                    }
                    return value;
                }
            }
            catch { }

            return default_value;
        }
        /// <summary>
        /// Parses in the same way as ReadIntegerArray, with 64-bit values. Because default_value
        /// defaults to null, a missing or bad attribute returns null unless the caller passes an
        /// array.
        /// </summary>
        private long[] ReadLongArray(string internal_name, long[] default_value = null)
        {
            string attribute = input.GetAttribute(internal_name);

            try
            {
                if (attribute != null)
                {
                    string[] values = attribute.Split(" \t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (values.Length > 0)
                    {
                        long[] returns = new long[values.Length];
                        for (int i = 0; i < values.Length; i++)
                        {
                            returns[i] = long.Parse(values[i]);
                        }
                        return returns;
                    }
                }
            }
            catch { }

            return default_value;
        }
    }
}
