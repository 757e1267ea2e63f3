using System;
using System.Drawing;
using System.Xml;

namespace ValdeVan.Common.Extensions {
    /// <summary>
    /// This static XmlNode class contains the extensions that facilitate the writing and reading of XML data.
    /// </summary>
    public static class XmlNodeExtensions {
        /// <summary>
        /// Adds a string attribute to this node.
        /// </summary>
        /// <param name="node">XmlNode that this attribute will be added to.</param>
        /// <param name="name">String : Name of the attribute</param>
        /// <param name="value">String: Value that the attribute will be assigned.</param>
        /// <returns>True if this was successful, otherwise false</returns>
        public static bool AddAttribute(this XmlNode node, String name, String value) {
            // A node with no owner document (an XmlDocument itself) cannot create attributes, so
            // the method returns false instead of throwing. The same guard opens every writer
            // below.
            if (node == null || node.OwnerDocument == null || String.IsNullOrEmpty(name)) return false;
            try {
                var attribute = node.OwnerDocument.CreateAttribute(name);
                // A null value is stored as an empty attribute. On reading it comes back as an
                // empty string, not as the caller's default.
                attribute.Value = value;
                // Append replaces an existing attribute with the same name rather than adding a
                // second, so writing a name twice keeps the last value.
                node.Attributes.Append(attribute);
                return true;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.AddAttribute(string): " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Adds a double attribute to this node.
        /// </summary>
        /// <param name="node">XmlNode that this attribute will be added to.</param>
        /// <param name="name">String : Name of the attribute</param>
        /// <param name="value">Double: Value that the attribute will be assigned.</param>
        /// <returns>True if this was successful, otherwise false</returns>
        public static bool AddAttribute(this XmlNode node, String name, double value) {
            if (node == null || node.OwnerDocument == null || String.IsNullOrEmpty(name)) return false;
            try {
                var attribute = node.OwnerDocument.CreateAttribute(name);
                // The invariant culture always writes a '.' decimal separator, so a file saved
                // under one regional setting reads back under another. Very large or small values
                // come out in exponent form, such as "1E+20".
                attribute.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                node.Attributes.Append(attribute);
                return true;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.CreateAttribute(double): " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Adds an integer attribute to this node.
        /// </summary>
        /// <param name="node">XmlNode that this attribute will be added to.</param>
        /// <param name="name">String : Name of the attribute</param>
        /// <param name="value">Int : Value that the attribute will be assigned.</param>
        /// <returns>True if this was successful, otherwise false</returns>
        public static bool AddAttribute(this XmlNode node, String name, int value) {
            if (node == null || node.OwnerDocument == null || String.IsNullOrEmpty(name)) return false;
            try {
                var attribute = node.OwnerDocument.CreateAttribute(name);
                attribute.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                node.Attributes.Append(attribute);
                return true;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.CreateAttribute(int): " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Adds a boolean attribute to this node.
        /// </summary>
        /// <param name="node">XmlNode that this attribute will be added to.</param>
        /// <param name="name">String : Name of the attribute</param>
        /// <param name="value">Bool: Value that the attribute will be assigned.</param>
        /// <returns>True if this was successful, otherwise false</returns>
        public static bool AddAttribute(this XmlNode node, String name, bool value) {
            if (node == null || node.OwnerDocument == null || String.IsNullOrEmpty(name)) return false;
            try {
                var attribute = node.OwnerDocument.CreateAttribute(name);
                // Boolean.ToString gives "True" or "False", so lowercasing yields "true" or
                // "false". bool.TryParse ignores case when reading these back.
                attribute.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLower();
                node.Attributes.Append(attribute);
                return true;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.CreateAttribute(bool): " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Adds an enumerator attribute to this node. The attribute will be written as non-case sensitive lowercase
        /// </summary>
        /// <param name="node">XmlNode that this attribute will be added to.</param>
        /// <param name="name">String : Name of the attribute</param>
        /// <param name="value">Enum: Value that the attribute will be assigned.</param>
        /// <returns>True if this was successful, otherwise false</returns>
        public static bool AddAttribute(this XmlNode node, String name, System.Enum value) {
            if (node == null || node.OwnerDocument == null || String.IsNullOrEmpty(name)) return false;
            try {
                var attribute = node.OwnerDocument.CreateAttribute(name);
                // The "g" format writes the member name, or a comma-separated list for combined
                // flags, or the bare number when no name matches. Lowercasing is undone on reading
                // only because that parse ignores case.
                attribute.Value = Enum.Format(value.GetType(), value, "g").ToLower();
                node.Attributes.Append(attribute);
                return true;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListObjectFilterRow.AddAttribute(Enum): " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Adds a color attribute to this node. 
        /// </summary>
        /// <param name="node">XmlNode that this attribute will be added to.</param>
        /// <param name="name">String : Name of the attribute</param>
        /// <param name="value">Color: Value that the attribute will be assigned.</param>
        /// <returns>True if this was successful, otherwise false</returns>
        public static bool AddAttribute(this XmlNode node, String name, System.Drawing.Color value) {
            if (node == null || node.OwnerDocument == null || String.IsNullOrEmpty(name)) return false;
            try {
                var attribute     = node.OwnerDocument.CreateAttribute(name);
                // Packs alpha first as eight hex digits, e.g. Color.FromArgb(255, 16, 32, 48)
                // gives "#FF102030", which the colour reader turns back into the same ARGB value.
                attribute.Value   = String.Format( "#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
                node.Attributes.Append(attribute);
                return true;
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListObjectFilterRow.AddAttribute(Enum): " + e.Message);
            }

            return false;
        }


        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static String GetAttribute(this XmlNode node, String attribute, String defaultValue) {
            // Lookup is by exact, case-sensitive name. Only a missing attribute or an unusable
            // node returns defaultValue. A present but empty attribute returns an empty string.
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) return a.Value;
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttribute: " + e.Message);
            }

            return defaultValue;
        }

        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable.
        /// This method is a direct synonym for GetAttribute(string, string)
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static String GetAttributeAsString(this XmlNode node, String attribute, String defaultValue) {
            // Behaves exactly like GetAttribute, so any change to one should be made to both.
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) return a.Value;
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttributeAsString: " + e.Message);
            }

            return defaultValue;
        }

        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static double GetAttributeAsDouble(this XmlNode node, String attribute, double defaultValue) {
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) {
                        double value;
                        // The invariant culture matches the writer, so "1.5" reads the same under
                        // every regional setting. Exponent notation such as "1E+20" is also
                        // accepted, matching what the writer emits.
                        if (double.TryParse(a.Value, System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture, out value)) return value;
                    }
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttributeAsDouble: " + e.Message);
            }
            return defaultValue;
        }

        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static int GetAttributeAsInt(this XmlNode node, String attribute, int defaultValue) {
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) {
                        int value;
                        // NumberStyles.Number accepts thousands separators and a decimal point,
                        // but "1.5" still fails for an int because the fraction is not zero. Text
                        // past the int range also fails and gives the default.
                        if (int.TryParse(a.Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value)) return value;
                    }
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttributeAsInt: " + e.Message);
            }

            return defaultValue;
        }

        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static bool GetAttributeAsBool(this XmlNode node, String attribute, bool defaultValue) {
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) {
                        bool value;
                        // bool.TryParse accepts only "true" or "false" in any case, with
                        // surrounding spaces allowed. "1", "yes" or an empty value fall back to
                        // the default.
                        if (bool.TryParse(a.Value, out value)) return value;
                    }
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttributeAsBool: " + e.Message);
            }

            return defaultValue;
        }

        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static object GetAttributeAsEnum(this XmlNode node, String attribute, System.Enum defaultValue) {
            // Unlike the other readers, a present but unparseable value reaches the catch through
            // an exception and is traced before the default is returned.
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) {
                        // Parsing ignores case because the writer lowercases the name. A numeric
                        // string or an undefined name throws and is traced, so the default is
                        // returned. The result is boxed, so callers must cast it to the enum type
                        // of defaultValue. A null defaultValue throws inside the try and null is
                        // returned.
                        var value = System.Enum.Parse(defaultValue.GetType(), a.Value, true);
                        return value;
                    }
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttributeAsEnum: " + e.Message);
            }

