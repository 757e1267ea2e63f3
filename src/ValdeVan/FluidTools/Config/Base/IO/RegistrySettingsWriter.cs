/*
 * Writes option values into a key under HKEY_CURRENT_USER, using the same names that
 * RegistrySettingsReader reads back. SaveValuesFrom opens or creates the root key and holds it in
 * m_OutputRootNode for the whole walk, and each option dispatches to its Visit overload. The field
 * is cleared afterwards, so a Visit call made outside a save returns without writing. Scalar
 * options become one or more named values under the root. List and dictionary options replace a
 * whole subkey named after the option with freshly numbered entries. Each Visit traces and
 * swallows its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using ValdeVan.FluidTools.Config.Base.Options;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ValdeVan.FluidTools.Config.Base.IO
{
    public class RegistrySettingsWriter : RegistrySettingsBase, IOptionsWriter, IGenericOptionVisitor, IOptionVisitor, IConstrainedGenericOptionVisitor, IIntegerOptionVisitor, IDoubleOptionVisitor, IMeasureOptionVisitor, IPointOptionVisitor, ISizeOptionVisitor, IRectangleOptionVisitor, IWindowStateListOptionVisitor,
        IComponentLibraryStateListOptionVisitor, IDatabaseStateListOptionVisitor, ITranslationTableStateListOptionVisitor, IStringDictionaryOptionVisitor, IPathOptionVisitor
    {
        protected string m_RegistryPath;
        /// <summary>
        /// Set only while SaveValuesFrom runs. It is null at all other times, and every Visit
        /// checks for null before writing.
        /// </summary>
        protected RegistryKey m_OutputRootNode;

        public bool SaveDefaultValues { get; set; }

        protected internal RegistrySettingsWriter(string registryPathWithinHKCU)
        {
            m_RegistryPath = registryPathWithinHKCU;
        }

        public string AppName { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// CreateSubKey opens the key if it exists and creates it otherwise. Returns false for a
        /// missing path or when an exception escapes the loop.
        /// </summary>
        public virtual bool SaveValuesFrom(IEnumerable<IOption> options)
        {
            try
            {
                if (string.IsNullOrEmpty(m_RegistryPath))
                {
                    return false;
                }

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_RegistryPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    m_OutputRootNode = key;

                    foreach (IOption option in options)
                    {
                        option.Accept(this);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.SaveValuesFrom: " + e.Message);
            }
            finally
            {
                // Runs after the key has been disposed, so no Visit can use a closed key once the
                // save is over.
                m_OutputRootNode = null;
            }

            return false;
        }

        public virtual void Visit<T>(GenericOption<T> option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // GetValue supplies the option's text form, which the reader later hands back to
                // SetNewValue.
                m_OutputRootNode.SetValue(option.Ident, option.GetValue(), RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(GenericOption): " + e.Message);
            }
        }

        public virtual void Visit<T>(ConstrainedGenericOption<T> option) where T : IComparable<T>
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                m_OutputRootNode.SetValue(option.Ident, option.GetValue(), RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(ConstrainedGenericOption): " + e.Message);
            }
        }

        public virtual void Visit(IntegerOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // Stored as a DWORD, unlike the generic options, which are stored as strings.
                m_OutputRootNode.SetValue(option.Ident, option.GetValue(), RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(IntegerOption): " + e.Message);
            }
        }

        public virtual void Visit(DoubleOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                m_OutputRootNode.SetValue(option.Ident, option.GetValue(), RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(DoubleOption): " + e.Message);
            }
        }

        public virtual void Visit(MeasureOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // The number is formatted with the invariant culture, so 1.5 is written as "1.5"
                // in any locale. The number and the unit go into separate values, which the reader
                // reads unit first.
                m_OutputRootNode.SetValue(option.Ident + ValuePostfix, option.Value.Value.ToString(CultureInfo.InvariantCulture), RegistryValueKind.String);
                m_OutputRootNode.SetValue(option.Ident + UnitPostfix, option.Value.Unit, RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(UnitOption): " + e.Message);
            }
        }

        public virtual void Visit(PointOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // The coordinates are formatted as invariant-culture text and written with DWORD
                // kind. The reader reads them back and joins them as "X,Y".
                m_OutputRootNode.SetValue(option.Ident + PointXPostfix, option.Value.X.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                m_OutputRootNode.SetValue(option.Ident + PointYPostfix, option.Value.Y.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(PointOption): " + e.Message);
            }
        }

        public virtual void Visit(SizeOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                m_OutputRootNode.SetValue(option.Ident + SizeWidthPostfix, option.Value.Width.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                m_OutputRootNode.SetValue(option.Ident + SizeHeigntPostfix, option.Value.Height.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(PointOption): " + e.Message);
            }
        }

        public virtual void Visit(RectangleOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // Uses the point and size names together, giving the four values the reader needs
                // before it applies a rectangle.
                m_OutputRootNode.SetValue(option.Ident + PointXPostfix, option.Value.X.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                m_OutputRootNode.SetValue(option.Ident + PointYPostfix, option.Value.Y.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                m_OutputRootNode.SetValue(option.Ident + SizeWidthPostfix, option.Value.Width.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                m_OutputRootNode.SetValue(option.Ident + SizeHeigntPostfix, option.Value.Height.ToString(CultureInfo.InvariantCulture), RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(RectangleOption): " + e.Message);
            }
        }

        public virtual void Visit(WindowStateListOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // Deletes the old subkey first. Without this, a list that has shrunk from five
                // windows to two would leave Window3 through Window5 behind, and the reader would
                // load them again.
                if (m_OutputRootNode.OpenSubKey(option.Ident) != null)
                {
                    m_OutputRootNode.DeleteSubKeyTree(option.Ident);
                }

                RegistryKey optionListRoot = m_OutputRootNode.CreateSubKey(option.Ident);

                for (int i = 0; i < option.Value.Count; i++)
                {
                    WindowState state = option.Value[i];
                    // One-based: the first window is written as "Window1", matching what the
                    // reader looks for.
                    string prefix = WindowStatePrefix + (i + 1);

                    optionListRoot.SetValue(prefix, state.FileName);
                    // Ints passed to SetValue without a kind are stored as DWORDs, which the
                    // reader casts back to int.
                    optionListRoot.SetValue(prefix + PointXPostfix, state.Location.X);
                    optionListRoot.SetValue(prefix + PointYPostfix, state.Location.Y);
                    optionListRoot.SetValue(prefix + SizeWidthPostfix, state.Size.Width);
                    optionListRoot.SetValue(prefix + SizeHeigntPostfix, state.Size.Height);
                    optionListRoot.SetValue(prefix + ScrollXPostfix, state.FocusPoint.X);
                    optionListRoot.SetValue(prefix + ScrollYPostfix, state.FocusPoint.Y);
                    // Booleans passed to SetValue are stored as text, which the reader parses with
                    // bool.TryParse.
                    optionListRoot.SetValue(prefix + MinimizedPostfix, state.Minimized);
                    optionListRoot.SetValue(prefix + MaximizedPostfix, state.Maximized);
                    optionListRoot.SetValue(prefix + ZoomPostfix, state.Zoom);
                    optionListRoot.SetValue(prefix + ShowIndexPostfix, state.ShowIndex);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(WindowStateListOption): " + e.Message);
            }
        }

        public virtual void Visit(ComponentLibraryStateListOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                if (m_OutputRootNode.OpenSubKey(option.Ident) != null)
                {
                    m_OutputRootNode.DeleteSubKeyTree(option.Ident);
                }

                // As with the window list, the old tree has just been removed, so only the current
                // entries remain.
                RegistryKey optionListRoot = m_OutputRootNode.CreateSubKey(option.Ident);

                for (int i = 0; i < option.Value.Count; i++)
                {
                    ComponentLibraryState state = option.Value[i];
                    string prefix = GetTabName(i);

                    // Each library gets its own subkey, Tab1, Tab2 and so on, matching the
                    // reader's GetTabName lookup.
                    RegistryKey key = optionListRoot.CreateSubKey(prefix);

                    // A null file name is written as an empty string.
                    key.SetValue(FileName, state.FileName ?? "");

                    if (state.m_RemoveCluster != null)
                    {
                        // j counts only the folders actually written, so the names stay
                        // consecutive. For example, ["a", "", "b"] becomes ExpandedFolder1 = "a"
                        // and ExpandedFolder2 = "b".
                        int j = 0;

                        foreach (string folder in state.m_RemoveCluster)
                        {
                            if (string.IsNullOrEmpty(folder))
                            {
                                continue;
                            }

                            key.SetValue(GetExpandedFolderName(j), folder);
                            ++j;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(ComponentLibraryStateListOption): " + e.Message);
            }
        }

        public virtual void Visit(DatabaseStateListOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // The subkey is replaced, not merged, so databases removed from the list also
                // disappear from the registry.
                if (m_OutputRootNode.OpenSubKey(option.Ident) != null)
                {
                    m_OutputRootNode.DeleteSubKeyTree(option.Ident);
                }

                RegistryKey optionListRoot = m_OutputRootNode.CreateSubKey(option.Ident);

                for (int i = 0; i < option.Value.Count; i++)
                {
                    /* Database1 := File1
                     * Database2 := File2
                     */

                    DatabaseState state = option.Value[i];
                    string prefix = DatabaseStatePrefix + (i + 1);

                    optionListRoot.SetValue(prefix, state.FileName);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(DatabaseStateListOption): " + e.Message);
            }
        }

        public virtual void Visit(TranslationTableStateListOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // The subkey is replaced here too, so the stored list always matches the current
                // one.
                if (m_OutputRootNode.OpenSubKey(option.Ident) != null)
                {
                    m_OutputRootNode.DeleteSubKeyTree(option.Ident);
                }

                RegistryKey optionListRoot = m_OutputRootNode.CreateSubKey(option.Ident);

                for (int i = 0; i < option.Value.Count; i++)
                {
                    /* TransTable1 := File1
                     * TransTable2 := File2
                     */

                    TranslationTableState state = option.Value[i];
                    string prefix = TranslationTableStatePrefix + (i + 1);

                    optionListRoot.SetValue(prefix, state.FileName);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(TranslationTableStateListOption): " + e.Message);
            }
        }

        public void Visit(StringDictionaryOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                if (m_OutputRootNode.OpenSubKey(option.Ident) != null)
                {
                    m_OutputRootNode.DeleteSubKeyTree(option.Ident);
                }

                RegistryKey optionListRoot = m_OutputRootNode.CreateSubKey(option.Ident);

                // Numbering starts at 1, so the first entry is written as "1Key" and "1Value", the
                // names the reader starts from.
                int i = 1;

                // Entries are numbered in the dictionary's enumeration order. The reader does not
                // rely on that order, because it rebuilds a dictionary.
                foreach (KeyValuePair<string, string> entry in option.Value)
                {
                    string keyName = string.Format("{0}{1}", i, KeyPostfix);
                    string valueName = string.Format("{0}{1}", i, ValuePostfix);

                    optionListRoot.SetValue(keyName, entry.Key);
                    optionListRoot.SetValue(valueName, entry.Value);

                    ++i;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(StringDictionaryOption): " + e.Message);
            }
        }

        public virtual void Visit(PathOption option)
        {
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // Stores the text GetValue returns for the "Variable" argument, as a single string
                // value named after Ident.
                m_OutputRootNode.SetValue(option.Ident, option.GetValue("Variable"), RegistryValueKind.String);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.Visit(PathOption): " + e.Message);
            }
        }

        /// <summary>
        /// Deletes a subkey under the output root and traces any failure instead of throwing.
        /// Outside SaveValuesFrom the root is null, so the call only traces an exception.
        /// </summary>
        protected virtual void TryDeleteSubKeyTree(string subKey)
        {
            try
            {
                m_OutputRootNode.DeleteSubKeyTree(subKey);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in RegistrySettingsWriter.: " + e.Message);
            }
        }
    }
}
