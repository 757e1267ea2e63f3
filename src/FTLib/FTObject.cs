/*
 * Base data shared by diagram objects: a numeric ID taken at construction, a name, an object type
 * and a parent link, plus helpers that work on coordinates and type names. GetUserAttributeText
 * resolves a single "user-attribute[...]" expression, either from the object's own attributes or
 * from a part catalogue record built from the object's DKI data. Every rotation helper ends in
 * RotateCoordinate. The helpers move points so the pivot sits at the origin, rotate each
 * coordinate, then move them back. The nested IdTextDictionary keeps one IdText per key until a
 * second id arrives, then switches that key to a dictionary of id/text pairs.
 */
using System;
using System.Collections.Generic;

namespace FTLib
{
    public abstract partial class FTObject
    {
        /// <summary>
        /// Assigned once by the constructor from SharedResources.NextObjectId; nothing in this
        /// class changes it afterwards.
        /// </summary>
        public long ID;
        public string Name;
        /// <summary>
        /// Left unset, this is ObjectType.NA, because that member is 0.
        /// </summary>
        public ObjectType ObjType;
        /// <summary>
        /// True only for Tube and Cable; Line, Wire, CADLine and the other line-like types give
        /// false.
        /// </summary>
        public bool IsConnectionLine {
            get {
                bool flag = ObjType == ObjectType.Tube || ObjType == ObjectType.Cable;
                return flag;
            }
        }

        /// <summary>
        /// Null when the object has no parent.
        /// </summary>
        public FTObject Parent  = null;

        /// <summary>
        /// While an object is copied, the original and its copy point at each other through this field.
        /// </summary>
        public FTObject _f34bf_ = null;

