/*
 * Provides option types for System.Drawing rectangles and sizes and for enum values, each a thin
 * GenericOption subclass. All three value types are structs, so copying a value is plain
 * assignment. IsDefault compares the struct with Equals rather than through string forms, and
 * Reset assigns the default directly instead of converting it back through SetNewValue. The
 * rectangle and size types report fixed type names and dispatch visitors to their own visitor
 * interfaces, falling back to the base dispatch.
 */
using ValdeVan.Common;
using ValdeVan.FluidTools.Config.Base.IO;
using System;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class RectangleOption : GenericOption<System.Drawing.Rectangle>
    {
        public static readonly string TypeName = "rectangle";
        /// <summary>
        /// The given rectangle serves as both the current and the default value.
        /// </summary>
        public RectangleOption( string ident, System.Drawing.Rectangle value )
            : base( ident, value, value )
        {
        }
        public RectangleOption( string ident, int x, int y, int width, int height )
            : base( ident, new System.Drawing.Rectangle( x, y, width, height ), new System.Drawing.Rectangle( x, y, width, height ) )
        {
        }
        /// <summary>
        /// Starts with an empty rectangle as value and default. The factory uses this form and then
        /// fills in the definition and value from XML.
        /// </summary>
        internal RectangleOption( string ident )
            : this( ident, System.Drawing.Rectangle.Empty )
        {
        }
        protected RectangleOption( RectangleOption copy )
            : base( copy )
		{
        }

        public override IOption CreateCopy()
        {
            IOption copy = new RectangleOption( this );
            return copy;
        }

        /// <summary>
        /// Rectangle is a struct, so returning the parameter already yields an independent copy.
        /// </summary>
        protected override System.Drawing.Rectangle CreateCopyOf( System.Drawing.Rectangle value )
        {
            System.Drawing.Rectangle newValue = value;
            return newValue;
        }

        /// <summary>
        /// A visitor implementing IRectangleOptionVisitor gets only this specific call; any other
        /// visitor goes to the base dispatch.
        /// </summary>
        public override void Accept( IOptionVisitor visitor )
        {
            IRectangleOptionVisitor typedVisitor = visitor as IRectangleOptionVisitor;
            if( typedVisitor != null )
                typedVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool IsDefault()
        {
            System.Drawing.Rectangle value = this.Value;
            return value.Equals( this.DefaultValue );
        }
        /// <summary>
        /// Direct assignment skips the string round trip and the ValueRange check that the base
        /// Reset performs through SetNewValue.
        /// </summary>
        public override void Reset()
        {
            this.Value = this.DefaultValue;
        }
        public override string GetTypeName()
        {
            return TypeName;
        }
    }

    public class SizeOption : GenericOption<System.Drawing.Size>
    {
        public static readonly string TypeName = "size";
        public SizeOption( string ident, System.Drawing.Size value )
            : base( ident, value, value )
        {
        }
        public SizeOption( string ident, int width, int height )
            : base( ident, new System.Drawing.Size( width, height ), new System.Drawing.Size( width, height ) )
        {
        }
        /// <summary>
        /// As with the rectangle form, this starts with an empty size that the factory fills in
        /// later from XML.
        /// </summary>
        internal SizeOption( string ident )
            : this( ident, System.Drawing.Size.Empty )
        {
        }
        protected SizeOption( SizeOption copy )
            : base( copy )
		{
        }

        public override IOption CreateCopy()
        {
            IOption copy = new SizeOption( this );
            return copy;
        }

        protected override System.Drawing.Size CreateCopyOf( System.Drawing.Size value )
        {
            System.Drawing.Size newValue = value;
            return newValue;
        }

        public override void Accept( IOptionVisitor visitor )
        {
            ISizeOptionVisitor typedVisitor = visitor as ISizeOptionVisitor;
            if( typedVisitor != null )
                typedVisitor.Visit( this );
            else
                base.Accept( visitor );
        }

        public override bool IsDefault()
        {
            System.Drawing.Size value = this.Value;
            return value.Equals( this.DefaultValue );
        }
        public override void Reset()
        {
            this.Value = this.DefaultValue;
        }
        public override string GetTypeName()
        {
            return TypeName;
        }
    }

    /// <summary>
    /// Enum-typed option. The struct and IConvertible constraints admit every enum. Without its own
    /// Accept, it reaches visitors through the base dispatch, and the base GetValueRange lists the
    /// enum's member names.
    /// </summary>
    public class EnumOption<TEnum> : GenericOption<TEnum> where TEnum : struct, IConvertible
	{
        public static readonly string TypeName = "enum";
        public EnumOption( string ident, TEnum value )
            : base( ident, value, value )
        {
        }
        protected EnumOption( EnumOption<TEnum> copy )
            : base( copy )
		{
        }

        public override IOption CreateCopy()
        {
            IOption copy = new EnumOption<TEnum>( this );
            return copy;
        }

        /// <summary>
        /// Enum values are structs, so assignment copies them.
        /// </summary>
        protected override TEnum CreateCopyOf( TEnum value )
        {
            TEnum newValue = value;
            return newValue;
        }

        public override bool IsDefault()
        {
            var value = this.Value;
            return value.Equals( this.DefaultValue );
        }
        public override void Reset()
        {
            this.Value = this.DefaultValue;
        }
	}
}
