using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml;
using ValdeVan.FluidTools.Config.Base.OptionsPageBuilder.Cells;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
  /// <summary>
  /// Represents a single row in a <see cref="Group"/>.
  /// </summary>
  public class Row : GroupElement
  {

    #region Xml Tags
    protected static class XmlTags
    {
      /// <summary>
      /// Attribute written with the row only while SpareHeight is not zero.
      /// </summary>
      public static string SpareHeight = "add-spare-height";
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Sets a space after the configured height of this control. This means that the row may add the given space
    /// after its content.
    /// </summary>
    /// <remarks>
    /// Hint: This space will be scaled automatically when the dialog is scaled!
    /// </remarks>
    public double SpareHeight
    {
      get { return _spareHeight; }
      set
      {
        // Clamped to the range 0 to 1. For example, 1.5 is stored as 1 and -0.2 is stored as 0.
        if (value < 0)
          _spareHeight = 0;
        else if (value > 1)
          _spareHeight = 1;
        else
          _spareHeight = value;
        // A value of zero clears the attribute so that nothing is written; any other value is
        // written in invariant format, so 0.25 becomes "0.25".
        if (_spareHeight != 0)
          SetAttribute(XmlTags.SpareHeight, _spareHeight.ToString(CultureInfo.InvariantCulture));
        else
          SetAttribute(XmlTags.SpareHeight, null);
      }
    }
    private double _spareHeight;

    #endregion

    #region Ctors

    /// <summary>
    /// Creates a new row.
    /// </summary>
    public Row() : base("row")
    {
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Adds the given cell to this row. This method will return false if any error occurs.
    /// </summary>
    /// <param name="cell">The <see cref="RowCell"/> to add.</param>
    /// <returns>True on success, or false in case of any error.</returns>
    public bool AddCell(OptionCellXml cell)
    {
      // Null is refused. Cells are kept in insertion order, which is also the order in which they
      // are written.
      if (cell == null)
        return false;

      try
      {
        _cells.Add(cell);
        return true;
      }
      catch (Exception ex)
      {
				System.Diagnostics.Trace.WriteLine("Exception in Row.AddCell: " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Creates and adds a new <see cref="CheckBox"/> at the specified index in the set of cells in this row.
    /// Setting a <paramref name="columnIndex"/> to a negative value means, that the control is added after the last
    /// entry in the row. The options given to this class will automatically be added to the resource model of the
    /// dialog and the value presented is the current settings value.
    /// </summary>
    /// <param name="option">The name of the option to set with the new checkbox. This can not be empty.</param>
    /// <param name="text">The text displaayed for this checkbox.</param>
    /// <param name="columnIndex">The index of the column to add the control to.</param>
    /// <returns>The new <see cref="CheckBox"/>, or null in case of an error.</returns>
    public CheckboxCellXml AddCheckBox(string option, string text, int columnIndex)
    {
      var check = new CheckboxCellXml(option, text, columnIndex);
      return AddCell(check) ? check : null;
    }

    /// <summary>
    /// Creates and adds a new <see cref="CheckBox"/> at the last position in the set of cells in this row. The options
    /// given to this class will automatically be added to the resource model of the
    /// dialog and the value presented is the current settings value.
    /// </summary>
    /// <param name="option">The name of the option to set with the new checkbox. This can not be empty.</param>
    /// <param name="text">The text displaayed for this checkbox.</param>
    /// <returns>The new <see cref="CheckBox"/>, or null in case of an error.</returns>
    public CheckboxCellXml AddCheckBox(string option, string text)
    {
      // Passes column index 0, not a negative index, so the column placement depends on what the
      // cell does with 0.
      CheckboxCellXml check = AddCheckBox(option, text, 0);
      return check;
    }

    /// <summary>
    /// Creates and adds a new <see cref="Button"/> at the specified index in the set of cells in this row.
    /// Setting a <paramref name="columnIndex"/> to a negative value means, that the control is added after the last
    /// entry in the row. The options given to this class will automatically be added to the resource model of the
    /// dialog and will get the text from the option description.
    /// </summary>
    /// <param name="option">The name of the option to set with the new button. This can not be empty.</param>
    /// <param name="columnIndex">The index of the column to add the control to.</param>
    /// <returns>The new <see cref="Button"/>, or null in case of an error.</returns>
    public ButtonCellXml AddButton(string option, int columnIndex)
    {
      var button = new ButtonCellXml(option, null, columnIndex);
      return AddCell(button) ? button : null;
    }


    /// <summary>
    /// Creates and adds a new <see cref="Button"/> at the last position in the set of cells in this row. The options
    /// given to this class will automatically be added to the resource model of the
    /// dialog and will get the text from the option description.
    /// </summary>
    /// <param name="option">The name of the option to set with the new button.</param>
    /// <returns>The new <see cref="Button"/>, or null in case of an error.</returns>
    public ButtonCellXml AddButton(string option)
    {
      ButtonCellXml button = AddButton(option, 0);
      return button;
    }

    /// <summary>
    /// Creates and adds a new <see cref="Button"/> at the specified index in the set of cells in this row.
    /// Setting a <paramref name="columnIndex"/> to a negative value means, that the control is added after the last
    /// entry in the row. The options given to this class will automatically be added to the resource model of the
    /// dialog and will get the text from the option description.
    /// </summary>
    /// <param name="option">The name of the option to set with the new button. This can not be empty.</param>
    /// <param name="columnIndex">The index of the column to add the control to.</param>
    /// <returns>The new <see cref="Button"/>, or null in case of an error.</returns>
    public PathTextBoxCellXml AddLocateButton(string option, int columnIndex)
    {
      var button = new PathTextBoxCellXml(option, columnIndex);
      return AddCell(button) ? button : null;
    }


    /// <summary>
    /// Creates and adds a new <see cref="Button"/> at the last position in the set of cells in this row. The options
    /// given to this class will automatically be added to the resource model of the
    /// dialog and will get the text from the option description.
    /// </summary>
    /// <param name="option">The name of the option to set with the new button.</param>
    /// <returns>The new <see cref="Button"/>, or null in case of an error.</returns>
    public PathTextBoxCellXml AddLocateButton(string option)
    {
      PathTextBoxCellXml button = AddLocateButton(option, 0);
      return button;
    }

    /// <summary>
    /// Creates and adds a new <see cref="DropDown"/> (combo box) at the specified index in the set of cells in this row.
    /// Setting a <paramref name="columnIndex"/> to a negative value means, that the control is added after the last
    /// entry in the row. The options given to this class will automatically be added to the resource model of the
    /// dialog and will get the text from the option description.
    /// </summary>
    /// <param name="option">The name of the option to set with the new button. This can not be empty.</param>
    /// <param name="text">The text to display in this drop down.</param>
    /// <param name="columnIndex">The index of the column to add the control to.</param>
    /// <returns>The new <see cref="DropDown"/>, or null in case of an error.</returns>
    public ComboboxCellXml AddDropDown(string option, string text, int columnIndex)
    {
      var combo = new ComboboxCellXml(option, columnIndex);
      return AddCell(combo) ? combo : null;
    }


    /// <summary>
    /// Creates and adds a new <see cref="DropDown"/> (combo box) at the last position in the set of cells in this row.
    /// The options given to this class will automatically be added to the resource model of the dialog and will get
    /// the text from the option description.
    /// </summary>
    /// <param name="option">The name of the option to set with the new checkbox. This can not be empty.</param>
    /// <param name="text">The text to display in this drop down.</param>
    /// <returns>The new <see cref="DropDown"/>, or null in case of an error.</returns>
    public ComboboxCellXml AddDropDown(string option, string text)
    {
      ComboboxCellXml combo = AddDropDown(option, text, 0);
      return combo;
    }


    public TextCellXmlBase AddEditBox(string option, string text, int columnIndex)
    {
      var edit = new TextCellXmlBase(option, columnIndex);
      return AddCell(edit) ? edit : null;
    }
    public TextCellXmlBase AddEditBox(string option, string text)
    {
      TextCellXmlBase edit = AddEditBox(option, text, 0);
      return edit;
    }

    public TextCellXmlBase AddEditBoxMultiline(string option, int columnIndex)
    {
      var device = new TextCellXmlBase(option, columnIndex);
      return AddCell(device) ? device : null;
    }
    public TextCellXmlBase AddEditBoxMultiline(string option)
    {
      TextCellXmlBase device = AddEditBoxMultiline(option, 0);
      return device;
    }

    public CustomCellXml AddGroupBox(string option, int columnIndex)
    {
      var device = new CustomCellXml(option, columnIndex);
      return AddCell(device) ? device : null;
    }
    public CustomCellXml AddGroupBox(string option)
    {
      CustomCellXml device = AddGroupBox(option, 0);
      return device;
    }
    public LabelCellXml AddLabel(string option, int columnIndex)
    {
      var device = new LabelCellXml(option, null, columnIndex);
      return AddCell(device) ? device : null;
    }
    public LabelCellXml AddLabel(string option)
    {
      LabelCellXml device = AddLabel(option, 0);
      return device;
    }
    public CustomCellXml AddEntryList(string option, int columnIndex)
    {
      var device = new CustomCellXml(option, columnIndex);
      return AddCell(device) ? device : null;
    }
    public CustomCellXml AddEntryList(string option)
    {
      CustomCellXml device = AddEntryList(option, 0);
      return device;
    }
    public SpinCellXml AddNumericUpDown(string option, int columnIndex)
    {
      var device = new SpinCellXml(option, columnIndex);
      return AddCell(device) ? device : null;
    }
    public SpinCellXml AddNumericUpDown(string option)
    {
      SpinCellXml device = AddNumericUpDown(option, 0);
      return device;
    }

    #endregion

    

    /// <summary>
    /// Cells are written as children of the row element, after its attributes and style.
    /// </summary>
    internal override void WriteAdditioanlContent(XmlWriter writer)
    {
      if (writer == null)
        return;

      foreach (var cell in _cells)
        cell.WriteTo(writer);
    }
    #region Private fields
    private readonly List<OptionCellXml> _cells = new List<OptionCellXml>();
    #endregion
  }
}
