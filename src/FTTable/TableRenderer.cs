/*
 * Render turns a table source stream into a result stream in one of two ways. With CreateFiles, it
 * writes the input to a fixed file, waits briefly and reads back a graphic file from another fixed
 * path. Otherwise it parses the table in memory, applies relative size and offset adjustments, and
 * writes the table to a new memory stream. Exceptions in either branch are caught, and the method
 * then returns whatever tblResult holds.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace FTTable
{
  // Wrapper for FTools-Library

  // Provides the "interface" between tables, IvisObject/CircPreviewer, Preview Handler/ Thumbnail Provider

  public class TableRenderer
  {
    public MemoryStream Render(MemoryStream InputTable, bool CreateFiles)// Table source (eas2), CreateFiles for debugging only
    {

      MemoryStream tblResult = null;
      if (CreateFiles)
      {
        try
        {
          using (FileStream copy = new FileStream(@"D:\tmp\table-output.xml", System.IO.FileMode.Create))
          {
            // GetBuffer returns the whole underlying buffer, so only Length bytes are written,
            // starting at offset 0 whatever the stream position.
            copy.Write(InputTable.GetBuffer(), 0, (int)InputTable.Length);            
          }
          // optimistic, no real check on finish: 
          Thread.Sleep(100);
          // Get the (generated) graphic file and read it into memory
          using (FileStream stream = new FileStream("D:\\tmp\\table-output.circ", System.IO.FileMode.Open, FileAccess.Read, FileShare.Read, 100000))
          {
            if (stream != null && stream.CanRead)
            {
              Byte[] buf = new Byte[stream.Length];
              int n = stream.Read(buf, 0, buf.Length);
              // A short read leaves tblResult null, so the method falls through and returns null.
              if (n == buf.Length)
              {
                tblResult = new MemoryStream(buf);
                return tblResult;
              }
            }
          }
        }
        catch { }
      }

      else // Write directly to a memory steam
      {
        try
        {
          bool dirty;
          Table myTable = Table.ReadFrom(InputTable);  // SILENT, without message-box
          if (myTable == null)
            return tblResult;

          dirty = false;
          // Each adjustment that differs from its neutral value (1 for relative sizes, near zero
          // for offsets) sets dirty, and fixTable then runs once only if any were applied.
          if (myTable.RelWidth != 1)
          {
            myTable.setTableWidthRel(myTable.RelWidth, false);
            dirty = true;
          }
          if (myTable.RelHeight != 1)
          {
            myTable.setTableHeightRel(myTable.RelHeight, false);
            dirty = true;
          }

          // Offsets use a 1e-6 tolerance rather than an exact test, so 0.0000005 counts as zero.
          if (Math.Abs(myTable.OffsetX) > 1e-6)
          {
            myTable.SetAdditionHorSpaceFactor(myTable.OffsetX);
            dirty = true;
          }
          if (Math.Abs(myTable.OffsetY) > 1e-6)
          {
            myTable.SetAdditionVerSpaceFactor(myTable.OffsetY);
            dirty = true;
          }

          if (dirty)
            myTable.fixTable(true);

          tblResult = new MemoryStream(100000);
          if (tblResult != null)
          {
            // A nonzero result from WriteTo returns null and discards the partly written stream.
            if (myTable.WriteTo(tblResult, false) != 0)
              return null;
            // Rewinding lets callers read the result from its start.
            tblResult.Position = 0;
          }
        }
        catch
        {
          // Should never arrive here
        }
      }
      return tblResult;
    }
  }
}
