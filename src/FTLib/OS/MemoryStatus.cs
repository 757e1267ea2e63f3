/*
 * Reads total and available physical memory through GlobalMemoryStatusEx. The total is cached in a
 * static field after the first positive read, while the available figure is queried fresh on every
 * call. Both methods return -1 if the call throws.
 */
using System.Runtime.InteropServices;

namespace FTLib.OS
{
  public class MemoryStatus
  {
    /// <summary>
    /// GlobalMemoryStatusEx
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    [DllImport("kernel32.dll")]
    private static extern int GlobalMemoryStatusEx(ref MemoryStatusEx buffer);

    [StructLayout(LayoutKind.Sequential)]
    private struct MemoryStatusEx
    {
      public int dwLength;
      public int dwMemoryLoad;
      public long ullTotalPhys;
      public long ullAvailPhys;
      public long ullTotalPageFile;
      public long ullAvailPageFile;
      public long ullTotalVirtual;
      public long ullAvailVirtual;
      public long ullAvailExtendedVirtual;
    }

    /// <summary>
    /// Zero means not yet read; it is set only on a successful total read.
    /// </summary>
    private static long cachedTotalPhys = 0;

    /// <summary>
    /// GetTotalPhys
    /// </summary>
    /// <returns></returns>
    public unsafe static long GetTotalPhys()
    {
      // Only a positive value counts as cached, so a zero result is queried again on the next
      // call.
      if (cachedTotalPhys > 0)
        return cachedTotalPhys;
      try
      {
        MemoryStatusEx status;

        status = new MemoryStatusEx();
        // The API reads dwLength as the structure size, so it must be set before the call.
        status.dwLength = sizeof(MemoryStatusEx);
        GlobalMemoryStatusEx(ref status);
        return cachedTotalPhys = status.ullTotalPhys;
      }
      catch
      {
        return -1;
      }
    }

    /// <summary>
    /// GetAvailPhys
    /// </summary>
    /// <returns></returns>
    public unsafe static long GetAvailPhys()
    {
      try
      {
        MemoryStatusEx status;

        status = new MemoryStatusEx();
        status.dwLength = sizeof(MemoryStatusEx);
        GlobalMemoryStatusEx(ref status);

        return status.ullAvailPhys;
      }
      catch
      {
        return -1;
      }
    }

  }
}
