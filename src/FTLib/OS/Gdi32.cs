using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace FTLib.OS
{
  /// <summary>
  /// Some functions from gdi32.DLL
  /// </summary>
  public class Gdi32
  {
    /// <summary>
    /// OpenClipboard
    /// </summary>
    /// <param name="hWndNewOwner"></param>
    /// <returns></returns>
    [DllImport("user32.dll", EntryPoint = "OpenClipboard")]
    static extern bool OpenClipboard(IntPtr hWndNewOwner);

    /// <summary>
    /// EmptyClipboard
    /// </summary>
    /// <returns></returns>
    [DllImport("user32.dll", EntryPoint = "EmptyClipboard")]
    static extern bool EmptyClipboard();

    /// <summary>
    /// SetClipboardData
    /// </summary>
    /// <param name="uFormat"></param>
    /// <param name="hMem"></param>
    /// <returns></returns>
    [DllImport("user32.dll", EntryPoint = "SetClipboardData")]
    static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

    /// <summary>
    /// GetClipboardData
    /// </summary>
    /// <param name="format"></param>
    /// <returns></returns>
    [DllImport("user32.dll", EntryPoint = "GetClipboardData")]
    static extern IntPtr GetClipboardData(uint format);

    /// <summary>
    /// CloseClipboard
    /// </summary>
    /// <returns></returns>
    [DllImport("user32.dll", EntryPoint = "CloseClipboard")]
    static extern bool CloseClipboard();

    /// <summary>
    /// TextOut
    /// </summary>
    /// <param name="hdc"></param>
    /// <param name="nXStart"></param>
    /// <param name="nYStart"></param>
    /// <param name="lpString"></param>
    /// <param name="cbString"></param>
    /// <returns></returns>
    [DllImport("gdi32.dll", EntryPoint = "TextOut")]
    public static extern bool TextOut(IntPtr hdc, int nXStart, int nYStart, string lpString, int cbString);

    /// <summary>
    /// CopyEnhMetaFile
    /// </summary>
    /// <param name="hemfSrc"></param>
    /// <param name="hNULL"></param>
    /// <returns></returns>
    [DllImport("gdi32.dll", EntryPoint = "CopyEnhMetaFile")]
    static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

    /// <summary>
    /// DeleteEnhMetaFile
    /// </summary>
    /// <param name="hemf"></param>
    /// <returns></returns>
    [DllImport("gdi32.dll", EntryPoint = "DeleteEnhMetaFile")]
    static extern bool DeleteEnhMetaFile(IntPtr hemf);

    /// <summary>
    /// GdipCreateBitmapFromGdiDib
    /// </summary>
    /// <param name="bminfo"></param>
    /// <param name="pixdat"></param>
    /// <param name="image"></param>
    /// <returns></returns>
    [DllImport("gdiplus.dll",
    CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    private static extern int GdipCreateBitmapFromGdiDib(IntPtr bminfo, IntPtr pixdat, ref IntPtr image);

    /// <summary>
    /// PushEnhMetafileToClipboard
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="mf"></param>
    /// <returns></returns>
    public static bool PushEnhMetafileToClipboard(System.IntPtr hWnd, Metafile mf)
    {
      bool answer = false;

      // GetHenhmetafile hands over the handle, and the Metafile is no longer usable afterwards;
      // this method deletes that handle once it has made a copy.
      System.IntPtr hEMF = mf.GetHenhmetafile(), hEMF2;

      if (!hEMF.Equals(new System.IntPtr(0)))
      {
        // A copy goes to the clipboard because the clipboard takes ownership of the handle it is
        // given, while the original is deleted below.
        hEMF2 = CopyEnhMetaFile(hEMF, new System.IntPtr(0));

        if (!hEMF2.Equals(new System.IntPtr(0)))
        {
          int i = 0;
          // The clipboard may be held by another process, so the call is retried up to about ten
          // times, 10 ms apart. If it is still not open, the code continues anyway and
          // SetClipboardData fails.
          while (!OpenClipboard(hWnd) && i++ < 10)
            System.Threading.Thread.Sleep(10);
          EmptyClipboard();
          // 14 is the enhanced-metafile clipboard format. Success means the clipboard returned the
          // same handle.
          answer = SetClipboardData(14, hEMF2).Equals(hEMF2);
          CloseClipboard();
        }

        DeleteEnhMetaFile(hEMF);
      }

      return answer;
    }

    /// <summary>
    /// GetEnhMetafileFromClipboard
    /// </summary>
    /// <param name="hWnd"></param>
    /// <returns></returns>
    public static System.Drawing.Imaging.Metafile GetEnhMetafileFromClipboard(System.IntPtr hWnd)
    {
      System.Drawing.Imaging.Metafile mf = null;
      int i = 0;
      // Same bounded retry as for writing. Nothing checks whether the clipboard actually opened.
      while (!OpenClipboard(hWnd) && i++ < 10)
        System.Threading.Thread.Sleep(10);

      // The clipboard's handle stays owned by the clipboard, so a copy is wrapped and the Metafile,
      // created with deleteEmf set to true, deletes only that copy.
      IntPtr hEMF = CopyEnhMetaFile(GetClipboardData(14), IntPtr.Zero);
      try
      {
        mf = new Metafile(hEMF, true);
      }
      finally
      {
        CloseClipboard();
      }

      return mf;
    }

  }
}
