/*
 * CreateBackup copies a file to a hidden sibling with the .bak extension, and TrySplitFileName
 * separates a "path|name" string into the file path and the name after the bar.
 */
using System;
using System.IO;

namespace FTLib
{
    public static class FileUtilities
    {
        /// <summary>
        /// Returns true when there is nothing to back up (null name, missing file or empty file) or
        /// when the copy succeeded, and false only when the copy failed. Because the extension is
        /// replaced, "plan.circ" and "plan.prj" in one folder share "plan.bak".
        /// </summary>
        public static bool CreateBackup(string file_name)
        {
            if (file_name != null && File.Exists(file_name))
            {
                try
                {
                    var fileInfo = new FileInfo(file_name);
                    if (fileInfo != null && fileInfo.Length > 0)
                    {
                        string bfile = Path.ChangeExtension(file_name, FTLib.FileExtensions.bak);
                        try
                        {
                            if (File.Exists(bfile))
                            {
                                File.SetAttributes(bfile, FileAttributes.Normal);
                            }
                        }
                        catch { }

                        File.Copy(file_name, bfile, true);
                        try
                        {
                            File.SetAttributes(bfile, FileAttributes.Hidden);
                        }
                        catch { }
                    }
                    return true;
                }
                catch { }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only for exactly one "|" with an existing file before it and a non-empty
        /// name after it. When the file exists but the name is empty, the outputs are already split
        /// yet the result is false.
        /// </summary>
        public static bool TrySplitFileName(string file_name, out string filePath, out string subName)
        {
            filePath = file_name;
            subName = null;

            if (file_name != null && file_name.Contains("|") == true)
            {
                string[] parts = file_name.Split('|');
                if (parts.Length == 2 && File.Exists(parts[0]) == true)
                {
                    filePath = parts[0];
                    subName = parts[1];
                    return false == string.IsNullOrEmpty(filePath) && false == string.IsNullOrEmpty(subName);
                }
            }
            return false;
        }
    }
}
