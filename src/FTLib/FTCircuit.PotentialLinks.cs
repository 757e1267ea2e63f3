/*
 * Follows chains of circuit terminals joined by a shared potential name, updating the caller's
 * connector and component through the ref parameters. Each pass jumps from a terminal to its one
 * partner with the same name, then on to whatever that partner is wired to. The walk stops at a
 * non-terminal or at a component it has already visited.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Collections.Concurrent;
using ValdeVan.FluidTools;

namespace FTLib
{
    public partial class FTCircuit
    {
        private static void FollowPotentialLinks(Dictionary<string, List<FTComponent>> all_potentials, ref FTConnector con, ref FTComponent comp)
        {
            try
            {
                // IDs already visited; a revisit ends the loop, so cyclic links cannot spin
                // forever.
                Dictionary<long, FTComponent> proc_comp = new Dictionary<long, FTComponent>();

                while (comp.is_circuit_terminal && !proc_comp.ContainsKey(comp.ID))
                {
                    proc_comp.Add(comp.ID, comp);

                    string potential_name = comp.GetAttributeComment(FTConst.PotentialTarget);
                    if (!string.IsNullOrEmpty(potential_name))
                    {
                        // Only a name shared by exactly two components is followed; otherwise comp
                        // is unchanged and the next loop test fails on its recorded ID.
                        if (all_potentials.ContainsKey(potential_name) && all_potentials[potential_name].Count == 2)
                        {
                            if (all_potentials[potential_name][0] == comp && all_potentials[potential_name][1] != comp)
                            {
                                comp = all_potentials[potential_name][1];
                            }
                            else if (all_potentials[potential_name][1] == comp && all_potentials[potential_name][0] != comp)
                            {
                                comp = all_potentials[potential_name][0];
                            }
                            else
                            {
                                break;
                            }

                            // The first connected connector wins; if none is connected, comp stays
                            // the partner terminal.
                            foreach (FTConnector cn in comp.GetAllConnectors())
                            {
                                if (cn.connection != null)
                                {
                                    con = cn.connection;
                                    comp = con.component;
                                    // When this flag is set, the walk continues from the group
                                    // root instead.
                                    if (comp._f38b5_)
                                        comp = comp.GetGroupRoot();

                                    break;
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
