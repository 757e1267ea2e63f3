using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using static FTLib.FTCircuit;
using AutoAttribText = FTLib.FTCircuit.ftCircuit_designationText;

using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.Options;
using ValdeVan.FluidTools.Config.Base.IO;

namespace FTLib.Options
{
    /// <summary>
    /// <see cref="GenericOption{T}"/> class for the automatically displayed attribute texts.
    /// </summary>
    public class AutoAttribDisplayOption : GenericOption<AutoAttribText[]>
    {
        /// <summary>
        /// Key for this option.
        /// </summary>
        public readonly static String KEY = "auto-attrib-display";

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="ident">Identification of this option instance.</param>
        public AutoAttribDisplayOption(String ident) :
            base(ident, new AutoAttribText[1], new AutoAttribText[1])
        {
            // Options of this kind are written only when their content differs from the default,
            // so an unchanged attribute list is not persisted.
            // It's an array type, and we provide a custom type converter.
            TypeDescriptor.AddAttributes(
                typeof(AutoAttribText[]),
                new Attribute[] { new TypeConverterAttribute(typeof(AAdListConverter)) }
            );
        }

        /// <summary>
        /// Constructor for copy constructor.
        /// </summary>
        /// <param name="copy">Original option instance.</param>
        protected AutoAttribDisplayOption(AutoAttribDisplayOption copy) :
            base(copy)
        {
        }

        /// <summary>
        /// Creates a deep copy of this instance.
        /// </summary>
        public override IOption CreateCopy()
        {
            return new AutoAttribDisplayOption(this);
        }

        /// <summary>
        /// Creates a deep copy of the given <paramref name="value"/>.<br></br>
        /// Will be called from <see cref="CreateCopy"/> and from the copy constructor.
        /// </summary>
        /// <param name="value">Value that should be copied.</param>
        /// <returns>A deep copy of <paramref name="value"/></returns>
        protected override AutoAttribText[] CreateCopyOf(AutoAttribText[] value)
        {
            // If we copy a NULL instance, then our copy must also be NULL
            if (value == null) 
                return null;

            // value is not NULL, hence we must create a copy different from NULL
            AutoAttribText[] newInstance = new AutoAttribText[value.Length];

            // Create a copy of each value
            for (int ii = 0; ii < value.Length; ii++)
            {
                if (value[ii] != null) // If it is NULL, we leave the NULL reference in the copy.
                {
                    // Each element is a new AutoAttribText, so edits to the copy's items do not
                    // reach the original; the field values are assigned as they stand.
                    newInstance[ii] = new AutoAttribText() { blank = value[ii].blank, text = value[ii].text, values = value[ii].values, pos = value[ii].pos, show = value[ii].show };
                }
            }

            // The copy keeps the original length and the positions of NULL entries, which the
            // index-wise comparison in IsEqualTo relies on.
            return newInstance;
        }

        /// <summary>
        /// Compares this option to an other one.
        /// </summary>
        /// <param name="other">Other <see cref="IOption"/> instance.</param>
        public override bool IsEqualTo(IOption other)
        {
            try
            {
                AutoAttribDisplayOption otherOption = other as AutoAttribDisplayOption;

                // Check for NULL
                if (otherOption == null) 
                    return false;
                // Check for same reference
                if (otherOption == this) 
                    return true;

                // Check if both contents are NULL references
                if (this.Value == null && otherOption.Value != null)
                    return false;
                // From here on either both contents are NULL or both are arrays, so the length
                // check below can dereference the other array.
                if (this.Value != null && otherOption.Value == null)
                    return false;

                // Compare number of items
                if (this.Value != null && this.Value.Length != otherOption.Value.Length)
                    return false;

                // Compare item contents
                if (this.Value != null && otherOption.Value != null)
                {
                    // The lengths are equal at this point, so indexing this.Value with the other
                    // array's bound stays in range.
                    for (int ii = 0; ii < otherOption.Value.Length; ii++)
                    {
                        // Check if one of both values is NULL
                        if (this.Value[ii] == null && otherOption.Value[ii] != null) return false;
                        if (this.Value[ii] != null && otherOption.Value[ii] == null) return false;

                        // Compare Items
                        if (this.Value[ii] != null)
                        {
                            // Text is compared ordinally, so entries that differ only in case or
                            // culture-specific form count as different.
                            if (string.Compare(this.Value[ii].text, otherOption.Value[ii].text, StringComparison.Ordinal) != 0) return false;
                            if (this.Value[ii].blank != otherOption.Value[ii].blank) return false;
                            // This checks inequality with != as defined for the type of values; no
                            // element-wise comparison happens here.
                            if (this.Value[ii].values != otherOption.Value[ii].values) return false;
                            if (this.Value[ii].pos != otherOption.Value[ii].pos) return false;
                            if (this.Value[ii].show != otherOption.Value[ii].show) return false;
                        }
                    }
                }

                // All done, let's check for the inherited members
                return base.IsEqualTo(otherOption);
            }
            catch (Exception x)
            {
                // Any exception during comparison is logged and treated as "not equal" rather than
                // passed to the caller.
                Trace.WriteLine("Exception in " + "WindowStateListOption" + "." + nameof(this.IsEqualTo) + "(" + nameof(IOption) + "): " + x.Message);
            }

            return false;
        }

        /// <summary>
        /// Visitor acceptance function.
        /// </summary>
        /// <param name="visitor">Visitor that wishes to work with this instance.</param>
        public override void Accept(IOptionVisitor visitor)
        {
            // A visitor for this option type gets the typed call; any other visitor falls back to
            // the generic handling of the base class.
            if (visitor is IAutoAttribDisplayOptionVisitor ioOipVisitor)
            {
                ioOipVisitor.Visit(this);
            }
            else
            {
                base.Accept(visitor);
            }
        }

        /// <inheritdoc/>
        public override bool SetNewValue(string newValue)
        {
            // An empty or NULL string clears every entry but keeps the array and its length, and
            // is always reported as success.
            if (string.IsNullOrEmpty(newValue))
            {
                if (Value != null)
                {
                    for (int index = 0; index < Value.Length; index++)
                    {
                        Value[index] = null;
                    }
                }
                return true;
            }
            else
            {
                // Non-empty text is left to the base class, presumably through the type converter
                // registered in the constructor.
                return base.SetNewValue(newValue);
            }
        }

        /// <summary>
        /// Returns the key of this option.
        /// </summary>
        public override string GetTypeName()
        {
            return KEY;
        }
    }
}
