/*
 * Scans a circuit's components by object type and links them into maps the caller supplies:
 * connector lines into tube and wire lists, circuit terminals into groups by their potential
 * attribute, _e15a_ components into terminal strips, and cables into _e160_ components. A
 * recursive connector walk, _f2ff5_, follows connections through _e159_ components and through
 * components that share a potential, and memoizes its results in a Hashtable. _f2ff7_ runs that
 * walk for levels 0 to 4, takes its potential groups from _f1973_, and writes the sorted positions
 * it finds into each connlink tooltip. _f2fff_ fills pin cross-reference entries from the shared
 * symbol specification table. The maps passed in are filled in place and never cleared, and
 * several methods catch and discard exceptions, so callers may get partial results or null.
 * SetTerminals, SetCables and _f2ff7_ stop early when the BackgroundWorker asks for cancellation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Records each designated tube or wire line into all_tubes or all_wires, keyed by line ID.
		/// Dictionary.Add throws on a repeated ID. Components with at least one connection and
		/// is_circuit_terminal set are grouped by their potential string, without duplicates.
		/// </summary>
		private static void FillPotentialList
		(
			Dictionary<long, FTCircuit> all_tubes, 
			Dictionary<long, FTCircuit> all_wires,
			Dictionary<long, long> all_wire_ids, 
			Dictionary<string, List<FTComponent>> all_potentials,
			List<FTConnector> connector_list, 
			FTCircuit circ
		)
		{
			// Text components are skipped. For any other component, comp_has_connection becomes
			// true once one connector has a connection and a fluid or electric line on either
			// side, and only that flag together with is_circuit_terminal decides potential
			// grouping.
			foreach(FTComponent comp in circ.Components)
			{
				if(comp.ObjType == FTObject.ObjectType.Text)
					continue;

				bool comp_has_connection = false;

				FTConnector[] all_conns = comp.GetAllConnectors(connector_list);

				foreach(FTConnector con in all_conns)
				{
					// A connector's own line is listed only when its own side is fluid (tubes) or
					// electric (wires). A line reached through con.connection only marks the
					// component as connected and is never added to all_tubes or all_wires.
					if( con.connection != null && con.line != null && con.IsFluid )
					{
						comp_has_connection = true;
						// The line needs a non-empty designation, and it must either be flagged
						// for the lists or already have its ID in all_wire_ids; that same ID map
						// gates tubes as well as wires.
						if( !string.IsNullOrEmpty(con.line.designation) && (con.line.display_in_tube_or_wiring_lists || all_wire_ids.ContainsKey(con.line.ID)) )
							all_tubes.Add(con.line.ID, circ);
					}
					else
					{
						if( !comp_has_connection && con.connection != null && con.connection.line != null && con.connection.IsFluid )
						{
							comp_has_connection = true;
						}

						if( con.connection != null && con.line != null && con.IsElectric )
						{
							comp_has_connection = true;
							if( !string.IsNullOrEmpty(con.line.designation) && (con.line.display_in_tube_or_wiring_lists || all_wire_ids.ContainsKey(con.line.ID)) )
								all_wires.Add(con.line.ID, circ);
						}
						else if( !comp_has_connection && con.connection != null && con.connection.line != null && con.connection.IsElectric )
						{
							comp_has_connection = true;
						}
					}
				}
				// Components with an empty potential attribute are left out. List.Contains keeps a
				// component from being added twice under one potential, even when all_potentials
				// is reused across several calls.
				if( comp_has_connection && comp.is_circuit_terminal )
				{
					string potential = comp.GetAttributeComment(FTConst.PotentialTarget);
					if( !string.IsNullOrEmpty(potential) )
					{
						if( !all_potentials.ContainsKey(potential) )
							 all_potentials.Add(potential, new List<FTComponent>( new FTComponent[] { comp } ));
						else if( !all_potentials[potential].Contains(comp) )
							all_potentials[potential].Add(comp);
					}
				}
			}
		}

		/// <summary>
		/// Collects the components whose ObjType is TerminalStrip, keeping the order of Components.
		/// </summary>
		public FTComponent[] _f2fed_()
		{
			ComponentList<FTComponent> comps = new ComponentList<FTComponent>();
			foreach(FTComponent comp in Components)
			{
				if( comp.ObjType == FTObject.ObjectType.TerminalStrip )
					comps.Add(comp);
			}
			return comps.ToArray();
		}

		public List<string> GetPositionSensorLabels()
		{
			try
			{
				List<string> position_sensor_designations = new List<string>();

				// The scan runs while holding a lock on this circuit. Any exception makes the
				// method return null instead of a partial list, so callers must handle null.
				lock( this )
				{
					foreach( FTComponent comp in Components )
					{
						if (comp._f38a0_ && !string.IsNullOrEmpty(comp.designation))
						{
							position_sensor_designations.Add(comp.designation);
						}
					}
				}
				return position_sensor_designations;
			}
			catch {}
			return null;
		}

		private static void SetTerminals
		(
			FTComponent[] terms, 
			FTComponent[] strips, 
			Hashtable designation_table, 
			Dictionary<long, Dictionary<long, FTComponent>> terminals,
			DesignationFormat designation_format,
			string format_text,
			string format_prefix,
			string format_suffix,
			BackgroundWorker worker
		)
		{
			// For each _e15a_ component with a connlink, the strip is found first by searching
			// every TerminalStrip's terminals for a terminal_id equal to the component's ID. Only
			// if none matches are strip designations compared with connlink.label. Both searches
			// are skipped when label is null, so such components are never assigned.
			try
			{
				foreach( FTComponent comp in terms )
				{
					// -1 means no strip was found. The checks use strip_id > 0, so a strip whose
					// ID is 0 also counts as not found.
					long strip_id = -1;
					if( comp.ObjType == FTObject.ObjectType._e15a_ && comp.connlink != null )
					{
						// Cancellation returns at once and leaves terminals holding whatever
						// strips were filled so far; the catch below has the same effect on any
						// exception.
						if( worker != null && worker.CancellationPending )
							return;
						if( comp.connlink.label != null )
						{
							foreach( FTComponent comp2 in strips )
							{
								if (comp2.ObjType == FTObject.ObjectType.TerminalStrip && comp2.TerminalStrip != null && comp2.TerminalStrip.terminals != null) {
									foreach( FTComponent.Symbol.Terminal term in comp2.TerminalStrip.terminals ) {
										if( term.terminal_id == comp.ID ) {
											strip_id = comp2.ID;
											break;
										}
									}
									if( strip_id > 0 )
										break;
								}
							}

							if( strip_id < 0 )
							{
								foreach( FTComponent comp2 in strips )
								{
									if( comp2.ObjType == FTObject.ObjectType.TerminalStrip && comp2.designation == comp.connlink.label ) {
										strip_id = comp2.ID;
										break;
									}
								}
							}

						}

						// terminals maps a strip ID to a map of component ID to component. A
						// component already listed under its strip is not added again.
						if( strip_id > 0 )
						{
							if( !terminals.ContainsKey(strip_id) )
								terminals.Add(strip_id, new Dictionary<long, FTComponent>());
							Dictionary<long, FTComponent> terminal = terminals[strip_id];
							if( !terminal.ContainsKey(comp.ID) )
								terminal.Add(comp.ID, comp);
						}
					}
				}
			}
			catch {}
		}

		/// <summary>
		/// Collects the components whose ObjType is _e160_, in the order of Components.
		/// </summary>
		public FTComponent[] _f2fef_()
		{
			ComponentList<FTComponent> comps = new ComponentList<FTComponent>();
			foreach(FTComponent comp in Components)
			{
				if( comp.ObjType == FTObject.ObjectType._e160_ )
					comps.Add(comp);
			}
			return comps.ToArray();
		}

		/// <summary>
		/// Collects the components whose ObjType is Cable, in the order of Components.
		/// </summary>
		public FTComponent[] _f2ff0_()
		{
			ComponentList<FTComponent> comps = new ComponentList<FTComponent>();
			foreach(FTComponent comp in Components)
			{
				if( comp.ObjType == FTObject.ObjectType.Cable )
					comps.Add(comp);
			}
			return comps.ToArray();
		}
		/// <summary>
		/// Collects the components with _f34f4_ set, in the order of Components.
		/// </summary>
		public FTComponent[] _f2ff1_()
		{
			ComponentList<FTComponent> comps = new ComponentList<FTComponent>();
			foreach(FTComponent comp in Components)
			{
				if( comp._f34f4_ )
					comps.Add(comp);
			}
			return comps.ToArray();
		}

		private static void SetCables
		(
			FTComponent[] cbls, 
			FTComponent[] ducts, 
			Hashtable designation_table, 
			Hashtable cables,
			DesignationFormat designation_format,
			string format_text,
			string format_prefix,
			string format_suffix,
			BackgroundWorker worker
		)
		{
			// Works like SetTerminals but for cables and _e160_ components. Cables with _f390b_
			// set are skipped. The duct is found first through the _fd30_ field of each CableLink,
			// and otherwise through a designation equal to Cable._f390c_. Both searches are
			// skipped when _f390c_ is null.
			try
			{
				foreach( FTComponent comp in cbls )
				{
					long duct_id = -1;
					if( comp.ObjType == FTObject.ObjectType.Cable && comp.Cable != null && !comp.Cable._f390b_ )
					{
						if( worker != null && worker.CancellationPending )
							return;
						if( comp.Cable._f390c_ != null )
						{
							foreach( FTComponent comp2 in ducts )
							{
								if (comp2.ObjType == FTObject.ObjectType._e160_ && comp2._e160_ != null && comp2._e160_.cables != null) {
									foreach( FTComponent.CableLinks.CableLink cbl in comp2._e160_.cables ) {
										if( cbl._fd30_ == comp.ID ) {
											duct_id = comp2.ID;
											break;
										}
									}
									if( duct_id > 0 )
										break;
								}
							}

							if( duct_id < 0 )
							{
								foreach( FTComponent comp2 in ducts )
								{
									if( comp2.ObjType == FTObject.ObjectType._e160_ && comp2.designation == comp.Cable._f390c_ ) {
										duct_id = comp2.ID;
										break;
									}
								}
							}

						}

						// cables is a Hashtable keyed by duct ID whose values are Hashtables of
						// cable ID to component. Indexing a missing key returns null, and that
						// null is what triggers creation of the inner table.
						if( duct_id > 0 )
						{
							Hashtable cable = (Hashtable)cables[duct_id];
							if( cable  == null )
							{
								cable = new Hashtable();
								cables.Add(duct_id, cable);
							}
							if( !cable.ContainsKey(comp.ID) )
								cable.Add(comp.ID, comp);
						}
					}
				}
			}
			catch {}
		}

		/// <summary>
		/// Returns the _e159_ components other than comp_id that have is_circuit_terminal set. When type is NA
		/// they are all taken; otherwise they are filtered by type or by sharing comp_id's
		/// potential. With only_free, any whose potential occurs on more than one candidate is
		/// dropped. Returns null on failure.
		/// </summary>
		public FTComponent[] _f1973_(FTObject.Domain type, bool only_free, long comp_id, FTProject prj)
		{
			// Candidates come from prj._f4252_._f4238_() when the project has that member and
			// _f2dc7_ accepts this circuit; otherwise they come from this circuit's own
			// Components.
			try
			{
				FTComponent[] comp_arr = null;
				if( prj != null && prj._f4252_ != null && prj._f2dc7_(this) )
					comp_arr = prj._f4252_._f4238_();
				else
					comp_arr = Components.ToArray();
				if( comp_arr != null )
				{
					ComponentList<FTComponent> result = new ComponentList<FTComponent>(comp_arr.Length, 0d);
					Dictionary<string, int> potential_counts = new Dictionary<string, int>(comp_arr.Length);
					// own_potential stays empty when no component has comp_id (for example -1),
					// and then the potential match in the filter below can never succeed.
					string own_potential = string.Empty;
					foreach( FTComponent comp in comp_arr )
					{
						if( comp.ID == comp_id )
						{
							own_potential = comp.GetAttributeComment(FTConst.PotentialTarget);
							break;
						}
					}

					foreach( FTComponent comp in comp_arr )
					{
						if( comp.ID != comp_id && comp.ObjType == FTObject.ObjectType._e159_ )
						{
							if( comp.is_circuit_terminal )
							{
								try
								{
									// A candidate is kept if type is NA, if its first connector's
									// domain equals type, or if it shares comp_id's non-empty
									// potential. An exception while checking drops only that
									// candidate. The only_free counting below covers every
									// terminal candidate, kept or not, so a potential shared with
									// a filtered-out component still counts.
									if( type == FTObject.Domain.NA || comp.GetFirstConnectorType() == type || (!string.IsNullOrEmpty(own_potential) && own_potential == comp.GetAttributeComment(FTConst.PotentialTarget)))
										result.Add(comp);
								}
								catch {}
								if( only_free )
								{
									string potential = comp.GetAttributeComment(FTConst.PotentialTarget);
									if( !string.IsNullOrEmpty(potential) )
									{
										if( !potential_counts.ContainsKey(potential) )
											potential_counts.Add(potential, 1);
										else
											potential_counts[potential]++;
									}
								}
							}
						}
					}

					// With only_free false, potential_counts stays empty and the removal pass
					// removes nothing. The pass is skipped outright only when type is also NA.
					if( !only_free && type == FTObject.Domain.NA )
						return result.ToArray();
					
					// Iterating over a copy lets result.Remove run inside the loop. Example:
					// candidates A and B that both carry potential P give P a count of 2, so both
					// are removed, while C alone on Q (count 1) stays.
					foreach( FTComponent comp in result.ToArray() )
					{
						string potential = comp.GetAttributeComment(FTConst.PotentialTarget);
						if( !string.IsNullOrEmpty(potential) && potential_counts.ContainsKey(potential) && potential_counts[potential] > 1 )
							result.Remove(comp);
					}
						
					return result.ToArray();
				}
			}
			catch {}
			return null;
		}

		public static List<FTConnector> _f2ff5_(FTConnector con, Hashtable cache, Hashtable visited, string term_stip, int level, int found_level, Dictionary<string, List<FTComponent>> potentials)
		{
			// Results are memoized by connector ID, strip label and level, joined by tabs. On a
			// hit, the stored list object itself is returned, whatever the visited set of this
			// call holds.
			string local_key = con.ID + "\t" + term_stip + "\t" + level.ToString();
			if( cache.ContainsKey(local_key) )
				return (List<FTConnector>) cache[local_key];

			List<FTConnector> connectors = new List<FTConnector>();
			try
			{
				if( con.connection != null && con.connection.component != null )
				{
					// The line comes from this side, or else from the connected side. found_level
					// is replaced by the line's _f346d_.level when _f346d_ is set, and otherwise
					// is carried on. Starting at -1, the walk accepts every line until one with
					// _f346d_ fixes a level. If neither side has a line, the exception is caught
					// and an empty, uncached list is returned.
					FTLine line = con.line != null ? con.line : con.connection.line;
					found_level = line._f346d_ == null ? found_level : line._f346d_.level;
					if( level == found_level || found_level < 0 )
					{
						// The walk ends at an _e15a_ component whose connlink.label equals
						// term_stip, but only once a level has been fixed (found_level not
						// negative). The connector reached there becomes the result item.
						if( con.connection.component.ObjType == FTObject.ObjectType._e159_ )
						{
							// visited records each _e159_ component entered in this walk, which
							// stops cycles. From such a component the walk continues through each
							// of its other connected connectors. It does so only when the incoming
							// line has _f346d_, or when the next line has it and the starting
							// connector's component is not _e159_.
							if( !visited.Contains(con.connection.component) )
							{
								visited.Add(con.connection.component, true);
								foreach( FTConnector other in con.connection.component.GetAllConnectors() )
								{
									if( other != con.connection && other.connection != null )
									{
										FTLine other_line = other.line != null ? other.line : other.connection.line;
										if( line._f346d_ != null || (other_line._f346d_ != null && !(con.component.ObjType == FTObject.ObjectType._e159_)) ) {
											connectors.AddRange(_f2ff5_(other, cache, visited, term_stip, level, found_level, potentials));
										}
									}
								}

								//add conductively potential-connected connectors
								if( con.connection.component.is_circuit_terminal && potentials != null )
								{
									// Components listed under the same potential in potentials are
									// treated as joined: each of their connectors that is not free
									// is walked with the same level and found_level.
									try {
										string potential = con.connection.component.GetAttributeComment(FTConst.PotentialTarget);
										if( !string.IsNullOrEmpty(potential) && potentials.ContainsKey(potential) ) {
											List<FTComponent> components = potentials[potential];
											foreach( FTComponent connected_comp in components ) {
												if( connected_comp.ID != con.connection.component.ID ) {
													foreach( FTConnector connected_con in connected_comp.GetAllConnectors() ) {
														if( !connected_con.IsFree ) {
															connectors.AddRange(_f2ff5_(connected_con, cache, visited, term_stip, level, found_level, potentials));
														}
													}
												}
											}
										}
									}
									catch {}
								}
							}
						}
						else if( con.connection.component.ObjType == FTObject.ObjectType._e15a_ && con.connection.component.connlink != null && con.connection.component.connlink.label == term_stip && !(found_level < 0) )
							connectors.Add(con.connection);
					}
				}
				// Hashtable.Add throws on an existing key, and a recursive call may already have
				// stored this key, so the check keeps that from failing the method.
				local_key = con.ID + "\t" + term_stip + "\t" + level.ToString();
				if( !cache.ContainsKey(local_key) )
					cache.Add(local_key, connectors);
			}
			catch {}
			return connectors;
		}


		public static ComponentList<FTComponent> _f2ff7_(ComponentList<FTComponent> comps, FTCircuit circ, FTProject prj, FTComponent[] pot_tri_cons, BackgroundWorker worker, out bool changed)
		{
			// For each _e15a_ component with a connlink, the tooltip is rebuilt from empty over
			// levels 0 to 4 and then compared with the old text. changed and the component's
			// changed flag are set only when the text differs.
			changed = false;
			Hashtable cache = new Hashtable(comps.Count * 5);
			List<FTConnector> connectors = new List<FTConnector>();
			foreach( FTComponent comp in comps )
			{
				if( comp.ObjType == FTObject.ObjectType._e15a_ && comp.connlink != null )
				{
					if( worker != null && worker.CancellationPending )
						return comps;

					string old_positions = comp.connlink.tooltip;
					comp.connlink.tooltip = "";


					for( int level = 0; level < 5; level++ )
					{
						Dictionary<FTComponent, string> positions = new Dictionary<FTComponent, string>();
						positions.Add(comp, comp.connlink.designation);
						foreach( FTConnector con in comp.GetAllConnectors(connectors) )
						{
							if( con.connection != null )
							{
								Hashtable visited = new Hashtable(comps.Count);

								Dictionary<string, List<FTComponent>> potentials = new Dictionary<string, List<FTComponent>>();

								// pot_tri_cons is filled once, on demand, from _f1973_ with type
								// NA and no filtering, then reused for every later connector and
								// component in this call. The potentials map built from it groups
								// those components by their potential attribute.
								if( pot_tri_cons == null )
									pot_tri_cons = circ._f1973_(FTObject.Domain.NA, false, -1, prj);

								if( pot_tri_cons != null ) {
									foreach( FTComponent pot_comp in pot_tri_cons ) {
										string potential = pot_comp.GetAttributeComment(FTConst.PotentialTarget);
										if( !string.IsNullOrEmpty(potential) ) {
											List<FTComponent> temp = null;
											if( potentials.ContainsKey(potential) )
												temp = potentials[potential];
											else
												potentials.Add(potential, temp = new List<FTComponent>(1));
											temp.Add(pot_comp);
										}
									}
								}


								// Each connector starts with a fresh visited set, but cache is
								// shared across all connectors, components and levels. A
								// found_level of -1 lets the first line with _f346d_ decide the
								// level.
								List<FTConnector> found = _f2ff5_(con, cache, visited, comp.connlink.label, level, -1, potentials);
								if( found.Count > 0 )
								{
									foreach( FTConnector found_con in found )
									{
										// positions holds the component itself plus each distinct
										// reached component that has a connlink, so each component
										// contributes exactly one position.
										if( found_con.component != null && found_con.component.connlink != null && !positions.ContainsKey(found_con.component) )
											positions.Add(found_con.component, found_con.component.connlink.designation);
									}
								}
							}
						}
						long[] sorted_positions = new long[positions.Keys.Count];
						long[] ids = new long[positions.Keys.Count];
						int index = 0;
						foreach( FTComponent comp_x in positions.Keys )
						{
							sorted_positions[index] = comp_x.connlink.position;
							ids[index++] = comp_x.ID;
						}
						// Positions are sorted numerically, and values below 1 are written as 1.
						// Example: positions 5, 0 and 3 give "1;3;5;".
						Array.Sort(sorted_positions);
						string position_text = "";
						for( int i = 0; i < sorted_positions.Length; i++ )
						{
							long pos = sorted_positions[i];
							if( pos < 1 )
								pos = 1;
							position_text += pos.ToString() + ";";
						}

						// A single position writes nothing. At level 0 with three or more
						// positions the tooltip is set to null, and a later level appends as if it
						// were empty, because string concatenation treats null as empty. For
						// example, at level 1 the text above becomes "(1)--> 1;3;5;".
						if( sorted_positions.Length > 1 )
						{
							if( level > 0 || sorted_positions.Length < 3 )
								comp.connlink.tooltip += "(" + level + ")--> " + position_text;
							else
								comp.connlink.tooltip = null;
						}



					}
					if( !FTCompare.StringEqual(comp.connlink.tooltip, old_positions, true) )
						comp.changed = changed = true;
				}
			}
			return comps;
		}

		public static void _f2fff_(FTProject prj, FTCircuit ref_circ, ComponentList<FTComponent> comps, Dictionary<FTComponent, FTCircuit> switch_comps, Dictionary<long, FTCircuit> circuits, ref bool changed, BackgroundWorker worker)
		{
			// Nothing is done when no symbol specification table is loaded.
			Dictionary<string, SymbolSpec> symbol_specs = SharedResources.SymbolSpecification;
			if( symbol_specs == null )
				return;
			try
			{
				// switches groups the keys of switch_comps by designation, so all components
				// sharing a designation land in one list. The circuit values of switch_comps are
				// not read here.
				Dictionary<string, ComponentList<FTComponent>> switches = new Dictionary<string, ComponentList<FTComponent>>();
				if( switch_comps != null )
				{
					switches = new Dictionary<string, ComponentList<FTComponent>>(switch_comps.Count);
					foreach( FTComponent comp in switch_comps.Keys )
					{
						if( !switches.ContainsKey(comp.designation) )
						{
							ComponentList<FTComponent> new_list = new ComponentList<FTComponent>();
							switches.Add(comp.designation, new_list);
						}
						ComponentList<FTComponent> switch_list = switches[comp.designation];
						switch_list.Add(comp);
					}
				}
				foreach( FTComponent comp in comps )
				{
					// Only components whose text box holds a SwitchingElementsTable and whose
					// parent_object is an FTConnector are handled. The connector's component gets
					// a fresh _f3955_ with no entries, and it stays empty when no switch shares
					// its designation.
					if( comp.GraphProps.text_box != null && comp.GraphProps.text_box.SwitchingElementsTable != null )
					{
						FTObject linked = comp.parent_object;
						if( linked != null && (linked is FTConnector) )
						{
							FTComponent connected_comp = ((FTConnector) linked).component;
							connected_comp._f3955_ = new FTComponent.PinCrossRef();
							connected_comp._f3955_.entries = new FTComponent.PinCrossRef.Entry[0];
							if( switches.ContainsKey(connected_comp.designation) )
							{
								ComponentList<FTComponent> switch_comps_local = switches[connected_comp.designation];
								List<FTComponent.PinCrossRef.Entry> switching_elements = new List<FTComponent.PinCrossRef.Entry>();
								if( symbol_specs != null )
								{
									foreach( FTComponent comp_local in switch_comps_local )
									{
										// A symbol name ending in "_N" marks a negated variant.
										// "-n" is then appended to mo_class and the lookup key is
										// upper-cased, so mo_class "abc" becomes "ABC-N". The flag
										// also goes to GetConnectorsInOrder.
										bool is_negated = comp_local.DKI != null && comp_local.DKI.sym_name != null && comp_local.DKI.sym_name.EndsWith("_N");
										string key = comp_local._f394c_.mo_class;
										if( is_negated )
											key += "-n";
										if( symbol_specs.ContainsKey(key.ToUpper()) )
										{
											SymbolSpec symbol_spec = symbol_specs[key.ToUpper()];
											foreach( SymbolElement element_spec in symbol_spec._f3d3a_ )
											{
												// One entry is created for each element in the
												// symbol spec's _f3d3a_ list.
												FTComponent.PinCrossRef.Entry elec = new FTComponent.PinCrossRef.Entry();
												elec.description = element_spec.type;
												FTConnector[] pins = comp_local.GetConnectorsInOrder(false, true, is_negated);
												FTConnector con1 = null;
												FTConnector con2 = null;
												FTConnector con3 = null;
												try
												{
													// Pin numbers in the spec are 1-based indexes into
													// the ordered connectors. Non-numeric values, or
													// values outside 1 to pin_count, leave that pin
													// unset. Example: pin1 "2" with three connectors
													// selects pins[1].
													int pin_count = pins.Length;
													int pin_no1 = 0;
													int pin_no2 = 0;
													int pin_no3 = 0;
													if( int.TryParse(element_spec.pin1, out pin_no1) && pin_no1 > 0 && pin_no1 <= pin_count )
														con1 = pins[pin_no1 - 1];
													if( int.TryParse(element_spec.pin2, out pin_no2) && pin_no2 > 0 && pin_no2 <= pin_count )
														con2 = pins[pin_no2 - 1];
													if( int.TryParse(element_spec.pin3, out pin_no3) && pin_no3 > 0 && pin_no3 <= pin_count )
														con3 = pins[pin_no3 - 1];
												}
												catch {}
												// Unset pins and connectors without a designation
												// produce empty strings, so every entry carries
												// three pin texts.
												elec.pin1 = elec.pin2 = elec.pin3 = "";
												if( con1 != null && !string.IsNullOrEmpty(con1.designation) )
													 elec.pin1 = con1.designation;
												if( con2 != null && !string.IsNullOrEmpty(con2.designation) )
													 elec.pin2 = con2.designation;
												if( con3 != null && !string.IsNullOrEmpty(con3.designation) )
													 elec.pin3 = con3.designation;
												// The component text comes from GetItemReferenceText
												// relative to ref_circ, with "?" when it returns
												// null. terminal_id records the switch component's
												// ID.
												string name = GetItemReferenceText(prj, ref_circ, comp_local, true, circuits);
												elec.component = name != null ? name : "?";
												elec.terminal_id = comp_local.ID;
												switching_elements.Add(elec);
											}
										}
									}
								}
								connected_comp._f3955_.entries = switching_elements.ToArray();
							}
						}
					}
				}
			}
			catch {}
		}
	}
}
