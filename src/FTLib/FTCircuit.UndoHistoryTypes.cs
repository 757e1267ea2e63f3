using System;
using System.Collections.Generic;

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Undo depth: the length of History (RecordUndoState drops the oldest level when the last slot
		/// is reached). No place in the code gives the bound; FTCircuit's only unused int constant,
		/// _f2e44_ (16), is taken for it.
		/// </summary>
		public const int MaxHistory = _f2e44_;

		/// <summary>
		/// One level of the undo history (History). A value type: the history array is copied with
		/// Clone() and its slots are moved down one by one when it is full.
		/// </summary>
		public struct UndoState
		{
			public long timestamp;
			public long _f2e6a_;                          // linked timestamp given to RecordUndoState
			public ComponentList<FTComponent> Components;        // null once moved out to circuit_file
			public double _fea7_;
			public string _f2e3b_;
			public bool _f2e6b_;
			public bool _f2da1_;
			public string _f2e68_;                        // operation name
			public bool _f2037_;                          // dirty flag before the change
			public bool _f1c74_;                          // undo flag
			public bool _f1c75_;                          // restore flag
			public bool _f2e69_;                          // redo flag
			public FTProject _f2e67_;                     // null once moved out to project_file
			public string circuit_file;                        // circuit file of a moved-out level
			public string project_file;                        // project file of a moved-out level
		}

		/// <summary>
		/// The circuit state saved by BackupForUndo before a change; RecordUndoState turns it into a level.
		/// </summary>
		private class PendingUndoData
		{
			public ComponentList<FTComponent> _f2f04_;
			public double _fea7_;
			public string _f2e3b_;
			public bool _f2e6b_;
			public bool _f2da1_;

			public PendingUndoData(ComponentList<FTComponent> components, double scale, string description, bool read_only, bool layers) {
				_f2f04_ = components;
				_fea7_ = scale;
				_f2e3b_ = description;
				_f2e6b_ = read_only;
				_f2da1_ = layers;
			}
		}

		/// <summary>
		/// A history level handed out as a record by _f2e74_.
		/// </summary>
		public class HistoryLevel
		{
			public ComponentList<FTComponent> Components;
			public string description;
			public FTProject _f2e67_;
			public int level;
			public double _fea7_;
			public string _f2e3b_;
			public bool _f2e6b_;
			public bool _f2da1_;

			public HistoryLevel(ComponentList<FTComponent> components, string description, FTProject project, int level, double scale, string _f2e3b_, bool _f2e6b_, bool _f2da1_) {
				Components = components;
				this.description = description;
				_f2e67_ = project;
				this.level = level;
				_fea7_ = scale;
				this._f2e3b_ = _f2e3b_;
				this._f2e6b_ = _f2e6b_;
				this._f2da1_ = _f2da1_;
			}
		}

		/// <summary>
		/// A layer as FTCircuitLayersConverter reads and writes it: name, start point, position and flags.
		/// </summary>
		public class FTCircuitLayer
		{
			public string _layerName;
			public System.Drawing.PointF _startFromScaledImage;
			public System.Drawing.Point pos;
			public bool show;
			public bool _renderOnlyBottom;
		}

		public partial class LayerSettings
		{
			public int new_object_layer = 1;         // layer of new objects
			public bool _f2da1_ = true;     // new objects take the layer of their source object
			public bool _f1ae6_ = false;
			public bool _f2da2_ = true;     // settings inherited from the parent node

			public LayerSettings Clone() {
				LayerSettings clone = (LayerSettings)MemberwiseClone();
				if (Layers != null) {
					clone.Layers = new DrawingLayer[Layers.Length];
					for (int i = 0; i < Layers.Length; i++)
						clone.Layers[i] = Layers[i] != null ? Layers[i].Clone() : null;
				}
				return clone;
			}
		}

		public partial class _c163_
		{
			public bool _f2da4_;

			public _c163_ Clone() {
				_c163_ clone = (_c163_)MemberwiseClone();
				// Each circuit disposes its own cached bitmap when finalized, so the copy starts without one.
				clone.bmp = null;
				return clone;
			}
		}
	}

}

namespace FTLib
{
	/// <summary>
	/// Flags of PageSheetData.sheet_style that keep a circuit from being saved or edited.
	/// </summary>
	[Flags]
	public enum WriteBackToken
	{
		None = 0,
		WBT_NOSAVE = 1,
		WBT_NOEDIT = 2
	}
}

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Component groups selected by GetComponents; one bit each, tested in this order.
		/// </summary>
		[Flags]
		public enum ComponentKinds
		{
			MainComponents = 0x1,
			SecondarySymbols = 0x2,
			SubComponents = 0x4,
			TerminalStrips = 0x8,              // terminal strips
			Terminals = 0x10,
			CableBundles = 0x20,
			CableSymbols = 0x40,
			CrossReferences = 0x80,
			Interruptions = 0x100,
			AttributeLinks = 0x200
		}
	}
}

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// A segment of a line, given by the line and the segment's index in it.
		/// </summary>
		public struct LineSegmentRef
		{
			public FTLine line;
			public int segment_index;

			public LineSegmentRef(FTLine line, int index) {
				this.line = line;
				segment_index = index;
			}
		}
	}
}

namespace FTLib
{
	public partial class FTCircuit
	{
		// The list tables of a text box (obfuscated _c16c_, _c16d_, _c16e_). Their style fields are those of
		// GenericAttribs/CircuitAttribs; row_count is the row count of the last evaluation, rows_per_page the rows per page.

