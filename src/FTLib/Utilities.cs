using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Text.RegularExpressions;  // for IsNumeric
using System.Reflection;  // for getting Version info
using System.Drawing;

namespace FTLib
{
    /// <summary>
    /// Assert and Verify evaluate their argument but never check it, and Error and Trace do
    /// nothing, so these calls keep only the side effects of their arguments.
    /// </summary>
    public static class FTAssert  // FT assert that does not use Debug.Assert.
        // Unlike the use of Debug.Assert, the condition in the Assert argument is evaluated regardless of whether the code is compiled for release or debug.
    {
        public static void Assert(bool cond)
        {
            bool BoolTemp = cond;
        }

        public static void Verify(bool cond)  // Verify is provided for Debug.Assert comapatibility
        {
            bool BoolTemp = cond;
        }

        public static void Error(string msg)
        {
        }
        public static void Trace(string msg)
        {
        }

        /// <summary>
        /// The text that FTIdentCode writes to the trace for a caught exception (nothing when empty):
        /// its type and message.
        /// </summary>
        public static string _f3b42_(Exception exc)
        {
            return exc == null ? string.Empty : exc.GetType().Name + ": " + exc.Message;
        }
    }

    public static class Util
    {
        /// <summary>
        /// Check if a point is on the screen. If not, send to 0,0.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static System.Drawing.Point CheckPointVisibility(System.Drawing.Point p)
        {
            try
            {
                Rectangle tiny_rect = new Rectangle(p, new Size(200, 32));  // Only test one corner of the window
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)  // Check in all screens 
                {
                    // Only a 200x32 area at the window's corner is tested, roughly a title bar, so
                    // the window counts as reachable when that strip touches some screen.
                    if (screen.Bounds.IntersectsWith(tiny_rect)  // If the window will at least partially fit on the screen AND is mostly below the top edge of the screen
                        && (p.Y >= screen.Bounds.Top - 10f * SharedResources.dpi_scale))  // Don't let the YCoor of the window title bar go off the top of screen
                    {
                        return p;  // Great. Put it there
                    }
                }
                // AllScreens[0] is used as the main screen; the fallback position is the top-left
                // corner of its working area, which leaves out the taskbar.
                Rectangle desktop = System.Windows.Forms.Screen.AllScreens[0].WorkingArea;  // Put it in the upper left corner of the main screen.
                return desktop.Location;
            }
            catch
            {
            }
            // This point is reached only if enumerating the screens threw an exception.
            return new Point(10, 10);  // Put it in the upper left corner of the screen if there were any Win32 errors. 
        }
        /// <summary>
        /// Gets the Windows Security Identifier for the current user.
        /// </summary>
        /// <returns>User's wSID in Base64.</returns>
        public static string GetUserWSID()
        {
            System.Security.Principal.WindowsIdentity curr_user = System.Security.Principal.WindowsIdentity.GetCurrent();
            System.Security.Principal.SecurityIdentifier sid = curr_user.User;
            // The SID string, such as "S-1-5-21-…", is Base64-encoded rather than returned raw.
            string res = Utilities.MiscStringUtilities.Base64Encode(sid.ToString());
            return res;
        }

