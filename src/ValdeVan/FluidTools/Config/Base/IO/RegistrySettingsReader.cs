/*
 * Reads saved option values back from a key under HKEY_CURRENT_USER into an options collection.
 * LoadValuesInto walks the collection and has each option call back into the Visit overload for
 * its type, so the option type decides which registry names are read. Scalar options get their
 * registry values as text through SetNewValue, which does the parsing. List and dictionary options
 * are emptied first and then rebuilt from a subkey named after the option, using the numbered
 * names from the base class. Each Visit traces and swallows its own exceptions, so one unreadable
 * option does not stop the others from loading.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using ValdeVan.FluidTools.Config.Base.Options;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public class RegistrySettingsReader : RegistrySettingsBase, IOptionsReader, IGenericOptionVisitor, IOptionVisitor, IMeasureOptionVisitor, IConstrainedGenericOptionVisitor, IPointOptionVisitor, ISizeOptionVisitor, IRectangleOptionVisitor, IWindowStateListOptionVisitor,
        IComponentLibraryStateListOptionVisitor, IDatabaseStateListOptionVisitor, ITranslationTableStateListOptionVisitor, IStringDictionaryOptionVisitor
    {
        /// <summary>
        /// Path relative to HKEY_CURRENT_USER, set once by the constructor. Every lookup is made
        /// under it, and a null or empty path makes LoadValuesInto return false without reading
        /// anything.
        /// </summary>
        protected string m_RegistryPath;

        protected internal RegistrySettingsReader(string registryPathWithinHKCU)
        {
            m_RegistryPath = registryPathWithinHKCU;
        }

        public string AppName { get; set; }

        /// <summary>
        /// Returns false when no path is set or when an exception escapes the walk. The Visit
        /// overloads catch their own errors, so only exceptions from enumerating the collection or
        /// from Accept reach the catch here. Options visited before such an exception keep their
        /// loaded values.
        /// </summary>
        public virtual bool LoadValuesInto(OptionsCollection options)
        {
            try
            {
                if (string.IsNullOrEmpty(m_RegistryPath))
                {
                    return false;
                }

                foreach (IOption option in options)
                {
                    // Double dispatch: the option picks the Visit overload that matches its own
                    // type and passes itself to it.
                    option.Accept(this);
                }

                // True means every option was visited, not that any stored value was found.
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.LoadValuesInto: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Joins the base path and the subkey with exactly one backslash. For example,
        /// "Software\Tool" plus "Windows" gives "Software\Tool\Windows", and a base path that
        /// already ends in a backslash gets no second one.
        /// </summary>
        protected virtual RegistryKey OpenSubKeyForReading(string registryPathWithinHKCU, string subKey)
        {
            string path = registryPathWithinHKCU;

            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }

            path += subKey;

            // Returns null when the subkey does not exist. Every list visitor checks for this and
            // then leaves its list empty.
            return Registry.CurrentUser.OpenSubKey(path, RegistryKeyPermissionCheck.ReadSubTree);
        }

        /// <summary>
        /// Looks the name up directly under the configured root path.
        /// </summary>
        protected virtual object GetRegistryValue(string name)
        {
            return GetRegistryValue(m_RegistryPath, name);
        }

        /// <summary>
        /// Opens the key read-only on every call and disposes it before returning. A missing key, a
        /// missing value and an exception all produce null, so callers treat them alike and leave
        /// the option unchanged.
        /// </summary>
        public virtual object GetRegistryValue(string registryPathWithinHKCU, string name)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPathWithinHKCU))
                {
                    if (key != null)
                    {
                        return key.GetValue(name);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.GetRegistryValue(path, name): " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Converts whatever type the registry returns to text and lets the option parse it. A
        /// missing value leaves the option at its current value.
        /// </summary>
        public virtual void Visit<T>(GenericOption<T> option)
        {
            try
            {
                object value = GetRegistryValue(option.Ident);

                if (value != null)
                {
                    option.SetNewValue(value.ToString());
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(GenericOption): " + e.Message);
            }
        }

        public virtual void Visit<T>(ConstrainedGenericOption<T> option) where T : IComparable<T>
        {
            // The cast routes constrained options through the generic path, so both are read from
            // the same single value named after Ident.
            Visit((GenericOption<T>)option);
        }

        /// <summary>
        /// Reads the unit first, then the number, and passes each to SetNewValue on its own. Either
        /// part can be applied without the other, and the unit is already set when the number
        /// arrives.
        /// </summary>
        public virtual void Visit(MeasureOption option)
        {
            try
            {
                object value = GetRegistryValue(option.Ident + UnitPostfix);

                if (value != null)
                {
                    option.SetNewValue(value.ToString());
                }

                value = GetRegistryValue(option.Ident + ValuePostfix);

                if (value != null)
                {
                    option.SetNewValue(value.ToString());
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(UnitOption): " + e.Message);
            }
        }

        /// <summary>
        /// Both coordinates must exist before anything is applied. For example, X = 10 and Y = 20
        /// give the text "10,20".
        /// </summary>
        public virtual void Visit(PointOption option)
        {
            try
            {
                object valueX = GetRegistryValue(option.Ident + PointXPostfix);
                object valueY = GetRegistryValue(option.Ident + PointYPostfix);

                if (valueX != null && valueY != null)
                {
                    option.SetNewValue(valueX.ToString() + "," + valueY.ToString());
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(PointOption): " + e.Message);
            }
        }

        /// <summary>
        /// Same rule as for points, using the Width and Height names. For example, 300 and 200 give
        /// "300,200".
        /// </summary>
        public virtual void Visit(SizeOption option)
        {
            try
            {
                object valueX = GetRegistryValue(option.Ident + SizeWidthPostfix);
                object valueY = GetRegistryValue(option.Ident + SizeHeigntPostfix);

                if (valueX != null && valueY != null)
                {
                    option.SetNewValue(valueX.ToString() + "," + valueY.ToString());
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(SizeOption): " + e.Message);
            }
        }

        /// <summary>
        /// Reuses the point and size postfixes, so a rectangle's four values have the same names a
        /// point and a size with the same Ident would use. All four must be present. For example,
        /// 10, 20, 300 and 200 give "10,20,300,200".
        /// </summary>
        public virtual void Visit(RectangleOption option)
        {
            try
            {
                object valuePointX = GetRegistryValue(option.Ident + PointXPostfix);
                object valuePointY = GetRegistryValue(option.Ident + PointYPostfix);
                object valueSizeX = GetRegistryValue(option.Ident + SizeWidthPostfix);
                object valueSizeY = GetRegistryValue(option.Ident + SizeHeigntPostfix);

                if ((valuePointX != null) && (valuePointY != null) && (valueSizeX != null) && (valueSizeY != null))
                {
                    option.SetNewValue(valuePointX.ToString() + "," + valuePointY.ToString() + "," +
                        valueSizeX.ToString() + "," + valueSizeY.ToString());
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(RectangleOption): " + e.Message);
            }
        }

        /// <summary>
        /// The list is created or cleared before the subkey is opened, so afterwards it holds only
        /// what is stored, and it is empty when the subkey is missing.
        /// </summary>
        public virtual void Visit(WindowStateListOption option)
        {
            try
            {
                if (option.Value == null)
                {
                    option.Value = new List<WindowState>();
                }
                else
                {
                    option.Value.Clear();
                }

                using (RegistryKey optionListRoot = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if (optionListRoot == null)
                    {
                        return;
                    }

                    // ValueCount counts every value in the subkey, not windows. Each window is
                    // written with eleven values, so with two windows i runs from 0 to 21. Window1
                    // and Window2 are found, and Window3 through Window22 return null and are
                    // skipped. Because the loop uses continue rather than break, a gap in the
                    // numbering does not end it.
                    for (int i = 0; i < optionListRoot.ValueCount; i++)
                    {
                        var state = new WindowState();
                        string prefix = WindowStatePrefix + (i + 1);

                        object value = optionListRoot.GetValue(prefix);

                        if (value == null)
                        {
                            continue;
                        }

                        // The bare prefix value holds the file name, and a window entry is kept
                        // only when this value exists.
                        state.FileName = value.ToString();

                        object pointXValue = optionListRoot.GetValue(prefix + PointXPostfix);
                        object pointYValue = optionListRoot.GetValue(prefix + PointYPostfix);

                        if ((pointXValue != null) && (pointYValue != null))
                        {
                            // The direct int casts expect DWORD values, which the writer produces
                            // by passing ints to SetValue. Any other stored type throws, and the
                            // outer catch then abandons the rest of the list; entries already
                            // added stay in it.
                            state.Location = new Point((int)pointXValue, (int)pointYValue);
                        }

                        object sizeXValue = optionListRoot.GetValue(prefix + SizeWidthPostfix);
                        object sizeYValue = optionListRoot.GetValue(prefix + SizeHeigntPostfix);

                        if ((sizeXValue != null) && (sizeYValue != null))
                        {
                            state.Size = new Size((int)sizeXValue, (int)sizeYValue);
                        }

                        object scrollXValue = optionListRoot.GetValue(prefix + ScrollXPostfix);
                        object scrollYValue = optionListRoot.GetValue(prefix + ScrollYPostfix);

                        if ((scrollXValue != null) && (scrollYValue != null))
                        {
                            state.FocusPoint = new Point((int)scrollXValue, (int)scrollYValue);
                        }

                        object minimizedValue = optionListRoot.GetValue(prefix + MinimizedPostfix);

                        if (minimizedValue != null)
                        {
                            bool boolValue;

                            // The writer stores booleans through SetValue as text such as "True",
                            // so they are parsed back here. Text that does not parse leaves the
                            // state's default in place.
                            if (bool.TryParse(minimizedValue.ToString(), out boolValue))
                            {
                                state.Minimized = boolValue;
                            }
                        }

                        object maximizedValue = optionListRoot.GetValue(prefix + MaximizedPostfix);

                        if (maximizedValue != null)
                        {
                            bool boolValue;

                            if (bool.TryParse(maximizedValue.ToString(), out boolValue))
                            {
                                state.Maximized = boolValue;
                            }
                        }

                        object zoomValue = optionListRoot.GetValue(prefix + ZoomPostfix);

                        if (zoomValue != null)
                        {
                            state.Zoom = (int)zoomValue;
                        }

                        object indexValue = optionListRoot.GetValue(prefix + ShowIndexPostfix);

                        if (indexValue != null)
                        {
                            state.ShowIndex = (int)indexValue;
                        }

                        // Entries are added in ascending number order, which matches the list
                        // order the writer used.
                        option.Value.Add(state);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(WindowStateListOption): " + e.Message);
            }
        }

        /// <summary>
        /// Each library is stored as its own subkey named Tab1, Tab2 and so on, holding a FileName
        /// value and numbered ExpandedFolder values.
        /// </summary>
        public virtual void Visit(ComponentLibraryStateListOption option)
        {
            try
            {
                if (option.Value == null)
                {
                    option.Value = new List<ComponentLibraryState>();
                }
                else
                {
                    option.Value.Clear();
                }

                using (RegistryKey optionListRoot = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if (optionListRoot == null)
                    {
                        return;
                    }

                    // SubKeyCount bounds the loop, and each index i opens the subkey named by
                    // GetTabName(i), so i = 0 opens "Tab1".
                    for (int i = 0; i < optionListRoot.SubKeyCount; i++)
                    {
                        var state = new ComponentLibraryState();
                        string prefix = GetTabName(i);

                        using (RegistryKey keys = optionListRoot.OpenSubKey(prefix, RegistryKeyPermissionCheck.ReadSubTree))
                        {
                            object value = keys.GetValue(FileName);

                            if (value != null)
                            {
                                state.FileName = value.ToString();
                            }

                            // ValueCount includes the FileName value, so l runs one step past the
                            // number of folders. For example, FileName plus three folders gives a
                            // count of 4, and the fourth lookup, ExpandedFolder4, returns null and
                            // is skipped.
                            for (int l = 0; l < keys.ValueCount; l++)
                            {
                                object expdFolderValue = keys.GetValue(GetExpandedFolderName(l));

                                if (expdFolderValue != null)
                                {
                                    state.m_RemoveCluster.Add(expdFolderValue.ToString());
                                }
                            }

                            option.Value.Add(state);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(ComponentLibraryStateListOption): " + e.Message);
            }
        }

        /// <summary>
        /// The list is reset and then refilled from values named Database1, Database2 and so on in
        /// the option's subkey.
        /// </summary>
        public virtual void Visit(DatabaseStateListOption option)
        {
            try
            {
                if (option.Value == null)
                {
                    option.Value = new List<DatabaseState>();
                }
                else
                {
                    option.Value.Clear();
                }

                using (RegistryKey optionListRoot = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if (optionListRoot == null)
                    {
                        return;
                    }

                    // ValueCount only bounds the search. Numbers without a stored value are
                    // skipped rather than ending the loop.
                    for (int i = 0; i < optionListRoot.ValueCount; i++)
                    {
                        var state = new DatabaseState();
                        string prefix = DatabaseStatePrefix + (i + 1);

                        object value = optionListRoot.GetValue(prefix);

                        if (value == null)
                        {
                            continue;
                        }

                        state.FileName = value.ToString();

                        option.Value.Add(state);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(DatabaseStateListOption): " + e.Message);
            }
        }

        /// <summary>
        /// Follows the database layout, but the names are TransTable1, TransTable2 and so on.
        /// </summary>
        public virtual void Visit(TranslationTableStateListOption option)
        {
            try
            {
                if (option.Value == null)
                {
                    option.Value = new List<TranslationTableState>();
                }
                else
                {
                    option.Value.Clear();
                }

                using (RegistryKey optionListRoot = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if (optionListRoot == null)
                    {
                        return;
                    }

                    for (int i = 0; i < optionListRoot.ValueCount; i++)
                    {
                        var state = new TranslationTableState();
                        string prefix = TranslationTableStatePrefix + (i + 1);

                        object value = optionListRoot.GetValue(prefix);

                        if (value == null)
                        {
                            continue;
                        }

                        state.FileName = value.ToString();

                        option.Value.Add(state);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(TranslationTableStateListOption): " + e.Message);
            }
        }

        /// <summary>
        /// Each entry is stored as a pair of values named with a number first, such as "1Key" and
        /// "1Value".
        /// </summary>
        public void Visit(StringDictionaryOption option)
        {
            try
            {
                if (option.Value == null)
                {
                    option.Value = new Dictionary<string, string>();
                }
                else
                {
                    option.Value.Clear();
                }

                using (RegistryKey optionListRoot = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if(optionListRoot == null)
                    {
                        return;
                    }

                    // Each entry takes two values, so ValueCount is twice the number of entries.
                    // The second half of the loop finds no pairs and skips them.
                    for (int i = 0; i < optionListRoot.ValueCount; ++i)
                    {
                        string keyName = string.Format("{0}{1}", i + 1, KeyPostfix);
                        string valueName = string.Format("{0}{1}", i + 1, ValuePostfix);

                        object keyValue = optionListRoot.GetValue(keyName);

                        if (keyValue == null)
                        {
                            // An entry is dropped unless both halves of its pair exist.
                            continue;
                        }

                        object valueValue = optionListRoot.GetValue(valueName);

                        if (valueValue == null)
                        {
                            continue;
                        }

                        // The casts expect string values. Any other stored type throws, and the
                        // outer catch then ends the load with the entries read so far.
                        string key = (string)keyValue;

                        // Empty keys are skipped, and for a duplicate key the lower-numbered pair
                        // wins.
                        if (!string.IsNullOrEmpty(key) && !option.Value.ContainsKey(key))
                        {
                            option.Value.Add(key, (string)valueValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsReader.Visit(StringDictionaryOption): " + e.Message);
            }
        }
    }
}
