/*
 * Serializes a tree of parameter groups to XML, loads a wrapped XML fragment as a circuit, and
 * rewrites binary file references inside XML text. XMLGroupInOut.writeXML walks the group tree
 * depth-first and writes one element per non-root group. Inside each group element it writes the
 * group's output parameters, their facets and, for OPEN/CLOSED switch slots, generated event
 * handlers, then the child groups. The two pruning methods rewrite the same parameter lists that
 * writeXML reads, so what they leave is what gets written. The two mapper classes each carry a
 * lookup table and rebuild a regex match from its "pre" and "bin" groups.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO.Compression;

namespace FTLib
{
    using FTCircuitComponent = FTComponentLibrary.FTCircuitComponent;

    public partial class XMLInOut
    {
        public delegate string AskForPasswordDelegate(XMLInOut xml, string filename);
        private partial class XMLGroupInOut
        {
            /// <summary>
            /// Emits this group and all groups below it into the writer's currently open element.
            /// Per-parameter details gathered during the parameter loop are held in locals and only
            /// turned into event handlers once every parameter has been seen.
            /// </summary>
            public void writeXML(XmlWriter output)
            {   // recursivly iterate the XML-tree, containing all groups and the parameters and write found XML-GROUPS and
                // XML-PARAMETERS 
                int n;
                // Floats are formatted with en-US number rules, so 0.5 is always written as "0.5"
                // whatever the machine's culture is.
                NumberFormatInfo nfi = (new CultureInfo("en-US", false)).NumberFormat;

                // The same test guards the WriteEndElement at the end of this method, so each
                // start element gets its matching end. Children of the root are still written by
                // the recursion below.
                bool valid = this.name != "root"; // the root group itself is not written, only its sub-groups
                if (valid)
                {   // the xml-root line requires slightly different wrapping
                    // Switch state shared across the parameter loop and read after it. domain maps
                    // OPEN/CLOSED to ordinals, and pictures maps "Active"/"Inactive" to picture
                    // names. ACTIVE_VALUE, switch_sound and touch_switch can therefore appear
                    // anywhere in the list relative to the switch parameter.
                    Dictionary<string, string> pictures = new Dictionary<string, string>();
                    Dictionary<string, int> domain = new Dictionary<string, int>();
                    string active_arrow_var_name = null;
                    bool user_switch = false;
                    bool switch_is_mode = false;
                    string SwitchSound = null;
                    string ActiveValue = null;
                    // we start to write the current XML group
                    output.WriteStartElement(XMLInOut._f45d9_);
                    // The group's name becomes the _f45cf_ attribute of the group element.
                    output.WriteAttributeString(XMLInOut._f45cf_, this.name);

                    // Both optional attributes are skipped when null or empty, so no empty
                    // attribute is written.
                    if ((this._f1cae_ != null) && (this._f1cae_.Length > 0))
                        output.WriteAttributeString(XMLInOut._f45e9_, this._f1cae_);
                    if ((this._f1f29_ != null) && (this._f1f29_.Length > 0))
                        output.WriteAttributeString(XMLInOut._f45da_, this._f1f29_);
                    // now we iterate over all parameters to find the possible outputs
                    foreach (FTCircuitComponent.FTCircuitComponentParameter p in _f49d8_)
                    {
                        // Only the "picture" parameter clears this flag, and it only takes effect
                        // in the STRING branch, where it adds sim-var="False".
                        bool sim_var = true;
                        // Companion parameters are never written on their own. _MIN and _MAX are
                        // read back as bounds of a FLOAT parameter, and a _RESET sibling only
                        // changes the element name of its base parameter.
                        if (p.name.EndsWith("_MIN") || p.name.EndsWith("_MAX") || p.name.EndsWith("_FEST") || p.name.EndsWith("_RESET"))
                            continue;   // special fields are not written directly

                        // The element name is chosen in steps, and later steps override earlier
                        // ones. Without MoName it stays "VAR". With MoName it starts as "output",
                        // then _f45db_ if listed in all_mo_params, _f45dc_ if listed in
                        // all_mo_const, and _f45e6_ if a sibling named name+"_RESET" exists.
                        String name = "VAR";
                        if (p.getValue("MoName") != null)
                        {
                            name = "output";
                            // Example: a parameter X that has MoName, is listed in all_mo_const
                            // and has a sibling X_RESET ends up named _f45e6_, because the _RESET
                            // check runs last.
                            FTCircuitComponent.FTCircuitComponentParameter tmp_p = getParameter("all_mo_params");
                            if (tmp_p != null)
                            {
                                foreach (String val in tmp_p.values)
                                {
                                    if (val == p.name)
                                    {
                                        name = XMLInOut._f45db_;
                                        break;
                                    }
                                }
                            }
                            tmp_p = getParameter("all_mo_const");
                            if (tmp_p != null)
                            {
                                foreach (String val in tmp_p.values)
                                {
                                    if (val == p.name)
                                    {
                                        name = XMLInOut._f45dc_;
                                        break;
                                    }
                                }
                            }
                            // Linear scan of this group's parameters for the _RESET companion; the
                            // first hit is enough.
                            foreach (FTCircuitComponent.FTCircuitComponentParameter tmp_p2 in _f49d8_)
                                if (tmp_p2.name == (p.name + "_RESET"))
                                {
                                    name = XMLInOut._f45e6_;
                                    break;
                                }
                        }
                        // some parameters are modified by a "VALUECLASS" parameter, that is written separatly in the circuitdef-file
                        String valueClass = p.getValue("VALUECLASS");
                        // Clearing valueClass here also keeps PRESSURE out of the _f45e6_ override
                        // below, leaves out its _f45f3_ attribute, and stops it from taking part
                        // in OPEN/CLOSED switch detection.
                        if (p.name == "PRESSURE")
                        { // not sure why, but we really need that special threatement to get it to run
                            valueClass = null;
                        }
                        // Any non-null VALUECLASS, even an empty one, forces _f45e6_ regardless of
                        // the MoName-based choice above.
                        if (valueClass != null)
                        {
                            name = XMLInOut._f45e6_;  // attributes (like pressure)
                        }
                        // The two mapping parameters are written here whether or not isOutput()
                        // holds, and never as a normal parameter element.
                        if (p.name == "MoGateMapping")
                        {   // we need a special treatment for MO-gates
                            // Writes one _f456f_ element per value, using a 1-based index, so
                            // values ["g1","g2"] give _f45e9_ "1" and "2". Each value must be a
                            // string because of the cast.
                            for (int i = 0; i < p.values.Count; i++)
                            {
                                output.WriteStartElement(XMLInOut._f456f_);
                                output.WriteAttributeString(XMLInOut._f45cf_, (string)p.values[i]);
                                output.WriteAttributeString(XMLInOut._f45e9_, string.Format("{0:D}", (i + 1)));
                                output.WriteAttributeString(XMLInOut._f45f4_, "-1");
                                output.WriteAttributeString("compat-outputs", "-1");
                                output.WriteEndElement();
                            }
                        }
                        else if (p.name == "MoLabelMapping")
                        {   // we need a special treatment for MO-labels
                            for (int i = 0; i < p.values.Count; i++)
                            {
                                output.WriteStartElement(XMLInOut._f456f_);
                                output.WriteAttributeString(XMLInOut._f45cf_, (string)p.values[i]);
                                output.WriteAttributeString(XMLInOut._f45e9_, string.Format("{0:D}", (i + 1)));
                                // With label_type 3 this attribute is "3-label"; every label
                                // element gets the same label_type.
                                output.WriteAttributeString(XMLInOut._f45f4_, string.Format("{0:D}-label", getIntValue("label_type")));
                                // compat-outputs is a space-separated list of the label_comp
                                // values. For example, a counter of 3 with values 4, 7 and 9 gives
                                // "4 7 9". With a counter of 0 or less the attribute is left out.
                                int n1 = getCounter("label_comp");
                                if (n1 > 0)
                                {
                                    System.Text.StringBuilder sb = new System.Text.StringBuilder(n1 * 20);
                                    for (int i2 = 0; i2 < n1; i2++)
                                    {
                                        sb.AppendFormat("{0:D}", getIntValue("label_comp", i2));
                                        if (i2 < (n1 - 1))
                                            sb.Append(" ");
                                    }
                                    output.WriteAttributeString("compat-outputs", sb.ToString());
                                }
                                output.WriteEndElement();
                            }
                        }
                        else
                        {   // all other stuff as parameter or output
                            // Only output parameters reach the writer here. Any other parameter
                            // that is not one of the two mappings produces no XML at all.
                            if (p.isOutput())
                            {
                                String moname = p.getValue("MoName");
                                // The picture parameter is always written under _f45db_ with its
                                // own name as the _f45cf_ attribute, even when it has no MoName.
                                if (p.name == "picture")
                                {
                                    name = XMLInOut._f45db_;
                                    sim_var = false;
                                    moname = p.name;
                                }
                                // The element name is fixed at this point, so the choices above
                                // must all be settled before this call.
                                output.WriteStartElement(name);
                                if (moname == null)
                                {
                                    name = "VAR";
                                }
                                // Without a MoName the element carries no _f45cf_ attribute, only
                                // the parameter name in _f45ee_.
                                if (moname != null)
                                {
                                    output.WriteAttributeString(XMLInOut._f45cf_, moname);
                                }
                                output.WriteAttributeString(XMLInOut._f45ee_, p.name);
                                switch (p.type)
                                {
                                    case FTCircuitComponent.FTCircuitComponentParameter.ValueType.INT:
                                        output.WriteAttributeString(XMLInOut._f4576_, "Integer");
                                        output.WriteAttributeString(XMLInOut._f45e0_, p.int_value.ToString());
                                        break;
                                    case FTCircuitComponent.FTCircuitComponentParameter.ValueType.FLOAT:
                                        output.WriteAttributeString(XMLInOut._f4576_, "Real");
                                        // Written with "G" under en-US, for example 1234.5 becomes
                                        // "1234.5".
                                        output.WriteAttributeString(XMLInOut._f45e0_, String.Format(nfi, "{0:G}", p.float_value));
                                        // The first sibling named name+"_MIN" supplies _f45e3_ and
                                        // the first named name+"_MAX" supplies _f45e4_. Either
                                        // attribute is left out when no such sibling exists.
                                        foreach (FTCircuitComponent.FTCircuitComponentParameter val in _f49d8_)
                                        {
                                            if (val.name == (p.name + "_MIN"))
                                            {
                                                output.WriteAttributeString(XMLInOut._f45e3_, String.Format(nfi, "{0:G}", val.float_value));
                                                break;
                                            }
                                        }
                                        foreach (FTCircuitComponent.FTCircuitComponentParameter val in _f49d8_)
                                        {
                                            if (val.name == (p.name + "_MAX"))
                                            {
                                                output.WriteAttributeString(XMLInOut._f45e4_, String.Format(nfi, "{0:G}", val.float_value));
                                                break;
                                            }
                                        }
                                        break;
                                    case FTCircuitComponent.FTCircuitComponentParameter.ValueType.BOOLEAN:
                                        output.WriteAttributeString(XMLInOut._f4576_, "Boolean");
                                        // bool.ToString() writes "True" or "False" with a capital
                                        // letter.
                                        output.WriteAttributeString(XMLInOut._f45e0_, p.boolean_value.ToString());
                                        // touch_switch chooses the handler shape after the loop:
                                        // true gives a MouseDown/MouseUp pair, false gives a
                                        // single MouseDown that toggles with an else branch.
                                        if (p.name == "touch_switch")
                                        {
                                            switch_is_mode = p.boolean_value;
                                        }
                                        break;
                                    case FTCircuitComponent.FTCircuitComponentParameter.ValueType.STRING:
                                        {
                                            // Values are joined with commas, so ["a","b"] becomes
                                            // "a,b", and an empty list gives an empty value.
                                            System.Text.StringBuilder sb = new System.Text.StringBuilder(p.values.Count * 20);
                                            for (int i2 = 0; i2 < p.values.Count; i2++)
                                            {
                                                sb.Append((string)p.values[i2]);
                                                if (i2 < (p.values.Count - 1))
                                                    sb.Append(",");
                                            }
                                            // The joined text is kept before any OPEN/CLOSED
                                            // rewrite below, so ActiveValue holds the raw name
                                            // that is later looked up in domain.
                                            if (p.name == "ACTIVE_VALUE")
                                            {
                                                ActiveValue = sb.ToString();
                                            }
                                            if (p.name == "switch_sound")
                                            {
                                                SwitchSound = sb.ToString();
                                            }
                                            // switchmode is true only when this parameter is named
                                            // by a SWITCH_SLOT sibling and its VALUECLASS has
                                            // exactly two tokens, each OPEN or CLOSED.
                                            bool switchmode = false;
                                            String reset = p.getValue("RESET");
                                            System.Text.StringBuilder switch_doamin = new System.Text.StringBuilder();
                                            foreach (FTCircuitComponent.FTCircuitComponentParameter p2 in _f49d8_)
                                            {
                                                String[] vals;
                                                // The first value of every parameter named
                                                // SWITCH_SLOT is read, so such parameters need at
                                                // least one value.
                                                if (p2.name == "SWITCH_SLOT"
                                                    && (string)p2.values[0] == p.name)
                                                {
                                                    // The switch variable is the MoName of this
                                                    // parameter and may be null. In that case no
                                                    // handlers are written after the loop.
                                                    active_arrow_var_name = moname;
                                                    user_switch = p2.trueOrYes("USER_SWITCH");

                                                    if (valueClass != null && ((valueClass.Length > 0)))
                                                    {
                                                        // Tokens are split on spaces with empties dropped,
                                                        // so "OPEN  CLOSED" still yields two tokens.
                                                        vals = valueClass.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                                        if (vals.Length == 2)
                                                        {
                                                            switchmode = true;
                                                            // A token other than OPEN or CLOSED clears
                                                            // switchmode, but the other token is still
                                                            // processed. For example, "OPEN HALF" adds OPEN to
                                                            // domain while the type stays "String".
                                                            foreach (String val in vals) // we expect OPEN / CLOSED
                                                            {
                                                                if ((val != "OPEN") && (val != "CLOSED"))
                                                                {
                                                                    switchmode = false;
                                                                    continue;
                                                                }
                                                                int ordinal = val == "OPEN" ? 0 : 1;  // by default, we assume OPEN = 0, CLOSED = 1
                                                                // A facet whose first value is the token text and
                                                                // whose name parses as an integer overrides the
                                                                // default ordinal. For example, a facet named "1"
                                                                // with value "OPEN" makes OPEN map to 1, and so to
                                                                // "Active".
                                                                foreach (FTCircuitComponent.FTCircuitComponentParameter.Facet p3 in p.facets)
                                                                {   // if we find something that has the expected dimension
                                                                    if ((p3.values[0] is String) && ((string)p3.values[0] == val)
                                                                        && Int32.TryParse(p3.name, out n))
                                                                    {   // we change the default ordinal value by this value
                                                                        ordinal = n;
                                                                        break;
                                                                    }
                                                                }
                                                                // Only ordinal 0 maps to "Inactive"; every other
                                                                // integer, including negative ones, maps to
                                                                // "Active".
                                                                string domain_key = (ordinal == 0) ? "Inactive" : "Active";
                                                                // Dictionary.Add throws on a repeated key. That
                                                                // happens with "OPEN OPEN", or when a second switch
                                                                // parameter in the same group adds the same token to
                                                                // the shared dictionary.
                                                                domain.Add(val, ordinal);
                                                                // Built up as "OPEN:0 CLOSED:1 " and trimmed before
                                                                // writing.
                                                                switch_doamin.Append(val + ":" + ordinal.ToString() + " ");
                                                                // we also need to change the current value to the correct name of the switch
                                                                if (sb.ToString() == val)
                                                                    sb = new System.Text.StringBuilder(domain_key);
                                                                // as well as the reset, if any
                                                                if (reset == val)
                                                                    reset = domain_key;
                                                                // finally add the picture if any
                                                                string picture = p.getValue("PICTURE_" + val);
                                                                // PICTURE_OPEN and PICTURE_CLOSED are stored under
                                                                // "Inactive" or "Active" according to the resolved
                                                                // ordinal, not the token name.
                                                                if (!string.IsNullOrEmpty(picture))
                                                                {
                                                                    pictures[domain_key] = picture;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Only the first SWITCH_SLOT that names this
                                                    // parameter is used.
                                                    break;
                                                }
                                            }
                                            // "Mode" marks a parameter whose value has been mapped
                                            // onto Inactive/Active.
                                            output.WriteAttributeString(XMLInOut._f4576_, switchmode ? "Mode" : "String");
                                            output.WriteAttributeString(XMLInOut._f45e0_, sb.ToString());
                                            if (valueClass != null)
                                            {
                                                output.WriteAttributeString(XMLInOut._f45f3_, valueClass);
                                            }
                                            if (switchmode)
                                            {
                                                // The reset attribute is only written for Mode
                                                // parameters, and only after being renamed like the
                                                // value.
                                                if (!string.IsNullOrEmpty(reset))
                                                {
                                                    output.WriteAttributeString(XMLInOut._f455f_, reset);
                                                }
                                                // The trailing space is removed, so the example
                                                // above gives fs4-domain="OPEN:0 CLOSED:1".
                                                String fs4_domain = switch_doamin.ToString().TrimEnd(" ".ToCharArray());
                                                output.WriteAttributeString("fs4-domain", fs4_domain);
                                            }
                                            // Only the picture parameter reaches this line with
                                            // sim_var false, so only a STRING-typed picture gets
                                            // sim-var="False".
                                            if (!sim_var)
                                            {
                                                output.WriteAttributeString("sim-var", false.ToString());
                                            }
                                        }
                                        break;
                                    // Symbols are joined with commas like strings, but with no
                                    // VALUECLASS, switch or reset handling.
                                    case FTCircuitComponent.FTCircuitComponentParameter.ValueType.SYMBOL:
                                        {
                                            output.WriteAttributeString(XMLInOut._f4576_, "Symbol");
                                            System.Text.StringBuilder sb = new System.Text.StringBuilder(p.values.Count * 20);
                                            for (int i2 = 0; i2 < p.values.Count; i2++)
                                            {
                                                sb.Append((string)p.values[i2]);
                                                if (i2 < (p.values.Count - 1))
                                                    sb.Append(",");
                                            }
                                            output.WriteAttributeString(XMLInOut._f45e0_, sb.ToString());
                                        }
                                        break;
                                }
                                output.WriteEndElement();
                                // Facets are written after the parameter element is closed, as
                                // sibling "facet" elements linked back to it through the slot
                                // attribute.
                                if (p.facets != null)
                                {
                                    foreach (FTCircuitComponent.FTCircuitComponentParameter.Facet sf in p.facets)
                                    {
                                        output.WriteStartElement("facet");
                                        output.WriteAttributeString(XMLInOut._f45ee_, sf.name);
                                        output.WriteAttributeString("slot", p.name);
                                        switch (sf.type)
                                        {
                                            case FTCircuitComponent.FTCircuitComponentParameter.ValueType.INT:
                                                output.WriteAttributeString(XMLInOut._f4576_, "Integer");
                                                output.WriteAttributeString(XMLInOut._f45e0_, sf.int_value.ToString());
                                                break;
                                            case FTCircuitComponent.FTCircuitComponentParameter.ValueType.FLOAT:
                                                output.WriteAttributeString(XMLInOut._f4576_, "Real");
                                                output.WriteAttributeString(XMLInOut._f45e0_, String.Format(nfi, "{0:G}", sf.float_value));
                                                break;
                                            case FTCircuitComponent.FTCircuitComponentParameter.ValueType.BOOLEAN:
                                                output.WriteAttributeString(XMLInOut._f4576_, "Boolean");
                                                output.WriteAttributeString(XMLInOut._f45e0_, sf.boolean_value.ToString());
                                                break;
                                            case FTCircuitComponent.FTCircuitComponentParameter.ValueType.STRING:
                                                {
                                                    output.WriteAttributeString(XMLInOut._f4576_, "String");
                                                    System.Text.StringBuilder sb = new System.Text.StringBuilder(sf.values.Count * 20);
                                                    for (int i2 = 0; i2 < sf.values.Count; i2++)
                                                    {
                                                        sb.Append((string)sf.values[i2]);
                                                        if (i2 < (sf.values.Count - 1))
                                                            sb.Append(",");
                                                    }
                                                    output.WriteAttributeString(XMLInOut._f45e0_, sb.ToString());
                                                    // STRING facets repeat the owning parameter's
                                                    // VALUECLASS, which is null for PRESSURE because of
                                                    // the reset above.
                                                    if (valueClass != null)
                                                    {
                                                        output.WriteAttributeString(XMLInOut._f45f3_, valueClass);
                                                    }
                                                }
                                                break;
                                            case FTCircuitComponent.FTCircuitComponentParameter.ValueType.SYMBOL:
                                                {
                                                    output.WriteAttributeString(XMLInOut._f4576_, "Symbol");
                                                    System.Text.StringBuilder sb = new System.Text.StringBuilder(sf.values.Count * 20);
                                                    for (int i2 = 0; i2 < sf.values.Count; i2++)
                                                    {
                                                        sb.Append((string)sf.values[i2]);
                                                        if (i2 < (sf.values.Count - 1))
                                                            sb.Append(",");
                                                    }
                                                    output.WriteAttributeString(XMLInOut._f45e0_, sb.ToString());
                                                }
                                                break;
                                        }
                                        output.WriteEndElement();
                                    }
                                }
                            }
                        }
                    }
                    // Handlers are only generated when a switch slot was found with a MoName and
                    // at least one OPEN/CLOSED token reached domain. At most one switch variable
                    // per group is handled, namely the last one assigned.
                    if ((active_arrow_var_name != null) && (domain.Count > 0))
                    {
                        // Each handler is written as an "if" holding an "equal" test, followed by
                        // sibling "then" and optional "else" elements. All of these sit inside one
                        // eventhandler element.
                        if (user_switch)
                        {   // add handlers to mimic mouse switching of user facing switches

                            // On MouseDown, an Inactive switch is set to Active. The "Active"
                            // picture, the active-arrow flag and the sound are attached only when
                            // known.
                            output.WriteStartElement("eventhandler");
                            output.WriteAttributeString(XMLInOut._f4576_, "MouseDown");
                            output.WriteStartElement("if");
                            output.WriteStartElement("equal");
                            output.WriteAttributeString("var", active_arrow_var_name);
                            output.WriteAttributeString("value", "Inactive");
                            output.WriteEndElement(); // equal
                            output.WriteEndElement(); // if
                            output.WriteStartElement("then");
                            output.WriteStartElement("action");
                            output.WriteAttributeString("var", active_arrow_var_name);
                            output.WriteAttributeString("value", "Active");
                            output.WriteEndElement(); // action

                            if (pictures.ContainsKey("Active"))
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", "picture");
                                output.WriteAttributeString("value", pictures["Active"]);
                                output.WriteEndElement(); // action                        
                            }

                            // active-arrow is true when ACTIVE_VALUE names the token with ordinal
                            // 1. For example, with ACTIVE_VALUE "CLOSED" and default ordinals, the
                            // then branch writes "True" and the else branch writes "False".
                            if ((ActiveValue != null) && (domain.ContainsKey(ActiveValue)))
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", "active-arrow");
                                output.WriteAttributeString("value", (domain[ActiveValue] == 1).ToString());
                                output.WriteEndElement(); // action                        
                            }

                            if (SwitchSound != null)
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("play-sound", SwitchSound);
                                output.WriteEndElement(); // action                        
                            }

                            output.WriteEndElement(); // then
                            // Without touch_switch, MouseDown toggles: the else branch returns any
                            // non-Inactive value to Inactive.
                            if (!switch_is_mode)
                            {
                                output.WriteStartElement("else");
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", active_arrow_var_name);
                                output.WriteAttributeString("value", "Inactive");
                                output.WriteEndElement(); // action
                                if (pictures.ContainsKey("Inactive"))
                                {
                                    output.WriteStartElement("action");
                                    output.WriteAttributeString("var", "picture");
                                    output.WriteAttributeString("value", pictures["Inactive"]);
                                    output.WriteEndElement(); // action                        
                                }

                                if ((ActiveValue != null) && (domain.ContainsKey(ActiveValue)))
                                {
                                    output.WriteStartElement("action");
                                    output.WriteAttributeString("var", "active-arrow");
                                    output.WriteAttributeString("value", (domain[ActiveValue] == 0).ToString());
                                    output.WriteEndElement(); // action                        
                                }

                                if (SwitchSound != null)
                                {
                                    output.WriteStartElement("action");
                                    output.WriteAttributeString("play-sound", SwitchSound);
                                    output.WriteEndElement(); // action                        
                                }

                                output.WriteEndElement(); // else
                            }
                            output.WriteEndElement(); // eventhandler

                            // With touch_switch, MouseDown only activates the switch, and this
                            // MouseUp handler sets it back from Active to Inactive.
                            if (switch_is_mode)
                            {
                                output.WriteStartElement("eventhandler");
                                output.WriteAttributeString(XMLInOut._f4576_, "MouseUp");
                                output.WriteStartElement("if");
                                output.WriteStartElement("equal");
                                output.WriteAttributeString("var", active_arrow_var_name);
                                output.WriteAttributeString("value", "Active");
                                output.WriteEndElement(); // equal
                                output.WriteEndElement(); // if
                                output.WriteStartElement("then");
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", active_arrow_var_name);
                                output.WriteAttributeString("value", "Inactive");
                                output.WriteEndElement(); // action
                                if (pictures.ContainsKey("Inactive"))
                                {
                                    output.WriteStartElement("action");
                                    output.WriteAttributeString("var", "picture");
                                    output.WriteAttributeString("value", pictures["Inactive"]);
                                    output.WriteEndElement(); // action                        
                                }

                                if ((ActiveValue != null) && (domain.ContainsKey(ActiveValue)))
                                {
                                    output.WriteStartElement("action");
                                    output.WriteAttributeString("var", "active-arrow");
                                    output.WriteAttributeString("value", (domain[ActiveValue] == 0).ToString());
                                    output.WriteEndElement(); // action                        
                                }

                                if (SwitchSound != null)
                                {
                                    output.WriteStartElement("action");
                                    output.WriteAttributeString("play-sound", SwitchSound);
                                    output.WriteEndElement(); // action                        
                                }

                                output.WriteEndElement(); // then

                                output.WriteEndElement(); // eventhandler

                            }

                        }

                        // Applies when the switch parameter's MoName is exactly "mode",
                        // independently of user_switch, so both handler kinds can be emitted.
                        if (active_arrow_var_name == "mode")
                        {   // add handlers that follow changes of the mode value

                            output.WriteStartElement("eventhandler");
                            output.WriteAttributeString(XMLInOut._f4576_, "ValueChanged");
                            output.WriteStartElement("if");
                            output.WriteStartElement("equal");
                            output.WriteAttributeString("var", active_arrow_var_name);
                            output.WriteAttributeString("value", "Inactive");
                            output.WriteEndElement(); // equal
                            output.WriteEndElement(); // if
                            output.WriteStartElement("then");

                            // The picture actions in this handler are written only when both
                            // pictures exist.
                            if (pictures.ContainsKey("Inactive") && pictures.ContainsKey("Active"))
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", "picture");
                                output.WriteAttributeString("value", pictures["Inactive"]);
                                output.WriteEndElement(); // action                        
                            }

                            // The active-arrow values are the inverse of those in the then branch:
                            // false for Inactive when ACTIVE_VALUE has ordinal 1.
                            if ((ActiveValue != null) && (domain.ContainsKey(ActiveValue)))
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", "active-arrow");
                                output.WriteAttributeString("value", (domain[ActiveValue] == 0).ToString());
                                output.WriteEndElement(); // action                        
                            }

                            if (SwitchSound != null)
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("play-sound", SwitchSound);
                                output.WriteEndElement(); // action                        
                            }

                            output.WriteEndElement(); // then
                            output.WriteStartElement("else");

                            if (pictures.ContainsKey("Active") && pictures.ContainsKey("Inactive"))
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", "picture");
                                output.WriteAttributeString("value", pictures["Active"]);
                                output.WriteEndElement(); // action                        
                            }

                            if ((ActiveValue != null) && (domain.ContainsKey(ActiveValue)))
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("var", "active-arrow");
                                output.WriteAttributeString("value", (domain[ActiveValue] == 1).ToString());
                                output.WriteEndElement(); // action                        
                            }

                            if (SwitchSound != null)
                            {
                                output.WriteStartElement("action");
                                output.WriteAttributeString("play-sound", SwitchSound);
                                output.WriteEndElement(); // action                        
                            }

                            output.WriteEndElement(); // else

                            output.WriteEndElement(); // eventhandler
                        }

                    }

                }

                // Children are written after this group's own content and before its end element,
                // so sub-groups nest inside their parent in the XML.
                if (_f497f_.Count > 0)
                {
                    foreach (XMLGroupInOut g in _f497f_)
                    {
                        g.writeXML(output);
                    }

                }
                // Closes the group element opened at the start; the root never opened one.
                if (this.name != "root")
                {
                    output.WriteEndElement(); // we need to close the parameter
                }
            }

            /// <summary>
            /// Works bottom-up. Each sub-group first processes its own children, then every
            /// parameter name shared by all direct sub-groups is added to this group's list.
            /// </summary>
            public void removeCommonParametersFromSubgroups()
            {
                // This method copies all parameters that appear in all sub-groups to the current group
                if (_f497f_.Count > 0)
                {
                    // Recursing first means a name already lifted into every child can then be
                    // lifted again into this group.
                    foreach (XMLGroupInOut g in _f497f_)
                    {
                        g.removeCommonParametersFromSubgroups();
                    }
                    List<FTCircuitComponent.FTCircuitComponentParameter> common = new List<FTCircuitComponent.FTCircuitComponentParameter>();
                    Dictionary<String, int> matching_values = new Dictionary<string, int>();

                    // find out what all values are possible in sub-groups
                    foreach (XMLGroupInOut g in _f497f_)
                    {
                        foreach (FTCircuitComponent.FTCircuitComponentParameter sub_parameter in g._f49d8_)
                        {
                            if (!matching_values.ContainsKey(sub_parameter.name))
                            {
                                matching_values.Add(sub_parameter.name, 1);
                            }
                            else
                            {
                                matching_values[sub_parameter.name] = matching_values[sub_parameter.name] + 1;
                            }
                        }
                    }
                    // now add all the parameters to the upper level, that are common to all sub-classes
                    foreach (XMLGroupInOut g in _f497f_)
                    {
                        foreach (FTCircuitComponent.FTCircuitComponentParameter sub_parameter in g._f49d8_)
                        {
                            // With 3 sub-groups a name qualifies at a count of 3. For example, a
                            // name present once in each of the three qualifies, and so does one
                            // present twice in one group and once in another.
                            if (matching_values[sub_parameter.name] == _f497f_.Count)
                            {
                                // Names already in this group are left as they are, so an existing
                                // parent parameter wins.
                                bool exists_already = false;
                                foreach (FTCircuitComponent.FTCircuitComponentParameter p in this._f49d8_)
                                {
                                    if (p.name == sub_parameter.name)
                                    {
                                        exists_already = true;
                                        break;
                                    }
                                }
                                if (!exists_already)
                                {
                                    // The added entry is the one from the first sub-group, in list
                                    // order, that holds the name. The sub-groups' own lists are
                                    // only read here.
                                    this._f49d8_.Add(sub_parameter);
                                }
                            }
                        }
                    }
                    List<FTCircuitComponent.FTCircuitComponentParameter> after_removal = new List<FTCircuitComponent.FTCircuitComponentParameter>();
                    foreach (FTCircuitComponent.FTCircuitComponentParameter p in this._f49d8_)
                    {
                        if (!common.Contains(p))
                        {
                            after_removal.Add(p);
                        }
                    }
                    this._f49d8_ = after_removal;
                }
            }

            /// <summary>
            /// Removes, bottom-up through the tree, every parameter whose name is in _f4980_ or
            /// starts with "con_descr".
            /// </summary>
            public void removeParametersThatCanBeCalculated()
            {
                // This method removes all ignored parameters and connection descriptions
                if (_f497f_.Count > 0)
                {
                    foreach (XMLGroupInOut g in _f497f_)
                    {
                        g.removeParametersThatCanBeCalculated();
                    }
                }
                // then remove them in the current group
                bool found_el;
                // Removing from a List inside its foreach would make the enumerator throw, so each
                // removal breaks out and the scan restarts from the beginning. found_el stays true
                // only after a full pass with nothing removed.
                do
                {
                    found_el = true; // do it at least once
                    foreach (FTCircuitComponent.FTCircuitComponentParameter p in this._f49d8_)
                    {
                        if (_f4980_.Contains(p.name) || (p.name.StartsWith("con_descr")))
                        {
                            this._f49d8_.Remove(p);
                            found_el = false; // repeat, as the list has changed
                            break; // break out of the foreach
                        }
                    }
                } while (!found_el);
            }
        }

        public delegate System.Drawing.Bitmap GetBitmapFromFileDelegate(string filename, int w, int h, BackgroundWorker worker);
        public delegate string ShowValidationMessagesDelegate(XMLInOut xml, string filename);

        /// <summary>
        /// Wraps a fragment in a fluidtools2 root element, imports it through a fresh XMLInOut, and
        /// returns the new circuit carrying tmp_circ's identity. The body has no await, so it runs
        /// synchronously and returns a completed task.
        /// </summary>
        public async Task<FTCircuit> LoadGLVAsync(FTKB patch, string filename, FTCircuit tmp_circ, string text)
        {
            // The fragment has no root of its own. The XML declaration and the fluidtools2 root
            // with creator="FluidDraw" are added around it, so text must be element content that
            // fits inside that root.
            text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<fluidtools2 creator=\"FluidDraw\">" + text + "</fluidtools2>\n";
            // The text is encoded as UTF-8, matching the encoding named in the declaration.
            MemoryStream content = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
            XMLInOut x = new XMLInOut(patch);

            x.input = XmlReader.Create(content);
            // filename is only passed to the import; the result's file_name is overwritten from
            // tmp_circ on the next line.
            FTCircuit tmp_circ2 = x.Import_FT2(null, filename, null, false, null);
            // The file name, template, component API version and ID are copied so the imported
            // circuit can stand in for tmp_circ.
            tmp_circ2.file_name = tmp_circ.file_name;
            tmp_circ2.template = tmp_circ.template;
            tmp_circ2._container._component_APIVersion = tmp_circ._container._component_APIVersion;
            tmp_circ2.ID = tmp_circ.ID;

            // tmp_circ keeps its other fields, but its component list is cleared after its
            // identity has been copied.
            tmp_circ.Components = null;
            // The reader is closed only after the import, since Import_FT2 reads through x.input.
            x.input.Close();
            return tmp_circ2;
        }

        /// <summary>
        /// Match evaluator for Regex.Replace; the pattern must define groups named "pre" and "bin".
        /// bin_names has to be assigned before use.
        /// </summary>
        private sealed class BinaryNameMapper
        {
            public Dictionary<string, string> bin_names;

            internal string ReplaceBinaryName(Match m)
            {
                string binName = m.Groups["bin"].Value;
                if (bin_names.ContainsKey(binName))
                {
                    // The match becomes the pre text, then the mapped name, then a closing double
                    // quote, so any other matched text is dropped. For example, pre 'src="' with
                    // bin "a.png" mapped to "b.png" gives 'src="b.png"'.
                    return m.Groups["pre"].Value + bin_names[binName] + "\"";
                }
                // An unmapped name is kept as it is but still rebuilt as pre + name + quote.
                return m.Groups["pre"].Value + binName + "\"";
            }
        }

        /// <summary>
        /// Same rebuilding as BinaryNameMapper, but it swaps a known name for _f4680_ followed by
        /// an integer reference from bin_ref.
        /// </summary>
        private sealed class BinaryRefMapper
        {
            public Dictionary<string, int> bin_ref;

            internal string ReplaceBinaryRef(Match m)
            {
                string binName = m.Groups["bin"].Value;
                if (bin_ref.ContainsKey(binName))
                {
                    // For example, bin_ref["a.png"] = 3 turns the match into pre + _f4680_ + "3" +
                    // a closing quote.
                    return m.Groups["pre"].Value + XMLInOut._f4680_
                        + bin_ref[binName].ToString() + "\"";
                }
                return m.Groups["pre"].Value + binName + "\"";
            }
        }
    }
}
