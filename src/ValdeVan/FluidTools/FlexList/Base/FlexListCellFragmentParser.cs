/*
 * A chain of regex parsers. When a parser's regex matches, the subclass turns the match into a
 * fragment. The text before and after the match is parsed again from Root, so every link gets a
 * chance at those remainders. Text that does not match is passed to Next. The chain is built with
 * SetNext, and then SetRoot is called on the first link to spread the root down the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using ValdeVan.Common;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal abstract class FlexListCellFragmentParser
	{
		#region Member variables

		protected FlexListCellFragmentParser Root;
		protected FlexListCellFragmentParser Next;

		#endregion

		#region Abstract methods

		protected abstract Regex GetRegex();

		protected abstract IFlexListCellFragment CreateFragmentForMatch(Match match);

		#endregion

		#region Public methods

		/// <summary>
		/// Returns next so calls can be chained, as in a.SetNext(b).SetNext(c).
		/// </summary>
		public FlexListCellFragmentParser SetNext(FlexListCellFragmentParser next)
		{
			Next = next;

			return next;
		}

		/// <summary>
		/// Follows Next recursively, so links added after this call get no root.
		/// </summary>
		public void SetRoot(FlexListCellFragmentParser root)
		{
			Root = root;

			if (Next != null)
			{
				Next.SetRoot(root);
			}
		}

		public virtual IFlexListCellFragment Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return FlexListCellFragmentFixedText.Empty;
			}

			var regex = GetRegex();
			if (regex == null)
			{
				return FlexListCellFragmentFixedText.Empty;
			}

			var match = regex.Match(text);
			if (match.Success)
			{
				var fragments = new List<IFlexListCellFragment>();

				// Without a root, the text around the match is not parsed and is lost.
				if ((match.Index > 0) && (Root != null))
				{
					var prev = text.Substring(0, match.Index);
					var prevFrag = Root.Parse(prev);
					// Children are flattened into this list, so nested lists do not pile up.
					foreach (var frag in prevFrag.SubFragments)
					{
						fragments.Add(frag);
					}
				}

				fragments.Add(CreateFragmentForMatch(match));

				if ((match.Index + match.Length < text.Length) && (Root != null))
				{
					var last = text.Substring(match.Index + match.Length);
					var lastFrag = Root.Parse(last);
					foreach (var frag in lastFrag.SubFragments)
					{
						fragments.Add(frag);
					}
				}

				if (fragments.Count == 0)
				{
					return FlexListCellFragmentFixedText.Empty;
				}
				else if (fragments.Count == 1)
				{
					return fragments[0];
				}
				else if (fragments.Count > 1)
				{
					return new FlexListCellFragmentList(fragments);
				}
			}
			else if (Next != null)
			{
				// If no link in the chain matches, the last link returns Empty.
				return Next.Parse(text);
			}

			return FlexListCellFragmentFixedText.Empty;
		}

		#endregion
	}
}
