/*
 * Walks a circuit's connector graph to find the far-end connectors that a given connector reaches.
 * Components that count as clusters are passed through instead of being treated as end points.
 * FindConnectedConnectors and FindGalvanicConnections both recurse through a cluster's connected
 * connectors. For a terminal with a group name, they also recurse through the other components
 * listed under that name in the potentials map. Callers share two dictionaries across one walk:
 * one stores each start connector's result, and one marks clusters already entered.
 * OrderTriConnectors decides which branches of a three-connector cluster are tried and in what
 * order.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Returns the branches to follow out of a three-connector component entered at src_con.
		/// Connected connectors are sorted into four buckets by the value of _f39bc_(), and
		/// tricon_style names one bucket to check. If src_con is not in that bucket, only that
		/// bucket is returned; otherwise the other two buckets are returned in the style's order.
		/// For SNW entered through a connector in ss, the result is ns; entered through one in ns,
		/// it is ss followed by ws.
		/// </summary>
		private static List<FTConnector> OrderTriConnectors(FTComponent tri, FTConnector src_con, List<FTConnector> cons)
		{
			// A list that is null or not exactly three long is passed back untouched, so callers
			// need not check first.
			if (cons == null || cons.Count != 3)
				return cons;

			try
			{
				List<FTConnector> res = new List<FTConnector>(cons.Count);

				List<FTConnector> ws = new List<FTConnector>(1);
				List<FTConnector> es = new List<FTConnector>(1);
				List<FTConnector> ss = new List<FTConnector>(1);
				List<FTConnector> ns = new List<FTConnector>(1);

				// Unconnected connectors, and those whose _f39bc_() is not 2, 4, 6 or 8, fall into
				// no bucket and so never appear in the result of any listed style.
				foreach (FTConnector c in cons)
				{
					if (c.connection != null)
					{
						int na = c._f39bc_();
						if (na == 4)
							ws.Add(c);
						else if (na == 6)
							es.Add(c);
						else if (na == 8)
							ss.Add(c);
						else if (na == 2)
							ns.Add(c);
					}
				}

				switch (tri.GraphProps.tricon_style)
				{
					case FTComponent.ComponentGraphics.TriConStyle.SNW:
					{
						if (!ns.Contains(src_con))
							res.AddRange(ns);
						else
						{
							res.AddRange(ss);
							res.AddRange(ws);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.SNE:
					{
						if (!ns.Contains(src_con))
							res.AddRange(ns);
						else
						{
							res.AddRange(ss);
							res.AddRange(es);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.SWE:
					{
						if (!ns.Contains(src_con))
							res.AddRange(ns);
						else
						{
							res.AddRange(ws);
							res.AddRange(es);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.SEW:
					{
						if (!ns.Contains(src_con))
							res.AddRange(ns);
						else
						{
							res.AddRange(es);
							res.AddRange(ws);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.NSW:
					{
						if (!ss.Contains(src_con))
							res.AddRange(ss);
						else
						{
							res.AddRange(ns);
							res.AddRange(ws);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.NSE:
					{
						if (!ss.Contains(src_con))
							res.AddRange(ss);
						else
						{
							res.AddRange(ns);
							res.AddRange(es);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.NWE:
					{
						if (!ss.Contains(src_con))
							res.AddRange(ss);
						else
						{
							res.AddRange(ws);
							res.AddRange(es);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.NEW:
					{
						if (!ss.Contains(src_con))
							res.AddRange(ss);
						else
						{
							res.AddRange(es);
							res.AddRange(ws);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.WES:
					{
						if (!ws.Contains(src_con))
							res.AddRange(ws);
						else
						{
							res.AddRange(es);
							res.AddRange(ns);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.WEN:
					{
						if (!ws.Contains(src_con))
							res.AddRange(ws);
						else
						{
							res.AddRange(es);
							res.AddRange(ss);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.WSN:
					{
						if (!ws.Contains(src_con))
							res.AddRange(ws);
						else
						{
							res.AddRange(ns);
							res.AddRange(ss);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.WNS:
					{
						if (!ws.Contains(src_con))
							res.AddRange(ws);
						else
						{
							res.AddRange(ss);
							res.AddRange(ns);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.EWS:
					{
						if (!es.Contains(src_con))
							res.AddRange(es);
						else
						{
							res.AddRange(ws);
							res.AddRange(ns);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.EWN:
					{
						if (!es.Contains(src_con))
							res.AddRange(es);
						else
						{
							res.AddRange(ws);
							res.AddRange(ss);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.ESN:
					{
						if (!es.Contains(src_con))
							res.AddRange(es);
						else
						{
							res.AddRange(ns);
							res.AddRange(ss);
						}
						break;
					}
					case FTComponent.ComponentGraphics.TriConStyle.ENS:
					{
						if (!es.Contains(src_con))
							res.AddRange(es);
						else
						{
							res.AddRange(ss);
							res.AddRange(ns);
						}
						break;
					}
					// A style outside the listed cases keeps the given order, including any
					// unconnected connectors.
					default:
						return cons;
				}

				return res;
			}
			catch { }

			// Reached only when something above throws, for example on a null tri or GraphProps;
			// the caller then gets the original list.
			return cons;
		}

		/// <summary>
		/// Concatenates the component ID and each connector ID with no separators, so component 12
		/// with connectors 3 and 45 gives "12345". If cons is null the loop throws and the key is
		/// just the component ID.
		/// </summary>
		private static string BuildClusterKey(FTComponent comp, List<FTConnector> cons)
		{
			StringBuilder res = new StringBuilder(comp.ID.ToString());
			try
			{
				foreach (FTConnector c in cons)
					res.Append(c.ID.ToString());
			}
			catch { }
			return res.ToString();
		}

		public static List<FTConnector> FindConnectedConnectors(FTConnector con, Dictionary<long, List<FTConnector>> visited, Dictionary<string, bool> visited_clusters, Dictionary<string, List<FTComponent>> potentials, FTKB kb, bool search_through_bridges, bool search_through_galvanic_clusters, bool search_through_terminals, bool consider_tri_con_directions)
		{
			// A connector already explored returns an empty list rather than its stored result, so
			// it contributes nothing the second time it is reached.
			if (visited.ContainsKey(con.ID) || con.connection == null)
				return new List<FTConnector>();

			List<FTConnector> res = new List<FTConnector>();
			FTLine m = con.line;

			// A bridged line blocks the step unless search_through_bridges is set. The step still
			// goes ahead if either side of the connection has an acceptable line.
			bool own_line_ok = m != null && (search_through_bridges || con.line.bridge == null);
			bool other_line_ok = con.connection.line != null && (search_through_bridges || con.connection.line.bridge == null);
			if (con.connection != null
			    && con.connection.component != null && (own_line_ok || other_line_ok))
			{
				bool galvanic_cluster = false;

				// The far component is passed through when its ObjType is _e159_ and it is either
				// not a terminal or a terminal with a non-empty group name. Anything else is
				// reported as an end point.
				if (con.connection.component.ObjType == FTObject.ObjectType._e159_
				    && (!con.connection.component.is_terminal || !string.IsNullOrEmpty(con.connection.component.GetAttributeValue(FTConst.GroupName))))
					galvanic_cluster = true;

				if (galvanic_cluster)
				{
					FTComponent comp = con.connection.component;
					// The key reflects the component and its current connected connectors.
					string key = BuildClusterKey(comp, comp.GetConnectedConnectors());

					if (!visited_clusters.ContainsKey(key))
					{
						// Marking the cluster before recursing is what stops cycles, because
						// visited only gets this connector's entry after the recursion returns.
						visited_clusters.Add(key, true);

						List<FTConnector> links = comp.GetConnectedConnectors();

						bool triple = false;
						if (consider_tri_con_directions && comp._f3011_)
						{
							triple = true;
							links = OrderTriConnectors(comp, con.connection, links);
						}

						foreach (FTConnector c in links)
						{
							// The connector the walk came in through is skipped, so the walk does
							// not turn straight back.
							if (!ReferenceEquals(c, con.connection))
							{
								List<FTConnector> cons = FindConnectedConnectors(c, visited, visited_clusters, potentials, kb,
								                                                 search_through_bridges, search_through_galvanic_clusters, search_through_terminals, consider_tri_con_directions);
								if (cons.Count > 0)
								{
									res.AddRange(cons);
									// For a three-connector cluster, the first branch that yields
									// anything ends the loop. The order from OrderTriConnectors
									// therefore decides which branch is followed.
									if (triple)
										break;
								}
							}
						}

						// iterate for the group members
						if (con.connection.component.is_terminal && potentials != null)
						{
							// Any exception in the group search is swallowed, and the endpoints
							// collected before it are kept.
							try
							{
								string gname = con.connection.component.GetAttributeValue(FTConst.GroupName);
								if (!string.IsNullOrEmpty(gname) && potentials.ContainsKey(gname))
								{
									List<FTComponent> gpotential = potentials[gname];
									foreach (FTComponent t in gpotential)
									{
										// Group members other than this terminal and the component
										// the walk started from are searched through every
										// non-internal connector.
										if (t.ID != con.connection.component.ID
										    && t.ID != con.component.ID)
										{
											foreach (FTConnector tc in t.GetAllConnectors())
											{
												if (!tc.is_internal)
												{
													List<FTConnector> resTc = FindConnectedConnectors(tc, visited, visited_clusters, potentials, kb,
													                                                  search_through_bridges, search_through_galvanic_clusters, search_through_terminals, consider_tri_con_directions);
													if (resTc.Count > 0)
													{
														// Endpoints already in res are stripped from the new
														// list before it is appended, so they are not added
														// again.
														foreach (FTConnector resTci in res)
														{
															if (resTc.Contains(resTci))
																resTc.Remove(resTci);
														}
														res.AddRange(resTc);
														// This break only leaves the connector loop of the
														// current group member; the remaining group members
														// are still searched.
														if (triple && resTc.Count > 0)
															break;
													}
												}
											}
										}
									}
								}
							}
							catch { }
						}
					}
				}
				else
					res.Add(con.connection);
			}

			// The result is stored under the start connector whether it is empty or not. Any later
			// call for that connector then stops at the guard at the top.
			if (!visited.ContainsKey(con.ID))
				visited.Add(con.ID, res);
			return res;
		}

		/// <summary>
		/// Performs the same walk as FindConnectedConnectors, with three differences. Lines are
		/// never filtered for bridges, clusters are remembered by component ID alone, and
		/// three-connector ordering applies whenever the component's _f3011_ is set.
		/// </summary>
		public static List<FTConnector> FindGalvanicConnections(FTConnector con, Dictionary<long, List<FTConnector>> visited, Dictionary<long, bool> visited_clusters, Dictionary<string, List<FTComponent>> potentials)
		{
			if (visited.ContainsKey(con.ID) || con.connection == null)
				return new List<FTConnector>();

			List<FTConnector> res = new List<FTConnector>();
			FTLine m = con.line;

			bool own_line_ok = m != null;
			bool other_line_ok = con.connection.line != null;
			if (con.connection != null
			    && con.connection.component != null && (own_line_ok || other_line_ok))
			{
				bool galvanic_cluster = false;

				if (con.connection.component.ObjType == FTObject.ObjectType._e159_
				    && (!con.connection.component.is_terminal || !string.IsNullOrEmpty(con.connection.component.GetAttributeValue(FTConst.GroupName))))
					galvanic_cluster = true;

				if (galvanic_cluster)
				{
					FTComponent comp = con.connection.component;

					// Because the key is the component ID only, a cluster is entered at most once
					// per walk, whatever its connectors are.
					if (!visited_clusters.ContainsKey(comp.ID))
					{
						visited_clusters.Add(comp.ID, true);

						List<FTConnector> links = comp.GetConnectedConnectors();

						bool triple = false;
						if (comp._f3011_)
						{
							triple = true;
							// The incoming connector con.connection decides which bucket
							// OrderTriConnectors treats as the entry side.
							links = OrderTriConnectors(comp, con.connection, links);
						}

						foreach (FTConnector c in links)
						{
							if (!ReferenceEquals(c, con.connection))
							{
								List<FTConnector> cons = FindGalvanicConnections(c, visited, visited_clusters, potentials);
								if (cons.Count > 0)
								{
									res.AddRange(cons);
									if (triple)
										break;
								}
							}
						}

						// iterate for the group members
						if (con.connection.component.is_terminal && potentials != null)
						{
							try
							{
								string gname = con.connection.component.GetAttributeValue(FTConst.GroupName);
								// A terminal whose group name is missing from potentials skips
								// this part and keeps only what its own links produced.
								if (!string.IsNullOrEmpty(gname) && potentials.ContainsKey(gname))
								{
									List<FTComponent> gpotential = potentials[gname];
									foreach (FTComponent t in gpotential)
									{
										if (t.ID != con.connection.component.ID
										    && t.ID != con.component.ID)
										{
											foreach (FTConnector tc in t.GetAllConnectors())
											{
												if (!tc.is_internal)
												{
													// Recursing into group members shares the same
													// visited and visited_clusters, so a member reached
													// earlier through another path adds nothing here.
													List<FTConnector> resTc = FindGalvanicConnections(tc, visited, visited_clusters, potentials);
													if (resTc.Count > 0)
													{
														foreach (FTConnector resTci in res)
														{
															if (resTc.Contains(resTci))
																resTc.Remove(resTci);
														}
														res.AddRange(resTc);
														if (triple && resTc.Count > 0)
															break;
													}
												}
											}
										}
									}
								}
							}
							catch { }
						}
					}
				}
				else
					res.Add(con.connection);
			}

			// The result is stored here as in FindConnectedConnectors, so a repeat call for this
			// connector returns an empty list.
			if (!visited.ContainsKey(con.ID))
				visited.Add(con.ID, res);
			return res;
		}

		private bool AreConnected(FTComponent c1, FTComponent c2)
		{
			bool res = false;
			return res;
		}
	}
}
