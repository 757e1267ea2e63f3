/*
 * Builds a configured option from one XML definition node. The ident attribute is required. The
 * type attribute picks the option class by comparing it with each class's static type name. A
 * double type with a unit attribute becomes a MeasureOption when the supplied collection has a
 * converter for that unit. The chosen option then reads its definition and then its value from the
 * same node, in that order, so allowed values are in place before the initial value is checked and
 * adopted as the default.
 */
using ValdeVan.Common.Extensions;
using System;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class OptionFactory
    {
        protected static class XmlTags
        {
            public static string Ident = "ident";
            public static string Type = "type";
            public static string Unit = "unit";
        }

        public static IOption CreateFromXmlDefinition( XmlNode xmlNode, UnitConverterCollection unitConverterCollection )
        {
            // A null node, or a missing or empty ident, yields null rather than an option.
            if( xmlNode == null )
                return null;

            try
            {
                string ident = xmlNode.GetAttributeAsString( XmlTags.Ident, string.Empty );
                if( string.IsNullOrEmpty( ident ) )
                    return null;

                // Stays the shared static NullOption when the type is unknown. Every unknown type
                // therefore returns that same instance, after it too is loaded from the node.
                IOption option = GenericOption<object>.Empty;
                string type = xmlNode.GetAttributeAsString( XmlTags.Type, string.Empty );

                if( type == StringOption.TypeName )
                {
                    option = new StringOption( ident );
                }
                else if( type == BooleanOption.TypeName )
                {
                    option = new BooleanOption( ident );
                }
                else if( type == IntegerOption.TypeName )
                {
                    option = new IntegerOption( ident );
                }
                else if( type == ColorOption.Identifier )
                {
                    option = new ColorOption( ident );
                }
                else if( type == PathOption.TypeName )
                {
                    option = new PathOption( ident );
                }
                else if( type == FileOption.Identifier )
                {
                    option = new FileOption( ident );
                }
                else if( type == PointOption.TypeSpecificString )
                {
                    option = new PointOption( ident );
                }
                else if( type == SizeOption.TypeName )
                {
                    option = new SizeOption( ident );
                }
                else if( type == RectangleOption.TypeName )
                {
                    option = new RectangleOption( ident );
                }
                else if( type == DoubleOption.TypeSpecificString )
                {
                    string unit = xmlNode.GetAttributeAsString( XmlTags.Unit, string.Empty );

                    IUnitConverter converter = null;
                    // A converter is looked up only when there is both a unit attribute and a
                    // collection. Otherwise, or when no converter is found, a plain DoubleOption
                    // is created. The MeasureOption starts at 0.0 until LoadValue runs.
                    if( !string.IsNullOrEmpty(unit) && unitConverterCollection != null )
                        converter = unitConverterCollection.FindConverterFor(unit);

                    if( converter != null )
                        option = new MeasureOption( ident, 0.0, unit, converter );
                    else
                        option = new DoubleOption( ident );
                }
                else
                {
                    Trace.WriteLine( string.Format( "OptionFactory.CreateFromXmlDefinition: Option type {0} unknown.", type ) );
                }

                option.LoadDefinition( xmlNode );
                option.LoadValue( xmlNode );

                return option;
            }
            catch( Exception ex )
            {
                // Any exception while building or loading is traced and yields null.
                Trace.WriteLine( "Exception in " + "OptionFactory.CreateFromXmlDefinition: " + ex.Message );
            }

            return null;
        }

    }
}