        public static bool IsProcessRunning(string process_name)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(process_name);  // Returns an array 
                if (processes.Length > 0)
                {
                    int my_session_id = Process.GetCurrentProcess().SessionId;
                    foreach (Process proc in processes)
                    {
                        // Only processes in the caller's own session count, so one started by
                        // another user or on the login screen is ignored.
                        if (proc.SessionId == my_session_id)  // Check if this is the same session. Prevents conflicts at login screen. 
                            return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }

    public static class StringUtil
    {
        const int RIGHT_TO_LEFT_FIRST_CHARACTER = 1470; //0x05BE
        const int RIGHT_TO_LEFT_LAST_CHARACTER = 68479; //0x10B7F

        /// <summary>
        /// Utilities to determine whether text is written in right to left fashion, such as Hebrew or Arabic.
        /// MSFT code: https://code.msdn.microsoft.com/windowsapps/Snippet-to-detect-Arabic-c6c88302
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsAnyCharacterRightToLeft(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return false;
            }

            try
            {
                // The index moves forward by 2 over a surrogate pair so the low half is never read
                // on its own.
                for (int i = 0; i < s.Length;)
                {
                    // Get the full character; provides support for the astral planes.
                    int ch = char.ConvertToUtf32(s, i);
                    if (AarIsRightToLeft(ch))
                    {
                        return true;
                    }
                    i += char.IsSurrogatePair(s, i) ? 2 : 1;
                }
            }
            catch (Exception er)
            {
                Trace.WriteLine("Exception in IsAnyCharacterRightToLeft: " + er.Message); // We avoided dialogs, since there is nothing the user can do about this exception. 
                // If we do get this trace, it could possibly be due to corrupt text
            }
            return false;
        }
        /// <summary>
        /// Checks if a given unicode is right-to-left character.
        /// </summary>
        /// <param name="ch"></param>
        /// <returns>Returns true if RTL.</returns>
        private static bool AarIsRightToLeft(int ch)
        {
            bool is_rtl = false;
            // The outer range check rejects most text, such as Latin or CJK, cheaply before the
            // detailed block tests run.
            if (ch >= RIGHT_TO_LEFT_FIRST_CHARACTER && ch <= RIGHT_TO_LEFT_LAST_CHARACTER)
            {
                // Values from 2143 to 64284 are right-to-left only when they are the single mark
                // 8207; everything else in that span returns false.
                if (ch <= 2142)  // Hebrew, Arabic, Syriac, Thaana, NKo, Samaritan and Mandaic blocks
                {
                    is_rtl = (ch == 1470) || (ch == 1472) || (ch == 1475) || (ch == 1478) ||
                             (ch >= 1488 && ch <= 1514) ||
                             (ch >= 1520 && ch <= 1524) ||
                             (ch == 1544) || (ch == 1547) || (ch == 1549) || (ch == 1563) ||
                             (ch >= 1566 && ch <= 1610) ||
                             (ch >= 1645 && ch <= 1647) ||
                             (ch >= 1649 && ch <= 1749) ||
                             (ch >= 1765 && ch <= 1766) ||
                             (ch >= 1774 && ch <= 1775) ||
                             (ch >= 1786 && ch <= 1805) ||
                             (ch == 1808) ||
                             (ch >= 1810 && ch <= 1839) ||
                             (ch >= 1869 && ch <= 1957) ||
                             (ch == 1969) ||
                             (ch >= 1984 && ch <= 2026) ||
                             (ch >= 2036 && ch <= 2037) ||
                             (ch == 2042) ||
                             (ch >= 2048 && ch <= 2069) ||
                             (ch == 2074) || (ch == 2084) || (ch == 2088) ||
                             (ch >= 2096 && ch <= 2110) ||
                             (ch >= 2112 && ch <= 2136) ||
                             (ch == 2142);
                }
                else if (ch == 8207)  // Right-To-Left Mark
                {
                    is_rtl = true;
                }
                else if (ch >= 64285)  // Presentation forms and the astral planes
                {
                    is_rtl = (ch == 64285) ||
                             (ch >= 64287 && ch <= 64296) ||
                             (ch >= 64298 && ch <= 64310) ||
                             (ch >= 64312 && ch <= 64316) ||
                             (ch == 64318) ||
                             (ch >= 64320 && ch <= 64321) ||
                             (ch >= 64323 && ch <= 64324) ||
                             (ch >= 64326 && ch <= 64449) ||
                             (ch >= 64467 && ch <= 64829) ||
                             (ch >= 64848 && ch <= 64911) ||
                             (ch >= 64914 && ch <= 64967) ||
                             (ch >= 65008 && ch <= 65020) ||
                             (ch >= 65136 && ch <= 65140) ||
                             (ch >= 65142 && ch <= 65276) ||
                             (ch >= 67584 && ch <= 67589) ||
                             (ch == 67592) ||
                             (ch >= 67594 && ch <= 67637) ||
                             (ch >= 67639 && ch <= 67640) ||
                             (ch == 67644) ||
                             (ch >= 67647 && ch <= 67669) ||
                             (ch >= 67671 && ch <= 67679) ||
                             (ch >= 67840 && ch <= 67867) ||
                             (ch >= 67872 && ch <= 67897) ||
                             (ch == 67903) ||
                             (ch == 68096) ||
                             (ch >= 68112 && ch <= 68115) ||
                             (ch >= 68117 && ch <= 68119) ||
                             (ch >= 68121 && ch <= 68147) ||
                             (ch >= 68160 && ch <= 68167) ||
                             (ch >= 68176 && ch <= 68184) ||
                             (ch >= 68192 && ch <= 68223) ||
                             (ch >= 68352 && ch <= 68405) ||
                             (ch >= 68416 && ch <= 68437) ||
                             (ch >= 68440 && ch <= 68466) ||
                             (ch >= 68472 && ch <= 68479);
                }
            }
            return is_rtl;
        }
    }

