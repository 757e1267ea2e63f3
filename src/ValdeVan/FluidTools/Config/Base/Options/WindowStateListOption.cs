/*
 * Holds a list of window-state entries that is marked not serializable and registers a custom type
 * converter for its list type. Copies are deep: each entry is duplicated through its own
 * CreateCopy. Equality checks the lists entry by entry before deferring to the base check, and a
 * null or empty string clears the list instead of being parsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
  /// <summary/>
  public class WindowStateListOption : GenericOption<List<WindowState>>
  {
    /// <summary/>
    public WindowStateListOption(string ident) : base(ident, new List<WindowState>(), new List<WindowState>())
    {
      NotSerializable = true;
      // TypeDescriptor.AddAttributes applies to the type for the whole process, so converter
      // lookups for List<WindowState> then find WindowStateListConverter; every construction adds
      // the attribute again.
      TypeDescriptor.AddAttributes(typeof(List<WindowState>), new Attribute[] {
        new TypeConverterAttribute(typeof(WindowStateListConverter))
      });
    }

    #region Constructors...
    /// <summary/>
    protected WindowStateListOption(WindowStateListOption copy) : base(copy) { }
    #endregion

    #region Methods...
    /// <summary/>
    public override IOption CreateCopy() { return new WindowStateListOption(this); }
    /// <summary/>
    protected override List<WindowState> CreateCopyOf(List<WindowState> value)
    {
      // A null list copies as null rather than as an empty list, so null and empty stay distinct.
      if (value == null) { return null; }
      List<WindowState> copyList = new List<WindowState>();
      foreach (WindowState window_state in value) { copyList.Add(window_state.CreateCopy()); }
      return copyList;
    } 
    /// <summary/>
    public override bool IsEqualTo(IOption other)
    {
      try
      {
        WindowStateListOption stateListOption = other as WindowStateListOption;
        if (stateListOption == null) { return false; }
        else if (this == stateListOption) { return true; }
        else if (Value == null && stateListOption.Value != null) { return false; }
        else if (Value != null && stateListOption.Value == null) { return false; }
        else if (Value != null && Value.Count != stateListOption.Value.Count) { return false; }
        // The counts already match at this point, so indexing both lists with the same i stays in
        // range.
        if (Value != null && stateListOption.Value != null)
        {
          for (int i = 0; i < stateListOption.Value.Count; i++)
          {
            // A null entry here requires a null entry at the same position in the other list; the
            // comparison for a non-null entry is left to that entry's own IsEqualTo.
            if (Value[i] == null && stateListOption.Value[i] != null) { return false; }
            else if (Value[i] != null && !Value[i].IsEqualTo(stateListOption.Value[i])) { return false; }
          }
        }
        // Even when every entry matches, the base comparison must still agree.
        return base.IsEqualTo(stateListOption);
      }
      catch (Exception ex) { System.Diagnostics.Trace.WriteLine(@"Exception in WindowStateListOption.IsEqualTo(IOption): " + ex.Message); }
      return false;
    }
    /// <summary/>
    public override void Accept(IOptionVisitor visitor)
    {
      if (visitor is IWindowStateListOptionVisitor) { (visitor as IWindowStateListOptionVisitor).Visit(this); }
      else { base.Accept(visitor); }
    }
    /// <summary/>
    public override bool SetNewValue(String newValueString)
    {
      // Empty input clears the current list in place and does not go through parsing.
      if (String.IsNullOrEmpty(newValueString)) { Value.Clear(); return true; }
      else { return base.SetNewValue(newValueString); }
    }
    /// <summary/>
    public override string GetTypeName() { return TypeName; }
    #endregion

    /// <summary/>
    public static readonly String TypeName = @"window-state-list";
  }
}
