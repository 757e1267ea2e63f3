using ValdeVan.FluidTools.Config.Base.IO;

using System;
using System.Drawing;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary>
  /// Option holding a System.Drawing.Point; the current and default values start equal.
  /// </summary>
  public class PointOption : GenericOption<Point>
  {
    #region - constructors of option -

    public PointOption( string ident, Point value )
      : base( ident, value, value )
    {
    }

    public PointOption( string ident, int x, int y )
      : base( ident, new Point( x, y ), new Point( x, y ) )
    {
    }

    internal PointOption( string ident )
      : this( ident, Point.Empty )
    {
    }

    protected PointOption( PointOption copy )
      : base( copy )
    {
    } //: end copy ctor

    #endregion - constructors of option -

    #region - IOption overrides -

    public override IOption CreateCopy()
    {
      // Point is a value type, so the copy constructor's fields already hold independent copies.
      IOption copy = new PointOption( this );
      return copy;
    } //: end CreateCopy

    protected override Point CreateCopyOf( Point value )
    {
      Point copiedValue = value;
      return copiedValue;
    }

    public override void Accept( IOptionVisitor visitor )
    {
      if (visitor is IPointOptionVisitor)
      {
        ((IPointOptionVisitor) visitor).Visit( this );
      }
      else
      {
        base.Accept( visitor );
      }
    } //: end Accept

    /// <summary>
    /// A point option is NOT default, if anyone of its internal values differ from the default value.
    /// </summary>
    /// <returns>True, if option is default.</returns>
    public override bool IsDefault()
    {
      Point current = Value;
      // Point.Equals compares X and Y, so the option is default only if both coordinates match.
      bool isDefault = current.Equals( DefaultValue );

      return isDefault;
    }


    /// <summary>
    /// Resets to default value.
    /// </summary>
    public override void Reset()
    {
      Value = DefaultValue;
    }

    /// <summary>
    /// Returns the type-specific string to be stored in xml-node.
    /// </summary>
    /// <returns>Type-specific string.</returns>
    public override string GetTypeName()
    {
      // This tag is written to the xml-node and must stay "point" for stored files to be read
      // back.
      string returnValue = TypeSpecificString;
      return returnValue;
    }

    /// <summary>
    /// Type-specific-string for Point-Option.
    /// </summary>
    public static readonly string TypeSpecificString = "point";
    #endregion
  } //: end clas PointOption
}
