using System;
using System.Drawing;
using System.Windows.Forms;
using FTools;
using GraphicObject = FTools.Element;

namespace FTools
{
  // A rectangle created by "rubber banding", not by a call to CreateObject
  // Appearance: black outline, semitransparent interior

  public class RubberRectangle : GraphicObject
  {
    /// <summary>
    /// Width and Height are placeholders; the rubber-band gesture sets the real size while the
    /// mouse moves.
    /// </summary>
    public RubberRectangle(double x, double y)
    {
      X = x;
      Y = y;
      Width = 100;  // initial size unimportant here since creation & size done at mouse-down/mouse-move
      Height = 100;
      UpdateRenderings();
    }

    /// <summary>
    /// Parameterless form starts at the origin with a 1 x 1 size so renderings can be built right
    /// away.
    /// </summary>
    public RubberRectangle()
    {
      X = 0; Y = 0; Width = 1; Height = 1;
      UpdateRenderings();
    }

    public override void UpdateRenderings()
    {
      // Offsets are zero here because X and Y already hold the committed position.
      UpdateRenderings(0, 0);
      base.UpdateRenderings();
    }

    /// <summary>
    /// The offsets move the drawn rectangle without changing X or Y, so a drag preview can be shown
    /// and then dropped.
    /// </summary>
    public void UpdateRenderings(double xOffset, double yOffset)  // Update. Fills in gRenderings...
    {
      ClearRenderings(); // Clear gRenderings

      // Filled when the final selection would be on: without CTRL a mark or selection fills it,
      // and with CTRL the rubber mark toggles the current selection.
      if ((!GraphicObject.ControlPressed && (Selected || RubberMarked)) ||
         (GraphicObject.ControlPressed && !Selected && RubberMarked) ||
         (GraphicObject.ControlPressed && Selected && !RubberMarked))
      {
        DrawRectangle(xOffset, yOffset, Width, Height, System.Drawing.Drawing2D.DashStyle.Solid, Color.Black, Color.Gray, 1); // Solid black, semi-transpraent interior
      }
      else
      {
        DrawRectangle(xOffset, yOffset, Width, Height, System.Drawing.Drawing2D.DashStyle.Solid, Color.Black, Color.Transparent, 1); // solid black, transparent interior
      }
    }

    public override int OnMouseDown_(MouseEventArgs args, ref bool noChange) // Fill too!!
    {
      // Only a hit inside the rectangle counts; edge or outside positions leave the object
      // untouched.
      Positions position = getPositions(args.X, args.Y, 1);
      if ((position & Positions.Inside) == 0)
        return 0;  // No object involved

      int refresh = 0;
      bool alreadyReneringsNothing = GraphicObject.IsToggleSelection();  // don't overwrite it

      // In toggle mode a click flips this object's selection and leaves the others as they are.
      if (alreadyReneringsNothing)
      {
        Selected = !Selected;
        refresh = 1;
      }
      else
      {
        if (!Selected)
        {   // No need too fill if mouse was already "over" this obj
          // A plain click on an unselected object clears every other selection first, so only this
          // one stays selected.
          UnselectAll();
          Selected = true;
          refresh = 1;
        }
      }
      // The drag starts even for a plain click so that the mouse-up handler finds a drag origin.
      if (Selected)
        StartDrag(args.X, args.Y, position); // Init drag, e.g. for the case that there was only a click, no drag

      if (refresh != 0)
        GetFirstMember().UpdateRenderings();
      return refresh;
    }

    public override int OnMouseUp_(MouseEventArgs args, ref bool noChange) // Dragged ?
    {
      double mouseDownX, mouseDownY;
      Positions mouseDownPosition;

      GraphicObject draggdObj = getDraggedObject(out mouseDownX, out mouseDownY, out mouseDownPosition);
      if (draggdObj != null)
      {
        // Movement of half a pixel or less counts as a click, so the object is not moved.
        if (Selected && (Math.Abs(args.X - mouseDownX) > 0.5 || Math.Abs(args.Y - mouseDownY) > 0.5))
        {  // Drag: update position
          // The position is committed only on mouse-up; during the move it was just drawn with an
          // offset.
          X += args.X - mouseDownX;
          Y += args.Y - mouseDownY;
          UpdateRenderings();  // Re-draw, after changing coordinates!
          return 1;  // =refresh
        }
      }
      else if (GraphicObject.CurrentMode == GraphicObject.Mode.RubberBanding)
      {
        if (GraphicObject.ControlPressed)  // CTRL pressed
        {
          // With CTRL only rubber-marked objects flip, so selections outside the band stay as they
          // are.
          if (RubberMarked)
            Selected = !Selected;
        }
        else
          Selected = RubberMarked;
      }
      // The mark is cleared on every mouse-up, so a new band always starts unmarked.
      RubberMarked = false;
      return 0;
    }

    public override int OnMouseMove_(double x, double y, ref bool noChange)
    {
      int something = 0;
      double mouseDownX, mouseDownY;
      Positions mouseDownPosition;

      GraphicObject draggdObj = getDraggedObject(out mouseDownX, out mouseDownY, out mouseDownPosition);
      if (draggdObj != null)
      {
        if (Selected && (Math.Abs(x - mouseDownX) > 0.5 || Math.Abs(y - mouseDownY) > 0.5))
        {
          // Example: a drag from (10,10) to (25,12) draws the rectangle shifted by (15,2) while X
          // and Y stay the same.
          UpdateRenderings(x - mouseDownX, y - mouseDownY);  // Show "candidate" for drop (mouse_here), but do not yet update this->X,...
          return 1;
        }
      }
      else if (GraphicObject.CurrentMode == GraphicObject.Mode.RubberBanding)
      {
        something = UpdateRubberMark();
      }
      return something;
    }
  }
}
