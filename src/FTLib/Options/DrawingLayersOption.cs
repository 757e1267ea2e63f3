using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using static FTLib.FTCircuit;

using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.Options;
using ValdeVan.FluidTools.Config.Base.IO;
using DLListConverter = FTLib.LineTypeEntryConverter;
using DrawingLayer = FTLib.FTCircuit.DrawingLayer;

namespace FTLib.Options
{
    /// <summary>
    /// <see cref="GenericOption{T}"/> class for the drawing layers.
    /// </summary>
    public class DrawingLayersOption : GenericOption<DrawingLayer[]>
    {
        /// <summary>
        /// Key for this option.
        /// </summary>
        public readonly static String KEY = "drawing-layers";

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="ident">Identification of this option instance.</param>
        public DrawingLayersOption(String ident) :
            base(ident, new DrawingLayer[256], new DrawingLayer[256])
        {
            // The layer list is written only when it differs from its default, which is 256 empty
            // slots.
            // It's an array type, and we provide a custom type converter.
            TypeDescriptor.AddAttributes(
                typeof(DrawingLayer[]),
                new Attribute[] { new TypeConverterAttribute(typeof(DLListConverter)) }
            );
        }

        /// <summary>
        /// Constructor for copy constructor.
        /// </summary>
        /// <param name="copy">Original option instance.</param>
        protected DrawingLayersOption(DrawingLayersOption copy) :
            base(copy)
        {
        }

        /// <summary>
        /// Creates a deep copy of this instance.
        /// </summary>
        public override IOption CreateCopy()
        {
            return new DrawingLayersOption(this);
        }

        /// <summary>
        /// Creates a deep copy of the given <paramref name="value"/>.<br></br>
        /// Will be called from <see cref="CreateCopy"/> and from the copy constructor.
        /// </summary>
        /// <param name="value">Value that should be copied.</param>
        /// <returns>A deep copy of <paramref name="value"/></returns>
        protected override DrawingLayer[] CreateCopyOf(DrawingLayer[] value)
        {
            // If we copy a NULL instance, then our copy must also be NULL
            if (value == null) 
                return null;

            // value is not NULL, hence we must create a copy different from NULL
            DrawingLayer[] newInstance = new DrawingLayer[value.Length];

            // Create a copy of each value
            for (int ii = 0; ii < value.Length; ii++)
            {
                if (value[ii] != null) // If it is NULL, we leave the NULL reference in the copy.
                {
                    // Each layer becomes a new DrawingLayer so the copy can be edited without
                    // touching the original; the fields are assigned directly.
                    newInstance[ii] = new DrawingLayer() { description = value[ii].description, stroke_style = value[ii].stroke_style, stroke_width = value[ii].stroke_width, color = value[ii].color, visible = value[ii].visible, editable = value[ii].editable };
                }
            }

            // NULL slots stay NULL at the same index, so a copy of a partly filled 256-slot table
            // has the same layout.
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
                DrawingLayersOption otherOption = other as DrawingLayersOption;

                // Check for NULL
                if (otherOption == null) 
                    return false;
                // Check for same reference
                if (otherOption == this) 
                    return true;

                // Check if both contents are NULL references
                if (this.Value == null && otherOption.Value != null)
                    return false;
                // After these two checks both contents are NULL or both are arrays, which the
                // length check below needs.
                if (this.Value != null && otherOption.Value == null)
                    return false;

                // Compare number of items
                if (this.Value != null && this.Value.Length != otherOption.Value.Length)
                    return false;

                // Compare item contents
                if (this.Value != null && otherOption.Value != null)
                {
                    // Equal lengths are already established, so this.Value[ii] is in range for
                    // every ii.
                    for (int ii = 0; ii < otherOption.Value.Length; ii++)
                    {
                        // Check if one of both values is NULL
                        if (this.Value[ii] == null && otherOption.Value[ii] != null) return false;
                        if (this.Value[ii] != null && otherOption.Value[ii] == null) return false;

                        // Compare Items
                        if (this.Value[ii] != null)
                        {
                            // Descriptions are compared ordinally, so a change in case alone marks
                            // the option as modified.
                            if (String.Compare(this.Value[ii].description, otherOption.Value[ii].description, StringComparison.Ordinal) != 0) return false;
                            if (this.Value[ii].stroke_style != otherOption.Value[ii].stroke_style) return false;
                            if (this.Value[ii].stroke_width != otherOption.Value[ii].stroke_width) return false;
                            // Colours are compared by ARGB value, so a named colour and an unnamed
                            // colour with the same components count as equal.
                            if (this.Value[ii].color.ToArgb() != otherOption.Value[ii].color.ToArgb()) return false;
                            if (this.Value[ii].visible != otherOption.Value[ii].visible) return false;
                            if (this.Value[ii].editable != otherOption.Value[ii].editable) return false;
                        }
                    }
                }

                // All done, let's check for the inherited members
                return base.IsEqualTo(otherOption);
            }
            catch (Exception x)
            {
                // Exceptions during comparison are logged and the method reports "not equal".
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
            // Only an IDrawingLayersOptionVisitor gets the typed call; other visitors go to the
            // base class handling.
            if (visitor is IDrawingLayersOptionVisitor ioOipVisitor)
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
            // An empty or NULL string clears every layer slot in place; the array and its length
            // stay as they are, and the result is always true.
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
                // Non-empty text is parsed by the base class.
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
