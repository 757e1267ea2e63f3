/*
 * Defines a single filter criterion that tests one property of a list object against up to two
 * operator/value pairs, plus a factory that rebuilds nested AND/OR groups and single criteria from
 * XML. MeetsCriteria fetches the property value from the object and hands this criterion to that
 * value. The internal overloads take string, integer, double and boolean values: they apply
 * Operator1 and, when it is set, Operator2, and both must hold. Save writes only non-default
 * attributes and Load restores defaults for absent ones. Matching, saving, loading and comparing
 * trap exceptions, trace them and return false or a partly built result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValdeVan.Common;
using ValdeVan.Common.Extensions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListFilterCriterion : IFlexListFilter, IEnumerable<FlexListFilterCriterion>
    {
        /// <summary>
        /// Attribute and element names shared by Save and Load; renaming one means XML written
        /// under the old name is no longer read back into that field.
        /// </summary>
        private static class XmlTags
        {
            public static string criterion = "criterion";
            public static string ident = "ident";
            public static string property = "property";
            public static string display_name = "display-name";
            public static string op1 = "op1";
            public static string value1 = "value1";
            public static string op2 = "op2";
            public static string value2 = "value2";
            public static string compare_as = "compare-as";
            public static string fast_changeable = "fast-changeable";
            public static string locked_operators = "locked-operators";
        }

        public string Ident
        {
            get;
            set;
        }

        public string Property
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public FilterOperator Operator1
        {
            get;
            set;
        }

        public string Value1
        {
            get;
            set;
        }

        public FilterOperator Operator2
        {
            get;
            set;
        }

        public string Value2
        {
            get;
            set;
        }

        public ComparisonMethod CompareAs
        {
            get;
            set;
        }

        public bool FastChangeable
        {
            get;
            set;
        }

        public bool LockedOperators
        {
            get;
            set;
        }

        /// <summary>
        /// True when the criterion names a property to test.
        /// </summary>
        public bool IsProperty => !string.IsNullOrEmpty(Property);

        /// <summary>
        /// True when a first operator is set; with Undefined the criterion matches nothing.
        /// </summary>
        public bool IsActive => Operator1 != FilterOperator.Undefined;

        /// <summary>
        /// Matching on string and boolean values ignores case under the current culture, whereas
        /// IsEqualTo compares the criterion's own strings ordinally and case-sensitively.
        /// </summary>
        readonly StringComparison m_EqualsStringComparison = StringComparison.CurrentCultureIgnoreCase;


        /// <summary>
        /// The defaults give an inactive criterion with no property, so MeetsCriteria passes every
        /// non-null object. LockedOperators starts true here, but Load sets it to false when the
        /// attribute is absent.
        /// </summary>
        public FlexListFilterCriterion()
        {
            Ident = "";
            Property = "";
            DisplayName = "";
            Operator1 = FilterOperator.Undefined;
            Value1 = "";
            Operator2 = FilterOperator.Undefined;
            Value2 = "";
            CompareAs = ComparisonMethod.Natural;

            LockedOperators = true;
        }

        /// <summary>
        /// Copies each field one by one; used by CreateCopy so the copy can be changed without
        /// touching this criterion's properties.
        /// </summary>
        protected FlexListFilterCriterion(FlexListFilterCriterion filterCriterion)
        {
            Ident = filterCriterion.Ident;
            Property = filterCriterion.Property;
            DisplayName = filterCriterion.DisplayName;
            Operator1 = filterCriterion.Operator1;
            Value1 = filterCriterion.Value1;
            Operator2 = filterCriterion.Operator2;
            Value2 = filterCriterion.Value2;
            CompareAs = filterCriterion.CompareAs;
            FastChangeable = filterCriterion.FastChangeable;
            LockedOperators = filterCriterion.LockedOperators;
        }

        public IFlexListFilter CreateCopy()
        {
            IFlexListFilter copy = new FlexListFilterCriterion(this);
            return copy;
        }

        /// <summary>
        /// A null subject never matches, and a criterion without a property matches any object.
        /// When the value is null, Empty or PropertyNotFound, only the EMPTY operator counts as a
        /// match. Otherwise the value object receives this criterion and makes the decision.
        /// </summary>
        public bool MeetsCriteria(IFlexListObject testSubject)
        {
            if (testSubject == null)
            {
                return false;
            }

            try
            {
                if (string.IsNullOrEmpty(Property))
                {
                    return true;
                }

                IPropertyValue propertyValue = testSubject.GetPropertyValue(Property, null);
                if (propertyValue == null || propertyValue == FlexListPropertyValue.Empty || propertyValue == FlexListPropertyValue.PropertyNotFound)
                {
                    // Eine Eigenschaft kann sogar einen leeren Referenz bekommen.
                    // Bei den folgenden Operanden gilt der Vergleich als "erfüllt"
                    if (Operator1 == FilterOperator.EMPTY)
                    {
                        return true;
                    }
                    return false;
                }

                return propertyValue.MeetsCriteria(this);
            }
            catch (Exception e1)
            {
                // Any failure counts as no match, so a criterion that throws filters the object
                // out rather than letting it through.
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.MeetsCriteria: " + e1.Message);
                // Im Fehlerfall erfüllt dieses Critirium die Anforderung nicht!
                return false;
            }
        }

        /// <summary>
        /// Ergibt true, wenn der Wert "Value" die Bedingung von diesem Kriterium erfüllt.
        /// </summary>
        internal bool MeetsCriteria(StringPropertyValue value)
        {
            // Unlike the other typed overloads, the comparison kind in CompareAs decides here, and
            // it receives both operator/value pairs in a single call.
            bool filterResult = CompareAs.Test(value.Value, Operator1, Value1, Operator2, Value2, m_EqualsStringComparison);
            return filterResult;
        }

        /// <summary>
        /// Ergibt true, wenn der Integerwert <paramref name="value"/> die Bedingung von diesem Kriterium erfüllt.
        /// </summary>
        internal bool MeetsCriteria(IntegerPropertyValue value)
        {
            try
            {
                // Both conditions must hold: a value passing Operator1 but failing Operator2 gives
                // false, and with Operator2 Undefined the first test alone decides. The catch
                // turns any exception from a comparison into false.
                if (Operator1.DoIntegerComparison(value.Value, Value1))
                {
                    // Prüfe, ob noch ein zweiter Operator berücksichtigt werden soll.
                    if (Operator2 != FilterOperator.Undefined)
                    {
                        if (Operator2.DoIntegerComparison(value.Value, Value2))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.MeetsCriteria(IntegerPropertyValue): " + e1.Message);
            }

            return false;
        }

        /// <summary>
        /// Ergibt true, wenn der Doublewert <paramref name="value"/> die Bedingung von diesem Kriterium erfüllt.
        /// </summary>
        internal bool MeetsCriteria(DoublePropertyValue value)
        {
            try
            {
                // Same two-step AND test as the integer overload, applied to the double value.
                if (Operator1.DoDoubleComparison(value.Value, Value1))
                {
                    // Prüfe, ob noch ein zweiter Operator berücksichtigt werden soll.
                    if (Operator2 != FilterOperator.Undefined)
                    {
                        if (Operator2.DoDoubleComparison(value.Value, Value2))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.MeetsCriteria(DoublePropertyValue): " + e1.Message);
            }

            return false;
        }

        /// <summary>
        /// Ergibt true, wenn der Booleanwert <paramref name="value"/> die Bedingung von diesem Kriterium erfüllt.
        /// </summary>
        internal bool MeetsCriteria(BooleanPropertyValue value)
        {
            try
            {
                // The boolean is compared as the text returned by GetValue, ignoring case, so
                // Value1 and Value2 must hold text in that form.
                if (Operator1.DoStringComparison(value.GetValue(), Value1, m_EqualsStringComparison))
                {
                    // Prüfe, ob noch ein zweiter Operator berücksichtigt werden soll.
                    if (Operator2 != FilterOperator.Undefined)
                    {
                        if (Operator2.DoStringComparison(value.GetValue(), Value2, m_EqualsStringComparison))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.MeetsCriteria(BooleanPropertyValue): " + e1.Message);
            }

            return false;
        }

        /// <summary>
        /// Hands out sequential ids and ignores the criterion's own fields. Example: a counter of 3
        /// returns "3" and leaves the counter at 4, so callers that pass the same counter across
        /// criteria get distinct numbers.
        /// </summary>
        public string CreateDescription(ref int criteriaCounter)
        {
            string criteriaId = criteriaCounter.ToString();
            criteriaCounter++;
            return criteriaId;
        }

        /// <summary>
        /// Only non-default fields become attributes; operators and CompareAs are written through
        /// their string conversions. If an attribute fails, the element is still returned, lacking
        /// that attribute and all later ones.
        /// </summary>
        public XmlElement Save(XmlDocument doc)
        {
            XmlElement result = doc.CreateElement(FlexListFilterCriterion.XmlTags.criterion);
            try
            {
                if (!string.IsNullOrEmpty(Ident))
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.ident, Ident);
                }
                if (!string.IsNullOrEmpty(Property))
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.property, Property);
                }
                if (!string.IsNullOrEmpty(DisplayName))
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.display_name, DisplayName);
                }

                if (Operator1 != FilterOperator.Undefined)
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.op1, (string)Operator1);
                }
                if (!string.IsNullOrEmpty(Value1))
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.value1, Value1);
                }

                if (Operator2 != FilterOperator.Undefined)
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.op2, (string)Operator2);
                }
                if (!string.IsNullOrEmpty(Value2))
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.value2, Value2);
                }
                if (CompareAs != ComparisonMethod.Natural)
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.compare_as, (string)CompareAs);
                }

                // Booleans are written only when true, because Load reads an absent attribute as
                // false.
                if (FastChangeable)
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.fast_changeable, FastChangeable);
                }

                if (LockedOperators)
                {
                    result.AddAttribute(FlexListFilterCriterion.XmlTags.locked_operators, LockedOperators);
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.Save: " + e1.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns false for a null node or when reading throws; fields assigned before the
        /// exception keep their new values. Each missing attribute falls back to the constructor
        /// default, except LockedOperators, which falls back to false.
        /// </summary>
        public bool Load(XmlNode node)
        {
            try
            {
                if (node != null)
                {
                    Ident = node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.ident, "");
                    Property = node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.property, "");
                    DisplayName = node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.display_name, "");
                    // Operator and CompareAs text goes through the explicit conversions, the
                    // reverse of the string casts used in Save.
                    Operator1 = (FilterOperator)node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.op1, (string)FilterOperator.Undefined);
                    Value1 = node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.value1, "");
                    Operator2 = (FilterOperator)node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.op2, (string)FilterOperator.Undefined);
                    Value2 = node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.value2, "");
                    CompareAs = (ComparisonMethod)node.GetAttributeAsString(FlexListFilterCriterion.XmlTags.compare_as, (string)ComparisonMethod.Natural);

                    FastChangeable = node.GetAttributeAsBool(FlexListFilterCriterion.XmlTags.fast_changeable, false);
                    LockedOperators = node.GetAttributeAsBool(FlexListFilterCriterion.XmlTags.locked_operators, false);

                    return true;
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.Load: " + e1.Message);
            }

            return false;
        }

        /// <summary>
        /// Equal when the other object is a criterion with identical fields. Strings compare
        /// ordinally and case-sensitively, so "abc" and "ABC" differ here even though matching
        /// treats them alike.
        /// </summary>
        public bool IsEqualTo(IFlexListFilter other)
        {
            try
            {
                FlexListFilterCriterion otherCriterion = other as FlexListFilterCriterion;
                if (otherCriterion == null)
                {
                    return false;
                }
                if (this == otherCriterion)
                {
                    return true;
                }

                if (!string.Equals(Ident, otherCriterion.Ident))
                {
                    return false;
                }
                if (!string.Equals(Property, otherCriterion.Property))
                {
                    return false;
                }
                if (!string.Equals(DisplayName, otherCriterion.DisplayName))
                {
                    return false;
                }

                if (Operator1 != otherCriterion.Operator1)
                {
                    return false;
                }
                if (!string.Equals(Value1, otherCriterion.Value1))
                {
                    return false;
                }
                if (Operator2 != otherCriterion.Operator2)
                {
                    return false;
                }
                if (!string.Equals(Value2, otherCriterion.Value2))
                {
                    return false;
                }
                if (CompareAs != otherCriterion.CompareAs)
                {
                    return false;
                }

                if (FastChangeable != otherCriterion.FastChangeable)
                {
                    return false;
                }

                if (LockedOperators != otherCriterion.LockedOperators)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterion.IsEqualTo: " + e1.Message);
            }

            return false;
        }

        /// <summary>
        /// Yields this criterion exactly once, so a single criterion can be enumerated wherever a
        /// sequence of criteria is expected.
        /// </summary>
        public IEnumerator<FlexListFilterCriterion> GetEnumerator()
        {
            yield return this;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class FlexListFilterCriterionFactory
    {
        /// <summary>
        /// Chooses the type by node name: the AND group's tag gives an AND group, the OR group's
        /// descriptor gives an OR group, and any other name is read as a single criterion. Each
        /// child node is loaded recursively through this same method and added in document order,
        /// so a nested tree is rebuilt level by level.
        /// </summary>
        public static IFlexListFilter LoadFromXml(XmlNode node)
        {
            try
            {
                if (string.Equals(node.Name, FlexListFilterCriteriaGroupAND.XmlTag))
                {
                    FlexListFilterCriteriaGroupAND criterion = new FlexListFilterCriteriaGroupAND();
                    foreach (var childNode in node.ChildNodes)
                    {
                        criterion.Elements.Add(LoadFromXml((System.Xml.XmlNode)childNode));
                    }
                    return criterion;
                }
                else if (string.Equals(node.Name, FlexListFilterCriteriaGroupOR.TypeDescriptor))
                {
                    FlexListFilterCriteriaGroupOR criterion = new FlexListFilterCriteriaGroupOR();
                    foreach (var childNode in node.ChildNodes)
                    {
                        criterion.Elements.Add(LoadFromXml((System.Xml.XmlNode)childNode));
                    }
                    return criterion;
                }
                else
                {
                    FlexListFilterCriterion criterion = new FlexListFilterCriterion();
                    if (criterion.Load(node))
                    {
                        return criterion;
                    }
                }
            }
            catch (Exception e1)
            {
                System.Diagnostics.Trace.WriteLine("Exception in FlexListFilterCriterionFactory.LoadFromXml: " + e1.Message);
            }

            // Fallback for a null node, a thrown exception or a failed Load is a default
            // criterion. It has no property, so it matches every non-null object.
            return new FlexListFilterCriterion();
        }
    }
}