    public static class Win
    {
        public const string RegKeyMT = "Software\\ValdeVan\\FluidDraw\\Settings";
        /// <summary>
        /// Check the number of enabled processors. min is always 1. 
        /// </summary>
        /// <returns></returns>
        public static int ApplicationProcessorCount()
        {
            // The MT value can turn off multiprocessing: when it reads false, only one processor
            // is reported whatever the affinity mask says.
            Microsoft.Win32.RegistryKey MTKey = Win32.OpenSubKey(Win.RegKeyMT);
            if (MTKey != null)
            {
                bool mt = true;
                // If MT is missing, the default "True" applies; if the stored text does not parse,
                // TryParse sets mt to false and the method returns 1.
                Boolean.TryParse((string)MTKey.GetValue("MT", mt.ToString()), out mt);	// check parseable (user backup/restore)
                MTKey.Close();
                if (!mt)
                    return 1;
            }

            int count = 0;
            try
            {
                System.IntPtr mask = System.Diagnostics.Process.GetCurrentProcess().ProcessorAffinity;
                // ToInt32 throws OverflowException in a 64-bit process when the affinity mask has
                // a bit above 31 set; the empty catch then leaves count at 0 and the method
                // returns 1.
                int _mask = mask.ToInt32();
                // Testing _mask > 0 stops the loop on a negative value, so a mask with bit 31 set
                // counts no processors and falls back to 1. Example: mask 0b1011 counts 3.
                while (_mask > 0)
                {
                    if ((_mask & 0x1) == 0x1)
                    {
                        count++;
                    }
                    _mask >>= 1;
                }
            }
            catch
            {
            }

            // The result is never below 1, even when the affinity read fails, so callers can
            // divide by it or size work by it.
            if (count < 1)
                count = 1;

            return count;

        }
        /// <summary>
        /// Calculated CPU speed, approx. Caps at 3.5GHz. 
        /// </summary>
        /// <returns></returns>
        public static long ApplicationProcessorSpeed()
        {
            long speed = FTLib.OS.PROCESSOR.GetProcessorSpeedCpuid();
            // The cap limits timing-based estimates on fast processors to 3.5 GHz; lower speeds
            // pass through unchanged.
            if (speed > 3500000000)  // Cap the effective clock speed at 3.5GHz, e.g. I7 computers that it say can run up to 4.4GHz
                speed = 3500000000;
            return speed;
        }
        public static long ApplicationProcessorSpeedInverse()
        {
            long speed = FTLib.OS.PROCESSOR.GetProcessorSpeedPerfCounter();
            if (speed > 3500000000)  // Cap the effective clock speed at 3.5GHz, e.g. I7 computers that it say can run up to 4.4GHz
                speed = 3500000000;
            return speed;
        }
    }

    public static class Win32
    {
        public static Microsoft.Win32.RegistryKey OpenSubKey(string key_str)
        {
            // The returned key is opened read-only, and the caller owns it and must close it; the
            // result may be null.
            Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key_str);

            // The fallback to the .DEFAULT user hive applies only when the current user lacks the
            // key and the path ends in "default" or "professional", compared case-insensitively;
            // any other missing key returns null.
            if (subkey == null && key_str.ToLower().EndsWith(@"default"))
            {
                // Path.Combine joins with a backslash, which is also the registry separator, so
                // this opens ".DEFAULT\" followed by key_str under HKEY_USERS.
                subkey = Microsoft.Win32.Registry.Users.OpenSubKey(System.IO.Path.Combine(@".DEFAULT", key_str));
            }
            else
                if (subkey == null && key_str.ToLower().EndsWith(@"professional"))
            {
                subkey = Microsoft.Win32.Registry.Users.OpenSubKey(System.IO.Path.Combine(@".DEFAULT", key_str));
            }
            return subkey;
        }
        /// <summary>
        /// Opens a subkey in the Users.DEFAULT section. This contains windows-wide settings, and is present mainly on Windows Server installations. 
        /// </summary>
        /// <param name="key_str"></param>
        /// <returns></returns>
        public static Microsoft.Win32.RegistryKey OpenSubKeyToDefault(string key_str)
        {
            Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.Users.OpenSubKey(System.IO.Path.Combine(@".DEFAULT", key_str),
                writable: false);
            return subkey;
        }

        /// <summary>
        /// Copies a key recursively from one location to another.
        /// </summary>
        /// <param name="parentKey">Key to copy key into. Usually Registry.CurrentUser.OpenSubKey...</param>
        /// <param name="keyNameToCopy">Source key.</param>
        /// <param name="newKeyName">Destination key name.</param>
        /// <returns></returns>
        public static bool RegistryCopyKey(Microsoft.Win32.RegistryKey parentKey, string keyNameToCopy, string newKeyName)
        {
            try
            {
                //Create new key
                using (Microsoft.Win32.RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName))
                using (Microsoft.Win32.RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy))
                    RegistryCopyRecursion(sourceKey, destinationKey);
                // True means the whole tree was copied; failures inside the recursion are
                // rethrown and do not reach this point.
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Values are copied with their original RegistryValueKind so types such as DWORD or
        /// ExpandString stay the same rather than being stored as strings.
        /// </summary>
        static void RegistryCopyRecursion(
          Microsoft.Win32.RegistryKey sourceKey, Microsoft.Win32.RegistryKey destinationKey)
        {
            // Any failure ends the copy of this subtree and is passed up, so RegistryCopyKey
            // returns false; a partial copy can remain.
            try
            {
                //copy all the values
                foreach (string valueName in sourceKey.GetValueNames())
                {
                    object objValue = sourceKey.GetValue(valueName);
                    Microsoft.Win32.RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                    destinationKey.SetValue(valueName, objValue, valKind);
                }

                //For Each subKey 
                //Create a new subKey in destinationKey 
                //Call myself 
                foreach (String sourceSubkeyName in sourceKey.GetSubKeyNames())
                {
                    using (Microsoft.Win32.RegistryKey sourceSubkey = sourceKey.OpenSubKey(sourceSubkeyName))
                    using (Microsoft.Win32.RegistryKey destSubkey = destinationKey.CreateSubKey(sourceSubkeyName))
                        RegistryCopyRecursion(sourceSubkey, destSubkey);
                }
            }
            catch { throw; }
        }
    }
}
