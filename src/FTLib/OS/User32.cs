using WindowPosFlags = FTLib.OS.SetWindowPosFlags;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace FTLib.OS
{
  /// <summary>
  /// Дополненный аналог аналогичного в user32.LIB
  /// </summary>
  public struct NativePoint
  {
    /// <summary>
    /// x
    /// </summary>
    public int x;
    /// <summary>
    /// y
    /// </summary>
    public int y;
    /// <summary>
    /// x and y constructor
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public NativePoint(int x, int y)
    {
      // Point constructor that copies both coordinates unchanged.
      this.x = x;
      this.y = y;
    }
    /// <summary>
    /// point constructor
    /// </summary>
    /// <param name="point"></param>
    public NativePoint(Point point)
    {
      this.x = point.X;
      this.y = point.Y;
    }
  }

  /// <summary>
  /// Дополнен аналог аналогичного в user32.LIB
  /// </summary>
  public struct NativeRect
  {
    /// <summary>
    /// left
    /// </summary>
    public uint left;
    /// <summary>
    /// top
    /// </summary>
    public uint top;
    /// <summary>
    /// right
    /// </summary>
    public uint right;
    /// <summary>
    /// bottom
    /// </summary>
    public uint bottom;

    ///<summary>
    /// Location
    /// </summary>
    public NativePoint Location
    {
      get
      {
        // Coordinates are stored unsigned; casting to int makes values above int.MaxValue
        // negative, as for screen positions left of or above the origin.
        NativePoint result = new NativePoint((int)left, (int)top);
        return result;
      }
      set
      {
        // Moving keeps the size: right and bottom shift by the same amount as left and top. These
        // must run before left and top are overwritten.
        right = right - left + (uint)value.x;
        bottom = bottom - top + (uint)value.y;
        left = (uint)value.x;
        top = (uint)value.y;
      }
    }
    ///<summary>
    /// Width
    /// </summary>
    public uint Width
    {
      get
      {
        // Unsigned subtraction wraps to a huge value if right is less than left.
        uint result = right - left;
        return result;
      }
      set
      {
        // Width and Height are set by moving right or bottom; left and top stay fixed.
        right = left + value;
      }
    }
    ///<summary>
    /// Height
    /// </summary>
    public uint Height
    {
      get
      {
        uint result = bottom - top;
        return result;
      }
      set
      {
        bottom = top + value;
      }
    }
    /// <summary>
    /// ToString
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Output is left:top:right:bottom, e.g. "10:20:110:70" for a 100 x 50 rectangle at 10,20.
      string answer = left.ToString() + ":" + top.ToString() + ":" + right.ToString() + ":" + bottom.ToString();
      return answer;
    }
  }

  /// <summary>
  /// Аналог больше - чем аналогичного в user32.LIB (над последним)
  /// </summary>
  public struct WindowPos
  {
    ///<summary>
    /// hwnd
    /// </summary>
    public IntPtr hwnd;
    ///<summary>
    /// hwndInsertAfter
    /// </summary>
    public IntPtr hwndInsertAfter;
    ///<summary>
    /// x
    /// </summary>
    public int x;
    ///<summary>
    /// y
    /// </summary>
    public int y;
    ///<summary>
    /// cx
    /// </summary>
    public int cx;
    ///<summary>
    /// cy
    /// </summary>
    public int cy;
    ///<summary>
    /// flags
    /// </summary>
    public uint flags;
    /// <summary>
    /// ToString
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // flags is cast to WindowPosFlags so it prints as flag names, not a number.
      string answer = this.x.ToString() + ":" + this.y.ToString() + ":" + this.cx.ToString() + ":" + this.cy.ToString() + ":" + ((WindowPosFlags)this.flags).ToString();
      return answer;
    }
  }

  /// <summary>
  /// Some constants from user32.DLL
  /// </summary>
  public static class User32
  {
    /// <summary>
    /// MouseDown
    /// </summary>
    public const int MouseDown = 9;
    /// <summary>
    /// MouseUp
    /// </summary>
    public const int MouseUp = 6;
    /// <summary>
    /// MouseWheel
    /// </summary>
    public const int MouseWheel = 0x020e;				// horizontal mouse wheel
    /// <summary>
    /// LeftMouseDown
    /// </summary>
    public const int LeftMouseDown = 0x201;		// left mouse down
    /// <summary>
    /// LeftMouseDoubleClick
    /// </summary>
    public const int LeftMouseDoubleClick = 0x203;		// left mouse double click

    /// <summary>
    /// GetParent
    /// </summary>
    /// <param name="hWnd"></param>
    /// <returns></returns>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetParent")]
    public static extern IntPtr GetParent(IntPtr hWnd);

    /// <summary>
    /// GetDlgCtrlID
    /// </summary>
    /// <param name="hWndCtl"></param>
    /// <returns></returns>
    [DllImport("user32.dll", EntryPoint = "GetDlgCtrlID")]
    public static extern int GetDlgCtrlID(IntPtr hWndCtl);


    /// <summary>
    /// MapWindowPoints function
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="hWndTo"></param>
    /// <param name="pt"></param>
    /// <param name="cPoints"></param>
    /// <returns></returns>
    [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true, EntryPoint = "MapWindowPoints")]
    public static extern int MapWindowPoints(IntPtr hWnd, IntPtr hWndTo, ref NativePoint pt, int cPoints);

    /// <summary>
    /// GetWindowInfo function
    /// </summary>
    /// <param name="WindowHandle"></param>
    /// <param name="pwi"></param>
    /// <returns></returns>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool GetWindowInfo(IntPtr WindowHandle, out WindowInfo pwi);

    /// <summary>
    /// GetWindowText
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="param"></param>
    /// <param name="length"></param>
    [DllImport("user32.dll", EntryPoint = "GetWindowText")]
    public static extern void GetWindowText(System.IntPtr hWnd, StringBuilder param, int length);

    /// <summary>
    /// GetClassName
    /// </summary>
    /// <param name="hWnd"></param>
    /// <param name="param"></param>
    /// <param name="length"></param>
    [DllImport("user32.dll", EntryPoint = "GetClassName")]
    public static extern void GetClassName(System.IntPtr hWnd, StringBuilder param, int length);

    ///<summary>
    /// Delegate EnumWindowsCallBack
    /// </summary>
    public delegate bool EnumWindowsCallBack(System.IntPtr hWnd, int lparam);

    ///<summary>
    /// EnumChildWindows
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
    public static extern bool EnumChildWindows(System.IntPtr hWndParent, EnumWindowsCallBack lpEnumFunc, int lParam);

    ///<summary>
    /// EnumWindows
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "EnumWindows")]
    public static extern bool EnumWindows(EnumWindowsCallBack lpEnumFunc, int lParam);

    ///<summary>
    /// ReleaseCapture
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "ReleaseCapture")]
    public static extern bool ReleaseCapture();

    ///<summary>
    /// SetCapture
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetCapture")]
    public static extern IntPtr SetCapture(IntPtr hWnd);

    ///<summary>
    /// ChildWindowFromPointEx
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "ChildWindowFromPointEx")]
    public static extern IntPtr ChildWindowFromPointEx(IntPtr hParent, NativePoint pt, ChildWindowFromPointFlags flags);

    ///<summary>
    /// FindWindowEx
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Ansi, EntryPoint = "FindWindowExA", CallingConvention = CallingConvention.StdCall)]
    public static extern System.IntPtr FindWindowEx(System.IntPtr hwndParent, System.IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

    ///<summary>
    /// FindWindow
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    ///<summary>
    /// WindowFromPoint
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
    public static extern IntPtr WindowFromPoint(NativePoint point);

    ///<summary>
    /// SetParent
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SetParent")]
    public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    ///<summary>
    /// PostMessage
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "PostMessage")]
    public static extern int PostMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)]uint Msg, IntPtr wParam, IntPtr lParam);

    ///<summary>
    /// PostMessage
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "PostMessage")]
    public static extern int PostMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.I4)]int Msg, int wParam, int lParam);

    ///<summary>
    /// SendMessage
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)]uint Msg, IntPtr wParam, IntPtr lParam);

    ///<summary>
    /// SendMessage
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.I4)]int Msg, int wParam, int lParam);

    ///<summary>
    /// SendMessage
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.I4)]int Msg, int wParam, StringBuilder param);

    ///<summary>
    /// SendMessage
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.I4)]int Msg, int wParam, char[] param);

    /* BeginDeferWindowPos: Allocates memory for multiple window position
       structures. */

    [DllImport("user32.dll")]
    public static extern IntPtr BeginDeferWindowPos(int nNumWindows);

    /* DeferWindowPos: Prepares a window position structure specifying the new
       size and position of a window. */
    [DllImport("user32.dll")]
    public static extern IntPtr DeferWindowPos(IntPtr hWinPosInfo, IntPtr hWnd, IntPtr hWndInsertAfter,
       int x, int y, int Width, int Height, SetWindowPosFlags flags);

    /* EndDeferWindowPos: Simultaneously updates the position and size of one
       or more windows in a single screen-refresh cycle. */
    [DllImport("user32.dll")]
    public static extern bool EndDeferWindowPos(IntPtr hWinPosInfo);

    /// <summary>
    /// SetWindowPos
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetWindowPos")]
    public static extern bool SetWindowPos(
        IntPtr hWnd,                // window handle
        IntPtr hWndInsertAfter,     // placement-order handle
        int x,                  // horizontal position
        int y,                  // vertical position
        int Width,                 // width
        int Height,                 // height
        SetWindowPosFlags flags);                // window-positioning flags

    /// <summary>
    /// GetWindowRect
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetWindowRect")]
    public static extern bool GetWindowRect(
        IntPtr hwnd,
        ref NativeRect rect);

    /// <summary>
    /// GetClientRect
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetClientRect")]
    public static extern bool GetClientRect(
        IntPtr hwnd,
        ref NativeRect rect);

    ///<summary>
    /// SetForegroundWindow
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(
        IntPtr hWnd);

    ///<summary>
    /// ShowWindow
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "ShowWindow")]
    public static extern bool ShowWindow(
        IntPtr hWnd,
        int nCmdShow);

    ///<summary>
    /// IsIconic
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "IsIconic")]
    public static extern bool IsIconic(
        IntPtr hWnd);

    ///<summary>
    /// GetFocus
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetFocus")]
    public static extern IntPtr GetFocus();

    /// <summary>
    /// CopyMemory
    /// </summary>
    /// <param name="Destination"></param>
    /// <param name="Source"></param>
    /// <param name="Length"></param>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "RtlMoveMemory")]
    public static extern void CopyMemory(IntPtr Destination, IntPtr Source, [MarshalAs(UnmanagedType.U4)] uint Length);

    /// <summary>
    /// GetShortPathName
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "GetShortPathName", SetLastError = true)]
    public static extern uint GetShortPathName(
        string lpszLongPath,
        char[] lpszShortPath,
        int cchBuffer);

    /// <summary>
    /// SHGSI flags
    /// </summary>
    [Flags]
    public enum StockIconFlags : uint
    {
      /// <summary>
      /// SHGSI_ICONLOCATION
      /// </summary>
      SHGSI_ICONLOCATION = 0,
      ///<summary>
      /// SHGSI_ICON
      /// </summary>
      SHGSI_ICON = 0x000000100,     // get icon
      ///<summary>
      /// SHGSI_SYSICONINDEX
      /// </summary>
      SHGSI_SYSICONINDEX = 0x000004000,     // get system icon index
      ///<summary>
      /// SHGSI_LINKOVERLAY
      /// </summary>
      SHGSI_LINKOVERLAY = 0x000008000,     // put a link overlay on icon
      ///<summary>
      /// SHGSI_SELECTED
      /// </summary>
      SHGSI_SELECTED = 0x000010000,     // show icon in selected state
      ///<summary>
      /// SHGSI_LARGEICON
      /// </summary>
      SHGSI_LARGEICON = 0x000000000,     // get large icon
      ///<summary>
      /// SHGSI_SMALLICON
      /// </summary>
      SHGSI_SMALLICON = 0x000000001,     // get small icon
      ///<summary>
      /// SHGSI_SHELLICONSIZE
      /// </summary>
      SHGSI_SHELLICONSIZE = 0x000000004,     // get shell size icon
    }

    /// <summary>
    /// SHSTOCKICONID
    /// </summary>
    public enum StockIconId : uint
    {
      /// <summary>
      /// SIID_NONE
      /// </summary>
      NONE = 0,
      ///<summary>
      /// SIID_HELP
      /// </summary>
      QUESTION = 23,

      ///<summary>
      /// SIID_SHIELD
      /// </summary>
      SHIELD = 77,

      ///<summary>
      /// SIID_WARNING
      /// </summary>
      WARNING = 78,

      ///<summary>
      /// SIID_INFO
      /// </summary>
      INFO = 79,

      ///<summary>
      /// SIID_ERROR
      /// </summary>
      ERROR = 80,
    }

    /// <summary>
    /// SHSTOCKICONINFO
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct StockIconInfo
    {
      ///<summary>
      /// cbSize
      /// </summary>
      public uint cbSize;
      ///<summary>
      /// hIcon
      /// </summary>
      public IntPtr hIcon;
      ///<summary>
      /// iSysImageIndex
      /// </summary>
      public int iSysImageIndex;
      ///<summary>
      /// iIcon
      /// </summary>
      public int iIcon;
      ///<summary>
      /// szPath
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string szPath;     // max_path
    }

    /// <summary>
    /// Returns an HRESULT; the callers pass it to Marshal.ThrowExceptionForHR.
    /// </summary>
    [DllImport("Shell32.dll")]
    public static extern int SHGetStockIconInfo(StockIconId siid, StockIconFlags uFlags, ref StockIconInfo psii);

    /// <summary>
    /// HighWord
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int HighWord(System.IntPtr value)
    {
      // In a 64-bit process only the low 32 bits of the pointer are kept, matching how a 32-bit
      // process reads message parameters.
      var xy = Environment.Is64BitProcess
     ? (int)(value.ToInt64() & 0xFFFFFFFF)
     : value.ToInt32();
      // Masking after the shift removes sign extension: 0xFFFF0001 gives 0xFFFF, not -1. The
      // result is never negative.
      int answer = (xy >> 16) & 0xffff;

      return answer;
    }

    /// <summary>
    /// LowWord
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int LowWord(System.IntPtr value)
    {
      var xy = Environment.Is64BitProcess
     ? (int)(value.ToInt64() & 0xFFFFFFFF)
     : value.ToInt32();
      // Example: 0x00C80064 gives 0x64 (100) here and 0xC8 (200) from HighWord.
      int answer = xy & 0xffff;
      return answer;
    }

    /// <summary>
    /// SHSTOCKICONID
    /// </summary>
    /// <param name="sys_icon"></param>
    /// <returns></returns>
    public static Icon GetStockIcon(System.Drawing.Icon sys_icon)
    {
      try
      {
        StockIconId icon = User32.StockIconId.NONE;
        // SystemIcons are compared by reference; each pair of aliases maps to the same stock icon.
        // An icon that matches none of them is returned unchanged.
        if (sys_icon == SystemIcons.Exclamation)
          icon = User32.StockIconId.WARNING;
        if (sys_icon == SystemIcons.Warning)
          icon = User32.StockIconId.WARNING;
        if (sys_icon == SystemIcons.Information)
          icon = User32.StockIconId.INFO;
        if (sys_icon == SystemIcons.Asterisk)
          icon = User32.StockIconId.INFO;
        if (sys_icon == SystemIcons.Error)
          icon = User32.StockIconId.ERROR;
        if (sys_icon == SystemIcons.Hand)
          icon = StockIconId.ERROR;
        if (sys_icon == SystemIcons.Question)
          icon = StockIconId.QUESTION;
        if (sys_icon == SystemIcons.Shield)
          icon = StockIconId.SHIELD;

        if (icon != StockIconId.NONE)
        {
          StockIconInfo info = new User32.StockIconInfo();
          // cbSize must be the marshalled size of the struct, including the 260-character Unicode
          // path, or the shell call fails.
          info.cbSize = (uint)Marshal.SizeOf(typeof(StockIconInfo));
          Marshal.ThrowExceptionForHR(User32.SHGetStockIconInfo(icon, User32.StockIconFlags.SHGSI_ICON, ref info));
          // Icon.FromHandle does not take ownership of the handle, so disposing the Icon does not
          // destroy hIcon.
          Icon tmpico = Icon.FromHandle(info.hIcon);
          return tmpico;
        }
      }
      catch { }
      return sys_icon;
    }

    /// <summary>
    /// Saves ico from Shield stock (not included in FrameWork's SystemIcons)
    /// </summary>
    /// <param name="n"></param>
    /// <returns></returns>
    public static Icon GetStockIcon(uint n)
    {
      try
      {
        // Any number is cast without a range check; an id the shell rejects ends up as
        // SystemIcons.Shield.
        StockIconId icon = (StockIconId)n;
        StockIconInfo info = new User32.StockIconInfo();
        info.cbSize = (uint)Marshal.SizeOf(typeof(StockIconInfo));
        Marshal.ThrowExceptionForHR(User32.SHGetStockIconInfo(icon, User32.StockIconFlags.SHGSI_ICON, ref info));
        Icon tmpico = Icon.FromHandle(info.hIcon);
        return tmpico;
      }
      catch { return SystemIcons.Shield; }
    }
  }
}