        /// <summary>
        /// Returns the text of one user attribute named in expression, or null when it cannot be
        /// resolved. Any exception thrown during the lookup is caught, and the method then returns
        /// null as well.
        /// </summary>
        public string GetUserAttributeText(string lang, string expression)
        {
            try
            {
                var c = this as FTComponent;
                var l = this as FTLine;
                // Only FTComponent and FTLine carry attributes here; any other subclass gets null
                // without parsing the expression.
                if (c == null && l == null)
                    return null;
                // Commas split the expression and empty pieces are dropped, so "a,,b" counts as
                // two parts and is ignored; only a single part is handled.
                var s = expression.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (s.Length == 1)
                {
                    var ss = s[0];
                    var m = ss.IndexOf("user-attribute[");
                    // The marker must start after at least one character: with "user-attribute["
                    // at index 0, or missing, the method returns null.
                    if (m > 0)
                    {
                        // 15 is the length of "user-attribute[", so ss now starts right after the
                        // bracket; for "x.user-attribute[Color]" m is 2 and ss becomes "Color]".
                        ss = ss.Substring(m + 15);
                        var i = ss.IndexOf(']');
                        // i > 0 rejects both a missing ']' and an empty name such as "[]";
                        // "Color]" gives i = 5 and aname "Color".
                        if (i > 0)
                        {
                            var aname = ss.Substring(0, i);
                            var atype = c != null ? c.GetAttributeComment(aname) : l.GetAttributeComment(aname);
                            // Only attributes whose type matches FTConst.UriPrefixUpper are read from the
                            // object itself. Any other type, or no type at all, falls through to
                            // the parts catalogue lookup.
                            if (atype != null && atype == FTConst.UriPrefixUpper)
                            {
                                var aval = c != null ? c.GetAttributeValue(aname) : l.GetAttributeValue(aname);
                                return aval;
                            }
                            else
                            {
                                // The attribute name is looked up in the catalogue property table.
                                // A result of NA means the name is not a catalogue property, and
                                // the method then returns null.
                                var propIndex = PartCatalogueProperty.PropertyNameTable._f450d_(aname);
                                var dki = c != null ? c.DKI : l.DKI;
                                if (propIndex != PartCatalogueProperty.PropertyNameTable._f450c_.NA && dki != null)
                                {
                                    var part_nr = dki.part_nr;
                                    // A catalogue record is only built when the DKI data has a
                                    // non-empty part number; otherwise the method falls through to
                                    // return null.
                                    if (!string.IsNullOrEmpty(part_nr))
                                    {
                                        // The record is keyed by the requested language, the part
                                        // number and the two ident code attributes read from the
                                        // same DKI data.
                                        var pm = new PartCatalogueProperty(lang, part_nr, dki.GetAttributeValue(FTConst.DKIIdentCode1), dki.GetAttributeValue(FTConst.DKIIdentCode2));
                                        var aval = pm._f450b_(propIndex);
                                        return aval;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch { }
            return null;
        }


        #region helper
        /// <summary>
        /// Maps a multi-pin object to its library name for the given domain. It returns null for
        /// any other object type and for domains with no case, such as Fluid, Mechanical or NA.
        /// Electric and ElectricSinglePole share one name, and it is MechanicalLabel, not
        /// Mechanical, that gives the Mech name.
        /// </summary>
        public static string GetMultiPinName(ObjectType objectType, Domain domain)
        {
            if (objectType == ObjectType.MultiPin)
            {
                switch (domain)
                {
                    case Domain.Digital:
                        return "Digital.MultiPin";
                    case Domain.Electric:
                    case Domain.ElectricSinglePole:
                        return "ET.Interface.MultiPin";
                    case Domain.Pneumatic:
                        return "Pneu.Interface.MultiPin";
                    case Domain.Hydraulic:
                        return "Hyd.Interface.MultiPin";
                    case Domain.MechanicalLabel:
                        return "Mech.Interface.MultiPin";
                    case Domain.Grafcet:
                        return "Grafcet.MultiPin";
                }                    
            }
            return null;
        }
        /// <summary>
        /// Inverse of GetMultiPinName for its six names. Any other string, and null, gives
        /// Component, so GetObjectType(GetMultiPinName(...)) returns MultiPin only when the name
        /// was not null.
        /// </summary>
        public static ObjectType GetObjectType(string name)
        {
            if (name != null)
            {
                switch (name)
                {
                    case "Digital.MultiPin":
                    case "ET.Interface.MultiPin":
                    case "Pneu.Interface.MultiPin":
                    case "Hyd.Interface.MultiPin":
                    case "Mech.Interface.MultiPin":
                    case "Grafcet.MultiPin":
                        return ObjectType.MultiPin;
                }
            }
            return ObjectType.Component;
        }

        /// <summary>
        /// Returns the rotated x when which is 1 and the rotated y for any other value, using x' =
        /// x·cos + y·sin and y' = −x·sin + y·cos. For example, at 90 degrees the point (1, 0)
        /// becomes (0, −1).
        /// </summary>
        public static double RotateCoordinate(int which, double angle, double x, double y)
        {
            // The angle is scaled to thousandths of a degree and truncated toward zero. Multiples
            // of 90 within that step are then handled exactly, without floating-point
            // trigonometry: 90.0004 gives 90000 and takes the exact case, 89.9999 gives 89999 and
            // takes the sine/cosine path.
            var di = (int)(angle * 1000);
            double d;
            switch (di)
            {
                case 0:
                case 360000:
                    d = which == 1 ? x : y;
                    break;
                case 90000:
                case -270000:
                    d = which == 1 ? y : -x;
                    break;
                case 180000:
                case -180000:
                    d = which == 1 ? -x : -y;
                    break;
                case 270000:
                case -90000:
                    d = which == 1 ? -y : x;
                    break;
                // Angles outside the listed cases go through Math.Sin and Math.Cos, including 450
                // or −360, which equal exact cases but are not listed.
                default:
                    var sin = Math.Sin(angle * Math.PI / 180);
                    var cos = Math.Cos(angle * Math.PI / 180);
                    if (which == 1)
                        d=x * cos + y * sin;
                    else
                        d=-x * sin + y * cos;
                    break;
            }
            return d;
        }

        /// <summary>
        /// Rotates about the origin (0, 0), with no translation.
        /// </summary>
        public static PointD RotatePoint(double angle, PointD p)
        {
            var pn = new PointD(RotateCoordinate(1, angle, p.X, p.Y), RotateCoordinate(0, angle, p.X, p.Y));
            return pn;
        }
        /// <summary>
        /// Subtracting the center, rotating, then adding the center back turns p about
        /// center_point. For example, at 90 degrees, (3, 2) about (2, 2) becomes (2, 1).
        /// </summary>
        public static PointD RotatePoint(double angle, PointD p, PointD center_point)
        {
            double xOff = center_point.X;
            double yOff = center_point.Y;
            double x = p.X - xOff;
            double y = p.Y - yOff;
            var pn = new PointD(RotateCoordinate(1, angle, x, y) + xOff, RotateCoordinate(0, angle, x, y) + yOff);
            return pn;
        }

        /// <summary>
        /// Returns a new array of the same length in input order; an empty input gives an empty
        /// array, and the input points are not changed.
        /// </summary>
        public static PointD[] RotatePoints(PointD[] points, PointD center_point, double rot)
        {
            double xOff = center_point.X;
            double yOff = center_point.Y;
            var pn = new PointD[points.Length];
            int ii = 0;
            foreach (var p in points)
            {
                double x = p.X - xOff;
                double y = p.Y - yOff;
                pn[ii++] = new PointD(RotateCoordinate(1, rot, x, y) + xOff, RotateCoordinate(0, rot, x, y) + yOff);
            }

            return pn;
        }

        /// <summary>
        /// Rotates the two end points of a line about center_point: result [0] is start, [1] is end.
        /// </summary>
        public static PointD[] _f34cc_(PointD start, PointD end, PointD center_point, double rot)
        {
            return RotatePoints(new PointD[] { start, end }, center_point, rot);
        }

        /// <summary>
        /// The pivot is the middle of center_rect. Corners come back in the order (x1,y1), (x1,y2),
        /// (x2,y2), (x2,y1), each rotated about that pivot.
        /// </summary>
        public static PointD[] RotateRectangle(RectangleD rect, RectangleD center_rect, double rot)
        {
            double xOff = center_rect.X + center_rect.Width / 2;
            double yOff = center_rect.Y + center_rect.Height / 2;
            double x1 = rect.X - xOff;
            double x2 = x1 + rect.Width;
            double y1 = rect.Y - yOff;
            double y2 = y1 + rect.Height;
            var r = new PointD[4];
            r[0] = new PointD(RotateCoordinate(1, rot, x1, y1) + xOff, RotateCoordinate(0, rot, x1, y1) + yOff);
            r[1] = new PointD(RotateCoordinate(1, rot, x1, y2) + xOff, RotateCoordinate(0, rot, x1, y2) + yOff);
            r[2] = new PointD(RotateCoordinate(1, rot, x2, y2) + xOff, RotateCoordinate(0, rot, x2, y2) + yOff);
            r[3] = new PointD(RotateCoordinate(1, rot, x2, y1) + xOff, RotateCoordinate(0, rot, x2, y1) + yOff);
            return r;
        }
        /// <summary>
        /// Rotates the rectangle about its own center.
        /// </summary>
        public static PointD[] RotateRectangle(RectangleD rect, double rot)
        {
            var r = RotateRectangle(rect, rect, rot);
            return r;
        }

        /// <summary>
        /// Same corner order as the other overloads. Each rotated coordinate is cast to int, which
        /// truncates toward zero, so 2.7 becomes 2 and −2.7 becomes −2.
        /// </summary>
        public static System.Drawing.Point[] RotateRectangle(System.Drawing.Rectangle rect, PointD c, double rot)
        {
            double xOff = c.X;
            double yOff = c.Y;
            double x1 = rect.X - xOff;
            double x2 = x1 + rect.Width;
            double y1 = rect.Y - yOff;
            double y2 = y1 + rect.Height;
            var r = new System.Drawing.Point[4];
            r[0] = new System.Drawing.Point((int)(RotateCoordinate(1, rot, x1, y1) + xOff), (int)(RotateCoordinate(0, rot, x1, y1) + yOff));
            r[1] = new System.Drawing.Point((int)(RotateCoordinate(1, rot, x1, y2) + xOff), (int)(RotateCoordinate(0, rot, x1, y2) + yOff));
            r[2] = new System.Drawing.Point((int)(RotateCoordinate(1, rot, x2, y2) + xOff), (int)(RotateCoordinate(0, rot, x2, y2) + yOff));
            r[3] = new System.Drawing.Point((int)(RotateCoordinate(1, rot, x2, y1) + xOff), (int)(RotateCoordinate(0, rot, x2, y1) + yOff));
            return r;
        }

        /// <summary>
        /// Same as the center_rect overload, but the pivot point c is given directly.
        /// </summary>
        public static PointD[] RotateRectangle(RectangleD rect, PointD c, double rot)
        {
            double xOff = c.X;
            double yOff = c.Y;
            double x1 = rect.X - xOff;
            double x2 = x1 + rect.Width;
            double y1 = rect.Y - yOff;
            double y2 = y1 + rect.Height;
            var r = new PointD[4];
            r[0] = new PointD(RotateCoordinate(1, rot, x1, y1) + xOff, RotateCoordinate(0, rot, x1, y1) + yOff);
            r[1] = new PointD(RotateCoordinate(1, rot, x1, y2) + xOff, RotateCoordinate(0, rot, x1, y2) + yOff);
            r[2] = new PointD(RotateCoordinate(1, rot, x2, y2) + xOff, RotateCoordinate(0, rot, x2, y2) + yOff);
            r[3] = new PointD(RotateCoordinate(1, rot, x2, y1) + xOff, RotateCoordinate(0, rot, x2, y1) + yOff);
            return r;
        }

        /// <summary>
        /// Rotates about c, then adds offset to every corner. The shift is applied after rotation,
        /// so it is not itself rotated.
        /// </summary>
        public static PointD[] RotateRectangle(RectangleD rect, double rot, PointD c, PointD offset)
        {
            double xOff = c.X;
            double yOff = c.Y;
            double x1 = rect.X - xOff;
            double x2 = x1 + rect.Width;
            double y1 = rect.Y - yOff;
            double y2 = y1 + rect.Height;
            // The offset is only added here, after x1..y2 have already been measured from c. That
            // way it moves the result without changing the pivot.
            xOff += offset.X;
            yOff += offset.Y;
            var r = new PointD[4];
            r[0] = new PointD(RotateCoordinate(1, rot, x1, y1) + xOff, RotateCoordinate(0, rot, x1, y1) + yOff);
            r[1] = new PointD(RotateCoordinate(1, rot, x1, y2) + xOff, RotateCoordinate(0, rot, x1, y2) + yOff);
            r[2] = new PointD(RotateCoordinate(1, rot, x2, y2) + xOff, RotateCoordinate(0, rot, x2, y2) + yOff);
            r[3] = new PointD(RotateCoordinate(1, rot, x2, y1) + xOff, RotateCoordinate(0, rot, x2, y1) + yOff);
            return r;
        }

        /// <summary>
        /// Width / 2 and Height / 2 are integer divisions here, so a width of 5 puts the pivot 2
        /// units in, not 2.5.
        /// </summary>
        public static System.Drawing.Point[] RotateRectangle(System.Drawing.Rectangle rect, System.Drawing.Rectangle center_rect, double rot)
        {
            double xOff = center_rect.X + center_rect.Width / 2;
            double yOff = center_rect.Y + center_rect.Height / 2;
            var r = RotateRectangle(rect, new PointD(xOff, yOff), rot);
            return r;
        }
        public static System.Drawing.Point[] RotateRectangle(System.Drawing.Rectangle rect, double rot)
        {
            var r = RotateRectangle(rect, rect, rot);
            return r;
        }

        /// <summary>
        /// Rotates the segment about its own midpoint. For p1 (0,0) and p2 (2,0) at 90 degrees, the
        /// pivot is (1,0) and the result is (1,1) and (1,−1).
        /// </summary>
        public static PointD[] RotateLine(PointD p1, PointD p2, double rot)
        {
            var r = RotateLine(p1, p2, new PointD((p1.X + p2.X) / 2,  (p1.Y + p2.Y) / 2), rot);
            return r;
        }
        /// <summary>
        /// Returns two points: [0] is p1 rotated and [1] is p2 rotated, both about center_point.
        /// </summary>
        public static PointD[] RotateLine(PointD p1, PointD p2, PointD center_point, double rot)
        {
            double xOff = center_point.X;
            double yOff = center_point.Y;
            double x1 = p1.X - xOff;
            double x2 = p2.X - xOff;
            double y1 = p1.Y - yOff;
            double y2 = p2.Y - yOff;
            var r = new PointD[2];
            r[0] = new PointD(RotateCoordinate(1, rot, x1, y1) + xOff, RotateCoordinate(0, rot, x1, y1) + yOff);
            r[1] = new PointD(RotateCoordinate(1, rot, x2, y2) + xOff, RotateCoordinate(0, rot, x2, y2) + yOff);
            return r;
        }
        #endregion

        /// <summary>
        /// Each new object takes its ID from SharedResources.NextObjectId when it is constructed.
        /// </summary>
        public FTObject() { ID = SharedResources.NextObjectId; }
        ~FTObject() { }

        /// <summary>
        /// Pairs an object id with a text; ToString gives just the text, so lists and string
        /// formatting show the text alone.
        /// </summary>
        public struct IdText
        {
            public long Id;
            public string text;
            public IdText(long id, string txt) { Id = id; text = txt; }
            public override string ToString()
            {
                var r = text;
                return r;
            }
        }

        /// <summary>
        /// Each key holds either a single IdText or a Dictionary&lt;long, string&gt; of id-to-text
        /// entries. GetValue and Add switch a key to the dictionary form when needed.
        /// </summary>
        public class IdTextDictionary : Dictionary<string, object>
        {
            /// <summary>
            /// The first Add for a key stores the IdText itself. A second Add replaces it with a
            /// two-entry dictionary, and later Adds write into that dictionary. Adding an id that
            /// is already there overwrites its text, and a value of any other type is left
            /// unchanged.
            /// </summary>
            public void Add(string key, IdText ri)
            {
                if (ContainsKey(key))
                {
                    var pd = this[key] as Dictionary<long, string>;
                    if (pd != null)
                    {
                        pd[ri.Id] = ri.text;
                    }
                    else
                    {
                        var o = this[key];
                        if(o is IdText)
                        {
                            var k = (IdText)o;
                            pd = new Dictionary<long, string>(2);
                            pd[k.Id] = k.text;
                            pd[ri.Id] = ri.text;
                            this[key] = pd;
                        }
                    }
                }
                else
                    base.Add(key, ri);
            }
            public new bool ContainsKey(string key)
            {
                var r = base.ContainsKey(key);
                return r;
            }
            /// <summary>
            /// Returns null for a missing key. A single IdText is replaced in the dictionary by a
            /// one-entry dictionary before being returned, so later Adds and callers share that
            /// same dictionary object.
            /// </summary>
            public Dictionary<long, string> GetValue(string key)
            {
                if(ContainsKey(key))
                {
                    var o = this[key] as Dictionary<long, string>;
                    if (o != null)
                        return o;
                    var o1 = this[key];
                    if (o1 is IdText)
                    {
                        var k = (IdText)o1;
                        o = new Dictionary<long, string>(1);
                        o[k.Id] = k.text;
                        this[key] = o;
                        return o;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The numbers are gaps-allowed codes: 24, 25, 27 to 29, 41 and 57 have no member. Several
        /// names are aliases that share one value with another member.
        /// </summary>
        public enum ObjectType
        {
            NA = 0,
            Component = 1,
            Line = 2,
            Connector = 3,
            MultiPin = 4,
            Port = 5,
            TerminalStrip = 6,
            Terminal = 7,
            Junction = 8,
            LineEnd = 9,
            Text = 10,
            Rectangle = 11,
            Ellipse = 12,
            Polygon = 13,
            Tube = 14,
            Cable = 15,
            Arc = 16,
            Group = 17,
            Bitmap = 18,
            Frame = 19,
            Label = 20,
            Table = 21,
            Marker = 22,
            Reference = 23,
            // Further types that callers name; values are not stored in files (tags are).
            _e159_ = MultiPin,
            /// <summary>
            /// Composite below is defined as this value, so both names compare equal.
            /// </summary>
            _e15b_ = 26,
            _e15f_ = 30,
            _e160_ = Harness,   // the cable bundle (FTComponent._e160_ its data): XMLInOut.ComponentReader hides it, XMLInOut.CircuitReader keeps it hidden as Harness
            _e161_ = 32,
            _e162_ = 33,
            _e163_ = 34,
            _e164_ = 35,
            _e165_ = 36,
            _ec8_ = 37,
            Plot = 38,
            Fitting = 39,
            Graphic = 40,
            Composite = _e15b_,   // one thing, two names (FTIdentCode.SymbolSet = FTIdentCode.SymbolInfo: the group object)
            TextBlock = 42,
            Module = 43,
            Harness = 44,
            CabTop = 45,
            tfNet = 46,
            World = 47,
            Wire = 48,
            Report = 49,
            Macro = 50,
            HydraulicPneumaticPlug = 51,
            CableBundle = 52,
            connlink = 53,
            ole = 54,
            SimDiagram = 55,
            FuncDiagram = 56,
            CADLine = 58,
            CADPolyline = 59,
            CADPolygon = 60,
            CADRectangle = 61,
            CADEllipse = 62,
            Bridge = 63,
            Branch = 64,
            // Names the obfuscated callers use for members above (one thing, two names): a connecting link
            // (FTComponent.connlink holds its data), and the graphic objects XMLInOut.LayersAndTreeReader makes from a single
            // rectangle, polygon or circle/arc/ellipse primitive (FTComponent._f34d7_ tests these).
            _e15a_ = connlink,
            _e15c_ = Rectangle,
            _e15d_ = Polygon,
            _e15e_ = Ellipse,
            // The parts list object (FTComponent._f34ec_ gives it "compPartsList"; XMLInOut.ComponentReader/.ComponentWriter read and write it as _ec8_).
            PartsList = _ec8_,
        }

        /// <summary>
        /// NA is 0, so an unset Domain is NA; GetMultiPinName returns null for it.
        /// </summary>
        public enum Domain
        {
            NA = 0,
            Pneumatic = 1,
            Hydraulic = 2,
            Fluid = 3,
            Electric = 4,
            ElectricSinglePole = 5,
            Digital = 6,
            Grafcet = 7,
            Mechanical = 8,
            ElectricLabel = 9,
            DigitalLabel = 10,
            MechanicalLabel = 11,
            PropElectricLabel = 12,
            Rotational = 13,
            RotationalLabel = 14,
            ContactConnection = 15,
            Mechanical1d = 16,
        }

    }
}