            return defaultValue;
        }

        /// <summary>
        /// This method retrieves the value of the attribute specified by Attribute. If the attribute is not found
        /// or invalid, the return value of this method will be the value of the defaultValue method variable
        /// </summary>
        /// <param name="node">XmlNode objec that may or mat not contain the attribute</param>
        /// <param name="attribute">String name of the attribute</param>
        /// <param name="defaultValue">Default value to be returned in the event this method fails or yields an invalid result</param>
        /// <returns>The value of the attribute or the method variable defaultValue if it cannot be read</returns>
        public static Color GetAttributeAsColor(this XmlNode node, String attribute, Color defaultValue) {
            try {
                if (node != null && node.Attributes != null) {
                    var a = node.Attributes[attribute];
                    if (a != null) {                        
                        var value = a.Value;
                        int intValue;
                        // Strips every "#" and parses the rest as hex into a signed int, so
                        // "#FF102030" becomes 0xFF102030, a negative int whose bits Color.FromArgb
                        // reads as A=255, R=16, G=32, B=48. A six-digit value such as "#102030"
                        // leaves alpha at zero, and more than eight digits overflows, so TryParse
                        // fails and the default is returned.
                        if (int.TryParse(value.Replace( "#", ""), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out intValue))
                            return Color.FromArgb(intValue);
                    }
                }
            } catch (Exception e) {
                System.Diagnostics.Trace.WriteLine("Exception in XmlNodeExtensions.GetAttributeAsColor: " + e.Message);
            }

            return defaultValue;
        }
    }
}
