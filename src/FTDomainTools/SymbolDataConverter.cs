/*
 * Converts up to four XML inputs into one "fluidtools" XML document: symbol data, unplaced-symbol
 * requirements, a contact image map and rules. The stream overload parses each stream, hands the
 * elements to the XElement overload and writes the result back into a new stream. The XElement
 * overload reads the rules first, because symbol records name a rule code that must resolve
 * against them. It then writes the symbol-specification section, which is always present, and the
 * unplaced-symbols and contact-image-map sections, each only when its input was given. Any
 * exception, or an unplaced record without both names, gives null instead of a document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static FTDomainTools.SymbolDataConverter;

namespace FTDomainTools
{
    public class SymbolDataConverter
    {
        /// <summary>
        /// Value pair holding a symbol string and a column string, both set by the constructor.
        /// </summary>
        public struct SymbolColumn
        {
            public string symbol;
            public string column;
            public SymbolColumn(string symbol, string column)
            {
                this.symbol = symbol;
                this.column = column;
            }
        }

        /// <summary>
        /// One required-symbol entry of an unplaced symbol; connector, quantity and dialogColumn
        /// hold "" when the record had no such field.
        /// </summary>
        private class RequiredSymbol
        {
            public string name;
            public string connector;
            public string quantity;
            public string dialogColumn;
            public RequiredSymbol(string n, string c, string q, string dc)
            {
                name = n;
                connector = c;
                quantity = q;
                dialogColumn = dc;
            }
        }

        /// <summary>
        /// One contact symbol under a contact type. The type field holds the contact_symbol_ value,
        /// not the contact type, and order is the sort key, always zero or more as stored by
        /// BuildDomainXml.
        /// </summary>
        private class ContactSymbol
        {
            public string type;
            public string pin1;
            public string pin2;
            public string pin3;
            public int order;
            public ContactSymbol(string type, string pin1, string pin2, string pin3, int order)
            {
                this.type = type;
                this.pin1 = pin1;
                this.pin2 = pin2;
                this.pin3 = pin3;
                this.order = order;
            }
        }

        /// <summary>
        /// Stream entry point: each non-null stream is parsed from its current position, and the
        /// result is returned as a fresh stream.
        /// </summary>
        public static MemoryStream BuildDomainXml(MemoryStream X_FDDATA, MemoryStream X_UNPLACED_SYMBOLS, MemoryStream X_CONTACT_IMAGE_MAP, MemoryStream X_FDRULES)
        {
            try
            {
                // A null stream becomes a null element, which the XElement overload treats as an
                // absent input.
                XElement fdData = X_FDDATA == null ? null : XElement.Load(X_FDDATA);
                XElement unplacedSymbols = X_UNPLACED_SYMBOLS == null ? null : XElement.Load(X_UNPLACED_SYMBOLS);
                XElement contactImageMap = X_CONTACT_IMAGE_MAP == null ? null : XElement.Load(X_CONTACT_IMAGE_MAP);
                XElement fdRules = X_FDRULES == null ? null : XElement.Load(X_FDRULES);

                // Returns null when an unplaced record is incomplete or when conversion threw; in
                // both cases no stream is built.
                XElement x = BuildDomainXml(fdData, unplacedSymbols, contactImageMap, fdRules);
                if(x != null)
                {
                    MemoryStream ms = new MemoryStream();
                    x.Save(ms);
                    // Rewinds so the caller reads from the start; left at the end after Save, a
                    // read would return nothing.
                    ms.Position = 0;
                    return ms;
                }
            }
            catch
            {
            }
            // Also reached when Load or Save throws, for example on malformed XML, because the
            // empty catch swallows the exception.
            return null;
        }

        /// <summary>
        /// Builds the output in a fixed order: rules into ruleMap, then symbols (which look codes
        /// up in ruleMap), then unplaced requirements, then contacts.
        /// </summary>
        public static XElement BuildDomainXml(XElement X_FDDATA, XElement X_UNPLACED_SYMBOLS, XElement X_CONTACT_IMAGE_MAP, XElement X_FDRULES)
        {
            XElement rootElm = null;
            try
            {
                Dictionary<string, string> compTypesAsNameSpace = new Dictionary<string, string>();
                Dictionary<string, List<RequiredSymbol>> unplacedSymbolMap = new Dictionary<string, List<RequiredSymbol>>();
                Dictionary<string, string> ruleMap = new Dictionary<string, string>();

                if (X_FDRULES != null)
                {
                    // Each child of the rules root is one record whose children are fields.
                    // Pairing depends on field order: a rule_ field sets the code, and the next
                    // function_ field in the same record uses it.
                    foreach (XElement ruleElm in X_FDRULES.Elements())
                    {
                        string code = "";
                        foreach (XElement ruleProp in ruleElm.Elements())
                        {
                            string key = ruleProp.Name.ToString();
                            string value = ruleProp.Value.ToString();
                            // Blank or whitespace-only fields are ignored, so they neither set nor
                            // clear the pending code.
                            if (string.IsNullOrWhiteSpace(value)) continue;
                            if (key == "rule_")
                            {
                                code = value;
                            }
                            else if (key == "function_")
                            {
                                if (value.Contains("replaceconnectortexts"))
                                {
                                    // Example: rule_ "R1" followed by function_
                                    // "replaceconnectortexts(P,T)" stores ruleMap["R1"] = "P,T". A
                                    // later record with the same code overwrites it through the
                                    // indexer.
                                    ruleMap[code] = value.Replace("replaceconnectortexts", "").TrimStart('(').TrimEnd(')');
                                }
                                // Clears the code after any function_, even one that was not
                                // stored, so a second function_ in the same record without its own
                                // rule_ is keyed by the empty code; no symbol can match that key,
                                // because blank rule_ values are skipped.
                                code = "";
                            }
                        }
                    }
                }


                //
                // symbol specification
                //

                rootElm = new XElement("fluidtools");

                // This section is added even when X_FDDATA is null, so the output always has at
                // least this one section.
                XElement symbolsSectionElm = new XElement("section");
                symbolsSectionElm.Add(new XAttribute("type", "symbol-specification"));
                rootElm.Add(symbolsSectionElm);

                if (X_FDDATA != null)
                {
                    // Each child of the data root is one symbol record, and its child elements are
                    // fields matched by tag name; unknown tags are ignored.
                    foreach (XElement symbolElm in X_FDDATA.Elements())
                    {
                        // The symbol element is attached before its fields are read, so a record
                        // with no usable fields still produces an empty symbol element.
                        XElement newSymbolElm = new XElement("symbol");
                        symbolsSectionElm.Add(newSymbolElm);

                        foreach (XElement propElm in symbolElm.Elements())
                        {
                            string key = propElm.Name.ToString();
                            string value = propElm.Value.ToString();
                            // Skipping blank values also guarantees that value[0] below has a
                            // character to read.
                            if (string.IsNullOrWhiteSpace(value)) continue;

                            if (key == "symbol_name_")
                            {
                                // Only one leading tilde is removed: "~Valve" becomes "Valve", and
                                // "~~Valve" becomes "~Valve".
                                bool isExclude = value[0] == '~';
                                if (isExclude) value = value.Substring(1);
                                newSymbolElm.Add(new XAttribute("name", value));
                            }
                            else if (key == "domain_")
                            {
                                // A field repeated in one record adds the same attribute twice;
                                // XElement.Add then throws, and the catch turns the whole result
                                // into null.
                                newSymbolElm.Add(new XAttribute("domain", value));
                            }
                            else if (key == "designation_")
                            {
                                newSymbolElm.Add(new XAttribute("designation", value));
                            }
                            else if (key == "codeletter_us_")
                            {
                                newSymbolElm.Add(new XAttribute("designation_us", value));
                            }
                            else if (key == "designation_pos_")
                            {
                                newSymbolElm.Add(new XAttribute("designation-pos", value));
                            }
                            else if (key == "connectors_")
                            {
                                newSymbolElm.Add(new XAttribute("connectors", value));
                            }
                            else if (key == "comp_type_")
                            {
                                // The ContainsKey guard keeps Dictionary.Add from throwing when a
                                // second symbol has the same component type; the comp-type
                                // attribute is still written for every symbol.
                                if (!compTypesAsNameSpace.ContainsKey(value))
                                {
                                    compTypesAsNameSpace.Add(value, value);
                                }

                                newSymbolElm.Add(new XAttribute("comp-type", value));
                            }
                            else if (key == "is_secondary_element_" && (string.Compare(value, "true", true) == 0 || value == "1"))
                            {
                                // Any other value, such as "false" or "0", adds nothing. The key
                                // then reaches the rule_ test below, which does not match it.
                                newSymbolElm.Add(new XAttribute("is-secondary-element", "true"));
                            }
                            else if (key == "rule_")
                            {
                                // A code with no replaceconnectortexts function in the rules adds
                                // no rule attribute.
                                if (ruleMap.ContainsKey(value))
                                {
                                    newSymbolElm.Add(new XAttribute("rule", ruleMap[value]));
                                }
                            }
                        }
                    }
                }


                //
                // unplaced symbol map
                //

                string symbolname = null;

                // Requirement records are first grouped in unplacedSymbolMap and then written in a
                // second pass.
                if (X_UNPLACED_SYMBOLS != null)
                {
                    foreach (XElement symbolElm in X_UNPLACED_SYMBOLS.Elements())
                    {
                        // Per-record reset, so fields from the previous record never carry over.
                        symbolname = null;
                        string reqsymbolname = null;
                        string connector = "";
                        string quantity = "";
                        string dialogcolumn = "";

                        foreach (XElement propElm in symbolElm.Elements())
                        {
                            string key = propElm.Name.ToString();
                            string value = propElm.Value.ToString();
                            if (string.IsNullOrWhiteSpace(value)) continue;

                            if (key == "symbol_name_")
                            {
                                bool before = value[0] == '~';
                                if (before) value = value.Substring(1);
                                symbolname = value;
                            }
                            else if (key == "required_symbol_")
                            {
                                bool before = value[0] == '~';
                                if (before) value = value.Substring(1);
                                reqsymbolname = value;
                            }
                            else if (key == "connector_")
                            {
                                connector = value;
                            }
                            else if (key == "quantity_")
                            {
                                quantity = value;
                            }
                            else if (key == "dialog_column_")
                            {
                                dialogcolumn = value;
                            }
                        }

                        // A record missing either name aborts the whole conversion with null, not
                        // just this record. The contact section, by contrast, only skips
                        // incomplete records.
                        if (symbolname == null || reqsymbolname == null) return null;


                        List<RequiredSymbol> reqs;
                        // Records with the same symbol name share one list, in input order.
                        // Example: two records for "A", requiring "B" and "C", produce one symbol
                        // "A" with two required-symbol children.
                        if (unplacedSymbolMap.TryGetValue(symbolname, out reqs))
                        {
                            reqs.Add(new RequiredSymbol(reqsymbolname, connector, quantity, dialogcolumn));
                        }
                        else
                        {
                            reqs = new List<RequiredSymbol>();
                            reqs.Add(new RequiredSymbol(reqsymbolname, connector, quantity, dialogcolumn));
                            unplacedSymbolMap.Add(symbolname, reqs);
                        }
                    }



                    // Written whenever the input exists, even with no records, in which case the
                    // section has no children.
                    XElement unplacedSectionElm = new XElement("section");
                    unplacedSectionElm.Add(new XAttribute("type", "unplaced-symbols-map"));
                    rootElm.Add(unplacedSectionElm);


                    foreach (KeyValuePair<string, List<RequiredSymbol>> kvp in unplacedSymbolMap)
                    {
                        XElement masterSymbolElm = new XElement("symbol");
                        unplacedSectionElm.Add(masterSymbolElm);
                        masterSymbolElm.Add(new XAttribute("name", kvp.Key));

                        foreach (RequiredSymbol reqSymbol in kvp.Value)
                        {
                            XElement reqSymbolElm = new XElement("required-symbol");
                            masterSymbolElm.Add(reqSymbolElm);
                            reqSymbolElm.Add(new XAttribute("name", reqSymbol.name));

                            // Absent fields stay "", so each optional attribute is written only
                            // when the input had a non-blank value.
                            if (reqSymbol.connector != null && reqSymbol.connector != "")
                            {
                                reqSymbolElm.Add(new XAttribute("connector", reqSymbol.connector));
                            }

                            if (reqSymbol.quantity != null && reqSymbol.quantity != "")
                            {
                                reqSymbolElm.Add(new XAttribute("quantity", reqSymbol.quantity));
                            }

                            if (reqSymbol.dialogColumn != null && reqSymbol.dialogColumn != "")
                            {
                                reqSymbolElm.Add(new XAttribute("dialog-column", reqSymbol.dialogColumn));
                            }
                        }
                    }
                }

                

                //
                // contact image map
                //

                Dictionary<string, List<ContactSymbol>> contacts = new Dictionary<string, List<ContactSymbol>>();

                // Declared outside the loop but reset at the start of every record.
                string contactType = null;
                string contactSymbol = null;
                string pin1 = "";
                string pin2 = "";
                string pin3 = "";

                if (X_CONTACT_IMAGE_MAP != null)
                {
                    foreach (XElement symbolElm in X_CONTACT_IMAGE_MAP.Elements())
                    {
                        contactType = null;
                        contactSymbol = null;
                        pin1 = "";
                        pin2 = "";
                        pin3 = "";
                        int order = 0;

                        foreach (XElement propElm in symbolElm.Elements())
                        {
                            string key = propElm.Name.ToString();
                            string value = propElm.Value.ToString();
                            // Blank fields are skipped, so a blank type or symbol stays null and
                            // the record is dropped below.
                            if (string.IsNullOrWhiteSpace(value)) continue;

                            if (key == "contact_type_")
                            {
                                contactType = value;
                            }
                            else if (key == "contact_symbol_")
                            {
                                contactSymbol = value;
                            }
                            else if (key == "pin1_")
                            {
                                pin1 = value;
                            }
                            else if (key == "pin2_")
                            {
                                pin2 = value;
                            }
                            else if (key == "pin3_")
                            {
                                pin3 = value;
                            }
                            else if (key == "order_")
                            {
                                // ParseInt returns int.MinValue for text that does not parse. The
                                // clamp turns that, and any negative number, into 0: "abc" and
                                // "-3" both become 0, and a missing order_ also stays 0.
                                order = ParseInt(value);
                                if (order < 0) order = 0;
                            }
                        }

                        // A contact entry lacking a type or symbol is skipped; earlier and
                        // later entries are still written to the contact-image-map section.
                        if (contactType == null || contactSymbol == null) continue;


                        List<ContactSymbol> contactSymbols;
                        // Groups by contact_type_; each group keeps every contact symbol listed
                        // for that type, duplicates included.
                        if (contacts.TryGetValue(contactType, out contactSymbols))
                        {
                            contactSymbols.Add(new ContactSymbol(contactSymbol, pin1, pin2, pin3, order));
                            // Re-sorting after every insert keeps each list ascending by order.
                            // Entries with equal order have no guaranteed relative position,
                            // because List.Sort is not a stable sort.
                            contactSymbols.Sort(CompareByOrder);
                        }
                        else
                        {
                            contactSymbols = new List<ContactSymbol>();
                            contactSymbols.Add(new ContactSymbol(contactSymbol, pin1, pin2, pin3, order));
                            contactSymbols.Sort(CompareByOrder);
                            contacts.Add(contactType, contactSymbols);
                        }
                    }



                    // Like the unplaced section, this one is written only when the contact input
                    // is present, and it is empty if every record was skipped.
                    XElement contactsSectionElm = new XElement("section");
                    contactsSectionElm.Add(new XAttribute("type", "contact-image-map"));
                    rootElm.Add(contactsSectionElm);


                    foreach (KeyValuePair<string, List<ContactSymbol>> kvp in contacts)
                    {
                        XElement contactElm = new XElement("contact");
                        contactElm.Add(new XAttribute("type", kvp.Key));
                        contactsSectionElm.Add(contactElm);

                        foreach (ContactSymbol contact in kvp.Value)
                        {
                            XElement masterSymbolElm = new XElement("contact-symbol");
                            contactElm.Add(masterSymbolElm);
                            // This type attribute carries the contact_symbol_ value, while the
                            // parent contact element's type carries contact_type_.
                            masterSymbolElm.Add(new XAttribute("type", contact.type));

                            // Pins that were absent or blank stay "" and are left out of the
                            // output.
                            if (contact.pin1 != null && contact.pin1 != "")
                            {
                                masterSymbolElm.Add(new XAttribute("pin1", contact.pin1));
                            }

                            if (contact.pin2 != null && contact.pin2 != "")
                            {
                                masterSymbolElm.Add(new XAttribute("pin2", contact.pin2));
                            }

                            if (contact.pin3 != null && contact.pin3 != "")
                            {
                                masterSymbolElm.Add(new XAttribute("pin3", contact.pin3));
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception inside the build, such as a duplicate attribute, yields null
                // instead of a partly built document.
                return null;
            }

            return rootElm;
        }

        /// <summary>
        /// Returns int.MinValue when str is null, empty, not numeric or out of int range, so an
        /// input of exactly "-2147483648" cannot be told apart from a failure.
        /// </summary>
        public static int ParseInt(string str)
        {
            int i;
            bool success = int.TryParse(str, out i);
            if (!success) i = int.MinValue;
            return i;
        }

        /// <summary>
        /// Comparison delegate for List.Sort: negative puts x first, positive puts y first, zero
        /// means equal order.
        /// </summary>
        private static int CompareByOrder(ContactSymbol x, ContactSymbol y)
        {
            // Orders are clamped to zero or more before they are stored, so the difference stays
            // within int range. Example: 2 and 5 give -3, so the entry with order 2 sorts first.
            return x.order - y.order;
        }
    }
}
