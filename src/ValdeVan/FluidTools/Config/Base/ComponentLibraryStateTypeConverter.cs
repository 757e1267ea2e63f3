/*
 * Converts between a single string and a list of component library states, each holding a file
 * name and a list of cluster names. ConvertFrom splits the string on the outer delimiter into one
 * part per library, then on the inner delimiter into the file name followed by its clusters.
 * ConvertTo reverses this, and the two methods must keep using the same pair of delimiters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ValdeVan.FluidTools.Config.Base
{
	public class ComponentLibraryStateTypeConverter : TypeConverter
	{
		/// <summary>
		/// Separates the file name from its clusters, and one cluster from the next, within one
		/// library part.
		/// </summary>
		static private char m_InnerDelimiter = ';';
		/// <summary>
		/// Separates one library part from the next.
		/// </summary>
		static private char m_OuterDelimiter = '|';

		/// <summary>
		/// string -> ComponentLibraryState
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// ComponentLibraryState -> string
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			var serializedState = value as string;
			if (serializedState == null)
				return base.ConvertFrom(context, culture, value);

			// Deserialization in the following formats is possible
			// Format (old): "fileName1|fileName2|fileName3"
			// Format (new): "fileName1;cluster1;cluster2|fileName2;cluster3|fileName3"
			// Format (delimiters): "outer delimiter: |" and "inner delimiter: ;"

			List<ComponentLibraryState> list = new List<ComponentLibraryState>();
			// Empty outer pieces are dropped, so "a||b" gives two states, not three.
			string[] stateParts = ValdeVan.Common.DelimitedString.Split(serializedState, m_OuterDelimiter, StringSplitOptions.RemoveEmptyEntries);

			foreach (string part in stateParts)
			{
				ComponentLibraryState state = new ComponentLibraryState();
				// Empty inner pieces are dropped too, so the trailing ";" that ConvertTo writes
				// after a file name with no clusters adds no empty cluster.
				string[] sParts = ValdeVan.Common.DelimitedString.Split(part, m_InnerDelimiter, StringSplitOptions.RemoveEmptyEntries);

				// A part consisting only of delimiters, such as ";", leaves sParts empty, and the
				// state then gets an empty file name.
				state.FileName = sParts.Length > 0 ? sParts[0] : string.Empty;

				// Every piece after the first becomes a cluster in its original order, so
				// "lib.xml;A;B" gives file name "lib.xml" with clusters "A" and "B".
				if (sParts.Length > 1)
				{
					for (int i = 1; i < sParts.Length; ++i)
					{
						state.m_RemoveCluster.Add(sParts[i]);
					}
				}

				list.Add(state);
			}
			return list;
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value,
		                                 Type destinationType)
		{
			var state = value as List<ComponentLibraryState>;
			if (destinationType != typeof(string) || state == null)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			var parts = new List<string>(state.Count);

			foreach (var libraryTransformationState in state)
			{
				var part = libraryTransformationState.FileName;

				// The inner delimiter is appended even when there are no clusters, so a state with
				// file name "lib.xml" and no clusters becomes "lib.xml;".
				part += m_InnerDelimiter;
				// Assumes m_RemoveCluster is not null; the default constructor always creates it,
				// but the copy constructor leaves it null when the source list is null.
				part += ValdeVan.Common.DelimitedString.Join(m_InnerDelimiter, libraryTransformationState.m_RemoveCluster.ToArray());

				parts.Add(part);
			}

			// A list holding "a.xml" with cluster "X" and "b.xml" with no clusters becomes
			// "a.xml;X|b.xml;".
			return ValdeVan.Common.DelimitedString.Join(m_OuterDelimiter, parts.ToArray());
		}
	}
}
