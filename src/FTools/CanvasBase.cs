using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using GraphicObject = FTools.Element;

namespace FTools
{
  // Base class for canvas controls for graphic objects

  public class CanvasBase : Panel
  {
    /// <summary>
    /// Null means no objects; every handler returns early in that case.
    /// </summary>
    protected List<GraphicObject> m_gobjects = null;

    /// <summary>
    /// List order is both the drawing order and the order in which objects get mouse events, so
    /// later objects draw on top.
    /// </summary>
    public void AddObject(GraphicObject obj) // Adds an object to canvas in canv-coordinates
    // This order is used for drawing and for mouse messages as well. 
    // Objects not to be priorized should be drawn first.
    {
      if (m_gobjects == null)
        m_gobjects = new List<GraphicObject>();

      m_gobjects.Add(obj);
      obj.Canvas = this;
    }

    public void RemoveAllObjects()  // Remove all objects
    {
      // The list is dropped, but the objects keep their Canvas reference.
      m_gobjects = null;
    }

    private Bitmap m_bitmap = null;

    ~CanvasBase()
    {
      if (m_bitmap != null)
        m_bitmap.Dispose();
    }

    // This is called at the beginning of every mousedown, up, and move method to check whether the mouse is outside
    // of the control, in which case the state dragging_exists is reset...
    private bool CheckMouseOutside()
    {
      if (m_gobjects == null)
        return true;  // Kein Zeichnen nötig. Zurück zu caller.

      // A drag that exists without mouse capture means the button was released outside the
      // control, so every pending drag is cancelled.
      if (!Capture && GraphicObject.DragExists())  // Mouseclick outside of window
      {
        GraphicObject.DragActive = false;
        Cursor = Cursors.Default;
        foreach (GraphicObject go in m_gobjects)
        {
          go.OnAbort(); // Remove all pending drags
          go.UpdateRenderings(); // IF just removed a drag(!), prevents from being painted
        }
        Invalidate();
        // False tells OnMouseMove to skip this event after an abort.
        return false;
      }
      return true;
    }

    /// <summary>
    /// Empty so the background is not erased before OnPaint, which paints the whole area itself and
    /// would otherwise flicker.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent) { } // No!

    protected override void OnPaint(PaintEventArgs e) // Paint fixed object's obj.gRenderings and connections
    {
      try
      {
        CheckMouseOutside();
        if (m_bitmap == null)
          m_bitmap = new Bitmap(Math.Max(1 ,Width), Math.Max(1, Height));

        // The whole picture is built in the bitmap first and then copied once through the buffer.
        using (Graphics g = Graphics.FromImage(m_bitmap))
        {
          g.Clear(SystemColors.Window);
          if (m_gobjects != null)
            foreach (GraphicObject obj in m_gobjects)
              obj.draw(g, 0, 0, 1, 0);
        }
        using (BufferedGraphics bubber = BufferedGraphicsManager.Current.Allocate(e.Graphics, this.ClientRectangle))
          
        {
          bubber.Graphics.DrawImage(m_bitmap, 0, 0);
          bubber.Render();
        }       
      }
      catch  
      { }
    }

    protected override void OnResize(EventArgs eventargs)
    {
      if (m_bitmap != null)
        m_bitmap.Dispose();
      // The bitmap is sized to the control; Max(1, …) avoids a zero-sized Bitmap, which throws,
      // when the control is minimised.
      m_bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
    }

    // UpdateObjects
    public void UpdateRenderings()  // Generately calls functions updateObjects
    {
      if (m_gobjects == null)
        return;

      foreach (GraphicObject obj in m_gobjects)
      {
        if (!obj.Hidden)
          obj.UpdateRenderings();
      }
    }

    public void OnAbort() // Generately calls functions updateObjects
    {
      if (m_gobjects == null)
        return;

      foreach (GraphicObject obj in m_gobjects)
      {
        if (!obj.Hidden)
          obj.OnAbort();
      }
    }

