/*
 * Holds name/value/comment attributes owned by a component, and moves selected attribute grid rows
 * to the clipboard. Each attribute takes an ID when it is constructed. CollectObjectIDs files the
 * attribute and its container in a shared table under that ID and under its negation. Clone links
 * a copy and its source to each other. _f3888_ reads the selected DataGridView rows into a
 * grid-sized buffer, writes them as tab-delimited lines plus a plain-text list of column 1 values,
 * and can then remove those rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace FTLib
{
	public partial class FTComponent: FTObject
	{
		#region Properties
		#endregion

		public partial class ComponentAttribute
		{
#pragma warning disable 0414
			public string name;
			public const string _f3887_ = @"FluidToolsAttributeData";
			public string _f3880_ = null;							// guid
			public string _f3881_ = null;							// retain
			public string _f3882_ = null;							// template-name
			private string _f14ce_;
#pragma warning restore 0414
			public string id
			{
				get { return _f14ce_; }
			}
			public string value;
			public string comment;
			public FTComponent text_component = null;					// the attribute's owner

			public override string ToString()
			{
				// An empty or null id falls back to a name/value pair, e.g. name "a" and value "1"
				// give "a = 1"; a non-empty id is returned alone.
				string res = string.IsNullOrEmpty(id) ? name + @" = " + value : id;
				return res;
			}
			public bool inherited = false;
			public bool _f3884_ = false;
			public FTComponent.ComponentAttribute _f34bf_ = null;

			public bool _f3885_															// is-original-component-parameter
			{
				get
				{
					// True only when name and comment are both non-null and each starts with its
					// FTConst prefix; a null comment gives false.
					bool res =name!=null&&comment != null&&name.StartsWith(FTConst.CaretHash)&&comment.StartsWith(FTConst.FTParam);
					return res;
				}
			}
			public bool _f3886_ // is included in comments in 'attributes' panel
			{
				get
				{
					bool res = name != null && comment != null && comment.StartsWith(FTConst.UriPrefixUpper);
					return res;
				}
			}
			/// <summary>
			/// Set from SharedResources.NextObjectId at construction; Clone keeps this value unless
			/// new_id is true.
			/// </summary>
			public long ID = SharedResources.NextObjectId;
			public FTComponent.ComponentAttribute Clone(bool new_id)
			{
				// MemberwiseClone is shallow, so the copy shares text_component and any other
				// reference fields with this attribute.
				ComponentAttribute res = (FTComponent.ComponentAttribute)this.MemberwiseClone();
				if (new_id) res.ID = SharedResources.NextObjectId;
				// Links the two objects in both directions; any earlier link held on this
				// attribute is replaced by the new copy.
				this._f34bf_ = res;
				res._f34bf_ = this;
				return res;
			}
			public ComponentAttribute(string name_str, string value_str, string comment_str)
			{
				this.name = name_str;
				this.value = value_str;
				this.comment = comment_str;
			}
			public ComponentAttribute(string id_str, string name_str, string value_str, string comment_str)
			{
				this._f14ce_ = id_str;
				this.name = name_str;
				this.value = value_str;
				this.comment = comment_str;
			}
			public void CollectObjectIDs(Hashtable table, FTComponent containing_comp)
			{
				// The attribute goes under +ID and its container under -ID, so one table answers
				// both lookups, e.g. ID 7 gives table[7] = attribute and table[-7] = container; an
				// equal ID from another attribute overwrites both entries.
				table[ID] = this;
				table[-ID] = containing_comp;
			}
			public void CollectObjectIDs(Hashtable table, FTLine containing_line)
			{
				table[ID] = this;
				table[-ID] = containing_line;
			}
			public void CollectObjectIDs(Hashtable table, FTTreeNode containing_node)
			{
				table[ID] = this;
				table[-ID] = containing_node;
			}
			public void CollectObjectIDs(Hashtable table, FTCircuit containing_circ)
			{
				table[ID] = this;
				table[-ID] = containing_circ;
			}

			public static void _f3888_(DataGridView dataGridAttribs, bool do_copy, bool do_cut)
			{
				try
				{
					if (do_copy)
					{
						// Sized to the whole grid so row.Index can index it directly; cells of
						// unselected rows stay null, and that null marks them for skipping below.
						string[,] cells = new string[dataGridAttribs.RowCount, dataGridAttribs.ColumnCount];
						StringBuilder html = new StringBuilder();
						List<string> attr_names = new List<string>();

						foreach (DataGridViewRow row in dataGridAttribs.SelectedRows)
						{
							for (int col = 0; col < row.Cells.Count; col++)
							{
								DataGridViewCell cell = row.Cells[col];
								// id column
								if (col == 0 && cell.ReadOnly && row.Tag != null && row.Tag is ComponentAttribute)
								{
									ComponentAttribute at = (ComponentAttribute)row.Tag;
									if (at.id != null)
									{
										cells[row.Index, col] = at.id;
									}
									else
									{
										cells[row.Index, col] = at.name;
									}
								}
								else
									// other columns
									if (cell.Value != null)
									{
										// preserve enum values
										if (cell.Tag != null && cell.Tag is string)
										{
											cells[row.Index, col] = cell.Tag.ToString();
										}
										else
										{
											cells[row.Index, col] = cell.Value.ToString();
										}
									}
									else
									{
										// An empty string, not null, so a selected row with an
										// empty cell is still copied.
										cells[row.Index, col] = @"";
									}
							}
						}

						// Rows are emitted in grid order, not selection order, and any row holding
						// a null cell is left out.
						for (int row_index = 0; row_index < dataGridAttribs.RowCount; row_index++)
						{
							bool row_not_empty = true;
							// remove empty rows
							for (int col = 0; col < dataGridAttribs.ColumnCount; col++)
								if (cells[row_index, col] == null)
								{
									row_not_empty = false;
									break;
								}
							if (row_not_empty)
							{
								// Column 1 feeds the plain-text format, which assumes the grid has
								// at least two columns.
								attr_names.Add(cells[row_index, 1]);
								for (int col = 0; col < dataGridAttribs.ColumnCount; col++)
								{
									if (cells[row_index, col] != null)
										html.Append(cells[row_index, col]);
									// A tab follows every cell, including the last, so each line
									// ends with a tab before the newline.
									html.Append(@"	"); // use tab control to delimit data
								}
								html.Append(System.Environment.NewLine);
							}
						}

						if (html.Length > 0)
						{
							System.Windows.Forms.DataObject data_object = new DataObject();
							try
							{
								// The plain-text format is only set when at least one column 1
								// value is non-empty.
								string text = string.Join(System.Environment.NewLine, attr_names.ToArray());
								if (!string.IsNullOrEmpty(text)) data_object.SetText(text);
							}
							catch { }

							try
							{
								data_object.SetData(_f3887_, html.ToString());
							}
							catch { }

							try
							{
								System.Windows.Forms.Clipboard.Clear();
								// Passing true keeps the data on the clipboard after the
								// application exits; each clipboard step swallows its own failure
								// so the others still run.
								System.Windows.Forms.Clipboard.SetDataObject(data_object, true);
							}
							catch { }
						}
					}

					if (do_cut && dataGridAttribs.SelectedRows.Count > 0)
					{
						// The selection is copied to an array first, because removing rows changes
						// SelectedRows during the loop; the grid's new-row placeholder is never
						// removed.
						DataGridViewRow[] rows = new DataGridViewRow[dataGridAttribs.SelectedRows.Count];
						dataGridAttribs.SelectedRows.CopyTo(rows, 0);
						foreach (DataGridViewRow row in rows)
							if (!row.IsNewRow) dataGridAttribs.Rows.Remove(row);
					}
				}
				catch { }
			}
		}
	}
}
