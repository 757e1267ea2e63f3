/*
 * Resolves links between circuit objects and keeps designations consistent. Link text or IDs are
 * turned into components, line segments or connectable connectors by searching the given circuit
 * first and the project second. Connector linking serializes the candidate components to XML, runs
 * a connectivity check with the given rules, and filters the result through part-number remapping.
 * Designation refresh makes two passes over a component list: one copies data from master devices,
 * and one rebuilds each designation string through BuildDesignation. Every change is reported
 * through the changed flag and each component's own changed flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using OMX = System.Collections.Generic.Dictionary<long, FTLib.FTObject>;

namespace FTLib
{
public partial class FTCircuit
{
	// returns the components referenced by the given link
	public static FTComponent[] _f2f5_(string link, FTCircuit circ, FTProject prj)
	{
		// Any exception falls through to the final return null, so callers cannot tell a failure
		// apart from "nothing found".
		try
			{
			// The reference map is built by the project, so without a project nothing can be
			// resolved and the result is null.
			if (prj != null)
				{
				var result = new List<FTComponent>();
				FTProject.ReferenceTree tree;
				FTObject.IdTextDictionary obj_map;
				prj.CollectReferences(circ, out tree, out obj_map, true, true
					, true, true, true, false, false, true, false);

				// The map is keyed by the link text followed by FTConst.DotObjectID, and the keys
				// of the entry found are object IDs.
				var refs = obj_map.GetValue(link + FTConst.DotObjectID);

				if (refs != null && refs.Count > 0)
					{
					foreach (var id in refs.Keys)
						{
						var curr = circ;
						// Each ID is looked up in the given circuit first, and the whole project
						// is searched only when it is not local. IDs that resolve nowhere are
						// dropped.
						var compa = circ.FindComponent(id);
						if (compa == null) compa = prj.FindComponent(id, out curr);
						if (compa != null) result.Add(compa);
						}
					}

				// An empty result is returned as null, not as an empty array, so callers must
				// check for null.
				return result.Count > 0 ? result.ToArray() : null;
				}
			}
		catch { ; }

		return null;
	}

	// links are line IDs, returns the line segments found
	public static FTLine[] _f2d6e_(long[] links, FTCircuit circ, FTProject prj)
	{
		// A null array gives null. An empty array also ends as null through the Count check below.
		if (links == null) return null;

		try
			{
			var result = new List<FTLine>();

			foreach (long link in links)
				{
				// Each ID is tried locally first and then in the project when one is given. For
				// example, links {5, 9} where only 9 exists anywhere gives a one-element array.
				var compa = circ.FindLineById(link);
				FTCircuit curr;
				if (compa == null && prj != null) compa = prj.FindLineById(link, out curr);
				if (compa != null) result.Add(compa);
				}

			return result.Count > 0 ? result.ToArray() : null;
			}
		catch { ; }

		return null;
	}

	// link is component designation, returns line segments linked to the component
	public static FTLine[] _f2d6e_(string link, FTCircuit circ, FTProject prj)
	{
		try
			{
			if (prj != null)
				{
				var result = new List<FTLine>();
				FTProject.ReferenceTree tree;
				FTObject.IdTextDictionary obj_map;
				prj.CollectReferences(circ, out tree, out obj_map, true, true
					, true, true, true, false, false, true, false);

				// Same lookup as the component overload, except that each referenced ID is
				// resolved to a line segment.
				var refs = obj_map.GetValue(link + FTConst.DotObjectID);

				if (refs != null && refs.Count > 0)
					{
					foreach (var id in refs.Keys)
						{
						var curr = circ;
						var line_seg = circ.FindLineById(id);
						if (line_seg == null) line_seg = prj.FindLineById(id, out curr);
						if (line_seg != null) result.Add(line_seg);
						}
					}

				return result.Count > 0 ? result.ToArray() : null;
				}
			}
		catch { ; }

		return null;
	}

	// returns linked connectors, usually a component has same
	// connectors at both ends, thus both need to be linked (or unlinked)
	public static FTConnector[] _f2d70_(FTComponent comp, FTConnector con, FTDomainTools.ConnectivityRules kb)
	{
		// Checks the component together with the component that owns the connector, so the
		// connectivity check sees both ends.
		var list = new FTComponent[] { comp, con.component };

		var linked = _f2d70_(list, con.ID, kb);

		return linked;
	}

	internal void _f2d71_(String value)
	{
	}

	public static FTConnector[] _f2d70_(FTComponent[] comps, long connectorId, FTDomainTools.ConnectivityRules kb)
	{
		try
			{
			// A null component array, and also a null rules object at the next test, both yield
			// null.
			if (comps == null) return null;

			if (kb != null)
				{
				XMLInOut conv = new XMLInOut(null);

				var buffer = conv._f4926_(comps, null);
				// Rewinds the stream that was just written so the checker reads the XML from its
				// start and not from its end.
				buffer.Position = 0;

				FTDomainTools.CircuitChecker tools = new FTDomainTools.CircuitChecker();

				// Only a return value of 0 from intitialize is treated as success. Anything else
				// ends in null.
				if (tools.intitialize(buffer) == 0)
					{
					long[] cs = tools.FindConnectableConnectors(connectorId, kb);

					if (cs != null && cs.Length > 0)
						{
						Dictionary<long, FTConnector> cons = new Dictionary<long, FTConnector>();

						// Maps connector IDs to connector objects. A connector ID that appears
						// twice across comps makes Add throw, and the outer catch turns the whole
						// call into null.
						foreach (var comp in comps)
							foreach (var connector in comp.GetAllConnectors())
								cons.Add(connector.ID, connector);

							{
							List<FTConnector> result_linked = new List<FTConnector>();

							// IDs returned by the checker that belong to none of comps are
							// skipped.
							foreach (var c in cs)
								if (cons.ContainsKey(c))
									{
									// A candidate is accepted by default. Only the part-number
									// remapping path below can reject it.
									bool linkitpls = true;

									try
										{
										// If connectorId is not one of comps' connectors, this
										// lookup throws, and the catch accepts the candidate.
										FTConnector fitt_con = cons[connectorId];

										if (fitt_con._f39a5_ != null && fitt_con._f39a5_._f154a_ == "universal-interface-target"
											&& fitt_con.component != null && fitt_con.component.DKI != null
											&& !string.IsNullOrEmpty(fitt_con.component.DKI.part_nr))
											{
											string symbol_name = cons[c].component.DKI.sym_name;
											string part_nr = fitt_con.component.DKI.part_nr;
											// When the fitting's part number has a remap entry,
											// the candidate is kept only if some mapping matches
											// its component's symbol name and has a ParentID
											// ending in ":" plus the fitting connector alias. For
											// example, alias "A" matches "X:A" but not "X:AB".
											if (SharedResources.PartNoRemapping.ContainsKey(part_nr))
												{
												linkitpls = false;

												string fitt_connector_alias = fitt_con._f2d74_;

												var remap = SharedResources.PartNoRemapping[part_nr];

												foreach (var pair in remap.Mappings)
													{
													if (pair.SymbolName == symbol_name && pair.ParentID.EndsWith(":" + fitt_connector_alias))
														{
														result_linked.Add(cons[c]);
														// Stops after the first matching mapping so the
														// connector is added only once.
														break;
														}
													}
												}
											}
										}
									catch
										{
										// Any failure during the remap check falls back to
										// accepting the candidate.
										linkitpls = true;
										}

									// In the remap path, matches were already added above and
									// linkitpls is false, which prevents a second add.
									if (linkitpls) result_linked.Add(cons[c]);
									}

							// If no candidate survives, execution falls through to return null.
							if (result_linked.Count > 0)
								return result_linked.ToArray();
							}
						}
					}
				}
			}
		catch { ; }

		return null;
	}

	public FTConnector[] _f2d70_(FTConnector con, FTDomainTools.ConnectivityRules kb)
	{
		try
			{
			// Checks the connector against every component of this circuit.
			if (con != null) return _f2d70_(Components.ToArray(), con.ID, kb);
			}
		catch { ; }

		return null;
	}

	public FTComponent _f2d75_(FTObject.Domain owner, double x, double y, double rot, FTComponent parent)
	{
		try
			{
			// Builds a component that is hidden from parts lists and has a target designation link
			// and a multi-pin name derived from its type and owner.
			FTComponent gen_cut = new FTComponent(FTObject.ObjectType._e15a_, parent, true);

			gen_cut.connlink = new FTComponent.TargetDesignation();
			gen_cut._f3406_.MoName = FTObject.GetMultiPinName(gen_cut.ObjType, owner);
			gen_cut.display_in_parts_lists = false;

			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] gz = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[3];

			double line_width = SharedResources.StandardLineWidth;

			// The three primitives are a shape at the origin with size 4.0 and two vertical lines
			// from y 4 to 12 and from y -4 to -12. Together they span 24 units, which matches the
			// 12 by 24 extent set below.
			gz[0]._f3608_(new PointD(0, 0), 4.0, line_width,
				Color.Black, Color.Transparent, LineStyle.STY_STDLINE, true);
			gz[1].AddLine(0, 4, 0, 12, line_width, Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
			gz[2].AddLine(0, -4, 0, -12, line_width, Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);

			gen_cut.GraphProps._f36f8_(gz, 0);

			gen_cut.GraphProps.extent = new SizeD(12.0, 24);

			// Centres the 12 by 24 extent on (x, y). Any non-zero rotation swaps the offsets, so
			// x=100, y=50 with rot 90 gives an origin of (88, 44).
			if (rot == 0)
				{
				gen_cut.GraphProps.origin = new PointD(x - 6, y - 12);
				}
			else
				{
				gen_cut.GraphProps.origin = new PointD(x - 12, y - 6);
				}

			gen_cut.GraphProps.rotation = rot;

			FTConnector con1 = new FTConnector(owner);
			FTConnector con2 = new FTConnector(owner);

			// Makes sure a layer exists before Layers[0] is indexed.
			if (gen_cut.GraphProps.Layers.Length < 1) gen_cut.GraphProps.AddLayer("connectors");

			gen_cut.AddConnector(gen_cut.GraphProps.Layers[0], con1);
			gen_cut.AddConnector(gen_cut.GraphProps.Layers[0], con2);

			Components.Add(gen_cut);

			// Connector aliases are assigned only when _f12fb_ is set, using indexes 0 and 1.
			if (_f12fb_ != null)
				{
				con1._f2d74_ = _f2e78_(owner, 0);
				con2._f2d74_ = _f2e78_(owner, 1);
				}

			// Places the two connectors at the outer ends of the two lines.
			con1.GraphProps._f3997_ = new PointD(0, -12);
			con2.GraphProps._f3997_ = new PointD(0, 12);

			con1.GraphProps.extent = con2.GraphProps.extent = new SizeD(10.0, 10);

			return gen_cut;
			}
		catch { ; }

		return null;
	}

	// Components
	public static System.Collections.Generic.Dictionary<long, FTComponent> GetLogoBoxComponents(ComponentList<FTComponent> comps)
	{
		// Collects components that have either flag set, keyed by ID. A duplicate ID throws, which
		// ends the scan and returns the entries gathered so far.
		var box_comps = new System.Collections.Generic.Dictionary<long, FTComponent>();

		try
			{
			foreach (var comp in comps)
				{
				if (comp._fec0_ || comp._fec1_)
					{
					box_comps.Add(comp.ID, comp);
					}
				}
			}
		catch { ; }

		return box_comps;
	}

	// scanning around component to find connectors, using a cheap and effective
	// RectangleF hit test, with a small margin to text position below component.
	public static PointD _f2d77_(ComponentList<FTComponent> comps, FTComponent c
		, double scale, double resolution, double x_offset, double margin
		, int page_width, int page_height)
	{
		// all parameters are in paper coordinates (mm), so that it is unit independent now.

		var comp_extent = c.GraphProps.GetRealExtent();
		// The label search starts at the horizontal centre of the component, one margin below its
		// bottom edge, with a 100 by 30 box.
		var pos_x = comp_extent.X + comp_extent.Width / 2;
		var pos_y = comp_extent.Bottom + margin; // text margin?

		const double text_width = 100;
		const double text_height = 30;

		const double max_search_height = 200;

		RectangleD extent = new RectangleD(pos_x - text_width / 2, pos_y, text_width, text_height);

		var found_connectors = new List<FTConnector>();

		foreach (FTComponent o in comps)
			{
			// Tables and objects on layer 0 are never treated as obstacles.
			if (o.ObjType == FTObject.ObjectType.Table) continue;

			if (o.GraphProps.layer == 0) continue;

			var b_oxer = o.GraphProps.GetRealExtent();

			// An overlapping object pushes the box top to one margin below the object. The box
			// moves in place, so later objects are tested against the moved box.
			if (extent.IntersectsWith(b_oxer))
				{
				if (b_oxer.Bottom + margin > extent.Top)
					{
					extent.Top = b_oxer.Bottom + margin;
					}
				}

			var connectors = o.GetAllConnectors(found_connectors);
			foreach (var connector in connectors)
				{
				// Connectors without an attached line have no wire to avoid.
				if (connector.line == null) continue;

				var offset = connector.Origin;

				for (int p = 1; p < connector.line.GraphProps.point.Count; p++)
					{
					var p1 = connector.line.Point(p - 1);
					var p2 = connector.line.Point(p);

					// Builds each segment's bounding box, shifted by the connector origin plus 5.
					// The +1 gives horizontal or vertical segments a nonzero size. For example, p1
					// (0,0), p2 (20,0) and offset (10,10) give (15, 15, 21, 1).
					var line_extent = new RectangleD(offset.X + Math.Min(p1.X, p2.X) + 5
						, offset.Y + Math.Min(p1.Y, p2.Y) + 5
						, Math.Abs(p2.X - p1.X) + 1
						, Math.Abs(p2.Y - p1.Y) + 1);

					if (extent.IntersectsWith(line_extent))
						{
						if (line_extent.Bottom + margin > extent.Top)
							{
							extent.Top = line_extent.Bottom + margin;
							}
						}
					}
				}
			}

		// Caps the drop at 200 below the start. For example, pos_y 50 pushed down to 300 is
		// clamped to 250.
		if (extent.Top > pos_y + max_search_height)
			{
			extent.Top = pos_y + max_search_height;
			}

		// Only the vertical position moves. x stays at the component centre.
		return new PointD(pos_x, extent.Top);
	}

	// read Components from a project (links already processed by contemporary designations)
	public static int _f2d79_(FTProject prj, FTCircuit circ, String designation, long tsd_id, List<String> designations)
	{
		// -1 means no exact match was found.
		int index = -1;

		try
			{
			var comps = new List<FTComponent>();

			// When the project has _f4252_ and _f2dc7_ accepts the circuit, candidates come from
			// the project. Otherwise only this circuit's terminal strips are used.
			if (prj != null && prj._f4252_ != null && prj._f2dc7_(circ))
				{
				FTComponent[] x = prj._f4252_._f2fed_();
				if (x != null) comps.AddRange(x);
				}
			else
				{
				foreach (FTComponent c in circ.Components)
					{
					if (c.ObjType == FTObject.ObjectType.TerminalStrip) comps.Add(c);
					}
				}

			int index_found = 0;
			foreach (var comp in comps)
				{
				String s = comp.designation;
				// Components without a designation are neither listed nor counted, so index_found
				// matches positions among the designations this call adds.
				if (s == null) continue;

				designations.Add(s);

				if (designation == s) // find an exact match
					{
					// prefer Signal Terminal strips with designation name / ID matches
					if (index < 0 || (comp.TerminalStrip.IndexOfTerminal(tsd_id) >= 0))
						{
						index = index_found;
						}
					}

				index_found++;
				}
			}
		catch { ; }

		// An exception stops the scan and returns whatever index had been found so far.
		return index;
	}

	// read Components from a project (links already processed by contemporary designations)
	public static int _f2d7d_(FTProject prj, FTCircuit circ, String designation, List<String> designations)
	{
		int index = -1;

		try
			{
			var comps = new List<FTComponent>();

			if (prj != null && prj._f4252_ != null && prj._f2dc7_(circ))
				{
				FTComponent[] x = prj._f4252_._f2fef_();
				if (x != null) comps.AddRange(x);
				}
			else
				{
				foreach (FTComponent c in circ.Components)
					{
					if (c.ObjType == FTObject.ObjectType._e160_) comps.Add(c);
					}
				}

			int index_found = 0;
			Dictionary<string, bool> finders = new Dictionary<string, bool>(comps.Count);
			foreach (var comp in comps)
				{
				String s = comp.designation;
				
				// Duplicate designations are listed and counted once. For example, A, B, A, C
				// searching for C lists A, B, C and returns 2.
				if ((s != null) && !finders.ContainsKey(s))
					{
					designations.Add(s);

					if (designation == s) // find an exact match
						{
						index = index_found;
						}

					index_found++;

					finders.Add(s, true);
					}
				}
			}
		catch { ; }

		return index;
	}

	// Signal and External functions
	// read Components from a project or circuit (links already processed by contemporary designations)
	public static ComponentList<FTComponent> _f2d7f_(ComponentList<FTComponent> comps
		, FTCircuit ref_circ, FTProject prj, out bool changed
		, BackgroundWorker worker)
	{
		// return false, if unchanged.
		changed = false;

		try
			{
			// links are for Electric connectors only!
			// designations are in circuit driver

			DesignationFormat format = ref_circ.FindDesignationFormat(prj);

			String connector_designation = ref_circ._f2e52_(prj);
			String connector_level = ref_circ._f2e53_(prj);
			String connector_name = ref_circ._f2e54_(prj);

			foreach (var comp in comps)
				{
				// Every component first takes the reference circuit's number.
				comp._f340c_._f54c_ = ref_circ.circuit_number;

				if (comp._f3529_)
					{
					if (worker != null && worker.CancellationPending)
						return null; // user has cancelled request

					var org_circ = ref_circ;

					// Finds the master device locally first, then in the project. org_circ then
					// holds the circuit where it was found.
					var org_c = ref_circ.FindComponent(comp.master_device_id);
					if (org_c == null && prj != null) org_c = prj.FindComponent(comp.master_device_id, out org_circ);

					if (org_c != null)
						{
						if (org_c._f340c_.blueprint_object)
							{
							var link_circ = ref_circ;

							var link_c = ref_circ.FindComponent(org_c._f340c_.designation_id);
							if (link_c == null && prj != null) link_c = prj.FindComponent(org_c._f340c_.designation_id, out link_circ);

							String link_designation = org_c._f340c_._f1ca4_;

							if (link_c != null)
								{
								// remove reference cycle .. and/or warn users
								try
									{
									int cycles = 0;

									var linked = link_c;

									// Follows the designation_id chain through blueprint objects.
									// If it returns to org_c or runs past 32 hops, the link on
									// org_c is cleared and marked as changed.
									while (linked != null && linked._f340c_.blueprint_object && linked._f340c_.designation_id > 0)
										{
										linked = prj.FindComponent(linked._f340c_.designation_id, out _);
										if (linked != null && (linked.ID == org_c.ID || cycles++ > 32))
											{
											org_c._f340c_.designation_id = 0; org_c._f340c_._f1ca4_ = null;
											link_c = null;

											comp.changed = changed = true;
											break;
											}
										}
									}
								catch
									{
									;
									}

								// A link cleared for a cycle makes this component skip the copy
								// below.
								if (link_c == null) continue;

								// The link text is rebuilt from the linked component's
								// designation, prefixed with circuit information when needed.
								link_designation = PrefixWithCircuitName(ref_circ, prj, link_c, link_circ, link_c.designation);

								}

							// The ten detail fields are copied only if at least one differs, so an
							// unchanged component is not flagged.
							if (!FTCompare.StringEqual(comp._f340c_.cm_id, org_c._f340c_.cm_id, true) ||
									!FTCompare.StringEqual(comp._f340c_.in_id, org_c._f340c_.in_id, true) ||
									!FTCompare.StringEqual(comp._f340c_.loc_id, org_c._f340c_.loc_id, true) ||
									!FTCompare.StringEqual(comp._f340c_.circ_id, org_c._f340c_.circ_id, true) ||
									comp._f340c_.inherited_in != org_c._f340c_.inherited_in ||
									comp._f340c_.inherited_loc != org_c._f340c_.inherited_loc ||
									comp._f340c_.inherited_circ != org_c._f340c_.inherited_circ ||
									comp._f340c_.designation_id != org_c._f340c_.designation_id ||
									comp._f340c_._f1ca4_ != link_designation ||
									comp._f340c_.description != org_c._f340c_.description)
								{
								comp._f340c_.cm_id = org_c._f340c_.cm_id;
								comp._f340c_.in_id = org_c._f340c_.in_id;
								comp._f340c_.loc_id = org_c._f340c_.loc_id;
								comp._f340c_.circ_id = org_c._f340c_.circ_id;
								comp._f340c_.inherited_in = org_c._f340c_.inherited_in;
								comp._f340c_.inherited_loc = org_c._f340c_.inherited_loc;
								comp._f340c_.inherited_circ = org_c._f340c_.inherited_circ;
								comp._f340c_.designation_id = org_c._f340c_.designation_id;
								// Stores link_designation computed above, the same value the
								// compare uses.
								comp._f340c_._f1ca4_ = link_designation;
								comp._f340c_.description = org_c._f340c_.description;

								comp.changed = changed = true;
								}
							}
						else
							{
							// A master that is not a blueprint object only passes on its plain
							// designation.
							if (comp.designation != org_c.designation)
								{
								comp.designation = org_c.designation;
								comp.changed = changed = true;
								}
							}
						}
					}
				}

            List<FTConnector> cons = new List<FTConnector>();

            foreach (var comp in comps)
				{
				// The second pass rebuilds designations for blueprint components not flagged
				// _f3878_. A cancellation returns null, and changes already made stay in place.
				if (comp._f340c_.blueprint_object && !comp._f3878_)
					{
					if (worker != null && worker.CancellationPending)
						return null; // user has cancelled request

					var circ_a_1 = connector_designation;
					var circ_a_2 = connector_level;
					var circ_a_3 = connector_name;

					String link_kenn = null;

					// A resolvable blueprint link supplies inherited parts and sets the
					// description to its designation followed by a tab. Otherwise the description
					// and inherited object are cleared.
					if (comp._f340c_.designation_id > 0 && !comp._f38f1_(ref_circ, prj))
						{
						var link_circ = ref_circ;

						var link_c = ref_circ.FindComponent(comp._f340c_.designation_id);
						if (link_c == null && prj != null) link_c = prj.FindComponent(comp._f340c_.designation_id, out link_circ);

						if (link_c != null && link_c._f340c_.blueprint_object)
							{
							link_kenn = link_c.designation + "\t";

							if (comp._f340c_.inherited_in) // which are not overridden
								circ_a_1 = link_c._f3417_(link_circ, prj);

							if (comp._f340c_.inherited_circ)
								circ_a_2 = link_c._f3418_(link_circ, prj);

							if (comp._f340c_.inherited_loc)
								circ_a_3 = link_c._f3419_(link_circ, prj);

							comp._f340c_.description = link_kenn;
							comp._f340c_.inherited_object = link_c._f340c_;
							}
						}
					else
						{
						comp._f340c_.description = null; comp._f340c_.inherited_object = null;
						}

					var circ_b_4 = ref_circ.circuit_number;

					// A master device overrides the inherited parts again and supplies its own
					// circuit number, so it takes precedence over the designation link.
					if (comp._f3529_)
						{
						var org_circ = ref_circ;

						var org_c = ref_circ.FindComponent(comp.master_device_id);
						if (org_c == null && prj != null) org_c = prj.FindComponent(comp.master_device_id, out org_circ);

						if (org_c != null)
							{
							if (comp._f340c_.inherited_in)
								circ_a_1 = org_c._f3417_(org_circ, prj);

							if (comp._f340c_.inherited_circ)
								circ_a_2 = org_c._f3418_(org_circ, prj);

							if (comp._f340c_.inherited_loc)
								circ_a_3 = org_c._f3419_(org_circ, prj);

							circ_b_4 = org_circ.circuit_number;
							}
						}

					String d = BuildDesignation(ref_circ, format, comp._f340c_, circ_a_1, circ_a_2
						, circ_a_3, comp._f2f1_, circ_b_4);

					// Text-box lines that start with the old designation plus "." are renamed. For
					// example, "K1.13" becomes "K2.13", while "K10.x" stays unchanged because the
					// dot is part of the prefix.
					if (d != comp.designation)
						{
						// rename Gri.. with text fields,
						try
							{
							if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.variableLines != null
								&& comp.GraphProps.text_box.variableLines.Length > 0)
								{
								var text_fields = new String[comp.GraphProps.text_box.variableLines.Length];

								int t_field = 0;
								bool changes = false;

								foreach (var line in comp.GraphProps.text_box.variableLines)
									{
									if (line.StartsWith(comp.designation + "."))
										{
										text_fields[t_field] = d + line.Substring(comp.designation.Length);
										changes = true;
										}
									else
										{
										text_fields[t_field] = line;
										}

									t_field++;
									}

								if (changes)
									{
									comp.GraphProps.text_box.variableLines = text_fields;
									}
								}
							}
						catch
							{
							;
							}

						comp.designation = d;
						comp.changed = changed = true;
						}
					}

				// Connectors of every component are checked, not only those of blueprint
				// components. Flagged connectors take the component's designation.
				foreach (var con in comp.GetAllConnectors(cons))
					{
					if (con._f39a5_ != null && con._f39a5_._f3986_)
						{
						var d = comp.designation;
						if (con.designation != d)
							{
							con.designation = d;
							con.component.changed = changed = true;
							}
						}

					if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
						{
						// With the feature enabled, a blueprint line takes a designation built
						// from circuit defaults only, with no suffix.
						if (con.line != null && con.line._f340c_.blueprint_object)
							{
							var circ_a_1 = connector_designation;
							var circ_a_2 = connector_level;
							var circ_a_3 = connector_name;

							var line = con.line;

							String kz_d = BuildDesignation(ref_circ, format, line._f340c_, circ_a_1, circ_a_2
								, circ_a_3, null, ref_circ.circuit_number);

							if (kz_d != line.designation)
								{
								line.designation = kz_d;
								changed = true;
								}
							}
						}
					}
				}
			}
		catch { ; }

		return comps;
		}

		private static String BuildDesignation(FTCircuit ref_circ, DesignationFormat circuit_designation_format
			, FTComponent.DetailedDesignation detail
			, String designation_default, String level_default, String name_default
			, String suffix, String circuit_name)
		{
		// Electric and user-defined systems pick their own token strings. Every other system uses
		// the fluidic one.
		String token_string = circuit_designation_format.fluidic;

		switch (detail.designating_system)
			{
			case FTComponent.DesignatingSystem.Electric:
				token_string = circuit_designation_format.electric;
				break;

			case FTComponent.DesignatingSystem.UserDefined:
				token_string = circuit_designation_format.utility;
				break;
			}

		// Each inherited flag chooses the circuit default over the component's own ID.
		String circ_a_1 = detail.inherited_in ? designation_default : detail.in_id;
		String circ_a_2 = detail.inherited_circ ? level_default : detail.circ_id;
		String circ_a_3 = detail.inherited_loc ? name_default : detail.loc_id;

		// so that single components change, when circuit changes
		detail.in_id = circ_a_1;
		detail.circ_id = circ_a_2;
		detail.loc_id = circ_a_3;

		string level = detail.description;
		string kennung = detail.cm_id;

		// The description is passed in the level position of the format call.
		var desc = FTComponent.DetailedDesignation.FormatString(token_string, circ_a_1, circ_a_2, level, detail.inherited_object, detail.cm_pre, kennung
			, detail.cm_post, circ_a_3, null, circuit_name, suffix);

		return desc;
		}

		public bool _f2d92_(FTProject prj)
		{
		bool changed = false;

		// SetHighlighted runs before and ClearHighlighted after the recalculation, even when it fails.
		SetHighlighted(false);

			try
			{
				// Runs without a worker, so the recalculation cannot be cancelled. Its exceptions
				// are ignored, and changed keeps the value already set.
				_f2d7f_(Components, this, prj, out changed, null);
			}
			catch { ; }

			// functional information stuff
		ClearHighlighted();

		return changed;
		}

		public override String ToString()
		{
		// The text form of the circuit is _f2e24_.
		return _f2e24_;
	}

	public void _f2dae_()
	{
		// Forwards the call to every component in this circuit.
		foreach (var comp in Components)
			{
			comp._f2dae_();
			}
		}

	private bool IsNearlyEqual(double x, double y)
	{
		// Uses an absolute tolerance of 0.1. For example, 1.05 and 1.0 are equal, but 1.1 and 1.0
		// are not, because their difference in doubles is slightly above 0.1.
		return Math.Abs(x - y) < 0.1;
	}

} // end of class

} // namespace FTLib
