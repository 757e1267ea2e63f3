/*
 * Models one folder of a project tree: its sub-folders in TreeNodes, its pages in Circuits, its
 * user attributes and many settings that fall back to the parent node when unset. Enumerating a
 * node yields the pages of its whole subtree, own pages first and then each child's in order. Most
 * queries walk the Parent chain up or the TreeNodes lists down, so a node's Parent and its place
 * in its parent's TreeNodes must agree. AddReferences and AddCircuitReferences turn the subtree
 * into a reference tree and fill a dictionary of dotted-path keys with object IDs and values. The
 * component queries run under a per-node lock.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using ComponentAttribute = FTLib.FTComponent.ComponentAttribute;

namespace FTLib
{
	/// <summary>
	/// Knoten im Strukturbaum des Projektes
	/// </summary>
	public partial class FTTreeNode : IEnumerable
	{
		/// <summary>
		/// Taken from SharedResources.NextObjectId in the constructor; CollectObjectIDs,
		/// CollectSubProjectIds and _f420c_ use it as the node's key.
		/// </summary>
		public long ID;
		/// <summary>
		/// Sides of FTProject._feab_/_feac_/_fead_ (ints), written as 0 and 1 by the project writer (XMLInOut.ProjectWriter).
		/// </summary>
		public static class _f129c_
		{
			public const int LEFT = 0;
			public const int RIGHT = 1;
		}
		/// <summary>
		/// Each node has its own lock, and it covers only queries started on this node, not calls
		/// made directly on child nodes. MemberwiseClone in Clone copies the reference, so a clone
		/// shares this lock with its source.
		/// </summary>
		private object _traversalLock = new object();

		/// <summary>
		/// Starts as null and is created only when the first attribute is added. Entries with
		/// inherited set are copies of the parent's attributes; AddReferences creates and prunes
		/// them.
		/// </summary>
		public List<ComponentAttribute> UserAttributes = null;
		// Unterbäume
		public List<FTTreeNode> TreeNodes = null;
		/// <summary>
		/// Null only for the root; the settings getters and the attribute lookups walk up through
		/// this field.
		/// </summary>
		public FTTreeNode Parent = null;
		// Schaltungen, die dem Projekt-Knoten zugeordnet sind
		public List<FTCircuit> Circuits = null;
		/// <summary>
		/// A second list of pages kept apart from Circuits; _f424d_ and _f424e_ move a page between
		/// the two. The enumerator, HasPages and the component queries never look at it.
		/// </summary>
		public List<FTCircuit> _f41f8_ = null;

		/// <summary>
		/// Wraps this node and counts the pages of its subtree on every read of Count.
		/// </summary>
		public FTTreeNode._c24b_ AllCircuits = null;

		// knoten des TreeViews einklappen
		public bool _f41f9_ = true;
		// knoten des TreeViews markiert
		public bool _f41fb_ = false;
		public enum _f41fa_ { None, _e1fe_, _e1ff_, Indeterminate }
		public _f41fa_ _f41fc_ = _f41fa_.None;

		/// <summary>
		/// zum Zeichnen im Treeview
		/// </summary>
		public Rectangle draw_rect;

		/// <summary>
		/// Its _f2da2_ flag decides in _f421f_ whether these layers are used or the parent's; the
		/// root clears that flag in the constructor.
		/// </summary>
		public FTCircuit.LayerSettings DrawingLayers = new FTCircuit.LayerSettings();

		public bool visible { get; set; } = true;

		// Name im Treeview
		public string text = null;
		// user friendly Name im Treeview
		private string user_text = null;
		/// <summary>
		/// The getter returns user_text with tabs trimmed when it is non-empty and the node is not
		/// the placeholder node (_f41fd_); otherwise it returns text. The setter stores the raw
		/// value, so null or an empty string switches the display back to text.
		/// </summary>
		public string _f2f6a_
		{
			get
			{
				bool ignore = _f41fd_;
				string res = text; if (!ignore && !(string.IsNullOrEmpty(user_text))) { res = user_text.Trim('\t'); }
				return res;
			}
			set
			{
				user_text = value;
			}
		}



		/// <summary>
		///  relativer Pfad des Ordners
		/// </summary>
		public string path = null;

		/// <summary>
		/// Passwort
		/// </summary>
		private string _passwd = null;

		/// <summary>
		/// True only when password equals SharedResources.DerivedKey1; _f4247_ compares a page's
		/// flag with the root's.
		/// </summary>
		public bool _f2cfe_
		{
			get
			{
				bool res = password != null && password == SharedResources.DerivedKey1;
				return res;
			}
		}
		public string password
		{
			get { return _passwd; }
			// The check reads the current password, not the new value: once it equals
			// SharedResources.DerivedKey1, later assignments are ignored.
			set { if ( password != SharedResources.DerivedKey1 ) { _passwd = value; } }
		}



		public string _f41ff_ = null;
		public string file_name = null;
		/// <summary>
		/// True when _f2275_ is null or empty; _f4224_ and _f4225_ use it to decide whether to fall
		/// back to the parent.
		/// </summary>
		public bool _f2e3c_
		{
			get
			{
				bool res = string.IsNullOrEmpty(_f2275_);
				return res;
			}
		}

		/// <summary>
		/// Starts from a shallow MemberwiseClone, so every field not reassigned below stays shared
		/// with the source: Parent, AllCircuits, _traversalLock, _f41f8_, _f2d2e_, _f2d23_ and
		/// _f2e2d_. Attributes are deep-copied only when clone_user_attributes is set. Pages and
		/// sub-folders are always copied, recursively.
		/// </summary>
		public FTTreeNode Clone(bool clone_user_attributes)
		{
			FTTreeNode node = (FTTreeNode)MemberwiseClone();

			if (clone_user_attributes && UserAttributes != null)
			{
				node.UserAttributes = new List<ComponentAttribute>(UserAttributes.Count);
				foreach (ComponentAttribute attribute in UserAttributes) { node.UserAttributes.Add(attribute.Clone(clone_user_attributes)); }
			}

			if (DrawingLayers != null) { node.DrawingLayers = DrawingLayers.Clone(); }

			if (Circuits != null)
			{
				node.Circuits = new List<FTCircuit>(Circuits.Count);
				foreach (FTCircuit circ in Circuits)
				{
					// _f323c_ builds the page copy, and the assignments below then copy over the
					// page's name, number, file, change flag, unit and margin settings. Anything
					// _f323c_ does not copy and that is not listed here is not carried over.
					FTCircuit copy = circ._f323c_(true, clone_user_attributes, true);
					copy.description = circ.description; copy.circuit_number = circ.circuit_number;
					copy.file_name = circ.file_name;
					copy.IsChanged = circ.IsChanged; copy._f2e3d_ = circ._f2e3d_; copy._fea7_ = circ._fea7_;
					copy._f2d03_ = circ._f2d03_; copy._f2d02_ = circ._f2d02_; copy._f2d01_ = circ._f2d01_; copy._f2d04_ = circ._f2d04_;
					copy._f2624_ = circ._f2624_.Clone(); copy.PageMargins = circ.PageMargins.Clone(); copy._f2d23_ = circ._f2d23_.Clone();
					copy._f125e_ = circ._f125e_; copy._f1260_ = circ._f1260_; copy._f125f_ = circ._f125f_;
					copy._f2d2f_ = circ._f2d2f_;
					
					node.Circuits.Add(copy);
				}
			}

			if (TreeNodes != null)
			{
				node.TreeNodes = new List<FTTreeNode>(TreeNodes.Count);
				foreach (FTTreeNode child in TreeNodes)
				{
					FTTreeNode child_copy = child.Clone(clone_user_attributes);
					node.TreeNodes.Add(child_copy);
					// Each child copy is re-parented to the new node, so the Parent chain inside
					// the copy stays within the copy; the copied top node keeps the source's
					// Parent.
					child_copy.Parent = node;
				}
			}

			return node;
		}

		/// <summary>
		/// Follows Parent until it reaches null, so this returns the root of the tree; on the root
		/// itself it returns this.
		/// </summary>
		public FTTreeNode _f4200_ { get { return ((Parent == null) ? this : Parent._f4200_); } }

		/// <summary>
		/// Pass null only for a project root. A root switches off every fall-back-to-parent flag
		/// shown below, so the inherited getters stop at the root instead of reaching the
		/// SharedResources defaults.
		/// </summary>
		public FTTreeNode ( FTTreeNode parent )
		{
			ID = SharedResources.NextObjectId; this.Parent = parent;
			if ( parent == null ) { DrawingLayers._f2da2_ = false; _f2e3a_ = false; _f2d2f_ = false; _f2d25_ = false; _f2d2e_ = FTCircuit.AttributeDisplay._f2d2a_(); }
			// With OptionFlag19 set, a new node starts in inches with _fea7_ = 25.4 / 25.0 = 1.016
			// instead of mm and 1.
			if ( SharedResources.OptionFlag19 ) { _f2e3d_ = FTUnitLength.Unit_in; _fea7_ = 25.4 / 25.0; }
			// Must run after Parent is set, because AllCircuits enumerates this node.
			this.AllCircuits = new FTTreeNode._c24b_(this);
		}

		public override string ToString()
		{
			return text;
		}

		/// <summary>
		/// Walks up while the node's _f2e2d_ is marked inherited and returns the first node with
		/// its own layout data, or the root. Null input or an exception gives null.
		/// </summary>
		public static FTTreeNode _f22f9_(FTTreeNode node)
		{
			try
			{
				if ( node == null ) return null;
				if ( node.Parent == null || !node._f2e2d_.is_inherited ) return node;
				if ( node.Parent != null ) return _f22f9_(node.Parent);
			}
			catch { }
			return null;
		}

		/// <summary>
		/// True if any page in the subtree has _f2da6_._f2da4_ false; it searches own pages first
		/// and then each child depth-first, and an exception gives false.
		/// </summary>
		public static bool _f4204_(FTTreeNode node)
		{
			try
			{
				if ( node == null ) return false;
				if ( node.Circuits != null ) { foreach ( FTCircuit circ in node.Circuits ) { if ( !circ._f2da6_._f2da4_ ) return true; } }
				if ( node.TreeNodes != null ) { foreach ( FTTreeNode child in node.TreeNodes ) { if ( _f4204_(child) ) return true; } }
			}
			catch { }
			return false;
		}

		public bool HasPages { get { return ContainsPages(this); } }

		/// <summary>
		/// True if any node in the subtree has a non-empty Circuits list; pages held only in
		/// _f41f8_ do not count.
		/// </summary>
		public static bool ContainsPages(FTTreeNode node)
		{
			try
			{
				if ( node == null ) return false;
				if ( node.Circuits != null && node.Circuits.Count > 0 ) return true;
				if ( node.TreeNodes != null ) { foreach ( FTTreeNode child in node.TreeNodes ) { if ( ContainsPages(child) ) return true; } }
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Sets the display name of this node and its whole subtree from the project's translation
		/// table. When _f4202_ finds nothing it returns null, which clears user_text, so the node
		/// then shows its plain text.
		/// </summary>
		public void _f4201_(FTProject prj)
		{
			var translations = SharedResources.GetTranslationTable(this, prj);
			if (translations != null) this._f2f6a_ = _f4202_(prj, text, translations);
			if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { node._f4201_(prj); } }
		}

		/// <summary>
		/// Returns null for a null table, empty text, no match or any exception. In prefix mode
		/// SplitOnCharQuoted yields parts of [plain text, variable, following text]; each variable
		/// is swapped for its translation, or kept as written if unknown. Example: part ["A ", "x",
		/// " B"] with Texts["x"] = "Y" gives "A Y B". Without prefix mode the whole text must be a
		/// key.
		/// </summary>
		public static string _f4202_(FTProject prj, string text, SharedResources.TranslationTable translations)
		{
			try {
				if (translations == null || string.IsNullOrEmpty(text)) return null;

				if ( prj.use_prefix )
				{
					string display_text = "";
					string[][] parts = FTComponent.ComponentGraphics.FTTextBox.SplitOnCharQuoted(text, prj.prefix_char);
					foreach ( string[] part in parts )
					{
						string txt = part[0]; display_text += txt;
						string var = part[1]; string defaulttext = part[2];
						if ( (!(string.IsNullOrEmpty(var))) && translations.Texts.ContainsKey(var) ) { display_text += translations.Texts[var]; }
						else { display_text += var; }
						display_text += defaulttext;
					}
					// An all-empty result counts as no translation and falls through to the null
					// return.
					if ( display_text.Length > 0 ) return display_text;
				}
				else
				{
					if ( translations.Texts.ContainsKey(text) ) return translations.Texts[text];
				}

			} catch { }
			return null;
		}

		/// <summary>
		/// Returns every descendant but not this node: all direct children first, then each child's
		/// own descendants in turn. For root children A and B, where A has child A1, the result is
		/// [A, B, A1].
		/// </summary>
		public List<FTTreeNode> _f4203_()
		{
			List<FTTreeNode> nodes = new List<FTTreeNode>();
			try
			{
				if (TreeNodes != null)
				{
					nodes.AddRange(TreeNodes);
					foreach (FTTreeNode node in TreeNodes) nodes.AddRange(node._f4203_());
				}
			}
			catch { }
			return nodes;
		}

		#region IEnumerable-Interface
		/// <summary>
		/// liefert alle Schaltungen im Baum jenseits des aktuellen Knotens
		/// </summary>
		/// <returns></returns>
		// Komposition anstelle Vererbung verwenden, deswegen explicit
		IEnumerator IEnumerable.GetEnumerator()
		{
			if (Circuits != null)
			{
				foreach (FTCircuit circ in Circuits) yield return circ;
			}
			if (TreeNodes != null)
			{
				foreach (FTTreeNode child in TreeNodes) foreach (FTCircuit circ in child) yield return circ;
			}
		}
		#endregion

		/// <summary>
		/// Identifies the placeholder folder by comparing text with FTConst._ObjectsToBePlaced.
		/// Such a folder keeps its plain text as display name, is skipped by AddReferences, and
		/// pages added to it get _f2d04_ set.
		/// </summary>
		public bool _f41fd_ { get { return ((string)text == FTConst._ObjectsToBePlaced); } }


		/// <summary>
		/// For each top-level dialog text box in frame_comps, adds an empty user attribute for
		/// every variable line the node does not have yet. Names starting with "%" are skipped. Any
		/// exception ends the scan quietly, keeping what was added so far.
		/// </summary>
		public void _f2eb6_(FTCircuit.ComponentList<FTComponent> frame_comps)
		{
			try
			{
				Dictionary<string, bool> existing_names = new Dictionary<string, bool>();
				if (UserAttributes != null) { foreach (ComponentAttribute att in UserAttributes) { if (!existing_names.ContainsKey(att.name)) { existing_names.Add(att.name, true); } } }
				foreach (FTComponent comp in frame_comps)
				{
					if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsDialogElement && comp.parent_object == null)
					{
						foreach (string name in comp.GraphProps.text_box.variableLines)
						{
							if (!(existing_names.ContainsKey(name)) && !(name.StartsWith("%")))
							{
								if (UserAttributes == null) { UserAttributes = new List<ComponentAttribute>(); }
								UserAttributes.Add(new ComponentAttribute(name, "", ""));
							}
						}
					}
				}
			} catch { }
		}

		/// <summary>
		/// Keys are object IDs and values the objects; an entry with an ID already present is
		/// overwritten. Attributes, pages and sub-folders add their own IDs recursively.
		/// </summary>
		public void CollectObjectIDs(Hashtable ids)
		{
			ids[ ID ] = this;
			if ( UserAttributes != null ) { foreach ( ComponentAttribute att in UserAttributes ) { att.CollectObjectIDs(ids, this); } }
			if ( Circuits != null ) { foreach ( FTCircuit circ in Circuits ) { circ.CollectObjectIDs(ids); } }
			if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { node.CollectObjectIDs(ids); } }
		}

		/// <summary>
		/// The components that end a divided page connection on the pages of this node (with
		/// include_sub_nodes: of the whole subtree, as the enumerator walks it).
		/// </summary>
		public FTComponent[] GetDividedPageConnections(bool include_sub_nodes)
		{
			List<FTComponent> result = new List<FTComponent>();
			// With include_sub_nodes the node itself is enumerated, which covers the whole
			// subtree; otherwise only this node's pages are used, with null read as an empty list.
			IEnumerable pages = include_sub_nodes ? (IEnumerable)this : (IEnumerable)(Circuits ?? new List<FTCircuit>());
			foreach (FTCircuit circ in pages) result.AddRange(circ.GetDividedPageConnections());
			return result.ToArray();
		}

		/// <summary>Adds the IDs of this node and of all nodes below it.</summary>
		public void CollectSubProjectIds(HashSet<long> ids)
		{
			ids.Add(ID);
			if (TreeNodes != null) { foreach (FTTreeNode node in TreeNodes) { node.CollectSubProjectIds(ids); } }
		}



		/// <summary>
		/// True when there is no display list or every entry has _f2d2c_ set; an empty list also
		/// gives true.
		/// </summary>
		public bool _f4207_
		{
			get
			{
				if ( _f2d2e_ == null ) return true;
				foreach ( FTCircuit.AttributeDisplay comp in _f2d2e_ ) { if ( comp._f2d2c_ == false ) return false; }
				return true;
			}
		}
		/// <summary>
		/// True as soon as this node, any of its pages or any descendant has a non-empty _f2d2e_
		/// list.
		/// </summary>
		public bool _f2e8a_
		{
			get
			{
				if ( _f2d2e_ != null ) { if ( _f2d2e_.Count > 0 ) return true; }
				if ( Circuits != null ) { foreach ( FTCircuit circ in Circuits ) { if ( circ._f2e8a_ ) return true; } }
				if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { if ( node._f2e8a_ ) return true; } }
				return false;
			}
		}
		/// <summary>
		/// Pre-order search of the subtree by ID; null if no node matches or an exception occurs.
		/// </summary>
		public FTTreeNode _f420c_(long id)
		{
			try
			{
				if (ID == id) { return this; }
				if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { FTTreeNode fnd = node._f420c_ ( id ); if ( fnd != null ) return fnd; } }
			} catch { }
			return null;
		}
		/// <summary>
		/// Renames an attribute throughout the subtree: in this node's display list, in each page's
		/// display list, in the table definitions of table components on each page, and then in
		/// every child. Equal names return at once, so nothing is removed.
		/// </summary>
		public void _f420d_(string old_attrib_name, string new_attrib_name)
		{
			try
			{
				if ( old_attrib_name == new_attrib_name ) return;

				if ( _f2d2e_ != null ) { _f420d_ ( old_attrib_name, new_attrib_name, _f2d2e_ ); }
				if ( Circuits != null )
				{
					foreach ( FTCircuit bs_circ in Circuits )
					{
						_f420d_ ( old_attrib_name, new_attrib_name, bs_circ._f2d2e_ );
						foreach ( FTComponent comp in bs_circ.Components )
						{
							try
							{
								if ( comp.ObjType == FTObject.ObjectType.Table && comp.GraphProps.text_box != null )
								{
									if ( comp.GraphProps.text_box._f35ae_ != null ) comp.GraphProps.text_box._f35ae_.definition.ExchangeUserAttribute(old_attrib_name, new_attrib_name);
								}
							} catch { }
						}
					}
				}
				if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { node._f420d_ ( old_attrib_name, new_attrib_name ); } }
			} catch { }
		}
		/// <summary>
		/// Renames only the first entry that has the old name. If an entry with the new name
		/// already exists it is removed, so the list never holds the name twice. Example: [A, B]
		/// renamed A to B gives [B]. If the old name is absent, nothing changes, and the existing
		/// new-name entry stays.
		/// </summary>
		static void _f420d_(string old_attrib_name, string new_attrib_name, List<FTCircuit.AttributeDisplay> auto_attribs)
		{
			try
			{
				if ( auto_attribs != null )
				{
					FTCircuit.AttributeDisplay duplicate = null;
					foreach ( FTCircuit.AttributeDisplay comp in auto_attribs ) { if ( comp.attrib_name == new_attrib_name ) { duplicate = comp; break; } }
					foreach ( FTCircuit.AttributeDisplay comp in auto_attribs )
					{
						if ( comp.attrib_name == old_attrib_name )
						{
							comp.attrib_name = new_attrib_name;
							if ( duplicate != null ) { auto_attribs.Remove(duplicate); }
							break;
						}
					}
				}
			} catch { }
		}


		/// <summary>
		/// Returns the node whose own Circuits list holds the page, searching this node first and
		/// then the children depth-first; null if it is not found.
		/// </summary>
		public FTTreeNode _f420e_( FTCircuit circ )
		{
			FTTreeNode node_circ = null;
			try
			{
				if ( Circuits != null && Circuits.Contains ( circ ) ) { return this; }
				if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { FTTreeNode fnd = node._f420e_ ( circ ); if ( fnd != null ) return fnd; } }
			} catch { }
			return node_circ;
		}


		/// <summary>
		/// Builds the reference tree for this folder and adds its keys to references. Keys are the
		/// dotted name_path plus the attribute name. Parents run before their children, so each
		/// child reads a parent list that already holds the pseudo copies of the grandparent's
		/// attributes, and the inheritance chain is filled in one pass. includes_ref_circ comes
		/// back true when ref_circ is a page in this subtree.
		/// </summary>
		public FTProject.ReferenceTree AddReferences(FTCircuit ref_circ, FTProject prj, string name_path, FTObject.IdTextDictionary references, out bool includes_ref_circ, bool add_components, bool add_connectors, bool add_lines, bool add_attributes, bool add_attrib_links, bool add_labels, bool hierarchial_component_view, bool add_local_references, bool include_all_comps = false)
		{
			SharedResources.ReleaseTempFile($"FTProject.ReferenceTree AddReferences {name_path}", false);

			includes_ref_circ = false;
			FTProject.ReferenceTree tree = new FTProject.ReferenceTree(text, 0, (string)null, _f4226_());
			if ( !string.IsNullOrEmpty ( _f2f6a_ ) ) { tree._f2e24_ = _f2f6a_; }

			// merkt Attribute die bereits vorkommen
			HashSet<string> alredy_added_attribute_names = new HashSet<string>();
			// merkt geerbte Attribute die bereits ganz oben zu einer Schaltung gehören (evtl. auch erstmalig erzeugt),
			// so dass folgende entweder zu den vorhandenen aus der gleichen Schaltung hinzugefügt werden,
			// oder es wird ein neues Pseudo-Component.Attribut mit Komponentenattribut und Schaltungswert erzeugt
			Dictionary<string, ComponentAttribute> overwritten_existing_pseudo_attributes = new Dictionary<string, ComponentAttribute>();
			HashSet<ComponentAttribute> alredy_added_inherited_attribute_names = new HashSet<ComponentAttribute>();

			SharedResources.ReleaseTempFile("UserAttributes", false);
			if (add_attributes && UserAttributes != null )
			{
				foreach (ComponentAttribute att in UserAttributes)
				{
					// Own attributes are listed directly. Inherited ones are only collected by
					// name so the parent loop below can refresh them in place instead of adding a
					// second copy.
					if ( !(att.inherited) )
					{
						if ( !alredy_added_attribute_names.Contains ( att.name ) ) { alredy_added_attribute_names.Add ( att.name ); }
						tree.Attributes.Add ( att );
						references.Add ( name_path + "." + att.name, new FTObject.IdText( att.ID, att.value ) );
						if(includes_ref_circ) { references.Add ( att.name, new FTObject.IdText( att.ID, att.value ) ); }
					}
					else
					{
						overwritten_existing_pseudo_attributes.Add( att.name, att );
					}
				}
			}
			SharedResources.ReleaseTempFile("Parent.UserAttributes", false);
			if (add_attributes && Parent != null && Parent.UserAttributes != null )
			{
				foreach (ComponentAttribute att in Parent.UserAttributes)
				{
					// A local attribute with the same name hides the parent's.
					if ( alredy_added_attribute_names.Contains ( att.name ) ) { continue; }

					ComponentAttribute overwritten_pseudo = null;
					// If there is no inherited copy yet, a clone marked inherited is added to this
					// node's list; otherwise the existing copy takes the parent's current value
					// and comment.
					if ( !overwritten_existing_pseudo_attributes.ContainsKey( att.name ) )
					{
						overwritten_pseudo = att.Clone(true);
						overwritten_existing_pseudo_attributes.Add( overwritten_pseudo.name, overwritten_pseudo);
						overwritten_pseudo.inherited = true;
						if (UserAttributes == null) { UserAttributes = new List<ComponentAttribute> ( Parent.UserAttributes.Count ); }
						UserAttributes.Add ( overwritten_pseudo );
					}
					else { overwritten_pseudo = overwritten_existing_pseudo_attributes[ att.name ]; overwritten_pseudo.value = att.value ; overwritten_pseudo.comment = att.comment; }
					if (!alredy_added_inherited_attribute_names.Contains(overwritten_pseudo)) { alredy_added_inherited_attribute_names.Add(overwritten_pseudo); }
					tree.Attributes.Add ( overwritten_pseudo );
					references.Add ( name_path + "." + overwritten_pseudo.name, new FTObject.IdText( overwritten_pseudo.ID, overwritten_pseudo.value ) );
					if ( includes_ref_circ ) { references.Add ( overwritten_pseudo.name, new FTObject.IdText( overwritten_pseudo.ID, overwritten_pseudo.value ) ); }
				}
				// Inherited copies whose name the parent no longer has are dropped. This pruning
				// runs only when attributes are requested and the parent has an attribute list.
				if ( UserAttributes != null && UserAttributes.Count > 0 )
				{
					List<ComponentAttribute> to_remove = new List<ComponentAttribute> ( UserAttributes.Count );
					foreach ( ComponentAttribute att in UserAttributes ) { if ( att.inherited && !(alredy_added_inherited_attribute_names.Contains(att) ) ) to_remove.Add ( att ); }
					foreach ( ComponentAttribute att in to_remove ) { UserAttributes.Remove ( att ); }
				}
			}

			SharedResources.ReleaseTempFile("TreeNodes", false);
			if ( TreeNodes != null )
			{
				foreach ( FTTreeNode child in TreeNodes )
				{
					// Each child gets the path extended by its raw text, not the display name. A
					// child that contains ref_circ makes this node report it too.
					if ( !(child._f41fd_) ) { tree.SubTrees.Add ( child.AddReferences ( ref_circ, prj, name_path + "." + child.text, references, out bool toplevel_includes_ref_circ, add_components, add_connectors, add_lines, add_attributes, add_attrib_links, add_labels, hierarchial_component_view, add_local_references, false ) ); if ( toplevel_includes_ref_circ ) { includes_ref_circ = true; } }
				}
			}
			if ( Circuits != null )
			{
				// Locks on ref_circ itself, so ref_circ must not be null when this node has a page
				// list, because lock throws on null.
				lock ( ref_circ )
				{
				foreach ( FTCircuit circ in Circuits )
					{
					if(circ == ref_circ) { includes_ref_circ = true; }
					// Local references are added only for the page that is ref_circ, and only when
					// add_local_references is set. The node's attribute list, which by now holds
					// the pseudo copies, is passed as the page's parent attributes.
					tree = AddCircuitReferences( circ, prj, name_path, references, tree, add_local_references && circ == ref_circ, add_components, add_connectors, add_lines, add_attributes, add_attrib_links, add_labels, hierarchial_component_view, UserAttributes, false );
				}
				}
			}
			return tree;
		}

		/// <summary>
		/// Adds a subtree for one page to tree and returns tree. The page goes under its
		/// description, or its file name when that is empty. Each value is stored under
		/// "&lt;path&gt;.&lt;page&gt;.&lt;name&gt;". When includes_ref_circ is set, most values are
		/// also stored under the bare name, so the reference page can use short keys.
		/// </summary>
		internal static FTProject.ReferenceTree AddCircuitReferences(FTCircuit circ, FTProject prj, string name_path, FTObject.IdTextDictionary references, FTProject.ReferenceTree tree, bool includes_ref_circ, bool add_components, bool add_connectors, bool add_lines, bool add_attributes, bool add_attrib_links, bool add_labels, bool hierarchial_component_view, System.Collections.Generic.List<ComponentAttribute> parent_attribs, bool include_all_comps = false)
		{
			SharedResources.ReleaseTempFile($"FTProject.ReferenceTree AddCircuitReferences {name_path}", false);

			// Treated as belonging to the project when there is no project or project root, or
			// when the project contains the page.
			bool is_ref_circ = prj == null || prj._f4252_ == null || prj._f2dc7_(circ);
			bool is_f_circ = circ.IsVirtualObjects;
			int pcount = circ.GetMaxPartsListPageNumber();
			if ( name_path != null && name_path.Length > 0 ) name_path += ".";
			string circ_name = ( circ.description != null && circ.description.Length > 0 ? circ.description : circ.file_name );
			string circ_name_path = name_path + circ_name + ".";
			FTProject.ReferenceTree circ_tree = new FTProject.ReferenceTree(circ_name, circ.file_name); circ_tree._f2e24_ = circ._f2e24_;
			circ_tree.lang = circ._f2e4f_ ( prj );
			tree.SubTrees.Add(circ_tree);
			HashSet<string> alredy_added_attribute_names = new HashSet<string>();
			Dictionary<string, ComponentAttribute> overwritten_existing_pseudo_attributes = new Dictionary<string, ComponentAttribute>();
			HashSet<ComponentAttribute> alredy_added_inherited_attribute_names = new HashSet<ComponentAttribute>();
			Dictionary<long, FTConnector[]> connector_cache = new Dictionary<long, FTConnector[] >();
			// Pages with virtual objects get no page variables, page attributes, labels, lines or
			// connectors; only their components are added below.
			if ( is_f_circ )
			{
				add_labels = add_lines = add_connectors = false;
			}
			else
			{
				#region Seitenvariablen
				SharedResources.ReleaseTempFile("page variables", false);
				try
				{
					string var = circ._f2e52_ ( prj );
					if ( !( string.IsNullOrEmpty ( var ) ) )
					{
						bool ok = circ._f2e55_ ( prj, false );
						if ( ok )
						{
							string template_designation = circ._f2e49_ ( prj, FTComponent.DesignatingSystem.Standard );
							// Only the bracketed group of the template that holds %IN% is kept,
							// with the value in place of the marker. Example: template "X[=%IN%]Y"
							// and value "A1" give "=A1"; the "X" and "Y" outside the brackets are
							// dropped.
							Match typeMatch = Regex.Match(template_designation, @"\[(?<pre>[^\[\]]*?)(%IN%)(?<post>[^\[\]]*?)\]");
							if ( typeMatch.Success ) { var = Regex.Replace(typeMatch.Value, @"\[(?<pre>[^\[\]]*?)%IN%(?<post>[^\[\]]*?)\]", "${pre}" + var + "${post}"); }
						}
						string prop_name = circ_name_path + FTConst.TitleBlockPageInstallation;
						references.Add(prop_name, new FTObject.IdText(circ.ID, var));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageInstallation, new FTObject.IdText(circ.ID, var)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageInstallation, var);	}
					}
					string caption = circ._f2e53_ ( prj );
					if ( !( string.IsNullOrEmpty ( caption ) ) )
					{
						bool ok = circ._f2e55_ ( prj, false );
						if ( ok )
						{
							string template_designation = circ._f2e49_ ( prj, FTComponent.DesignatingSystem.Standard );
							Match typeMatch = Regex.Match(template_designation, @"\[(?<pre>[^\[\]]*?)(%CT%)(?<post>[^\[\]]*?)\]");
							if ( typeMatch.Success ) { caption = Regex.Replace(typeMatch.Value, @"\[(?<pre>[^\[\]]*?)%CT%(?<post>[^\[\]]*?)\]", "${pre}" + caption + "${post}"); }
						}
						string prop_name = circ_name_path + FTConst.TitleBlockPageCircuit;
						references.Add(prop_name, new FTObject.IdText(circ.ID, caption));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageCircuit, new FTObject.IdText(circ.ID, caption)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageCircuit, caption);	}
					}
					string cp = circ._f2e54_ ( prj );
					if ( !( string.IsNullOrEmpty ( cp ) ) )
					{
						bool ok = circ._f2e55_ ( prj, false );
						if ( ok )
						{
							string template_designation = circ._f2e49_ ( prj, FTComponent.DesignatingSystem.Standard );
							Match typeMatch = Regex.Match(template_designation, @"\[(?<pre>[^\[\]]*?)(%LC%)(?<post>[^\[\]]*?)\]");
							if ( typeMatch.Success ) { cp = Regex.Replace(typeMatch.Value, @"\[(?<pre>[^\[\]]*?)%LC%(?<post>[^\[\]]*?)\]", "${pre}" + cp + "${post}"); }
						}
						string prop_name = circ_name_path + FTConst.TitleBlockPageLocation;
						references.Add(prop_name, new FTObject.IdText(circ.ID, cp));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageLocation, new FTObject.IdText(circ.ID, cp)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageLocation, cp);	}
					}
				}
				catch { }
				try
				{
					if ( !( string.IsNullOrEmpty ( circ.circuit_number ) ) )
					{
						string def = circ.circuit_number;
						// Pages that have parts-list pages get the list page number appended:
						// circuit_number "12" with list_page_index 0 gives "12-1".
						if(pcount > 0) { def = circ.circuit_number + "-" + (circ.list_page_index + 1).ToString(); }
						string prop_name = circ_name_path + FTConst.TitleBlockPageNumber;
						references.Add(prop_name, new FTObject.IdText(circ.ID, def));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageNumber, new FTObject.IdText(circ.ID, def)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageNumber, def);	}
					}
					if ( !( string.IsNullOrEmpty ( circ.description ) ) )
					{
						string prop_name = circ_name_path + FTConst.TitleBlockPageDescription;
						references.Add(prop_name, new FTObject.IdText(circ.ID, circ.description));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageDescription, new FTObject.IdText(circ.ID, circ.description)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageDescription, circ.description);	}
					}
					if ( !( string.IsNullOrEmpty ( System.Environment.UserName ) ) )
					{
						string prop_name = circ_name_path + FTConst.TitleBlockUserName;
						references.Add(prop_name, new FTObject.IdText(circ.ID, System.Environment.UserName));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockUserName, new FTObject.IdText(circ.ID, System.Environment.UserName)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockUserName, System.Environment.UserName);	}
					}
					if ( !( string.IsNullOrEmpty ( circ.file_name ) ) )
					{
						string prop_name = circ_name_path + FTConst.TitleBlockPageFileName; try { references.Add(prop_name, new FTObject.IdText(circ.ID, Path.GetFileNameWithoutExtension( circ.file_name ) )); } catch { references.Add(prop_name, new FTObject.IdText(circ.ID, circ.file_name)); }
						if (includes_ref_circ && is_ref_circ) { try { references.Add(FTConst.TitleBlockPageFileName, new FTObject.IdText(circ.ID, Path.GetFileNameWithoutExtension( circ.file_name ) )); if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageFileName, Path.GetFileNameWithoutExtension( circ.file_name ) );	} } catch { references.Add(FTConst.TitleBlockPageFileName, new FTObject.IdText(circ.ID, circ.file_name)); } }
					}
					if ( !( string.IsNullOrEmpty ( circ.file_name ) ) ) { try { string prop_name = circ_name_path + FTConst.TitleBlockPageFullFilePath; references.Add(prop_name, new FTObject.IdText(circ.ID, circ.file_name)); if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageFullFilePath, new FTObject.IdText(circ.ID, circ.file_name)); } if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageFullFilePath, circ.file_name);	} } catch { } }
					if ( prj != null && !string.IsNullOrEmpty(prj.file_name) && prj._f4252_ != null && prj._f2dc7_(circ) ) {
						try { string prop_name = circ_name_path + FTConst.TitleBlockProjectFullFilePath; references.Add(prop_name, new FTObject.IdText(circ.ID, prj.file_name)); if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockProjectFullFilePath, new FTObject.IdText(circ.ID, prj.file_name)); } } catch { } 
						// Walks from the folder holding the page up to the root. The first folder
						// uses FTConst.TitleBlockParentDescription, then
						// "%ParentParentDescription", "%ParentParentParentDescription" and so on,
						// one more "Parent" per level. Folders with an empty display name add no
						// key but still move the prefix on.
						try { var circ_node = prj._f4252_.FindCircuitNode(circ); string prev_prefix = FTConst.TitleBlockParentDescription; int num = 1; while ( circ_node != null ) { if ( !string.IsNullOrEmpty ( circ_node._f2f6a_ ) ) { string prop_name = circ_name_path + prev_prefix; references.Add(prop_name, new FTObject.IdText(circ.ID, circ_node._f2f6a_)); if (includes_ref_circ && is_ref_circ) { references.Add(prev_prefix, new FTObject.IdText(circ.ID, circ_node._f2f6a_)); } } circ_node = circ_node.Parent; ++num; prev_prefix = "%"; for ( int i = 0; i < num; ++i ) { prev_prefix += "Parent"; } prev_prefix += "Description"; } } catch { } 
						try { string prop_name = circ_name_path + FTConst.TitleBlockProjectDescription; if ( !string.IsNullOrEmpty ( prj._f4252_._f2f6a_ ) ) { references.Add(prop_name, new FTObject.IdText(circ.ID, prj._f4252_._f2f6a_)); if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockProjectDescription, new FTObject.IdText(circ.ID, prj._f4252_._f2f6a_)); } } } catch { } 
					}
					int countOfNonFramePages = 1;
					// Counts the project's pages that are neither _f2d04_ nor virtual; for a page
					// outside the project, or after an error, the count stays 1.
					try { if ( prj != null && prj._f4252_ != null && prj._f2dc7_ ( circ ) ) { countOfNonFramePages = 0; foreach ( FTCircuit circ_page in prj._f4252_ ) { if ( !circ_page._f2d04_ && !circ_page.IsVirtualObjects ) countOfNonFramePages++; } } } catch { countOfNonFramePages = 1; }
					string strPagesInProject = countOfNonFramePages.ToString();
					// For the current project with a non-empty print collection, the collection's
					// size is used instead of the page count.
					if ( prj != null && (System.Object)SharedResources.CurrentProject == (System.Object)prj && prj.print_collection != null && prj.print_collection.Count > 0 ) { strPagesInProject = prj.print_collection.Count.ToString(); }
					{
						string prop_name = circ_name_path + FTConst.TitleBlockTotalPages;
						references.Add(prop_name, new FTObject.IdText(circ.ID, strPagesInProject));
						// Unlike the other short keys, this one needs only includes_ref_circ, not
						// is_ref_circ.
						if (includes_ref_circ) { references.Add(FTConst.TitleBlockTotalPages, new FTObject.IdText(circ.ID, strPagesInProject)); }
					}
				}
				catch { }
				try {
					// Uses the project file instead of the page file when the page belongs to the
					// project and the project's _f1de1_ flag is set.
					string loc_for_file_access = circ.file_name; try { if ( prj != null && prj._f4252_ != null && prj._f2dc7_ ( circ ) && prj._f1de1_ && prj.file_name != null ) { loc_for_file_access = prj.file_name; } } catch { loc_for_file_access = circ.file_name; }
					if ( !( string.IsNullOrEmpty ( loc_for_file_access ) ) && System.IO.File.Exists ( loc_for_file_access ) ) {
						SharedResources.ReleaseTempFile( "GetLastWriteTime start " + loc_for_file_access, false );
						// The date strings use the current culture's formats, so the text of these
						// values depends on the machine's settings.
						DateTime lastwrite = System.IO.File.GetLastWriteTime(loc_for_file_access); string val_as_str = lastwrite.ToString();
						{
							string prop_name = circ_name_path + FTConst.TitleBlockPageFileDateTime;
							references.Add(prop_name, new FTObject.IdText(circ.ID, val_as_str));
							if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageFileDateTime, new FTObject.IdText(circ.ID, val_as_str)); }
						try{
							if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageFileDateTime, val_as_str);	}
						} catch { }
					}
					val_as_str = lastwrite.ToShortDateString();
					{
						string prop_name = circ_name_path + FTConst.TitleBlockPageFileDate;
						references.Add(prop_name, new FTObject.IdText(circ.ID, val_as_str));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageFileDate, new FTObject.IdText(circ.ID, val_as_str)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageFileDate, val_as_str);	}
					}
					val_as_str = lastwrite.ToShortTimeString();
					{
						string prop_name = circ_name_path + FTConst.TitleBlockPageFileTime;
						references.Add(prop_name, new FTObject.IdText(circ.ID, val_as_str));
						if (includes_ref_circ && is_ref_circ) { references.Add(FTConst.TitleBlockPageFileTime, new FTObject.IdText(circ.ID, val_as_str)); }
						if(add_attributes) { AddPageVariable(circ_tree, circ.ID, FTConst.TitleBlockPageFileTime, val_as_str);	}
					}
					SharedResources.ReleaseTempFile( "GetLastWriteTime end", false );
				} }
				catch { }
				#endregion

				// merkt Attribute die bereits vorkommen
				SharedResources.ReleaseTempFile("UserAttributes", false);
				// Page attributes are merged with the folder's attributes passed in
				// parent_attribs, in the same way AddReferences merges a folder with its parent,
				// including the pruning of inherited copies that no longer have a source.
				if ( add_attributes && circ.UserAttributes != null )
				{
					foreach ( ComponentAttribute att in circ.UserAttributes )
					{
						if ( !( att.inherited ) )
						{
							if ( !alredy_added_attribute_names.Contains ( att.name ) ) { alredy_added_attribute_names.Add ( att.name ); }
							circ_tree.Attributes.Add ( att );
							{
								string prop_name = circ_name_path + att.name;
								references.Add(prop_name, new FTObject.IdText(att.ID, att.value));
								if (includes_ref_circ) { references.Add(att.name, new FTObject.IdText(att.ID, att.value)); }
							}
						}
						else
						{
							overwritten_existing_pseudo_attributes.Add( att.name, att );
						}
					}
				}

				SharedResources.ReleaseTempFile("inherited UserAttributes", false);
				if ( parent_attribs != null && add_attributes )
				{
					foreach ( ComponentAttribute att in parent_attribs )
					{
						if ( alredy_added_attribute_names.Contains ( att.name ) ) { continue; }

						ComponentAttribute overwritten_pseudo = null;
						if ( !overwritten_existing_pseudo_attributes.ContainsKey( att.name ) )
						{
							overwritten_pseudo = att.Clone(true);
							overwritten_existing_pseudo_attributes.Add( overwritten_pseudo.name, overwritten_pseudo);
							overwritten_pseudo.inherited = true;
							if (circ.UserAttributes == null) { circ.UserAttributes = new List<ComponentAttribute> ( parent_attribs.Count ); }
							circ.UserAttributes.Add ( overwritten_pseudo ); 
						}
						else { overwritten_pseudo = overwritten_existing_pseudo_attributes[ att.name ]; overwritten_pseudo.value = att.value ; overwritten_pseudo.comment = att.comment; }
						if (!alredy_added_inherited_attribute_names.Contains(overwritten_pseudo)) { alredy_added_inherited_attribute_names.Add(overwritten_pseudo); }
						circ_tree.Attributes.Add ( overwritten_pseudo );
						{
							string prop_name = circ_name_path + overwritten_pseudo.name;
							references.Add(prop_name, new FTObject.IdText(overwritten_pseudo.ID, overwritten_pseudo.value));
							if (includes_ref_circ) { references.Add(overwritten_pseudo.name, new FTObject.IdText(overwritten_pseudo.ID, overwritten_pseudo.value)); }
						}
					}
					if ( circ.UserAttributes != null && circ.UserAttributes.Count > 0 )
					{
						List<ComponentAttribute> to_remove = new List<ComponentAttribute> ( circ.UserAttributes.Count );
						foreach ( ComponentAttribute att in circ.UserAttributes ) { if ( att.inherited && !(alredy_added_inherited_attribute_names.Contains(att) ) ) to_remove.Add ( att ); }
						foreach ( ComponentAttribute att in to_remove ) { circ.UserAttributes.Remove ( att ); }
					}
				}
			}

			#region Components
			SharedResources.ReleaseTempFile("Components", false);
			if ( add_components )
			{
				Dictionary<long, FTProject.ReferenceTree> added_comps_for_references = new Dictionary<long, FTProject.ReferenceTree>();
				List<FTConnector> _conns = new List<FTConnector>();
				foreach ( FTComponent comp in circ.Components )
				{

					// Sub-objects are reached through their parent component, and ruler components
					// are never listed. Components marked _f3489_ or _f38b5_ are left out unless
					// attribute links are requested; a designated _f3489_ component is also kept
					// when include_all_comps is set or it is a circuit terminal.
					if ( comp.parent_object != null ) continue;
					if ( !string.IsNullOrEmpty ( comp.designation ) && comp.designation.StartsWith ( "$DIV_RULER_COMP" ) ) continue;
					if ( (!add_attrib_links) && comp.designation != null && comp.designation.Length > 0 && !(include_all_comps) && ( comp._f3489_ ) && !(comp.is_circuit_terminal) ) continue;
					if ( (!add_attrib_links) && comp._f38b5_ ) continue;

					FTProject.ReferenceTree comp_tree;
					bool was_added_to_parent = false;
					if ( !comp.is_circuit_terminal )
					{
						comp_tree = new FTProject.ReferenceTree(comp.designation, comp.ID, comp.DKI.description, circ_tree.lang);
						added_comps_for_references[ comp.ID ] = comp_tree;
					}
					else
					{
						string pseudo_comp_name = comp.GetAttributeValue(FTConst.PotentialDesignation);
						if (string.IsNullOrEmpty(pseudo_comp_name)) { pseudo_comp_name = comp.designation; }
						comp_tree = new FTProject.ReferenceTree(pseudo_comp_name, comp.ID, comp.DKI.description, circ_tree.lang);
					}
					comp_tree.location = comp._f2f1_;
					
					// A component joins the page tree only when it has a designation, user
					// attributes or a positive DKI._f3913_; otherwise it is added further down
					// only if one of its connectors has a designation.
					if ( string.IsNullOrEmpty ( comp.designation ) == false || ( comp.UserAttributes != null && comp.UserAttributes.Count > 0 ) || comp.DKI != null && comp.DKI._f3913_ > 0 )
					{
						circ_tree.SubTrees.Add ( comp_tree ); 
						comp_tree.ParentNode = circ_tree; was_added_to_parent = true;
						if ( add_attributes )
						{
							ComponentAttribute designation_attrib = new ComponentAttribute(FTConst.ObjectID, SharedResources.TransProg(FTConst.ObjectID), comp.designation, "");
							designation_attrib.ID = comp.ID; comp_tree.Attributes.Add(designation_attrib);
							{
								string attrib_path = comp.designation + FTConst.DotObjectID;
								string prop_name = circ_name_path + attrib_path;
								references.Add(prop_name, new FTObject.IdText(comp.ID, comp.designation));
								// Besides the page-qualified key, blueprint objects always get the
								// short key, even on pages other than the reference page.
								if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(comp.ID, comp.designation)); }
							}
							string comp_attrib_val = comp._f2f1_; if (comp_attrib_val == null) { comp_attrib_val = ""; }
							// The location key is added when the location is non-empty, or always
							// on a virtual-objects page, with an empty value in that case.
							if ( ( String.IsNullOrEmpty ( comp_attrib_val ) == false ) || is_f_circ ) 
							{
								string attrib_path = comp.designation + FTConst.DotRefLocation;
								string prop_name = circ_name_path + attrib_path;
								references.Add(prop_name, new FTObject.IdText(comp.ID, comp_attrib_val));
								if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(comp.ID, comp_attrib_val)); }
							}
							{
								string attrib_path = comp.designation + FTConst.DotRefDescription;
								string prop_name = circ_name_path + attrib_path;
								references.Add(prop_name, new FTObject.IdText(comp.ID, comp_attrib_val));
								if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(comp.ID, comp_attrib_val)); }
							}
							foreach (ComponentAttribute att in comp._f344f_)
							{
								comp_tree.Attributes.Add(att);
								// An attribute with an id is keyed by that id, otherwise by its
								// name: "K1.id" or "K1.name".
								string attrib_path = ( att.id != null && att.id.Length > 0 ? (comp.designation + "." + att.id) : (comp.designation + "." + att.name));
								{
									string prop_name = circ_name_path + attrib_path;
									references.Add(prop_name, new FTObject.IdText(att.ID, att.value));
									if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(att.ID, att.value)); }
								}
							}
							if ( comp.DKI._f3914_ != null )
							{
								foreach ( ComponentAttribute att in comp.DKI._f3914_ )
								{
									string attrib_path = comp.designation + "." + att.name;
									{
										string prop_name = circ_name_path + attrib_path;
										references.Add(prop_name, new FTObject.IdText(att.ID, att.value));
										if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(att.ID, att.value)); }
									}
								}
							}
						}
					}
					if ( add_connectors )
					{
						// The connectors are cached per component ID so the lines section can
						// reuse them without calling GetAllConnectors again.
						connector_cache[ comp.ID ] = comp.GetAllConnectors(_conns);
						foreach ( FTConnector conn in connector_cache[ comp.ID ] )
						{
							if ( conn.designation != null && conn.designation.Length > 0 )
							{
								// Connectors whose _f39a5_ has _f3986_ set are left out of the
								// tree.
								if ( conn._f39a5_ != null && conn._f39a5_._f3986_ ) { continue;}
								FTProject.ReferenceTree conn_tree = new FTProject.ReferenceTree(conn.designation, conn.ID, (string)null, circ_tree.lang);
								if ( !was_added_to_parent ) { circ_tree.SubTrees.Add ( comp_tree ); was_added_to_parent = true; }
								comp_tree.SubTrees.Add(conn_tree);
								if ( add_attributes )
								{
									ComponentAttribute designation_attrib = new ComponentAttribute(FTConst.ObjectID, SharedResources.TransProg(FTConst.ObjectID), conn.designation, "");
									designation_attrib.ID = conn.ID; conn_tree.Attributes.Add(designation_attrib);
									{
										string attrib_path = comp.designation + "." + conn.designation + "." + FTConst.ObjectID;
										string prop_name = circ_name_path + attrib_path;
										references.Add(prop_name, new FTObject.IdText(conn.ID, conn.designation));
										if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(conn.ID, conn.designation)); }
									}
								}
							}
						}
					}
				}
				// With the hierarchical view and the DetailedDesignation feature, a blueprint
				// component whose designation_id points to another listed component is detached
				// from its parent. It is attached under that component only when its text starts
				// with the other component's text, and parent_text then keeps the former parent's
				// text.
				if(hierarchial_component_view && SharedResources.IsFeatureEnabled(SharedResources.Features.DetailedDesignation))
				{
					foreach ( FTComponent comp in circ.Components )
					{
						if(added_comps_for_references.ContainsKey(comp.ID))
						{
							if ( comp._f340c_.blueprint_object && comp._f340c_.designation_id > 0 && added_comps_for_references.ContainsKey(comp._f340c_.designation_id) ) {
							   FTProject.ReferenceTree lower_part = added_comps_for_references[ comp.ID ]; lower_part.ParentNode.SubTrees.Remove(lower_part);
							   FTProject.ReferenceTree upper_part = added_comps_for_references[ comp._f340c_.designation_id ];
							   if ( lower_part.text.StartsWith(upper_part.text) ) { lower_part.parent_text = lower_part.ParentNode.text; upper_part.SubTrees.Add ( lower_part ); lower_part.ParentNode = upper_part; }
							}
						}
					}
				}
			}
			#endregion

			#region Lines
			// Lines are reached through the connectors of each non-text component, and a line
			// counts only when its connector has both a line and a connection.
			if ( add_lines )
			{
				SharedResources.ReleaseTempFile("Lines", false);
				List<FTConnector> _conns = new List<FTConnector>();
				foreach ( FTComponent comp in circ.Components )
				{
					if ( comp.ObjType == FTObject.ObjectType.Text ) continue;
					FTConnector[] connectors = ( connector_cache.ContainsKey(comp.ID) ? connector_cache[comp.ID] : comp.GetAllConnectors(_conns) );
					foreach ( FTConnector conn in connectors )
					{
						if ( conn.line != null && conn.connection != null )
						{
							FTLine line = conn.line;
							// Lines whose designation starts with "?" are skipped unless attribute
							// links are requested.
							if ( (!add_attrib_links) && line.designation != null && line.designation.Length > 0 && line.designation.StartsWith ( "?" ) ) continue;
							if ( string.IsNullOrEmpty ( line.designation ) == false || ( line.UserAttributes != null && line.UserAttributes.Count > 0 ) || line.DKI != null && line.DKI._f3913_ > 0 )
							{
								FTProject.ReferenceTree line_tree = new FTProject.ReferenceTree(line.designation, line.ID, line.DKI.description, circ_tree.lang);
								circ_tree.SubTrees.Add(line_tree);
								if ( add_attributes )
								{
									ComponentAttribute designation_attrib = new ComponentAttribute(FTConst.ObjectID, SharedResources.TransProg(FTConst.ObjectID), line.designation, "");
									designation_attrib.ID = line.ID; line_tree.Attributes.Add(designation_attrib);
									{
										string attrib_path = line.designation + "." + FTConst.ObjectID;
										string prop_name = circ_name_path + attrib_path;
										references.Add(prop_name, new FTObject.IdText(line.ID, line.designation));
										// The short key here depends on the blueprint flag of the
										// component the line was reached from, not on the line.
										if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(line.ID, line.designation)); }
									}
									if ( line.UserAttributes != null )
									{
										foreach ( ComponentAttribute att in line._f344f_ )
										{
											line_tree.Attributes.Add(att);
											string attrib_path = ( att.id != null && att.id.Length > 0 ? (line.designation + "." + att.id) : (line.designation + "." + att.name));
											{
												string prop_name = circ_name_path + attrib_path;
												references.Add(prop_name, new FTObject.IdText(att.ID, att.value));
												if (includes_ref_circ || comp._f340c_.blueprint_object) { references.Add(attrib_path, new FTObject.IdText(att.ID, att.value)); }
											}
										}
									}
								}
							}
						}
					}
				}
			}
			#endregion
			return tree;
		}

		/// <summary>
		/// Page variables become attributes whose comment is "PredefVar" and whose ID is the page's
		/// ID, so they can be told apart from user attributes. Errors are ignored.
		/// </summary>
		private static void AddPageVariable(FTProject.ReferenceTree circ_tree, long ID, string varPage, string val)
		{
			try { ComponentAttribute attrib = new ComponentAttribute(varPage, val, "PredefVar"); attrib.ID = ID; circ_tree.Attributes.Add(attrib); } catch { }
		}


		public bool _f24fb_ = FTConst.UseCrossReference;
		/// <summary>
		/// Uses the node's own _f24fb_ only when _f2273_ is set (_f2d24_ false). Otherwise it asks
		/// the parent, and at the root it uses SharedResources.InitialTemplateMode.
		/// </summary>
		public bool _f4221_
		{
			get
			{
				if ( !( _f2d24_ ) ) return _f24fb_;
				if ( Parent != null ) return Parent._f4221_;
				return SharedResources.InitialTemplateMode;
			}
		}


		#region Merkmalleisten und Formulare

		/// <summary>
		/// Returns the layers of the nearest node, starting here, whose _f2da2_ is false. The root
		/// clears that flag in the constructor, so a normal tree never reaches
		/// SharedResources.CircuitSettings.
		/// </summary>
		public FTCircuit.LayerSettings _f421f_
		{
			get
			{
				if ( DrawingLayers._f2da2_ == false ) return DrawingLayers;
				if ( Parent != null ) return Parent._f421f_;
				return SharedResources.CircuitSettings;
			}
		}



		public string _f2273_ = null;
		/// <summary>
		/// True while _f2273_ is null. Setting true clears it; setting false does nothing, so only
		/// assigning _f2273_ makes the node stop inheriting.
		/// </summary>
		public bool _f2d24_
		{
			get { return _f2273_ == null; }
			set { if ( value == true ) _f2273_ = null; }
		}
		/// <summary>
		/// Returns the first non-null _f2273_ on the way up, or
		/// SharedResources.CustomTemplateFileName2 when no node has one.
		/// </summary>
		public string _f4220_
		{
			get
			{
				if ( !( _f2d24_ ) ) return _f2273_; 
				if ( Parent != null ) return Parent._f4220_;
				return SharedResources.CustomTemplateFileName2;
			}
		}


		public DesignationFormat _f2d23_ = new DesignationFormat();
		/// <summary>
		/// Falls back to the parent while inherit is set, and at the top to a new DesignationFormat
		/// built with true.
		/// </summary>
		public DesignationFormat _f4222_ { get { if ( !_f2d23_.inherit ) return _f2d23_; if ( Parent != null ) return Parent._f4222_; return new DesignationFormat(true); } }


		public LayoutData _f2e2d_ = new LayoutData();
		/// <summary>
		/// Gives null when no node up to the root has layout data of its own.
		/// </summary>
		public LayoutData _f4223_ { get { if ( !_f2e2d_.is_inherited ) return _f2e2d_; if ( Parent != null ) return Parent._f4223_; return null; } }




		public string _f2277_ = null;
		/// <summary>
		/// Returns _f2277_ as soon as it is set or as soon as _f2275_ is non-empty; in the second
		/// case a null _f2277_ is returned as null without asking the parent. At the root the
		/// result is SharedResources.UserValue4 when _f2275_ is empty, else "".
		/// </summary>
		public string _f4224_() { if ( _f2277_ != null || ( !(_f2e3c_) ) ) return _f2277_; if ( Parent != null ) return Parent._f4224_(); return _f2e3c_ ? SharedResources.UserValue4 : ""; }
		public string _f2276_ = null;
		/// <summary>
		/// Same rule as _f4224_ for _f2276_, with SharedResources.UserValue3 as the root default.
		/// </summary>
		public string _f4225_() { if ( _f2276_ != null || ( !(_f2e3c_) ) ) return _f2276_; if ( Parent != null ) return Parent._f4225_(); return _f2e3c_ ? SharedResources.UserValue3 : ""; }
		public string _f2275_ = null;
		/// <summary>
		/// Walks up to the first non-null _f2275_, so an empty string set on a node stops the walk;
		/// at the top it returns SharedResources.UserValue1. AddReferences passes this value into
		/// each folder's reference tree.
		/// </summary>
		public string _f4226_() { if ( _f2275_ != null  ) return _f2275_; if ( Parent != null ) return Parent._f4226_(); return SharedResources.UserValue1; }



		public bool _f2e3a_ = true;
		public FTCircuit.CircuitConnectionStyle _f2e39_ = FTCircuit.CircuitConnectionStyle.None;
		/// <summary>
		/// The node's own style applies when _f2e3a_ is false, which the root sets in the
		/// constructor; nodes below inherit until their flag is cleared.
		/// </summary>
		public FTCircuit.CircuitConnectionStyle _f4227_ () { if ( _f2e3a_ == false ) return _f2e39_; if ( Parent != null ) return Parent._f4227_(); return _f2e39_; }


		public double _fea7_ = 1;
		public bool _f2e3e_ = false;
		public FTUnitLength _f2e3d_ = FTUnitLength.Unit_mm;
		/// <summary>
		/// A node with _f2e3e_ set takes the value from its parent; the root, or a node with the
		/// flag clear, uses its own _fea7_.
		/// </summary>
		public double _f4228_ () { if ( _f2e3e_ && Parent != null ) return Parent._f4228_(); return _fea7_; }
		/// <summary>
		/// Pushes this node's _fea7_ down. Children with _f2e3e_ set take the value and pass it on
		/// to their own children, while children with the flag clear, and everything below them,
		/// keep their value. Pages with the flag get SetBasicUnit, are marked changed when that
		/// reports a change, and have highlighting turned off around the call.
		/// </summary>
		public  void _f4229_ ()
		{
			try
			{
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode c in TreeNodes )
					{
						if ( c._f2e3e_ )
						{
							c._fea7_ = _fea7_;
							c._f4229_();
						}
					}
				}
				if ( Circuits != null )
				{
					foreach ( FTCircuit c in Circuits )
					{
						if ( c._f2e3e_ )
						{
							c.SetHighlighted(false);
							if ( c.SetBasicUnit ( _fea7_, false ) ) c.SetChangedFlag();
							c.ClearHighlighted();
						}
					}
				}
			}
			catch { }
		}


		public string _f125e_ = null;
		public string _f125f_ = null;
		public string _f1260_ = "";
		/// <summary>
		/// Nearest node, starting here, whose _f2d23_ does not inherit; null if none has its own.
		/// </summary>
		public FTTreeNode _f422a_() { if ( _f2d23_.inherit == false ) return this; if ( Parent != null ) return Parent._f422a_(); return null; }
		/// <summary>
		/// Nearest node, starting here, that has its own _f2273_; null if none.
		/// </summary>
		public FTTreeNode _f422b_() { if ( _f2d24_ == false ) return this; if ( Parent != null ) return Parent._f422b_(); return null; }
		/// <summary>
		/// These three return the first non-null value up the chain. _f1260_ starts as "" rather
		/// than null, so _f422d_ stops at the first node unless a caller has set that field to
		/// null.
		/// </summary>
		public string _f422c_() { if ( _f125e_ != null ) return _f125e_; if ( Parent != null ) return Parent._f422c_(); return null; }
		public string _f422d_() { if ( _f1260_ != null ) return _f1260_; if ( Parent != null ) return Parent._f422d_(); return null; }
		public string _f422e_() { if ( _f125f_ != null ) return _f125f_; if ( Parent != null ) return Parent._f422e_(); return null; }

		public bool _f2d25_ = true;
		public bool _f2d26_ = false;
		/// <summary>
		/// A node with _f2d25_ clear answers with its own _f2d26_. Otherwise the question goes to
		/// the parent, and the parent is always asked with overwrite_inherit false. With
		/// overwrite_inherit true the node skips its own value and starts at the parent. A node
		/// with no parent that reaches this point returns false.
		/// </summary>
		public bool _f2e55_(bool overwrite_inherit = false) { try { if ( !overwrite_inherit && !_f2d25_ ) { return _f2d26_; } if ( Parent != null ) return Parent._f2e55_(false); } catch { } return false; }



		public List<FTCircuit.AttributeDisplay> _f2d2e_ = new List<FTCircuit.AttributeDisplay>();
		public bool _f2d2f_ = true;
		/// <summary>
		/// Returns the display list of the nearest node, starting here, whose _f2d2f_ is false; the
		/// root clears the flag, so the walk ends there.
		/// </summary>
		public List<FTCircuit.AttributeDisplay> FindNodeAutoAttributeDisplay() { if ( _f2d2f_ == false ) return _f2d2e_; if ( Parent != null ) return Parent.FindNodeAutoAttributeDisplay(); return _f2d2e_; }

		#endregion

		/// <summary>
		/// Looks only in this node's own list: an absent name gives null even if an ancestor has
		/// it. A matching inherited entry is resolved through the parent's _f4230_, which does walk
		/// up.
		/// </summary>
		public string GetAttributeValue(string name)
		{
			if (UserAttributes != null)
			{
				foreach (ComponentAttribute att in UserAttributes)
				{
					if (att.name == name)
					{
						if ( att.inherited && Parent != null) return Parent._f4230_( name ); else return att.value;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Checks only this node's list, and inherited copies count as present.
		/// </summary>
		public bool HasAttribute(string name)
		{
			if (UserAttributes != null)
			{
				foreach (ComponentAttribute att in UserAttributes)
				{
					if (att.name == name)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Updates the value of the first entry with that name and leaves its comment and inherited
		/// flag as they are. A new entry is created only when the name is absent, so the comment
		/// argument applies only then.
		/// </summary>
		public void _f422f_(string name, string value, string comment = "")
		{
			if (UserAttributes == null)
			{
				UserAttributes = new List<ComponentAttribute>();
			}
			foreach (ComponentAttribute att in UserAttributes)
			{
				if (att.name == name)
				{
					att.value = value;
					return;
				}
			}
			UserAttributes.Add(new ComponentAttribute(name, value, comment));
		}
		/// <summary>
		/// Returns the value of the nearest node that holds the attribute as its own. Inherited
		/// copies and missing names both defer to the parent; null when no node has it.
		/// </summary>
		public string _f4230_ ( string name )
		{
			if ( UserAttributes != null )
			{
				foreach ( ComponentAttribute att in UserAttributes )
				{
					if ( att.name == name )
					{
						if (att.inherited && Parent!=null) return Parent._f4230_(name); else return att.value;
					}
				}
			}
			if ( Parent != null ) { return Parent._f4230_( name ); } else return null;
		}
		/// <summary>
		/// Same walk as _f4230_ but returns the comment.
		/// </summary>
		public string _f4231_ ( string name )
		{
			if ( UserAttributes != null )
			{
				foreach ( ComponentAttribute att in UserAttributes )
				{
					if ( att.name == name )
					{
						if (att.inherited && Parent!=null) return Parent._f4231_(name); else return att.comment;
					}
				}
			}
			if ( Parent != null ) { return Parent._f4231_( name ); } else return null;
		}
		/// <summary>
		/// Same walk as _f4230_ but returns the node that owns the attribute, or null.
		/// </summary>
		public FTTreeNode _f4232_(string name)
		{
			if ( UserAttributes != null )
			{
				foreach ( ComponentAttribute att in UserAttributes )
				{
					if ( att.name == name )
					{
						if (att.inherited && Parent!=null) return Parent._f4232_(name); else return this;
					}
				}
			}
			if ( Parent != null ) { return Parent._f4232_( name ); } else return null;
		}

		/// <summary>
		/// Sets the collapse flag on this node and its whole subtree.
		/// </summary>
		public void _f4233_(bool collapsed)
		{
			this._f41f9_ = collapsed;
			if (TreeNodes != null)
			{
				foreach (FTTreeNode node in TreeNodes)
				{
					node._f4233_( collapsed );
				}
			}
		}

		/// <summary>
		/// Own pages are named by _f2e24_, but pages found deeper come from GetDottedPath and are
		/// named by description or file name. Example: root "P", child "F", page "D" in F gives
		/// "P.F.D", built by the child.
		/// </summary>
		public string GetDottedPagePath(FTCircuit c)
		{
			if (Circuits != null)
			{
				foreach (FTCircuit circuit in Circuits)
				{
					if (c == circuit) { string circName = circuit._f2e24_; return text + "." + circName; }
				}
			}
			if (TreeNodes != null)
			{
				foreach (FTTreeNode node in TreeNodes)
				{
					string ret = node.GetDottedPath(c);
					if (ret != null) { return text + "." + ret; }
				}
			}
			return null;
		}

		/// <summary>
		/// Dotted path from this node down to the page, both ends included, using the page's
		/// description or else its file name; null if the page is not in the subtree.
		/// </summary>
		public string GetDottedPath(FTCircuit c)
		{
			if (Circuits != null)
			{
				foreach (FTCircuit circuit in Circuits)
				{
					if (c == circuit) { string circName = ( circuit.description != null && circuit.description.Length > 0 ? circuit.description : circuit.file_name );   return text + "." + circName; }
				}
			}
			if (TreeNodes != null)
			{
				foreach (FTTreeNode node in TreeNodes)
				{
					string ret = node.GetDottedPath(c);
					if (ret != null) { return text + "." + ret; }
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a relative folder path from this node down to the node holding the page. Each
		/// folder text has invalid path characters and both slashes replaced by '_', so "A/B"
		/// becomes the single folder "A_B"; the parts are joined with the platform separator.
		/// </summary>
		public string GetPageFolderPath(FTCircuit c)
		{
			if (Circuits != null)
			{
				foreach (FTCircuit circuit in Circuits)
				{
					if (c == circuit) { string path = text; foreach ( char c0 in Path.GetInvalidPathChars() ) { path = path.Replace(c0, '_'); } path = path.Replace ( '/', '_' ); path = path.Replace ( '\\', '_' ); return path; }
				}
			}
			if (TreeNodes != null)
			{
				foreach (FTTreeNode node in TreeNodes)
				{
					string ret = node.GetPageFolderPath(c);
					if (ret != null) { string path = text; foreach ( char c0 in Path.GetInvalidPathChars() ) { path = path.Replace(c0, '_'); } path = path.Replace ( '/', '_' ); path = path.Replace ( '\\', '_' ); return path+Path.DirectorySeparatorChar+ret; }
				}
			}
			return null;
		}

		/// <summary>
		/// Dotted text path from this node down to node, both included; null if node is not in the
		/// subtree.
		/// </summary>
		public string GetDottedPath(FTTreeNode node)
		{
			if (node == this) return text;
			if (TreeNodes != null)
			{
				foreach (FTTreeNode n in TreeNodes)
				{
					string ret = n.GetDottedPath(node);
					if (ret != null) { return text + "." + ret; }
				}
			}
			return null;
		}

		#region Change Tracking
		public void SetChangedFlag()
		{
			// Marks every page in the subtree as changed; pages held only in _f41f8_ are not
			// touched.
			if (HasPages)
			{
				foreach (FTCircuit it in this) it.SetChangedFlag();
			}
		}
		#endregion

		#region Index during Save

		/// <summary>
		/// Collects the main component IDs of all pages in the subtree into MainIDs under this
		/// node's lock; errors are ignored.
		/// </summary>
		public void _f2d5b_(HashSet<long> MainIDs)
		{
			lock(_traversalLock) {try
			{
				if ( HasPages )  foreach (FTCircuit circ in this) circ.GetMainComponentIDs(MainIDs);
			} catch {} }
		}

		#endregion

		/// <summary>
		/// Gathers GetCrossReferenceObjects from every page in the subtree and returns null, not an
		/// empty array, when there are none. Pass do_lock false only when the caller already holds
		/// or does not need this node's lock.
		/// </summary>
		public FTComponent[] GetTriconnectorComponents(bool do_lock = true)
		{
			FTComponent[] getCrossReferenceComps() { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = null; foreach ( FTCircuit circ in this ) { FTComponent[] ress = circ.GetCrossReferenceObjects(); if ( ress != null ) { if ( res == null ) res = new FTCircuit.ComponentList<FTComponent>(); res.AddRange ( ress ); } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch { } return null; }
			if ( do_lock ) lock(_traversalLock) { return getCrossReferenceComps(); }
			else return getCrossReferenceComps();
		}

		/// <summary>
		/// Maps each component with KB relationships to its page across the subtree; null when
		/// there is none. A component may appear only once, since Dictionary.Add throws on a
		/// repeated key and the catch then returns null.
		/// </summary>
		public Dictionary<FTComponent, FTCircuit> GetSwitchComps(bool do_lock = true)
		{
			Dictionary<FTComponent, FTCircuit> getSwitchComps() { try { if ( HasPages ) { Dictionary<FTComponent, FTCircuit> res = null; foreach ( FTCircuit circ in this ) { foreach ( FTComponent comp in circ.Components ) { if ( comp._f394c_ != null && comp._f394c_.has_kb_relationships ) { if ( res == null ) res = new Dictionary<FTComponent, FTCircuit>(); res.Add ( comp, circ ); } } } if ( res != null && res.Count > 0 ) { return res; } } } catch { } return null; }
			if ( do_lock )	lock ( _traversalLock ) { return getSwitchComps(); }
			else return getSwitchComps();
		}

		/// <summary>
		/// Components of type _e15a_ in the subtree; with strip_name given, only those whose
		/// connlink label equals it. Null when none match.
		/// </summary>
		public FTComponent[] _f4237_(string strip_name = null, bool do_lock = true)
		{
			FTComponent[] getTerminalComps() { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = null; foreach ( FTCircuit circ in this ) { foreach ( FTComponent comp in circ.Components ) { if ( comp.ObjType == FTObject.ObjectType._e15a_ && ( strip_name == null || ( (comp.connlink != null) && ( comp.connlink.label == strip_name ) ) ) ) { if ( res == null ) res = new FTCircuit.ComponentList<FTComponent>(); res.Add ( comp ); } } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch { } return null; }
			if ( do_lock ) lock(_traversalLock) { return getTerminalComps(); }
			else return getTerminalComps();
		}
		/// <summary>
		/// TerminalStrip components of all pages in the subtree, pages with _f2d04_ included; null
		/// when none.
		/// </summary>
		public FTComponent[] _f2fed_() { lock(_traversalLock) { try { if(HasPages) { FTCircuit.ComponentList<FTComponent> res = null; foreach(FTCircuit circ in this) { foreach(FTComponent comp in circ.Components)	{ if(comp.ObjType == FTObject.ObjectType.TerminalStrip) { if(res == null) res = new FTCircuit.ComponentList<FTComponent>(); res.Add(comp); } } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch {} } return null; }
		/// <summary>
		/// Components of type _e160_ from every page in the subtree; null when none.
		/// </summary>
		public FTComponent[] _f2fef_() { lock(_traversalLock) { try { if(HasPages) { FTCircuit.ComponentList<FTComponent> res = null; foreach(FTCircuit circ in this) { foreach(FTComponent comp in circ.Components)	{ if(comp.ObjType == FTObject.ObjectType._e160_) { if(res == null) res = new FTCircuit.ComponentList<FTComponent>(); res.Add(comp); } } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch {} } return null; }

		/// <summary>
		/// Cable components of the subtree; with cable_name given, only those whose Cable._f390c_
		/// equals it. Null when none match.
		/// </summary>
		public FTComponent[] _f2ff0_(string cable_name = null, bool do_lock = true)
		{
			FTComponent[] getCableComps() { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = null; foreach ( FTCircuit circ in this ) { foreach ( FTComponent comp in circ.Components ) { if ( comp.ObjType == FTObject.ObjectType.Cable && ( cable_name == null || ( (comp.Cable != null) && ( comp.Cable._f390c_ == cable_name ) ) ) ) { if ( res == null ) res = new FTCircuit.ComponentList<FTComponent>(); res.Add ( comp ); } } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch { } return null; }
			if ( do_lock ) lock(_traversalLock) { return getCableComps(); }
			else return getCableComps();
		}
		/// <summary>
		/// Components with _f34f4_ set from every page in the subtree; null when none.
		/// </summary>
		public FTComponent[] _f2ff1_() { lock(_traversalLock) { try { if(HasPages) { FTCircuit.ComponentList<FTComponent> res = null; foreach(FTCircuit circ in this) { foreach(FTComponent comp in circ.Components)	{ if(comp._f34f4_) { if(res == null) res = new FTCircuit.ComponentList<FTComponent>(); res.Add(comp); } } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch {} } return null; }

		/// <summary>
		/// Groups the circuit-terminal components of type _e159_ by the comment of their
		/// PotentialTarget attribute. Terminals with an empty comment are left out, and a component
		/// is added to its group only once. Returns null when no group is found.
		/// </summary>
		public Dictionary<string, List<FTComponent>> GetPotentialComps()
		{
			lock (_traversalLock)
			{
				try
				{
					if (HasPages) { Dictionary<string, List<FTComponent>> res = null; foreach (FTCircuit circ in this) { foreach (FTComponent comp in circ.Components) { if (comp.ObjType == FTObject.ObjectType._e159_ && comp.is_circuit_terminal) { string linked_comps = comp.GetAttributeComment( FTConst.PotentialTarget ); if ( !( string.IsNullOrEmpty ( linked_comps ) ) ) { List<FTComponent> linked_list = null; if ( res != null && res.ContainsKey ( linked_comps ) ) { linked_list = res[ linked_comps ]; } else { if ( res == null ) { res = new Dictionary<string, List<FTComponent>>(); } res.Add ( linked_comps, linked_list = new List<FTComponent> ( 1 ) ); } if ( !( linked_list.Contains ( comp ) ) ) { linked_list.Add ( comp ); } } } } } if ( res != null && res.Count > 0 ) { return res; } }
				}
				catch
				{
				}
				return null;
			}
		}

		/// <summary>
		/// Unlike the other queries, this one returns an empty array, not null, when nothing
		/// matches or an error occurs.
		/// </summary>
		public FTComponent[] _f4238_()
		{
			lock (_traversalLock)
			{
				List<FTComponent> res = new List<FTComponent>();
				try { if (HasPages) { foreach (FTCircuit circ in this) { foreach (FTComponent comp in circ.Components) { if (comp.ObjType == FTObject.ObjectType._e159_ && comp.is_circuit_terminal) { res.Add(comp); } } } } }
				catch { }
				return res.ToArray();
			}
		}

		/// <summary>
		/// All _e159_ components on pages whose _f2d04_ is false; null when none.
		/// </summary>
		public FTComponent[] _f4239_(bool do_lock = true)
		{
			FTComponent[] getTriconnectorComps() { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = null; foreach ( FTCircuit circ in this ) { if ( circ._f2d04_ == false ) { foreach ( FTComponent comp in circ.Components ) { if ( comp.ObjType == FTObject.ObjectType._e159_ ) { if ( res == null ) res = new FTCircuit.ComponentList<FTComponent>(); res.Add ( comp ); } } } } if ( res != null && res.Count > 0 ) { return res.ToArray(); } } } catch { } return null; }
			if ( do_lock ) lock(_traversalLock) { return getTriconnectorComps(); }
			else return getTriconnectorComps();
		}

		/// <summary>
		/// Components of all pages except those with _f2d04_ set, in enumeration order; null, not
		/// empty, when there are none.
		/// </summary>
		public FTComponent[] GetAllComponents ()
		{
			lock ( _traversalLock ) { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = new FTCircuit.ComponentList<FTComponent>();
				foreach ( FTCircuit circ in this ) { if(circ._f2d04_ == false) { foreach ( FTComponent comp in circ.Components ) { res.Add ( comp ); } } }
				if ( res.Count > 0 ) { return res.ToArray(); }
				} } catch { } }
			return null;
		}
		/// <summary>
		/// Same as GetAllComponents but leaves out the page whose ID equals exclude_circ_id.
		/// </summary>
		public FTComponent[] GetAllComponents ( long exclude_circ_id )
		{
			lock ( _traversalLock ) { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = new FTCircuit.ComponentList<FTComponent>();
				foreach ( FTCircuit circ in this ) { if (circ.ID==exclude_circ_id) continue; if(circ._f2d04_ == false) { foreach ( FTComponent comp in circ.Components ) { res.Add ( comp ); } } }
				if ( res.Count > 0 ) { return res.ToArray(); }
				} } catch { } }
			return null;
		}
		/// <summary>
		/// Components whose master_device_id equals id, from pages without _f2d04_; null when none.
		/// </summary>
		public FTComponent[] _f423b_( long id )
		{
			lock ( _traversalLock ) { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = new FTCircuit.ComponentList<FTComponent>();
				foreach ( FTCircuit circ in this ) { if(circ._f2d04_ == false) { foreach ( FTComponent comp in circ.Components ) { if ( comp.master_device_id == id ) { res.Add ( comp ); } } } }
				if ( res.Count > 0 ) { return res.ToArray(); }
				} } catch { } }
			return null;
		}
		/// <summary>
		/// Blueprint components whose designation_id equals id, from pages without _f2d04_; null
		/// when none.
		/// </summary>
		public FTComponent[] _f423c_( long id )
		{
			lock ( _traversalLock ) { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = new FTCircuit.ComponentList<FTComponent>();
				foreach ( FTCircuit circ in this ) { if(circ._f2d04_ == false) { foreach ( FTComponent comp in circ.Components ) { if ( comp._f340c_ != null && comp._f340c_.blueprint_object && comp._f340c_.designation_id == id ) { res.Add ( comp ); } } } }
				if ( res.Count > 0 ) { return res.ToArray(); }
				} } catch { } }
			return null;
		}

		/// <summary>
		/// Calls GetAllComponents while already holding the lock; lock is re-entrant on the same
		/// thread, so the nested lock does not block. Returns null when there are no pages or an
		/// error occurs.
		/// </summary>
		public FTConnector[] _f2d70_( FTConnector con, FTDomainTools.ConnectivityRules kb )
		{
			lock ( _traversalLock ) { try { if ( HasPages )
				{
					return FTCircuit._f2d70_( GetAllComponents(), con.ID, kb );
				} } catch { } }
				return null;
		}
		/// <summary>
		/// Components with _f389f_ set, from every page including _f2d04_ pages; null when none.
		/// </summary>
		public FTComponent[] _f301d_()
		{
			lock ( _traversalLock ) { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = new FTCircuit.ComponentList<FTComponent>();
				foreach ( FTCircuit circ in this ) { foreach ( FTComponent comp in circ.Components ) { if ( comp._f389f_ ) { res.Add ( comp ); } } }
				if ( res.Count > 0 ) { return res.ToArray(); }
				} } catch { } }
			return null;
		}
		/// <summary>
		/// Components with _f3896_ set, from every page including _f2d04_ pages; null when none.
		/// </summary>
		public FTComponent[] _f423d_()
		{
			lock ( _traversalLock ) { try { if ( HasPages ) { FTCircuit.ComponentList<FTComponent> res = new FTCircuit.ComponentList<FTComponent>();
				foreach ( FTCircuit circ in this ) { foreach ( FTComponent comp in circ.Components ) { if ( comp._f3896_ ) { res.Add ( comp ); } } }
				if ( res.Count > 0 ) { return res.ToArray(); }
				} } catch { } }
			return null;
		}

		/// <summary>
		/// Searches the pages of the subtree and then the _f41f8_ lists of all descendant nodes.
		/// When the subtree has no pages in Circuits, it returns false before _f41f8_ is checked.
		/// </summary>
		public bool _f2dc7_(FTCircuit circ)
		{
			try
			{
				if (!HasPages) return false;
				foreach (FTCircuit circ1 in this) { if (circ1 == circ) return true; }
			}
			catch { }

			try
			{
				if ( _f41f8_ != null && _f41f8_.Contains ( circ ) ) return true;
				if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { if ( node._f2dc7_ ( circ ) ) return true; } }
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Compares full paths case-insensitively. With ends_with, any page whose file name ends
		/// with the name part of file_name also matches, so "x\A.ft" matches a page at "y\a.ft" and
		/// one at "y\ba.ft". Like the overload above, it returns false when the subtree has no
		/// pages.
		/// </summary>
		public bool _f2dc7_(string file_name, bool ends_with = false)
		{
			try
			{
				if (!HasPages) return false;
				file_name = file_name.ToLowerInvariant(); string fnameonly = Path.GetFileName(file_name);
				try { if ( Circuits != null ) { foreach ( FTCircuit circ in Circuits ) { if(circ.file_name.ToLowerInvariant() == file_name) return true; if(ends_with && circ.file_name.ToLowerInvariant().EndsWith(fnameonly)) return true; } } } catch { }
				try { if ( _f41f8_ != null ) { foreach ( FTCircuit circ in _f41f8_ ) { if ( circ.file_name.ToLowerInvariant() == file_name ) return true; if(ends_with && circ.file_name.ToLowerInvariant().EndsWith(fnameonly)) return true; } } } catch { }
				try { if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { if ( node._f2dc7_ ( file_name, ends_with ) ) return true; } } } catch { }
			}
			catch { }
			return false;
		}
		/// <summary>
		/// Case-insensitive full-path match over Circuits and then _f41f8_ of each node,
		/// depth-first; null if no page matches.
		/// </summary>
		public FTCircuit FindCircuitByFileName(string file_name)
		{
			try
			{
				if (!HasPages) return null;
				file_name = file_name.ToLowerInvariant(); string fnameonly = Path.GetFileName(file_name);
				try { foreach ( FTCircuit circ in Circuits ) { if ( circ.file_name.ToLowerInvariant() == file_name ) return circ; } } catch { }
				try { if ( _f41f8_ != null ) { foreach ( FTCircuit circ in _f41f8_ ) { if ( circ.file_name.ToLowerInvariant() == file_name ) return circ; } } } catch { }
				try { if ( TreeNodes != null ) { foreach ( FTTreeNode node in TreeNodes ) { FTCircuit fnd = node.FindCircuitByFileName ( file_name ); if ( fnd != null ) return fnd; } } } catch { }
			}
			catch { }
			return null;
		}
		/// <summary>
		/// Compares only the file-name part of each page in the subtree, case-insensitively, so
		/// file_name should be a bare name; pages in _f41f8_ are not searched.
		/// </summary>
		public FTCircuit _f423f_(string file_name)
		{
			try
			{
				if (!HasPages) return null;
				file_name = file_name.ToLowerInvariant();
				foreach (FTCircuit circ in this) { if (Path.GetFileName(circ.file_name).ToLowerInvariant() == file_name) return circ; }
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Compares file_name with the text of child folders, case-insensitively. All direct
		/// children are checked before any grandchild, and deeper levels only with recursive.
		/// </summary>
		public bool _f4240_(string file_name, bool recursive)
		{
			try
			{
				if(TreeNodes == null) return false;
				file_name = file_name.ToLowerInvariant();
				foreach ( FTTreeNode node in TreeNodes ) { if ( node.text.ToLowerInvariant() == file_name ) return true; }
				if ( recursive ) { foreach ( FTTreeNode node in TreeNodes ) { if ( node._f4240_(file_name, true) ) return true; } }
			}
			catch { }
			return false;
		}
		/// <summary>
		/// Reference match on child folders; descends only with recursive.
		/// </summary>
		public bool _f4240_(FTTreeNode folder, bool recursive)
		{
			try
			{
				if(TreeNodes == null) return false;
				if(TreeNodes.Contains(folder)) return true;
				if ( recursive ) { foreach ( FTTreeNode node in TreeNodes ) { if ( node._f4240_(folder, true) ) return true; } }
			}
			catch { }
			return false;
		}
		/// <summary>
		/// True when node is a proper ancestor of this node; a node is not its own ancestor.
		/// </summary>
		public bool _f4241_(FTTreeNode node)
		{
			if(Parent == null) return false;
			if ( Parent == node ) return true;
			return Parent._f4241_(node);
		}

		/// <summary>
		/// löscht Seiten ohne Komponenten, die evtl. bei gebrochenen Projekten übrig geblieben sein könnten
		/// </summary>
		public bool _f4242_()
		{
			bool b = false;
			try
			{
				if ( Circuits != null )
				{
					List<FTCircuit> toRemove = new List<FTCircuit>(Circuits.Count);
					foreach ( FTCircuit circ in Circuits )
					{
						if(circ.Components == null || circ.Components.Count < 1) { toRemove.Add(circ); }
					}
					if(toRemove.Count > 0)
					{
						b = true;
					}
					foreach (FTCircuit circ in toRemove)
					{
						Circuits.Remove(circ);
					}
				}
			}
			catch { }
			try
			{
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						if (node._f4242_()) b = true;
					}
				}
			}
			catch { }
			return b;
		}

		/// <summary>
		/// Removes the page from the first node, depth-first, whose Circuits list holds it. Before
		/// removal it passes the root's _f2ea3_ the old dotted path and the page description.
		/// Returns false if the page is not found.
		/// </summary>
		public bool _f4243_ ( FTCircuit circ )
		{
			try
			{
				if ( Circuits != null && Circuits.Contains ( circ ) )
				{
					try
					{
						var node = this; var root_node = node._f4200_;
						var path = root_node.GetDottedPath(node); root_node._f2ea3_(path + "." + circ.description, circ.description);
					}
					catch
					{
					}
					Circuits.Remove ( circ );
					return true;
				}
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						bool b = node._f4243_(circ);
						if (b) return true;
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Removes folder from the first TreeNodes list that holds it, searching this level before
		/// recursing; the folder's Parent is left unchanged.
		/// </summary>
		public bool _f4244_(FTTreeNode folder)
		{
			try
			{
				if(TreeNodes != null && TreeNodes.Contains(folder))
				{
					TreeNodes.Remove(folder);
					return true;
				}
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						bool b = node._f4244_(folder);
						if (b) return true;
					}
				}
			}
			catch { }
			return false;
		}
		/// <summary>
		/// Checks each child's text and then that child's subtree before moving to the next
		/// sibling, and removes only the first match.
		/// </summary>
		public bool _f4244_(string folder_text)
		{
			try
			{
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						if(node.text == folder_text)
						{
							TreeNodes.Remove(node);
							return true;
						}
						bool b = node._f4244_(folder_text);
						if (b) return true;
					}
				}
			}
			catch { }
			return false;
		}

		// umsortieren der Schaltungen
		public bool _f4245_ ( FTCircuit circ, int insert_before )
		{
			try
			{
				if ( circ == null || Circuits == null || !Circuits.Contains ( circ ) || insert_before < 0 || insert_before > Circuits.Count || Circuits.Count < 2 ) return false;
				Circuits.Remove ( circ );
				try
				{
					if ( Circuits.Count >= insert_before ) { Circuits.Insert ( insert_before, circ ); }
					else { Circuits.Add ( circ ); }
				}
				catch { Circuits.Add ( circ ); return false; }
			}
			catch { return false; }
			return true;
		}

		// umsortieren der Unterordner
		public bool _f4246_(FTTreeNode node, int insert_before)
		{
			try
			{
				// Unlike _f4245_ there is no upper bound check here, and a single-element list is
				// allowed.
				if(node == null || TreeNodes == null || !TreeNodes.Contains(node) || insert_before < 0) return false;
				TreeNodes.Remove(node);
				// An index past the end appends the folder; if the insert fails, the folder is
				// appended at the end.
				try { if ( TreeNodes.Count >= insert_before ) { TreeNodes.Insert(insert_before, node); } else { TreeNodes.Add(node); } } catch { TreeNodes.Add(node); return false; }
			}
			catch { return false; }
			return true;
		}


		/// <summary>
		/// Refuses a page that has _f2cfe_ set when the root does not, and refuses a page already
		/// in this node. Pages added to the placeholder folder get _f2d04_ set. Afterwards the
		/// root's _f2ea3_ is passed the page description and its new dotted path.
		/// </summary>
		public bool _f4247_(FTCircuit circ)
		{
			if(circ._f2cfe_ && !(_f4200_._f2cfe_))
			{
				return false;
			}
			if ( Circuits == null ) { Circuits = new List<FTCircuit> ( 1 ); }
			else 
			{ 
				if ( Circuits.Contains ( circ ) == true ) return false; 
			}
			Circuits.Add(circ);
			if ( _f41fd_ ) { circ._f2d04_ = true; }
			try
			{
				var node = this; var root_node = node._f4200_;
				var path = root_node.GetDottedPath(node);
				if ( path != null ) { root_node._f2ea3_( circ.description, path + "." + circ.description ); }
			}
			catch
			{
			}
			return true;
		}
		/// <summary>
		/// Loads a page file and adds it to this node; returns null if a page with the same path,
		/// ignoring case, is already here. A ".txt" path skips the import. Otherwise Import_FT2
		/// runs first, then the FTCircuit file constructor, whose result is dropped when it has no
		/// components. If both fail, an empty page with the file name and _f2e22_ set is used.
		/// </summary>
		public FTCircuit _f4247_(string file_name, FTKB kb, XMLInOut.AskForPasswordDelegate ask_for_password, XMLInOut.ShowValidationMessagesDelegate show_validation_messages )
		{
			try
			{
				if(Circuits != null)
				{
					// Zirkelschutz
					foreach(FTCircuit loaded in Circuits)
					{
						if ( file_name.ToUpperInvariant() == loaded.file_name.ToUpperInvariant() )
						{
							return null;
						}
					}
				}
				XMLInOut inOut = new XMLInOut ( kb );
				inOut.FTFileEncrypted = ask_for_password;
				inOut.FTFileInvalid = show_validation_messages;
				bool is_json_ = Path.GetExtension(file_name).ToLower() == ".txt";
				FTCircuit c = (is_json_) ? null : inOut.Import_FT2(file_name, null);
				if ( c == null && !is_json_)
				{
					c = new FTCircuit(file_name, kb);
					if(c.Components.Count < 1) { c = null; }
				}
				if ( c == null )
				{
					c = new FTCircuit ( kb ); c.file_name = file_name; c._f2e22_ = true;
				}
				if ( c != null )
				{
					_f4247_(c);
					if ( _f41fd_ )
					{
						c._f2d04_ = true;
					}
					return c;
				}
			}
			catch { }
			return null;
		}
		/// <summary>
		/// Appends folder unless it is already a child; the folder's Parent is not set here.
		/// </summary>
		public bool AddFolder(FTTreeNode folder)
		{
			try
			{
				if(TreeNodes == null) { TreeNodes = new List<FTTreeNode>(1); }
				else { if(TreeNodes.Contains(folder) == true) return false; }
				TreeNodes.Add(folder);
			}
			catch
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Inserts folder before insert_before, or after it when insert_after is set. If
		/// insert_before is not a child, IndexOf gives -1, which becomes 0 in both cases, so the
		/// folder goes to the front.
		/// </summary>
		public bool _f4249_( FTTreeNode folder, FTTreeNode insert_before, bool insert_after )
		{
			try
			{
				if(TreeNodes == null) { TreeNodes = new List<FTTreeNode>(1); }
				else { if(TreeNodes.Contains(folder) == true) return false; }
				int index = TreeNodes.IndexOf(insert_before);
				if(insert_after) { index++; }
				if(index<0) { index=0; }
				TreeNodes.Insert(index, folder);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds the placeholder folder anywhere below this node, depth-first, without testing this
		/// node itself; null if there is none.
		/// </summary>
		public FTTreeNode _f424a_()
		{
			try
			{
				if(TreeNodes != null)
				{
					foreach(FTTreeNode node in TreeNodes)
					{
						if(node._f41fd_)
						{
							return node;
						}
						FTTreeNode too_find = node._f424a_();
						if ( too_find != null )
						{
							 return too_find;
						}
					}
				}
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// The list is stored as given, not copied, so later changes to new_unplaced_circuits show
		/// up in the placeholder folder. If no placeholder exists, one is created under this node
		/// with its Parent set.
		/// </summary>
		public bool _f424b_(List<FTCircuit> new_unplaced_circuits)
		{
			try
			{
				FTTreeNode ph = _f424a_();
				if(ph != null)
				{
					ph.Circuits = new_unplaced_circuits;
				}
				else
				{
					if(TreeNodes == null) { TreeNodes = new List<FTTreeNode>(1); }
					FTTreeNode node = new FTTreeNode(this);
					node.text = FTConst._ObjectsToBePlaced;
					node.Circuits = new_unplaced_circuits;
					TreeNodes.Add(node);
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// index is the page's position in the Circuits list of the returned node; both are -1 and
		/// null when the page is not found.
		/// </summary>
		public FTTreeNode FindCircuitNode(FTCircuit circ, out int index)
		{
			try
			{
				if(Circuits == null && TreeNodes == null) { index= -1; return null; }
				if(Circuits != null) { index = Circuits.IndexOf(circ); if(index>= 0 ) { return this; } }
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						FTTreeNode found_node = node.FindCircuitNode(circ, out index);
						if ( found_node != null )
						{
							return found_node;
						}
					}
				}
			}
			catch
			{}
			index= -1; return null;
		}

		public FTTreeNode FindCircuitNode(FTCircuit circ)
		{
			int index;
			return FindCircuitNode(circ, out index);
		}

		// path ist Komponente des Schaltungsrelativen Pfads des Dokumentes und start eine muss eine Komponente des Pfades vonder Seite zurück zur Wurzel sein
		public FTTreeNode _f424c_(string path, string start)
		{
			try
			{
				if(start.ToLowerInvariant() == path.ToLowerInvariant())
				{
					return this;
				}
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						if(node.path != null)
						{
							FTTreeNode found_node = node._f424c_(path, Path.Combine(start, node.path) );
							if ( found_node != null ) return found_node;
						}
						if(node.text != null)
						{
							FTTreeNode found_node = node._f424c_(path, Path.Combine(start, node.text));
							if ( found_node != null ) return found_node;
						}
					}
				}
			}
			catch{}
			return null;
		}

		#region Predefined Variables

		public bool _f2ea3_(string old_attrib_name, string new_attrib_name)
		{
			return false;
		}

		/// <summary>
		/// Moves the page from Circuits to _f41f8_ of the node that holds it, creating _f41f8_ if
		/// needed. After the move the page drops out of enumeration and the component queries.
		/// </summary>
		internal bool _f424d_(FTCircuit circ)
		{
			try
			{
				if ( Circuits != null )
				{
					if ( Circuits.Contains ( circ ) )
					{
						Circuits.Remove(circ);
						if ( _f41f8_ == null ) { _f41f8_ = new List<FTCircuit>(); }
						_f41f8_.Add(circ);
						return true;
					}
				}
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						bool pr = node._f424d_(circ);
						if (pr) return true;
					}
				}
			}
			catch { }
			return false;
		}
		/// <summary>
		/// The reverse of _f424d_: moves the page from _f41f8_ back into that node's Circuits, at
		/// the end of the list.
		/// </summary>
		internal bool _f424e_(FTCircuit circ)
		{
			try
			{
				if ( _f41f8_ != null )
				{
					if ( _f41f8_.Contains ( circ ) )
					{
						_f41f8_.Remove(circ);
						if ( Circuits == null ) { Circuits = new List<FTCircuit>(); }
						Circuits.Add(circ);
						return true;
					}
				}
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						bool pr = node._f424e_(circ);
						if (pr) return true;
					}
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Collects the _f41f8_ pages of this node and all descendants, own pages first.
		/// </summary>
		internal FTCircuit[] _f424f_()
		{
			List<FTCircuit> res = new List<FTCircuit>();
			try
			{
				if ( _f41f8_ != null )
				{
					foreach ( FTCircuit circ in _f41f8_ )
					{
						res.Add(circ);
					}
				}
				if ( TreeNodes != null )
				{
					foreach ( FTTreeNode node in TreeNodes )
					{
						res.AddRange(node._f424f_());
					}
				}
			}
			catch { }
			return res.ToArray();
		}
		#endregion

		public class TreeNodeTextComparer : IComparer<FTTreeNode>
		{
			/// <summary>
			/// Compares by text, ignoring case.
			/// </summary>
			public int Compare ( FTTreeNode a, FTTreeNode b ) { return string.Compare ( a.ToString(), b.ToString(), true ); }

		}

		public class _c24b_
		{
			private FTTreeNode Node;
			public _c24b_(FTTreeNode node)
			{
				this.Node = node;
			}
			/// <summary>
			/// Walks the node's enumerator on each read, so the count always matches the current
			/// subtree and costs a full traversal.
			/// </summary>
			public int Count
			{
				get
				{
					int c = 0;
					foreach(var _ in Node)
					{
						c++;
					}
					return c;
				}
			}
		}

	}
}
