/*
 * Holds a circuit's state: its component list, page and layer settings, change and highlight
 * flags, and undo bookkeeping. Alongside that state are queries that scan Components for
 * particular features, and helpers that remove components, compute drawing extents and build the
 * drawing frame on layer 0. Every constructor first rebuilds layer 0 with _f2e9f_. The file and
 * stream constructors then load components, the parts list and the page sheet, and mark the
 * circuit as changed. The empty constructors apply a default page sheet and an automatic page
 * division. Extent requests end in the static list overload of GetRealExtent, and
 * SetDrawingFrameComponents feeds that result into _f2eb1_.
 */
using FTLib;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Web;
using System.Security.Cryptography;

namespace FTLib
{
	public partial class FTCircuit  // Container for circuit data
	{
		/// <summary>
		/// True as soon as one connector's line has an end cap other than CAP_NONE at either end.
		/// One list is created and passed to every GetAllConnectors call. A null Components or any
		/// exception yields false.
		/// </summary>
		public bool has_jump_points {
			get {
				try {
					if (Components != null) {
						List<FTConnector> conns = new List<FTConnector>();
						foreach (FTComponent comp in Components) {
							foreach (FTConnector conn in comp.GetAllConnectors(conns)) {
								if (conn.line != null &&
									(conn.line.GraphProps._f345a_ != LineEndCap.CAP_NONE ||
									 conn.line.GraphProps._f345b_ != LineEndCap.CAP_NONE)) {
									return true;
								}
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		/// <summary>
		/// True when at least one component has ObjType _e164_. A null Components or any exception
		/// yields false.
		/// </summary>
		public bool _f2e87_ {
			get {
				try {
					if (Components != null) {
						foreach (FTComponent comp in Components) {
							if (comp.ObjType == FTObject.ObjectType._e164_) {
								return true;
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		public bool _f2e88_ {
			get {
				try {
				} catch {
				}
				return false;
			}
		}

		/// <summary>
		/// Returns the highest file_version among the knowledge base classes of the components, and
		/// never less than 2. For example, classes with versions 1, 3 and 2 give 3. A null kb, a kb
		/// without classes, or components without a class give 2.
		/// </summary>
		public int _f2e89_(FTKB kb) {
			int res = 2;
			try {
				if (Components != null && kb != null && kb.HasClasses) {
					foreach (FTComponent comp in Components) {
						FTKB.FTClass def = kb.GetClass(comp);
						if (def != null && def.file_version > res) {
							res = def.file_version;
						}
					}
				}
			} catch {
			}
			return res;
		}

		/// <summary>
		/// True only when the _f2d2e_ list exists and holds at least one entry.
		/// </summary>
		public bool _f2e8a_ {
			get { return _f2d2e_ != null && _f2d2e_.Count > 0; }
		}

		/// <summary>
		/// True when any connector of any component is in the ElectricSinglePole domain.
		/// </summary>
		public bool _f2e8b_ {
			get {
				try {
					if (Components != null) {
						foreach (FTComponent comp in Components) {
							foreach (FTConnector conn in comp.GetAllConnectors()) {
								if (conn.domain == FTObject.Domain.ElectricSinglePole) {
									return true;
								}
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		/// <summary>
		/// Same scan as _f2e8b_, but for the ContactConnection domain.
		/// </summary>
		public bool _f2e8c_ {
			get {
				try {
					if (Components != null) {
						foreach (FTComponent comp in Components) {
							foreach (FTConnector conn in comp.GetAllConnectors()) {
								if (conn.domain == FTObject.Domain.ContactConnection) {
									return true;
								}
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		/// <summary>
		/// True when some connector's line has a non-null _f340c_ with blueprint_object set.
		/// Connectors without a line are skipped.
		/// </summary>
		public bool _f2e8d_ {
			get {
				try {
					if (Components != null) {
						foreach (FTComponent comp in Components) {
							foreach (FTConnector conn in comp.GetAllConnectors()) {
								if (conn.line != null && conn.line._f340c_ != null && conn.line._f340c_.blueprint_object) {
									return true;
								}
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		/// <summary>
		/// True when any component has _f3962_ set.
		/// </summary>
		public bool _f2e8e_ {
			get {
				try {
					if (Components != null) {
						foreach (FTComponent comp in Components) {
							if (comp._f3962_) {
								return true;
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		/// <summary>
		/// Reports whether the character appears in any component text. For a dialog-element text
		/// box with variableLines, only variableLines are searched; otherwise lines are searched.
		/// Attribute values in _f344f_ are checked in every case. The inner try means an exception
		/// on one component skips the rest of that component only, and the scan goes on with the
		/// next.
		/// </summary>
		public bool _f2e8f_(char character) {
			try {
				if (Components != null) {
					foreach (FTComponent comp in Components) {
						try {
							if (comp.GraphProps.text_box != null) {
								if (comp.GraphProps.text_box.IsDialogElement && comp.GraphProps.text_box.variableLines != null && comp.GraphProps.text_box.variableLines.Length > 0) {
									foreach (string text in comp.GraphProps.text_box.variableLines) {
										if (!String.IsNullOrEmpty(text) && text.Contains(character)) {
											return true;
										}
									}

								} else if (comp.GraphProps.text_box.lines != null && comp.GraphProps.text_box.lines.Length > 0) {
									foreach (string text in comp.GraphProps.text_box.lines) {
										if (!String.IsNullOrEmpty(text) && text.Contains(character)) {
											return true;
										}
									}
								}
							}

							foreach (FTComponent.ComponentAttribute attr in comp._f344f_) {
								if (!String.IsNullOrEmpty(attr.value) && attr.value.Contains(character)) {
									return true;
								}
							}
						} catch {
						}
					}
				}
			} catch {
			}

			return false;
		}

		/// <summary>
		/// True when any of these five flags is set.
		/// </summary>
		public bool has_connection_points {
			get {
				return (IsVirtualObjects || _f2e84_ || _f2e80_ || _f2e7f_ || _f2e82_);
			}
		}

		/// <summary>
		/// True when a component of type _e15a_ has a connlink whose show_level is set.
		/// </summary>
		public bool _f2e91_ {
			get {
				try {
					if (Components != null) {
						foreach (FTComponent comp in Components) {
							if (comp.ObjType == FTObject.ObjectType._e15a_ && comp.connlink != null && comp.connlink.show_level) {
								return true;
							}
						}
					}
				} catch {
				}
				return false;
			}
		}

		// Checks whether any component, connector or line is drawn animated-highlighted.
		public bool _fe3e_() {
			try {
				// Nothing is scanned unless _f2e96_ holds. Components are checked first, then
				// every connector and the line attached to it.
				if (Components != null && _f2e96_) {
					foreach (FTComponent comp in Components) {
						if (comp.GraphProps.IsCompiled(FTComponent.ComponentGraphics.StateFlags.AnimatedHighlighted)) {
							return true;
						}
					}

					List<FTConnector> conns = new List<FTConnector>();
					foreach (FTComponent comp in Components) {
						foreach (FTConnector conn in comp.GetAllConnectors(conns)) {
							if (conn.GraphProps.HasState(FTConnector.ConnectorGraphics.StateFlags.AnimatedHighlighted)) {
								return true;
							} else if (conn.line != null && conn.line.GraphProps.HasState(FTLine.LineGraphics.StateFlags.AnimatedHighlighted)) {
								return true;
							}
						}
					}
				}
			} catch {
			}
			return false;
		}

		/// <summary>
		/// Draws one new id from SharedResources.NextGroupId and writes it to _f3388_ of every
		/// component, marking each as changed. On an exception, for example when Components is
		/// null, it returns -1. Components already handled before the exception keep the new value.
		/// </summary>
		public long _f2e93_() {
			try {
				long ref_val = SharedResources.NextGroupId;

				// Set reference values of components
				foreach (FTComponent comp in Components) {
					comp._f3388_ = ref_val;
					comp.changed = true;
				}

				return ref_val;
			} catch {
			}

			return -1;  // Error
		}

		/// <summary>
		/// False only when the circuit is highlighted and _f2e95_ is off. _f2e36_ false gives true;
		/// _f2e36_ true with _f2e95_ true gives true; _f2e36_ true with _f2e95_ false gives false.
		/// </summary>
		public bool _f2e96_ {
			get {
				return (!_f2e36_ || _f2e95_);
			}
		}

		/// <summary>
		/// The animated flag is taken only on the change from not highlighted to highlighted. A
		/// second call while highlighted keeps the setting from the first call until
		/// ClearHighlighted runs. Returns the previous highlighted state.
		/// </summary>
		public bool SetHighlighted(bool enable_animated = false) { // Set highlighted state
			bool last_val = _f2e36_;

			_f2e36_ = true;
			if (!last_val) {
				_f2e95_ = enable_animated;
			}

			return last_val;
		}

		public bool _f2e98_ { // Get highlighted state
			get {
				bool last_val = _f2e36_;

				return last_val;
			}
		}

		/// <summary>
		/// Clears both flags, so the next SetHighlighted can choose the animated setting again.
		/// </summary>
		public void ClearHighlighted() { // Clear highlighted state
			_f2e36_ = false;
			_f2e95_ = false;
		}

		// The circuit file properties
		public bool Changed {
			// Backed by _f2e30_: SetChangedFlag sets it, ResetChangedFlag and _f2e9a_ can clear
			// it, and loading constructors set it.
			get {
				return _f2e30_;
			}
		}

		/// <summary>
		/// Restores _f2e30_ from the backup taken by the last SetChangedFlag, undoing one call.
		/// Example: with the flag false, SetChangedFlag backs up false and sets true, and this
		/// method returns it to false. After two SetChangedFlag calls the backup is true, so the
		/// restore leaves it true.
		/// </summary>
		public void _f2e9a_() {
			_f2e30_ = _f2e31_;
		}

		public void SetChangedFlag() {
			_f2e31_ = _f2e30_;
			_f2e30_ = true;
		}

		/// <summary>
		/// Clears _f2e30_, _f2e33_ and _f1ade_. It leaves _f2e2f_ (IsChanged) and the _f2e31_
		/// backup untouched.
		/// </summary>
		public void ResetChangedFlag() {
			_f2e30_ = false;
			_f2e33_ = false;

			_f1ade_ = false;
		}

		/// <summary>
		/// Raw access to _f2e32_, which the IsChanged setter also sets to true on every accepted
		/// assignment.
		/// </summary>
		public bool _f2e9b_ {
			get {
				return _f2e32_;
			}
			set {
				_f2e32_ = value;
			}
		}

		public bool IsChanged {
			get {
				return _f2e2f_;
			}
			set {
				// When the page sheet style has the WBT_NOSAVE bit, the whole assignment is
				// ignored, including the _f2e32_ update.
				if ((_f2624_.sheet_style & WriteBackToken.WBT_NOSAVE) != 0) {
					return;
				}
				_f2e2f_ = value;
				// Setting false records the current undo level as the saved level, so SavedLevel
				// marks the point the circuit was last saved at.
				if (_f2e2f_ == false) {
					SavedLevel = CurrentLevel;
				}
				_f2e32_ = true;
			}
		}

		/// <summary>
		/// Read-only view of _f2e33_. _f2e9d_ sets it, while _f2e9e_ and ResetChangedFlag clear it.
		/// </summary>
		public bool _fe41_ {
			get {
				return _f2e33_;
			}
		}

		public void _f2e9d_() {
			_f2e33_ = true;
		}

		public void _f2e9e_() {
			_f2e33_ = false;
		}

		/// <summary>
		/// Replaces slot 0 with a new, non-editable layer carrying the "~LabelDrawingFrame"
		/// description. Layers must have at least one slot. Constructors call this before loading,
		/// so slot 0 is filled when Layers is handed to the loader.
		/// </summary>
		private void _f2e9f_() {
			// Layer 0
			DrawingLayers.Layers[0] = new DrawingLayer();

			DrawingLayers.Layers[0].editable = false;
			DrawingLayers.Layers[0].description = "~LabelDrawingFrame";
		}

		public string _f2cfd_ = "";
		public long ID = SharedResources.NextObjectId; // Every circuit gets an unique ID when constructed, but only during the program run-time..
		public long _f2d01_ = 0;
		public string _f2d02_ = null;
		public string _f2d03_ = null;

		public bool _f14_ = false;
		public bool _f2d04_ = false;
		public bool _f2d05_ = false;
		public bool _f2d07_ = false;

		public bool _f2d08_ = true;
		public bool _f2d09_ = false;
		public bool _f2d0a_ = false;
		public bool _f2d0b_ = true;
		public bool _f2d0c_ = true;

		public enum _f2d0d_ {
			Circuit,
			Individual
		}

		public ApplyScope _f2d0e_ = ApplyScope.Individual;
		public ApplyScope _f2d0f_ = ApplyScope.Individual;

		public enum MasterDescription {
			Whole_Page,
			Individual,
			Description,
			LikeProduct
		}

		public MasterDescription _f2d11_ = MasterDescription.Individual;

		public PageSheetData _f2624_ = new PageSheetData();
		public PageMarginData PageMargins = new PageMarginData();
		public string _f2d13_ = null;

		public bool _f2d1a_ = false;
		public bool _f2d1b_ = false;
		public bool _f2d1c_ = false;
		public bool _f2d1d_ = false;

		public enum _f2d20_ {
			None,

			System,
			Equipment,
			Location
		}

		public _f2d20_ _f2d21_ = _f2d20_.None;
		public double _f2d22_ = 0;

		public DesignationFormat _f2d23_ = new DesignationFormat();

		public string _f2273_ = null;

		/// <summary>
		/// Starts from FTConst.UseCrossReference rather than a fixed literal.
		/// </summary>
		public bool _f24fb_ = FTConst.UseCrossReference;
		public string _f125e_ = null;
		public string _f125f_ = null;
		public string _f1260_ = "";

		public bool _f2d25_ = true;
		public bool _f2d26_ = false;

		public string template = "";

		public List<AttributeDisplay> _f2d2e_ = new List<AttributeDisplay>();
		public bool _f2d2f_ = true;

		public List<SymbolVariant> _f2d9e_ = null;
		
		public partial class LayerSettings  // Circuit drawing layers
		{
			public DrawingLayer[] Layers;
			
			/// <summary>
			/// Sizes the array to layerCount slots, _f2d9f_ by default. The slots start null until
			/// filled.
			/// </summary>
			public LayerSettings(int layerCount = _f2d9f_) {
				Layers = new DrawingLayer[layerCount];
			}
			
			/// <summary>
			/// Stores the given array reference itself, so the caller's array and Layers are the
			/// same object.
			/// </summary>
			public LayerSettings(DrawingLayer[] layers) {
				Layers = layers;
			}
		}

		/// <summary>
		/// Created with the default layer count. The loading constructors pass its Layers array to
		/// the loader.
		/// </summary>
		public LayerSettings DrawingLayers = new LayerSettings();
		
		public partial class _c163_
		{
			/// <summary>
			/// Both values start at -1e100 and bmp starts null. The finalizer disposes bmp if it is
			/// set.
			/// </summary>
			public double _f2279_ = -1e100;
			public double _f227a_ = -1e100;
			public Bitmap bmp = null;
		}
		public _c163_ _f2da6_ = new _c163_();

		public int list_page_index = 0;
		public string file_name = null;
		public long _f1de0_ = 0;    // File modification time
		public long _f2e1e_ = 0;

		private string _f2e1f_ = null;
		private string _f29b0_ = null;

		public bool _f2e22_ = false;
		public bool _f2e23_ = false;
		public string circuit_number = "1";
		private string _f2e26_ = null;
		public string _f2e27_ = null;
		public string _f2e28_ = null;

		/// <summary>
		/// Null until a constructor runs. The file and stream constructors replace a null load
		/// result with an empty list. The list-taking constructor stores whatever it is given.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> Components = null;
		public string _f1cba_ = null;
		public DateTime _f2e29_ = DateTime.UtcNow;
		public SelectedAttribsList PartsListSettings = new SelectedAttribsList();
		public enum DefaultView {
			Circuit = 0,
			PartsList = 1,
			TerminalConnectionDiagram = 2
		}
		public DefaultView _f2e2c_ = DefaultView.Circuit;

		public List<FTComponent.ComponentAttribute> UserAttributes = null;

		public LayoutData _f2e2d_ = new LayoutData();

		public PageDivisionData PageDivision = new PageDivisionData();

		private bool _f2e2f_ = false;

		private bool _f2e30_ = false;  // File has changed since last autosave or save.
		private bool _f2e31_ = false;  // Backup of the changed flag

		private bool _f2e32_ = false;

		private bool _f2e33_ = false;

		public bool _f2e34_ = true;
		public bool _f2e35_ = false;

		public bool _f2e36_ = false;  // This circuit will be drawn as highlighted
		public long _f2e37_ = 0;

		public string _f2275_ = null;

		public enum CircuitConnectionStyle {
			None,
			Main,
			Substitute,
			Special,
			Arc      // line-jump style "arc" of the file (XMLInOut.StreamsAndEncryption writer / .WriteHelpers reader); any value but None draws jumps (FTCircuit.Drawing)
		}
		public CircuitConnectionStyle _f2e39_ = CircuitConnectionStyle.None;
		public bool _f2e3a_ = true;

		public string _f2277_ = null;
		public string _f2276_ = null;
		public string _f2e3b_ = null;

		public FTUnitLength _f2e3d_ = FTUnitLength.Unit_mm;
		public bool _f2e3e_ = false;

		// Undo stack, holding paths to undo and redo data files
		private UndoState[] History = null;

		private int SavedLevel = -1;          // Circuit change state last saved at
		private int CurrentLevel = 0;          // Circuit change state number
		private int MarkedLevel = -1;          // Circuit undo stack size

		// Other data
		public FTKB _f12fb_ = null;
		/// <summary>
		/// Animated-highlight flag. SetHighlighted sets it only when highlighting starts, and
		/// ClearHighlighted resets it.
		/// </summary>
		private bool _f2e95_ = false;
		public bool _f1ade_ = false;
		private PendingUndoData pending_undo_data = null;
		private Dictionary<string, FTLine> DeletedLines = new Dictionary<string, FTLine>();

		public FTCircuit(string ct_file_name, FTKB Kb) {
			_f12fb_ = Kb;
			
			_f2e9f_();
			
			if (ct_file_name != null) {
				FT.CircuitInfo DummyCircuitProps;
				SelectedAttribsList partsList;
				
				// The assignment inside the argument list sets file_name before the load call.
				// _f2624_ is an out argument, so the page sheet is replaced by the loaded one.
				// Kb.Components is passed only when Kb is not null.
				Components = FT.LoadCircuit(file_name = ct_file_name, _f12fb_, DrawingLayers.Layers, out DummyCircuitProps, out _f2624_, out partsList, Kb != null ? Kb.Components : null);
				
				// Stores the file's UTC last-write time as a Windows file time, counted in
				// 100-nanosecond ticks since 1601.
				if (file_name != null && File.Exists(file_name) ) {
					DateTime fmt = File.GetLastWriteTimeUtc( file_name );
					
					_f1de0_ = fmt.ToFileTime();
				}
				
				PartsListSettings = partsList;

				// Write nicer description
				if (DummyCircuitProps._f3de8_ != null && DummyCircuitProps._f3de8_.Length > 0) {
					description = DummyCircuitProps._f3de8_;
				} else {
					description = Path.GetFileNameWithoutExtension(file_name);
				}
				// A freshly loaded circuit is reported as Changed.
				_f2e30_ = true;
			}

			// Guarantees a non-null list when no file name is given or the load returned null.
			if (Components == null)
				Components = new ComponentList<FTComponent>(100, 1.0d);
		}
		
		/// <summary>
		/// Same flow as the file constructor, but reads from the stream and forwards packedData to
		/// the loader. No modification time is recorded, and the fallback list has capacity 1.
		/// </summary>
		public FTCircuit(Stream fs, FTKB Kb, PackedBinary packedData = null) {
			_f12fb_ = Kb;
						
			_f2e9f_();
			if (fs != null) {
				FT.CircuitInfo circuitProps;
				SelectedAttribsList partsList;
				
				Components = FT.LoadCircuit(fs, _f12fb_, DrawingLayers.Layers, out circuitProps, out _f2624_, out partsList, Kb != null ? Kb.Components : null, packedData);
				
				PartsListSettings = partsList;

				// Write nicer description
				if (circuitProps._f3de8_ != null && circuitProps._f3de8_.Length > 0) {
					description = circuitProps._f3de8_;
				} else {
					description = Path.GetFileNameWithoutExtension(file_name);
				}
				_f2e30_ = true;
			}
			if (Components == null)
				Components = new ComponentList<FTComponent>(1, 1.0d);
		}
		
		/// <summary>
		/// Starts from the default page sheet and divides the page automatically from its pixel
		/// size and orientation. file_name is set to an empty string, not null.
		/// </summary>
		public FTCircuit(FTKB Kb) { // Create empty circuit 
		
			_f12fb_ = Kb;
				
			_f2e9f_();
			_f2624_.SetDefault();
			PageDivision.AutoDivide( _f2624_.WidthPx, _f2624_.HeightPx, _f2624_.landscape );
			Components = new ComponentList<FTComponent>(100, 1.0d);
			file_name = "";
		}
		
		/// <summary>
		/// Like the empty constructor, but stores the supplied list as Components.
		/// SetDrawingFrameComponents uses it to wrap the frame components in a temporary circuit.
		/// </summary>
		public FTCircuit(FTKB Kb, ComponentList<FTComponent> comps) { // Create empty circuit 
			_f12fb_ = Kb;
			
			_f2e9f_();
			_f2624_.SetDefault();
			PageDivision.AutoDivide(_f2624_.WidthPx, _f2624_.HeightPx, _f2624_.landscape);
			Components = comps;
			file_name = "";
		}

		/// <summary>
		/// Finalizer: clears the cached bitmap field before disposing it, then deletes the undo and
		/// redo files that still exist. Each delete has its own try, so one failed delete does not
		/// stop the rest. It runs on the garbage collector's schedule, not at a fixed point.
		/// </summary>
		~FTCircuit() {

			if (_f2da6_.bmp != null) {
				var bmp = _f2da6_.bmp;

				_f2da6_.bmp = null;
				bmp.Dispose();
			}

			// Destructor.
			if (History != null) {
				// Only the first MarkedLevel slots are treated as used.
				for (int i = 0; i < MarkedLevel; i++) {
					if (History[i].circuit_file != null && File.Exists(History[i].circuit_file)) {
						try {
							File.Delete(History[i].circuit_file);
						} catch { }
					}
					if (History[i].project_file != null && File.Exists(History[i].project_file)) {
						try {
							File.Delete(History[i].project_file);
						} catch { }
					}
				}
			}
		}

		/// <summary>
		/// Removes every component on the given layer and reports whether any was removed. Layer 0
		/// also drops the frame URI in layout_options. Matches are collected first because
		/// ComponentList is a List&lt;FTComponent&gt; (as _f2ead_ shows), and removing from a List
		/// during foreach throws.
		/// </summary>
		public bool _f2ea0_(int layer) {
			if (layer == 0) {
				_f2e2d_.layout_options = null;
			}
			bool removed = false;
			if (Components != null && Components.Count > 0) {
				// Collect all objects on the given layer
				List<FTComponent> deleted_components = new List<FTComponent>( Components.Count );
				foreach (FTComponent comp in Components) {
					if (comp.GraphProps.layer == layer) {
						deleted_components.Add(comp);
					}
				}
				removed = deleted_components.Count > 0;
				foreach (FTComponent comp in deleted_components) {
					Components.Remove(comp);
				}
			}

			return removed;
		}

		/// <summary>
		/// Detaches comp from this circuit's Components through the static helper.
		/// </summary>
		public void Delete(FTComponent comp) {
			_f2ea2_(Components, comp);
		}
		
		/// <summary>
		/// Removes comp from its group parent, then unlinks every connected connector before
		/// removing comp from comps. On each connection, only one line reference is cleared: this
		/// connector's if it has one, otherwise the partner's. Both ends of the connection are then
		/// cleared. A null comp throws.
		/// </summary>
		public static void _f2ea2_(ComponentList<FTComponent> comps, FTComponent comp) {
			FTComponent parent = comp.GroupParent;
			if (parent != null) {
				parent._f388a_.Remove(comp);
			}
			foreach (FTConnector conn in comp.GetAllConnectors()) {
				if (conn.connection != null) {
					if (conn.line != null) {
						conn.line = null;
					} else {
						if (conn.connection.line != null) {
							conn.connection.line = null;
						}
					}
					conn.connection.connection = null;
					conn.connection = null;
				}
			}

			comps.Remove(comp);
		}

		public static bool _f2ea3_(ComponentList<FTComponent> comps, string fileName, string designation) {
			return false;
		}

		public bool _f2ea3_(FTProject prj, Hashtable old_comp_designations, bool do_frame_designation) {
			return false;
		}

		/// <summary>
		/// Returns components of type Component that have connectors, skipping blueprint objects
		/// whose designation_id is 1 or more. The result list is built with _fea7_. A max_comps of
		/// 0 or less means no limit. Returns null on an exception, such as a null Components.
		/// </summary>
		public ComponentList<FTComponent> _f2eab_(int max_comps = -1) {
			try {
				ComponentList<FTComponent> res = new ComponentList<FTComponent>(Components.Count, _fea7_);
				int count = 0;
				foreach (FTComponent comp in Components) {
					if (comp.ObjType == FTObject.ObjectType.Component &&
						comp.ConnectorCount > 0 &&
						(!comp._f340c_.blueprint_object || comp._f340c_.designation_id < 1)) {
						res.Add(comp);
						if (max_comps > 0 && ++count > max_comps) {
							break;
						}
					}
				}
				return res;

			} catch {
			}
			
			return null;
		}

		/// <summary>
		/// Bounds start at plus and minus 1e12 and grow with each component that passes _fea2_, is
		/// visible and lacks the NoScroll z-order bit. Its line segments widen the bounds too.
		/// Unless options._f36df_ is set, 6 is added to width and height. Example: one component at
		/// (10,20) sized 30 by 40 with no lines gives (10,20,36,46).
		/// </summary>
		public static RectangleD GetRealExtent(List<FTComponent> comps, long filter, FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options) {
			try {
				double left_pos = 1.0e12;
				double top_pos = 1.0e12;
				double right_pos = -1.0e12;
				double bottom_pos = -1.0e12;

				if (comps.Count > 0) {
					List<FTConnector> conns = new List<FTConnector>();
					foreach (FTComponent comp in comps) {
						// Skip components that don't pass the filter
						if (!_fea2_(comp, filter)) {
							continue;
						}

						if (comp.GraphProps.visible && (comp.GraphProps.z_order & FTComponent.ComponentGraphics._f3551_.NoScroll) == 0) {
							RectangleD comp_extent = comp.GraphProps.GetRealExtent(options);

							// For a component with a non-null _e164_, the horizontal extent is
							// rebuilt around GraphProps.center from extent.Width. A center X of
							// 100 and width 40 give left 80 and width 40.
							if (comp._e164_ != null) { // Patch for extent evaluation
								double w = comp.GraphProps.extent.Width;
								PointD center = comp.GraphProps.center;
								comp_extent.Left = center.X - w / 2;
								comp_extent.Width = w;
							}

							left_pos = Math.Min(left_pos, comp_extent.X);
							top_pos = Math.Min(top_pos, comp_extent.Y);
							right_pos = Math.Max(right_pos, comp_extent.X + comp_extent.Width);
							bottom_pos = Math.Max(bottom_pos, comp_extent.Y + comp_extent.Height);
							foreach (FTConnector conn in comp.GetAllConnectors(conns)) {
								if (conn.line != null) {
									foreach (LineSegmentD segment in conn.line) {
										// Segment points are shifted by the connector origin plus
										// (5,5). Component extents get no such shift.
										segment.Offset(conn.Origin);
										segment.Offset(5, 5);
										left_pos = Math.Min(left_pos, Math.Min(segment.p1.X, segment.p2.X));
										top_pos = Math.Min(top_pos, Math.Min(segment.p1.Y, segment.p2.Y));
										right_pos = Math.Max(right_pos, Math.Max(segment.p1.X, segment.p2.X));
										bottom_pos = Math.Max(bottom_pos, Math.Max(segment.p1.Y, segment.p2.Y));
									}
								}
							}
						}
					}
				}

				// Compares against a value just below the sentinel, so it detects that no
				// component widened the bounds. Only left_pos is checked, and the result is then
				// an empty rectangle at the origin.
				if (left_pos >= 0.999999999999e12) {
					// No components, default it to zero
					right_pos = bottom_pos = left_pos = top_pos = 0.0;
				}

				double x1 = left_pos;
				double y1 = top_pos;
				double w1 = right_pos - left_pos;
				double h1 = bottom_pos - top_pos;

				if (!options._f36df_) {
					w1 += 6;
					h1 += 6;
				}

				return new RectangleD( x1, y1, w1, h1 );
			} catch {
			}

			return new RectangleD();
		}

		public RectangleD GetRealExtent(FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options) {
			return GetRealExtent(Components, -1, options);
		}
		
		/// <summary>
		/// Measures either all Components or only VisibleComponents(), with the given filter.
		/// </summary>
		public RectangleD GetRealExtent(long filter, FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options) {
			// With _f36ef_ set the whole collection is measured. Otherwise the set returned by
			// VisibleComponents is measured.
			if ( options._f36ef_ ) {
				return GetRealExtent(Components, filter, options);
			}
			return GetRealExtent(VisibleComponents(), filter, options);
		}
		/// <summary>
		/// These convenience overloads use filter -1 and options built with all seven flags true.
		/// </summary>
		public RectangleD GetRealExtent() {
			FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			return GetRealExtent(Components, -1, options);
		}
		public RectangleD GetRealExtent(long filter) {
			FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			return GetRealExtent(Components, filter, options);
		}

		public static RectangleD GetRealExtent(ComponentList<FTComponent> comps) {
			FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			return GetRealExtent(comps, -1, options);
		}
		public static RectangleD GetRealExtent(long filter, ComponentList<FTComponent> comps) {
			FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			return GetRealExtent(comps, filter, options);
		}
		
		/// <summary>
		/// Measures only components on layers above 0, which leaves out the drawing frame layer.
		/// </summary>
		public RectangleD _f2ead_() {
			List<FTComponent> comps = new ComponentList<FTComponent>();
			foreach (FTComponent comp in Components) {
				if (comp.GraphProps.layer > 0) {
					comps.Add(comp);
				}
			}
			FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			return GetRealExtent(comps, -1, options);
		}

		/// <summary>
		/// Returns a new list, so callers may change Components while walking the result.
		/// </summary>
		public List<FTComponent> _f2eaf_(int layer) {
			// Collect all objects on the given layer
			List<FTComponent> res = new List<FTComponent>(Components.Count);
			foreach (FTComponent comp in Components) {
				if (comp.GraphProps.layer == layer) {
					res.Add(comp);
				}
			}
			return res;
		}

		public bool _f2eb0_() {
			// Move layer 0 to layer 1 on legacy file
			bool res = false;
			try {
				foreach (FTComponent comp in Components) {
					if (comp.GraphProps.layer == 0) { // Should not happen, but move it anyway is it is
						comp.GraphProps.layer = 1;
						res = true;
					}
				}
				// Moving anything out of layer 0 marks the circuit as changed and sets IsChanged.
				if (res) {
					// Sets both change markers. IsChanged may be ignored under WBT_NOSAVE, but
					// SetChangedFlag still sets _f2e30_.
					IsChanged = true;
					SetChangedFlag();
				}
			} catch {
			}
			return res;
		}

		/// <summary>
		/// When a frame URI is set and use_border_margin is off, the page unit, size and
		/// orientation come from the _f2ebb_ lookup, and the method stops there. Otherwise, or when
		/// the lookup fails, the page is sized from the layer-0 components.
		/// </summary>
		public void _f2eb1_() { // Set drawing frame based on extent
			try {
				// A frame that has a URI and is not flagged by use_border_margin takes its size from the
				// lookup. The extent of layer 0 is used only when that lookup fails.
				if (_f2e2d_.layout_options != null && !_f2e2d_.use_border_margin) {
					FTUnitLength unit;
					SizeD size;
					bool landscape;
					bool found = _f2ebb_(_f2e2d_.layout_options, out size, out unit, out landscape);
					if (found) {
						_f2624_.unit = unit;
						_f2624_.width = size.Width;
						_f2624_.height = size.Height;
						_f2624_.landscape = landscape;
						return;
					}
				}
				
				var frameComps = _f2eaf_(0);
				
				if (frameComps != null && frameComps.Count > 0) {
					FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
					options._f36de_ = true;
					// _f36df_ suppresses the 6-unit padding that GetRealExtent otherwise adds.
					options._f36df_ = true;

					RectangleD extent_rect = GetRealExtent(frameComps, -1, options);

					// The right and bottom edges of the frame extent are scaled by 2.5/10, a
					// factor of 0.25. A right edge of 800 gives a width of 200.
					_f2624_.Width = ((double)(extent_rect.Left + extent_rect.Width) * 2.5 / 10.0);
					_f2624_.Height = ((double)(extent_rect.Top + extent_rect.Height) * 2.5 / 10.0);
					_f2624_.landscape = _f2624_.width > _f2624_.height;
					// When width exceeds height, the page is flagged as landscape and the values
					// are swapped. A width of 400 and height of 200 become width 200 and height
					// 400 with landscape set.
					if (_f2624_.landscape) {
						// Swap width and height
						double temp = _f2624_.width;
						_f2624_.width = _f2624_.height;
						_f2624_.height = temp;
					}
				}
			} catch {
			}
		}

		/// <summary>
		/// Replaces the drawing frame: clears layer 0, stores the URI, and adds the components
		/// returned by temp_load.Clone on layer 0 in the normal state. Their lines go to layer 0 as
		/// well. When the page sheet uses a frame, the page is then resized with _f2eb1_. Returns
		/// the frame extent as measured before any shift, or an empty rectangle if an exception
		/// came first.
		/// </summary>
		public RectangleD SetDrawingFrameComponents(ComponentList<FTComponent> frame_comps, string frameUri) {
			RectangleD adjusted_extent = new RectangleD();
			// Remove everything from drawing layer 0
			bool reset_layer_0 = _f2ea0_(0);

			// Set frame URI
			_f2e2d_.layout_options = frameUri;
			try {
				// The page division switches to automatic only when layer 0 held nothing before.
				if (!reset_layer_0) {
					PageDivision.Mode = PageDivisionData.DivisionMode.Automatic;
				}

				bool keep_position = !_f2e2d_.use_border_margin;

				// Remove DIV ruler comps and calculate real extent
				ComponentList<FTComponent> extent_comps = new ComponentList<FTComponent>(frame_comps.Count, _fea7_);
				bool has_border = false;
				// "$DIV_RULER_COMP" components stay in the frame but are left out of the extent.
				// Any component carrying the "$DRAWINGFRAME_BORDER" attribute marks the frame as
				// having a border.
				foreach (FTComponent comp in frame_comps) {
					if (comp.GetAttributeValue("$DRAWINGFRAME_BORDER") != null) {
						has_border = true;
					}
					if (comp.designation != "$DIV_RULER_COMP")
						extent_comps.Add(comp);
				}
				if (frame_comps != null) {
					adjusted_extent = GetRealExtent(extent_comps);

					// Add the node to the drawing frame layer
					FTCircuit temp_load = new FTCircuit(_f12fb_, frame_comps);
					List<FTConnector> conns = new List<FTConnector>();

					foreach (FTComponent comp in temp_load.Clone(true, true, true)) {
						comp.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Normal;
						if (!keep_position) {
							// With use_border_margin on, origins are shifted so the frame starts
							// at zero. This happens when the frame has a border, or when its left
							// and top lie within a quarter of its width and height. Example: left
							// 10, top 5, width 400, height 300 pass (10 < 100, 5 < 75), so every
							// origin moves by (-10,-5).
							if (has_border || (adjusted_extent.Left < adjusted_extent.Width / 4 && adjusted_extent.Top < adjusted_extent.Height / 4)) {
								comp.GraphProps.origin.X -= adjusted_extent.Left;
								comp.GraphProps.origin.Y -= adjusted_extent.Top;
							}
						}
						comp.GraphProps.layer = 0;
						foreach (FTConnector conn in comp.GetAllConnectors(conns)) {
							if (conn.line != null) {
								conn.line.GraphProps.layer = 0;
								conn.line.GraphProps.state = FTLine.LineGraphics.State.Normal;
							}
						}
						Components.Add(comp);
					}
					_f2e79_(Components);
				}
				if (_f2624_.use_frame) {
					_f2eb1_();
				}
			} catch {
			}
			return adjusted_extent;
		}
	}
}
