/*
 * Wraps a System.Drawing.Color as a configuration option whose value and default start out equal,
 * compares colors by their ARGB number, and writes them as eight hex digits in alpha, red, green,
 * blue order.
 */
using System.Drawing;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class ColorOption : GenericOption<Color>
    {
        public static readonly string Identifier = "color";

        public ColorOption( string ident, Color value )
            : base( ident, value, value )
        {
        }

        internal ColorOption( string ident )
            : this( ident, Color.Transparent )
        {
            // NOTE: This constructor is intentionally internal to avoid accidental calls with wrong types.
        }

        protected ColorOption( ColorOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new ColorOption( this );
            return copy;
        }

        /// <summary>
        /// Color is a struct, so returning the parameter already gives an independent copy.
        /// </summary>
        protected override Color CreateCopyOf( Color value )
        {
            Color copy = value;
            return copy;
        }

        public override bool IsDefault()
        {
            // Comparing ToArgb ignores whether a color was created by name, so Color.Red and
            // Color.FromArgb(255, 255, 0, 0) count as equal.
            bool isDefault = Value.ToArgb() == DefaultValue.ToArgb();
            return isDefault;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }

        public override string GetTypeName()
        {
            return Identifier;
        }

        protected override string ConvertToInvariantString( Color valueToConvert )
        {
            return string.Format( "#{0:X2}{1:X2}{2:X2}{3:X2}", valueToConvert.A, valueToConvert.R, valueToConvert.G, valueToConvert.B );
        }
    }
}
