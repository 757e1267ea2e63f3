using System;
using System.Collections.Generic;

namespace FTLib
{
    // FTCircuit members that FTCircuit.Warnings (CheckWarnings) and .CloneAndSelection (Clone) call and no piece holds
    // under any name (plain members built on what the model holds).
    public partial class FTCircuit
    {
        /// <summary>
        /// Links comp to the object with ID owner_id (Clone calls it when it rebinds a cloned
        /// label, supplement or attribute component to its cloned owner).
        /// </summary>
        public void SetOwnerId(FTComponent comp, long owner_id)
        {
            if (comp == null)
                return;
            comp.link.owner_id = owner_id;
            comp.link.is_linked = owner_id > 0;
        }

        /// <summary>
        /// Indexes the cloned components by their (possibly new) IDs in the list Clone returns, so
        /// lookups by ID (Contains, ComponentDic) find the clones.
        /// </summary>
        public void RegisterClonedComponents(ComponentList<FTComponent> clones)
        {
            if (clones == null)
                return;
            foreach (FTComponent clone in clones)
                clones.ComponentDic[clone.ID] = clone;
        }

        /// <summary>
        /// The components of this page that end a divided page connection (those with a link name).
        /// </summary>
        public FTComponent[] GetDividedPageConnections()
        {
            List<FTComponent> result = new List<FTComponent>();
            foreach (FTComponent comp in Components)
            {
                if (!string.IsNullOrEmpty(comp.link_name))
                    result.Add(comp);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Adds the IDs of the sub-projects this page knows. A page outside a project tree knows
        /// none (FTTreeNode collects them for a project).
        /// </summary>
        public void CollectSubProjectIds(HashSet<long> ids)
        {
        }
    }
}
