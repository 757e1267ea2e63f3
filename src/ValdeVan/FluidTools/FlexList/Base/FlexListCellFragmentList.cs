/*
 * A composite fragment that evaluates its children in order into one shared result, so their
 * property values concatenate. The constructor copies the given sequence and turns null into an
 * empty list. SubFragments exposes the children, so the parser can splice them into its own list
 * instead of nesting lists.
 */
using System;
using System.Collections.Generic;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentList : IFlexListCellFragment
	{
		#region Member variables

		protected List<IFlexListCellFragment> m_Fragments;

		#endregion

		#region Constructors

		public FlexListCellFragmentList(IEnumerable<IFlexListCellFragment> fragments)
		{
			if (fragments != null)
			{
				m_Fragments = new List<IFlexListCellFragment>(fragments);
			}
			else
			{
				m_Fragments = new List<IFlexListCellFragment>();
			}
		}

		#endregion

		#region Public methods

		public virtual void Evaluate(FlexListCellFragmentEvaluationParameters param, ref FlexListCellFragmentEvaluationResult result)
		{
			try
			{
				if ((m_Fragments != null) && (m_Fragments.Count > 0))
				{
					foreach (var fragment in m_Fragments)
					{
						// Every child appends to the same result passed by ref.
						fragment.Evaluate(param, ref result);
					}
				}
			}
			catch (Exception ex)
			{
				// An exception stops the remaining children, but values appended before it stay in
				// the result.
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentList.Evaluate: " + ex.Message);
			}
		}

		public virtual IEnumerable<IFlexListCellFragment> SubFragments
		{
			get
			{
				if ((m_Fragments != null) && (m_Fragments.Count > 0))
				{
					foreach (var fragment in m_Fragments)
					{
						yield return fragment;
					}
				}
			}
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Produces, for example, "FragmentList{FixedText'a';FixedText'b'}".
		/// </summary>
		public override string ToString()
		{
			string result = GetDebugName();
			result += "{";
			bool first = true;
			foreach (var f in m_Fragments)
			{
				if (!first)
				{
					result += ";";
				}
				result += f.ToString();
				first = false;
			}
			result += "}";
			return result;
		}

		protected virtual string GetDebugName()
		{
			// Overridden by subclasses, for example "Combine".
			return "FragmentList";
		}

		#endregion
	}
}