    protected override void OnMouseDown(MouseEventArgs args) // Do NOT call base.onMouseDown
    {
      if (m_gobjects == null)
        return;

      // Drag state is cleared before any object sees the press, so each press starts with no
      // dragged object.
      GraphicObject.ResetDragState();

      bool noChange = false;
      int mustRefresh = 0;
      // Every visible object gets the event, unlike the double-click handler, so later objects can
      // undo the selection of earlier ones.
      foreach (GraphicObject obj in m_gobjects)
        if (!obj.Hidden)
        {
          // Objects read mouse positions in their own coordinates, as Element hands them to its
          // members.
          int refresh = obj.OnMouseDown_(new MouseEventArgs(args.Button, args.Clicks, (int)(args.X - obj.X + 0.5), (int)(args.Y - obj.Y + 0.5), args.Delta), ref noChange);
          if (refresh != 0)
            mustRefresh = refresh;
        }

      // A press that starts no drag of an object starts a rubber band there.
      if (!GraphicObject.DragExists())
        GraphicObject.StartRubberBand(args.X, args.Y);

      if (mustRefresh != 0)
        Invalidate();
    }

    protected override void OnMouseUp(MouseEventArgs args)
    {

      if (m_gobjects == null)
        return;

      bool noChange = false;
      int mustRefresh = 0;
      foreach (GraphicObject obj in m_gobjects)
        if (!obj.Hidden)
        {
          int refresh = obj.OnMouseUp_(new MouseEventArgs(args.Button, args.Clicks, (int)(args.X - obj.X + 0.5), (int)(args.Y - obj.Y + 0.5), args.Delta), ref noChange);
          if (refresh != 0)
            mustRefresh = refresh;
        }

      // Reset after all objects have handled the release, since each reads the same drag origin.
      GraphicObject.ResetDragState();
      // The objects have taken their rubber-band marks over; the band ends with the release.
      if (GraphicObject.CurrentMode == GraphicObject.Mode.RubberBanding)
      {
        GraphicObject.CurrentMode = GraphicObject.Mode.Default;
        UpdateRenderings(); // Selections changed by the band are drawn as they now are
        mustRefresh = 1;
      }

      if (mustRefresh != 0)
      {
        Invalidate();
      }
      GraphicObject.DragActive = false;  // No more drags ACTIVE
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      if (m_gobjects == null)
        return;

      bool noChange = false;
      int mustRefresh = 0;
      foreach (GraphicObject obj in m_gobjects)
        if (!obj.Hidden)
        {
          int refresh = obj.OnMouseDoubleClick_(e.X - obj.X, e.Y - obj.Y, ref noChange);
          if (refresh != 0)
            mustRefresh = refresh;
          // noChange stops the event from going on to later objects.
          if (noChange)
            break;
        }
      if (mustRefresh != 0)
        Invalidate();

      GraphicObject.DragActive = false;  // No more drags active
    }

    protected override void OnMouseMove(MouseEventArgs args)
    {
      if (m_gobjects == null)
        return;

      if (!CheckMouseOutside())   // Reset dragged = NULL if outside of window
        return;

      bool noChange = false;
      int mustRefresh = 0;
      foreach (GraphicObject obj in m_gobjects)
        if (!obj.Hidden)
        {
          int refresh = obj.OnMouseMove_(args.X - obj.X, args.Y - obj.Y, ref noChange);
          if (refresh != 0)
            mustRefresh = refresh;
        }

      if (mustRefresh != 0)
        Invalidate();
    }

    public void OnKeyPress_(KeyPressEventArgs e) // Ugly: make protected member visible
    {
      OnKeyPress(e);
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      if (m_gobjects == null)
        return;

      bool noChange = false;
      int mustRefresh = 0;
      foreach (GraphicObject obj in m_gobjects)
        if (!obj.Hidden)
        {
          int refresh = obj.OnKeyPress_(e, ref noChange);
          if (refresh != 0)
            mustRefresh = refresh;
        }

      if (mustRefresh != 0)
        Invalidate();
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // CanvasBase
        // 
        this.ResumeLayout(false);

    }

    #endregion
  }
}