		public class CableList
		{
			public FlexListAttribs covered_circuits = new FlexListAttribs();     // the pages the list covers

			public CableList Clone()
			{
				CableList clone = (CableList)this.MemberwiseClone();
				if (covered_circuits != null) clone.covered_circuits = covered_circuits.Clone();
				return clone;
			}

			public string font_name = SharedResources.FontName;
			public float font_size = 10.0f;
			public System.Drawing.Color fore_color = System.Drawing.Color.Black;
			public System.Drawing.FontStyle font_style = System.Drawing.FontStyle.Regular;
			public double leading_above = 0.0f;
			public double leading_below = 0.0f;
			public System.Drawing.Color frame_color = System.Drawing.Color.Black;
			public System.Drawing.Color header_bg_color = System.Drawing.Color.LightGray;
			public bool header_on = true;                                   // header repeated on every page
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int row_count = 0;
			public int rows_per_page = 0;
		}

		public class ConnectionList
		{
			public FlexListAttribs covered_circuits = new FlexListAttribs();     // the pages the list covers
			public string template = null;                              // list layout file, relative to the program folder

			public ConnectionList Clone()
			{
				ConnectionList clone = (ConnectionList)this.MemberwiseClone();
				if (covered_circuits != null) clone.covered_circuits = covered_circuits.Clone();
				return clone;
			}

			public string font_name = SharedResources.FontName;
			public double font_size = 10.0f;
			public System.Drawing.Color fore_color = System.Drawing.Color.Black;
			public System.Drawing.FontStyle font_style = System.Drawing.FontStyle.Regular;
			public double leading_above = 0.0f;
			public double leading_below = 0.0f;
			public System.Drawing.Color frame_color = System.Drawing.Color.Black;
			public System.Drawing.Color header_bg_color = System.Drawing.Color.LightGray;
			public bool header_on = true;                                   // header repeated on every page
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int row_count = 0;
			public int rows_per_page = 0;
		}

		public class SwitchingElementsTable
		{
			public SwitchingElementsTable Clone()
			{
				SwitchingElementsTable clone = (SwitchingElementsTable)this.MemberwiseClone();
				return clone;
			}

			public string font_name = SharedResources.FontName;
			public double font_size = 10.0f;
			public System.Drawing.Color fore_color = System.Drawing.Color.Black;
			public System.Drawing.FontStyle font_style = System.Drawing.FontStyle.Regular;
			public System.Drawing.Color _f244_ = System.Drawing.Color.Black;   // grid color
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
		}
	}
}

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// The data of a state-diagram object (ObjectType._e163_, ComponentGraphics.circuit_item): value range, colours and
		/// the traced components with their entries. Defaults are those the reader (XMLInOut.ComponentReader) uses for missing attributes.
		/// </summary>
		public class StateDiagram
		{
			public System.Drawing.Color color = System.Drawing.Color.Blue;
			public System.Drawing.Color _f2dd5_ = System.Drawing.Color.Transparent;   // fill
			public double start = 0.0;
			public double end = 100.0;
			public double _f2dd6_ = 10.0;
			public double _f2ddb_ = 0.01;
			public bool _f2ddd_ = false;
			public bool _f2dd8_ = false;
			public bool _f161_ = false;
			public bool _f2dde_ = false;
			public bool _f13d4_ = true;
			public bool _f2ddf_ = true;
			public string _f2dd9_ = null;                                                // file
			public List<TracedComponent> components = new List<TracedComponent>();
			public int _f2de2_ = 0;

			public class TracedComponent
			{
				public string _f103f_;
				public long _f23d_;                 // id of the traced object
				public List<TraceEntry> entries = new List<TraceEntry>();

				public class TraceEntry
				{
					public string _f529_;           // name
					public System.Drawing.Color color = System.Drawing.Color.Black;
					public bool active = true;
					public double thickness = 0;
					public LineStyle style = LineStyle.STY_STDLINE;
				}
			}

			/// <summary>
			/// A copy whose component and entry lists are its own, so editing the copy leaves the original as it is.
			/// </summary>
			public StateDiagram Clone(bool copy_primitives) {
				StateDiagram clone = (StateDiagram)MemberwiseClone();
				if (components != null) {
					clone.components = new List<TracedComponent>(components.Count);
					foreach (TracedComponent item in components) {
						if (item == null) { clone.components.Add(null); continue; }
						TracedComponent item_copy = new TracedComponent { _f103f_ = item._f103f_, _f23d_ = item._f23d_, entries = null };
						if (item.entries != null) {
							item_copy.entries = new List<TracedComponent.TraceEntry>(item.entries.Count);
							foreach (TracedComponent.TraceEntry entry in item.entries)
								item_copy.entries.Add(entry != null ? new TracedComponent.TraceEntry { _f529_ = entry._f529_, color = entry.color, active = entry.active, thickness = entry.thickness, style = entry.style } : null);
						}
						clone.components.Add(item_copy);
					}
				}
				return clone;
			}
		}
	}
}

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// The cable components of this page (what the project tree's _f2ff0_ gives for all pages), null when there are none.
		/// </summary>
		public FTComponent[] GetCableComponents() {
			List<FTComponent> cables = GetComponents(ComponentKinds.CableSymbols);
			return cables.Count > 0 ? cables.ToArray() : null;
		}
	}
}

namespace FTLib
{
	public partial class FTCircuit
	{
		public bool ShowWires = false;          // DrawWireGuides draws the wire guide lines only when set
		public bool RequiresRedraw = false;     // set when an undo/redo level replaced the components
	}
}
