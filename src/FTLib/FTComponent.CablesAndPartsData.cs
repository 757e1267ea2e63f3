/*
 * Holds the data an FTComponent keeps besides its own members: grouped wire entries, cable link
 * lists, a part's catalogue texts with an id-keyed list of extra attributes, and the settings of a
 * measuring point. Each Clone starts from MemberwiseClone and then replaces only those reference
 * members it copies itself, so lists rebuilt there can be edited in the copy without touching the
 * source. DkiAttributes creates its attribute list on first use, and every lookup scans that list
 * linearly and acts on the first entry whose id or name matches. ComponentValues pairs a measuring
 * kind with up to three connector ids and reads the MeasuringMappings tables to derive the kind's
 * label, needed connector count and domain.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using static FTLib.FTKB;
using static FTLib.FTKB.FTClass;


namespace FTLib
{
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {

        // 'old' lineseries, line wires
        public partial class WireGroup
        {
            /// <summary>
            /// Starts as an empty list rather than null, so callers can add entries without a null
            /// check.
            /// </summary>
            public List<WireGroupEntry> wires = new List<WireGroupEntry>();
            public bool _f3909_ = false;
            public int _f390a_ = 0;

            public bool _f390b_ = true;
            public string _f390c_ = null;

            private string stringKey = null;

            /// <summary>
            /// One entry of a WireGroup, made of three ids and one text.
            /// </summary>
            public class WireGroupEntry
            {
                /// <summary>
                /// Every field is a long or a string, so the memberwise copy already gives an
                /// independent entry.
                /// </summary>
                public WireGroupEntry Clone()
                {
                    var t = (WireGroupEntry)MemberwiseClone();
                    return t;
                }
                /// <summary>
                /// The ids use -1 as their initial value, which marks them as not yet set.
                /// </summary>
                public long _f196b_ = -1;
                public long _f3905_ = -1;
                public long _f3906_ = -1;
                public string _f3907_ = null;
            }
        }


        // cable
        public class CableLinks
        {
            /// <summary>
            /// The memberwise copy would share the cables list, so a new list of cloned links
            /// replaces it. Editing a link in the copy then leaves the source's links unchanged.
            /// </summary>
            public CableLinks Clone()
            {
                var t = (CableLinks)MemberwiseClone();

                // A null cables list stays null in the copy instead of becoming an empty list.
                if (cables != null)
                {
                    t.cables = new List<CableLink>(cables.Count);
                    for (int i = 0; i < cables.Count; i++) t.cables.Add(cables[i].Clone());
                }

                return t;
            }

            public class CableLink
            {
                public string _fd3e_;
                /// <summary>
                /// Builds a fresh link and copies its two fields by hand, not through
                /// MemberwiseClone.
                /// </summary>
                public CableLink Clone()
                {
                    var t = new CableLink();
                    t._fd30_ = _fd30_;
                    t._fd3e_ = _fd3e_;
                    return t;
                }

                public long _fd30_ = 0;
            }

            /// <summary>
            /// Defaults to 1, while the cables list below starts empty.
            /// </summary>
            public int _f2450_ = 1;
            public List<CableLink> cables = new List<CableLink>();
        }


        // we store Strings as part of attribute, so there is no need to match with FTAttribute
        public class DkiAttributes : System.Collections.IEnumerable
        {
            /// <summary>
            /// part_nr, sym_name, description and _f1c1c_ each read and write one private backing
            /// field unchanged, with no validation.
            /// </summary>
            public string part_nr
            {
                get
                {
                    var part = partNumber;
                    return part;
                }

                set
                {
                    partNumber = value;
                }
            }
            public string sym_name
            {
                get
                {
                    string part_ = symbolName;
                    return part_;
                }
                set { symbolName = value; }
            }
            public string description
            {
                get
                {
                    string str = descriptionText;
                    return str;
                }
                set { descriptionText = value; }
            }
            /// <summary>
            /// Returns the description translated through the given table when the table has an
            /// entry for it, otherwise the untranslated description. A null table, an empty or null
            /// description, or any exception during the lookup all give the stored text back.
            /// </summary>
            public string _f3912_(SharedResources.TranslationTable translations)
            {
                string text = descriptionText;
                try {
                    // The ContainsKey check comes before the indexer, so a missing key falls
                    // through to the original text instead of throwing.
                    if (!string.IsNullOrEmpty(text) && translations != null && translations.Texts.ContainsKey(text)) {
                        text = translations.Texts[text];
                    }
                }
                catch {
                }
                return text;
            }
            public string _f1c1c_
            {
                get
                {
                    string name_str = manufacturerName;
                    return name_str;
                }
                set { manufacturerName = value; }
            }

            private string partNumber = null;
            private string symbolName = null;
            private string descriptionText = null;
            private string manufacturerName = null;

            // additional attributes
            public string _f2e27_ = null;

            /// <summary>
            /// Stays null until SetAttribute first needs it, so every reader checks for null before
            /// use.
            /// </summary>
            public List<ComponentAttribute> _f3914_ = null;

            /// <summary>
            /// Reports 0 both for a list that was never created and for one that was emptied.
            /// </summary>
            public int _f3913_
            {
                get
                {
                    var retval = _f3914_ == null ? 0 : _f3914_.Count;
                    return retval;
                }
            }

            public int _f13a6_
            {
                get; set;
            } = 2;

            /// <summary>
            /// The flag is passed unchanged to each attribute's Clone. Other reference members,
            /// such as ResolvedPart, are still shared with the source after the memberwise copy.
            /// </summary>
            public DkiAttributes Clone(bool _f52ee_)
            {
                var t = (DkiAttributes)MemberwiseClone();

                if (_f3914_ != null)
                {
                    t._f3914_ = new List<ComponentAttribute>(_f3914_.Count);
                    foreach (var a in _f3914_)
                    {
                        t._f3914_.Add(a.Clone(_f52ee_));
                    }
                }

                return t;
            }

            /// <summary>
            /// Updates the first attribute whose id matches, or appends a new one when none does.
            /// Example: with ids "a" and "b" stored, an id "b" changes that entry's name and value
            /// and returns it, while an id "c" adds a third entry. The comment of an existing
            /// attribute is left unchanged, and a new one gets an empty comment. Any exception
            /// gives null.
            /// </summary>
            public ComponentAttribute SetAttribute(string _f52d_, string name_str, string _f3925_, string _f4e24_)
            {
                try
                {
                    // The list is created with room for one entry, because the first call always
                    // adds exactly one attribute.
                    if (_f3914_ == null)
                    {
                        _f3914_ = new List<ComponentAttribute>(1);
                    }
                    else
                    {
                        // Only the first entry with a matching id is changed, so any later entries
                        // with the same id keep their values.
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                a.name = name_str;
                                a.value = _f3925_;
                                return a;
                            }
                        }
                    }

                    var newattr = new ComponentAttribute(_f52d_, name_str, _f3925_, "");
                    _f3914_.Add(newattr);

                    return newattr;
                }
                catch
                {
                }
                return null;
            }

            // this function behaves as SetAttribute() but does not create a new attribute but returns null if absent
            public ComponentAttribute _f3915_(string _f52d_, string name_str, string _f3925_, string _f4e24_)
            {
                // Same matching as SetAttribute, but it never creates the list or appends, so an
                // unknown id leaves the collection unchanged and gives null.
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                a.name = name_str;
                                a.value = _f3925_;
                                return a;
                            }
                        }
                    }
                }
                catch
                {
                }
                return null;
            }

            // set one attribute in the list
            public ComponentAttribute _f3916_(string _f52d_, string name_str)
            {
                // Changes only the name of the first matching attribute. Its value and comment
                // stay as they are.
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                a.name = name_str;
                                return a;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;	// 'ID not found in list'
            }

            // get one attribute from the list
            public ComponentAttribute GetAttribute(string _f52d_)
            {
                // Compares ids with ==, which for strings is an ordinal, case-sensitive
                // comparison. A null id matches an attribute whose id is also null.
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                return a;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;	// 'ID not found in list'
            }

            /// <summary>
            /// Removes the first attribute with the given id and reports whether one was found. Any
            /// later duplicates stay in the list.
            /// </summary>
            public bool _f3917_(string _f52d_)
            {
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                // Returning straight after Remove means the foreach never moves on
                                // over the changed list, which would throw.
                                _f3914_.Remove(a);
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }


            /// <summary>
            /// Searches by display name rather than by id and returns the first attribute with that
            /// exact name.
            /// </summary>
            public ComponentAttribute _f3918_(string name)
            {
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.name == name)
                            {
                                return a;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;  // UnknownAttribute
            }


            /// <summary>
            /// Does the same id lookup as GetAttribute.
            /// </summary>
            public ComponentAttribute _f3919_(string id)
            {
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == id)
                            {
                                return a;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;  // UnknownAttribute
            }


            // get the name string of the attribute with the defined ID in the list
            public string GetAttributeName(string _f52d_)
            {
                // GetAttributeName, GetAttributeValue and GetAttributeComment all return null both
                // for an unknown id and for a null list. A found attribute whose field is null
                // also gives null, so a null result alone does not show whether the id exists.
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                return a.name;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;	// 'ID not found in list'
            }

            // get the value string of the attribute with the defined ID in the list
            public string GetAttributeValue(string _f52d_)
            {
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                return a.value;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;	// 'ID not found in list'
            }

            // get the comment string of the attribute with the defined ID in the list
            public string GetAttributeComment(string _f52d_)
            {
                try
                {
                    if (_f3914_ != null)
                    {
                        foreach (var a in _f3914_)
                        {
                            if (a.id == _f52d_)
                            {
                                return a.comment;
                            }
                        }
                    }
                }
                catch
                {
                }

                return null;	// 'ID not found in list'
            }

            /// <summary>
            /// Empties the list but keeps the instance. A later SetAttribute therefore takes its
            /// search-then-append path instead of creating a new list.
            /// </summary>
            public void _f391a_()
            {
                if (_f3914_ != null)
                {
                    _f3914_.Clear();
                }
            }

            /// <summary>
            /// True when either of the two FTConst ident codes is present as an attribute id,
            /// looked up through _f3919_.
            /// </summary>
            public bool _f391b_
            {
                get
                {
                    var isSym = _f3919_(FTConst.DKIIdentCode1) != null || _f3919_(FTConst.DKIIdentCode2) != null;
                    return isSym;
                }
            }

            public string domain
            {
                get; set;
            }


            public int build
            {
                get; set;
            }

            /// <summary>
            /// The enumerator yields nothing when the list was never created.
            /// </summary>
            public bool _f391c_ { get; set; } = false;
            // The catalogue part the references resolved (FTCircuit.AttributeTexts asks the catalogue only while it is null); nothing in the files sets it.
            public object ResolvedPart = null;
            
            /// <summary>
            /// Walks the attribute list lazily. Changing the list while a caller is iterating makes
            /// the next step of the iteration throw.
            /// </summary>
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                if (_f3914_ != null)
                {
                    foreach (var a in _f3914_)
                    {
                        yield return a;
                    }
                }
            }
        }

        public partial class ComponentValues
        {
            /// <summary>
            /// _f3944_ holds the measuring kind and drives Domain, _f3945_ and _f3949_.
            /// </summary>
            public int _f3941_;
            public MeasuringMappings.MeasuringKind _f3944_;
            public string ErrorText;

            /// <summary>
            /// Returns the part of the mapped text before its first colon. Example: a mapped
            /// "X:Y:Z" splits into "X" and "Y:Z" and gives "X". Text without a colon is returned
            /// whole, and a kind missing from the mapping gives "".
            /// </summary>
            public static string _f3936_(MeasuringMappings.MeasuringKind type)
            {
                try
                {
                    if (MeasuringMappings.MeasuringStringMapping.ContainsKey(type))
                    {
                        var temp = MeasuringMappings.MeasuringStringMapping[type];
                        var part = temp.Split(":".ToCharArray(), 2);
                        return part[0];
                    }
                }
                catch
                {
                }

                return "";
            }

            /// <summary>
            /// Lists the seven pressure, flow, volume and mass kinds, which Domain reports as
            /// Fluid.
            /// </summary>
            public static bool _f3938_(MeasuringMappings.MeasuringKind type) => type == MeasuringMappings.MeasuringKind.AbsolutePressure || type == MeasuringMappings.MeasuringKind.RelativePressure || type == MeasuringMappings.MeasuringKind.PressureDifference || type == MeasuringMappings.MeasuringKind.HydraulicFlow || 
                                                       type == MeasuringMappings.MeasuringKind.HydraulicVolume || type == MeasuringMappings.MeasuringKind.PneumaticMassFlow || type == MeasuringMappings.MeasuringKind.PneumaticMass;

            /// <summary>
            /// Every kind that is neither None nor one of those seven counts here, and Domain
            /// reports it as Electric.
            /// </summary>
            public static bool _f3939_(MeasuringMappings.MeasuringKind type) => type != MeasuringMappings.MeasuringKind.None && !_f3938_(type);

            /// <summary>
            /// Matches the four voltage kinds and the three pressure kinds, so it overlaps with
            /// both groups above.
            /// </summary>
            public static bool _f393a_(MeasuringMappings.MeasuringKind type) => type == MeasuringMappings.MeasuringKind.CurrentVoltage || type == MeasuringMappings.MeasuringKind.RMSVoltageWithDC || type == MeasuringMappings.MeasuringKind.RMSVoltageWithoutDC || type == MeasuringMappings.MeasuringKind.AverageVoltage ||
                                                       type == MeasuringMappings.MeasuringKind.AbsolutePressure || type == MeasuringMappings.MeasuringKind.RelativePressure || type == MeasuringMappings.MeasuringKind.PressureDifference;

            /// <summary>
            /// Returns true when fewer connectors are set than the measuring type needs. Example: a
            /// type that needs 2 with only con1ID &gt; 0 gives 2 &gt; 1, true. A type missing from
            /// MeasuringMappings.usedConnectorsMapping throws inside the try, and the method then returns false.
            /// </summary>
            public static bool _f393b_(MeasuringMappings.MeasuringKind type, long con1ID, long con2ID, long con3ID)
            {
                try
                {
                    var abc = MeasuringMappings.usedConnectorsMapping[type];
                    var num = 0;

                    if (con1ID > 0)
                    {
                        num++;
                    }

                    if (con2ID > 0)
                    {
                        num++;
                    }

                    if (con3ID > 0)
                    {
                        num++;
                    }

                    return abc > num;
                }
                catch
                {
                }

                return false;
            }

            /// <summary>
            /// Holds up to three connector ids, where any value of 0 or below means the slot is
            /// unused.
            /// </summary>
            public long[] _f393d_ = new long[3];
            public string[] _f393e_ = new string[3];

            /// <summary>
            /// Counts the slots holding a positive id. Example: {5, 0, 9} gives 2.
            /// </summary>
            public int _f393f_
            {
                get
                {
                    var num = 0;

                    try
                    {
                        if (_f393d_[0] > 0)
                        {
                            num++;
                        }

                        if (_f393d_[1] > 0)
                        {
                            num++;
                        }

                        if (_f393d_[2] > 0)
                        {
                            num++;
                        }
                    }
                    catch
                    {
                    }

                    return num;
                }
            }

            /// <summary>
            /// _f3939_ is checked before _f3938_. None matches neither, so it gives NA.
            /// </summary>
            public FTObject.Domain Domain
            {
                get
                {
                    if (_f3939_(_f3944_))
                        return FTObject.Domain.Electric;

                    if (_f3938_(_f3944_))
                        return FTObject.Domain.Fluid;

                    return FTObject.Domain.NA;
                }
            }

            public bool ShowUnit = true;

            /// <summary>
            /// Looks up each connector with a positive id in the circuit, in slot order. It returns
            /// true at the first connector whose domain equals the requested one. A request for
            /// Fluid also accepts Pneumatic and Hydraulic connectors.
            /// </summary>
            public bool _f3940_(FTCircuit circ, FTObject.Domain type)
            {
                try
                {
                    // Reading .domain on a null connector throws. The catch then makes the whole
                    // method return false, even if a later slot would have matched.
                    if (_f393d_[0] > 0)
                    {
                        var conn = circ._ff33_(_f393d_[0]);

                        if (conn.domain == type)
                            return true;

                        if (type == FTObject.Domain.Fluid && conn.domain == FTObject.Domain.Pneumatic)
                            return true;

                        if (type == FTObject.Domain.Fluid && conn.domain == FTObject.Domain.Hydraulic)
                            return true;
                    }

                    if (_f393d_[1] > 0)
                    {
                        var conn = circ._ff33_(_f393d_[1]);

                        if (conn.domain == type)
                            return true;

                        if (type == FTObject.Domain.Fluid && conn.domain == FTObject.Domain.Pneumatic)
                            return true;

                        if (type == FTObject.Domain.Fluid && conn.domain == FTObject.Domain.Hydraulic)
                            return true;
                    }

                    if (_f393d_[2] > 0)
                    {
                        var conn = circ._ff33_(_f393d_[2]);

                        if (conn.domain == type)
                            return true;

                        if (type == FTObject.Domain.Fluid && conn.domain == FTObject.Domain.Pneumatic)
                            return true;

                        if (type == FTObject.Domain.Fluid && conn.domain == FTObject.Domain.Hydraulic)
                            return true;
                    }
                }
                catch
                {
                }

                return false;
            }

            public bool _f3942_ = false;
            public bool _f3943_ = true;
            public bool _f3946_ = false;
            public bool _f3947_ = false;
            public bool _f3948_ = true;
            public double _f394a_ = 0.1;
            public FTUnitTime _f394b_ = FTUnitTime.Unit_s;

            /// <summary>
            /// Uses ContainsKey, so a kind missing from the table gives "" instead of throwing.
            /// </summary>
            public string _f3945_ => MeasuringMappings.MeasuringTypeString.ContainsKey(_f3944_) ? MeasuringMappings.MeasuringTypeString[_f3944_] : "";

            /// <summary>
            /// The number of connectors the kind needs, or 0 for a kind without an entry.
            /// </summary>
            public int _f3949_ => MeasuringMappings.usedConnectorsMapping.ContainsKey(_f3944_) ? MeasuringMappings.usedConnectorsMapping[_f3944_] : 0;

            public FTParameterReal param = new FTParameterReal("param", null, 0, 0, 0);

            /// <summary>
            /// Copies at most the first three ids from the argument. Extra entries are ignored, and
            /// a shorter array leaves the remaining slots at 0.
            /// </summary>
            public ComponentValues(long[] _f2d72_, FTObject.Domain type)
            {
                try
                {
                    if (_f2d72_ != null)
                    {
                        if (_f2d72_.Length > 0)
                        {
                            _f393d_[0] = _f2d72_[0];
                        }

                        if (_f2d72_.Length > 1)
                        {
                            _f393d_[1] = _f2d72_[1];
                        }

                        if (_f2d72_.Length > 2)
                        {
                            _f393d_[2] = _f2d72_[2];
                        }
                    }
                    else
                    {
                        _f393d_ = new long[3];
                    }
                }
                catch
                {
                }

                // Runs after the try block, so param is marked as a variable even if the id
                // copying fails.
                param.Kind = FTKB.FTClass.FTParameter.ParameterKind.Variable;
            }

            /// <summary>
            /// Gives the copy its own connector array and its own clone of param. _f393e_ and
            /// ErrorText are still the same references as in the source.
            /// </summary>
            public ComponentValues Clone()
            {
                var t = (ComponentValues)MemberwiseClone();

                // Reads exactly three elements, so this relies on _f393d_ still holding at least
                // three entries.
                t._f393d_ = new long[] { _f393d_[0], _f393d_[1], _f393d_[2] };

                if (param != null)
                {
                    t.param = (FTParameterReal)param.Clone();
                }

                return t;
            }
        }
    }
}
