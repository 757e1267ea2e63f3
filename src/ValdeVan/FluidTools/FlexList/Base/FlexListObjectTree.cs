/*
 * Wraps a tree whose nodes carry IFlexListObject arrays in two enumerables. The first yields the
 * direct children of the node it is given. The second walks the tree and, for each non-root leaf,
 * yields a new node holding the path of first objects from the top level down to that leaf. A null
 * tree yields nothing in both.
 */
using System.Collections;
using System.Collections.Generic;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.FlexList.Base
{
	#region Various enumerator classes

	#region AllNodesEnumerator

	/// <summary>
	/// This class just serves to have something that implements IEnumerable
	/// </summary>
	public class AllNodesEnumerator : IEnumerable<ISimpleTreeNode<IFlexListObject[]>>
	{
		private ISimpleTreeNode<IFlexListObject[]> m_FlexListObjectTree;

		public AllNodesEnumerator(ISimpleTreeNode<IFlexListObject[]> flexListObjectTree)
		{
			m_FlexListObjectTree = flexListObjectTree;
		}

		public IEnumerator<ISimpleTreeNode<IFlexListObject[]>> GetEnumerator()
		{
			if (m_FlexListObjectTree != null)
			{
				// Only the immediate children are yielded; grandchildren are not visited.
				foreach (ISimpleTreeNode<IFlexListObject[]> Node in m_FlexListObjectTree.Children)
				{
					yield return Node;
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			IEnumerator<ISimpleTreeNode<IFlexListObject[]>> enumerator = null;
			enumerator = GetEnumerator();
			return enumerator;
		}
	}
	#endregion
	
	#region LeafNodesEnumerator
	/// <summary>
	/// This class just serves to have something that implements IEnumerable.
	/// </summary>
	public class LeafNodesEnumerator : IEnumerable<ISimpleTreeNode<IFlexListObject[]>>
	{
		private ISimpleTreeNode<IFlexListObject[]> m_FlexListObjectTree;

		public LeafNodesEnumerator(ISimpleTreeNode<IFlexListObject[]> flexListObjectTree)
		{
			m_FlexListObjectTree = flexListObjectTree;
		}

		public IEnumerator<ISimpleTreeNode<IFlexListObject[]>> GetEnumerator()
		{
			if (m_FlexListObjectTree != null)
			{
				foreach (ISimpleTreeNode<IFlexListObject[]> tn in m_FlexListObjectTree)
				{
					// The root and inner nodes are skipped, so exactly one path is produced per
					// leaf.
					if (tn.IsRoot || !tn.IsLeaf)
						continue;

					List<IFlexListObject> Parents = new List<IFlexListObject>();
					ISimpleTreeNode<IFlexListObject[]> curNode = tn;
					// Climbs toward the root, inserting each node's first object at the front, so
					// for root → A → B the array becomes [A, B]; the root's own data is left out.
					do
					{
						Parents.Insert(0, curNode.Data[0]);
						curNode = curNode.Parent;
					} while (curNode != null && !curNode.IsRoot);
					// The yielded node is newly built and is not linked to the original tree.
					yield return new SimpleTreeNode<IFlexListObject[]>(Parents.ToArray());
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			IEnumerator<ISimpleTreeNode<IFlexListObject[]>> enumerator = null;
			enumerator = GetEnumerator();
			return enumerator;
		}
	}
	#endregion
	#endregion
}
