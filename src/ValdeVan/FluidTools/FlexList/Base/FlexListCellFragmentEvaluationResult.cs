/*
 * Collects the property values that fragments append during evaluation and turns them into output.
 * GetText concatenates the values and can translate them. CreateContentInfo merges runs of fixed
 * text before translating them. CreateTemplateInfoFrom swaps each property's display value inside
 * a content string for a numbered placeholder. A value counts as fixed text when it has no object
 * IDs. Failures are traced and turned into empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentEvaluationResult
	{
		#region Accessors

		/// <summary>
		/// Rebuilt on every access: it keeps only positive IDs, drops duplicates, and keeps the
		/// order in which each ID first appears.
		/// </summary>
		public List<long> ObjectIds
		{
			get
			{
				var result = new List<long>();

				if (PropertyValues != null)
				{
					foreach (var prop in PropertyValues)
					{
						if (prop.ObjectIds.Length == 0)
						{
							continue;
						}
						foreach (var idStr in prop.ObjectIds)
						{
							// Only fully qualified IDs can pass.
							var id = idStr;
							if (id <= 0)
							{
								continue;
							}

							if (!result.Contains(id))
							{
								result.Add(id);
							}
						}
					}
				}

				return result;
			}
		}

		public List<IPropertyValue> PropertyValues { get; set; }

		public bool IsEmpty
		{
			get
			{
				// Checked without a translator, against the trimmed concatenation.
				return string.IsNullOrEmpty(GetText());
			}
		}

		#endregion

		#region Constructors

		public FlexListCellFragmentEvaluationResult()
		{
			// Starts with a list, so Append works without a prior Clear.
			PropertyValues = new List<IPropertyValue>(1);
		}

		#endregion

		#region Public methods

		public string GetText()
		{
			return GetText(null);
		}

		/// <summary>
		/// With a translator, a value such as "a\r\nb" is translated one line at a time as "a" and
		/// "b" and then joined again. After the loop, the whole concatenated text is translated
		/// once more and trimmed.
		/// </summary>
		public string GetText(Common.IContentTranslator translator)
		{
			try
			{
				string text = string.Empty;
				if (PropertyValues != null)
				{
					foreach (var prop in PropertyValues)
					{
						if (translator != null)
						{
							var t = prop.GetValue();
							if ((t != null) && (t.Contains(Environment.NewLine)))
							{
								var lineTexts = t.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
								for (int i = 0; i < lineTexts.Length; i++)
								{
									lineTexts[i] = translator.Translate(lineTexts[i]);
								}
								t = string.Join(Environment.NewLine, lineTexts);
							}
							else
							{
								t = translator.Translate(t);
							}
							text += t;
						}
						else
						{
							text += prop.GetValue();
						}
					}
				}

				if (translator != null)
				{
					// This second pass runs on the already translated text, so each value goes
					// through the translator twice.
					text = translator.Translate(text);
				}

				return text.Trim();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentEvaluationResult.GetText: " + ex.Message);
			}

			return string.Empty;
		}

		public string CreateContentInfo()
		{
			return CreateContentInfo(null);
		}

		public string CreateContentInfo(Common.IContentTranslator translator)
		{
			try
			{
				if ((PropertyValues == null) || (PropertyValues.Count == 0))
				{
					return string.Empty;
				}

				// A single value goes straight to its own content info. No merging happens, and
				// the translator is handed to that value.
				if (PropertyValues.Count == 1)
				{
					return PropertyValues[0].CreateContentInfo(translator);
				}

				var parts = new List<ResultPart>();

				// From each part of this result, generate content info.
				foreach (var prop in PropertyValues)
				{
					// Values without object IDs are marked as fixed text.
					parts.Add(new ResultPart(prop.CreateContentInfo(translator), prop.ObjectIds.Length == 0));
				}

				// Now combine all consecutive fixed text result parts.
				for (int i=0; i<parts.Count; i++)
				{
					if (parts[i].IsFixedText)
					{
						// This is the start, now find the end.
						var last = i;
						for (int end = i+1; end<parts.Count; end++)
						{
							if (parts[end].IsFixedText)
							{
								last = end;
							}
							else
							{
								break;
							}
						}

						// Last part might now be the lastIndex in result parts. In that case, we want to combine anyway.
						if (last > i)
						{
							// We are not supposed to combine static text with property name like text. That might kill translation - do it backwards from the end.
							for (int xx=last; xx > i; xx--)
							{
								parts[xx-1].ContentPart += parts[xx].ContentPart;
								parts.RemoveAt(xx);
							}
						}

						// Finally translate, if ordered.
						if (translator != null)
						{
							// Only merged fixed runs are translated here; property parts were
							// already given the translator through their own CreateContentInfo.
							parts[i].ContentPart = translator.Translate(parts[i].ContentPart);
						}
					}
				}

				// Now build result.
				string totalInfo = string.Empty;
				foreach (var p in parts)
				{
					totalInfo += p.ContentPart;
				}
				return totalInfo;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentEvaluationResult.CreateContentInfo: " + ex.Message);
			}

			return string.Empty;
		}

		/// <summary>
		/// Placeholders use the value's position in PropertyValues, counting skipped fixed values.
		/// For example, at index 1, original "Name Smith" with display "Smith" becomes "Name
		/// |$1$|". Because only the first occurrence is replaced, identical values fill successive
		/// occurrences in order.
		/// </summary>
		public string CreateTemplateInfoFrom(string contentInfo)
		{
			if (string.IsNullOrEmpty(contentInfo))
			{
				return string.Empty;
			}
			if ((PropertyValues == null) || (PropertyValues.Count == 0))
			{
				return string.Empty;
			}

			// Initialize the outputpattern with some content, we want to output.
			try
			{
				string outputPattern = contentInfo;

				// For each result, update the pattern accordingly.
				for (int i = 0; i < PropertyValues.Count; i++)
				{
					// Skip empty results.
					if (PropertyValues[i].ObjectIds.Length == 0)
					{
						continue;
					}

					var original = PropertyValues[i].CreateContentInfo(null);
					var prepared = PropertyValues[i].GetDisplayValue();
					var newText = original.Replace(prepared, String.Format("|${0}$|", i));
					outputPattern = ReplaceFirst(outputPattern, original, newText);
				}

				return outputPattern;
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentEvaluationResult.CreateTemplateInfoFrom: " + ex.Message);
			}

			return string.Empty;
		}

		public void Append(IPropertyValue flexListPropertyValue)
		{
			if (flexListPropertyValue == null)
			{
				return;
			}

			try
			{
				PropertyValues.Add(flexListPropertyValue);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentEvaluationResult.Append(FlexListPropertyValue): " + ex.Message);
			}
		}

		/// <summary>
		/// Adds the other result's value instances themselves, in their order.
		/// </summary>
		public void Append(FlexListCellFragmentEvaluationResult other)
		{
			if (other == null)
			{
				return;
			}

			try
			{
				foreach (var prop in other.PropertyValues)
				{
					PropertyValues.Add(prop);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentEvaluationResult.Append(result): " + ex.Message);
			}
		}

		public void Clear()
		{
			try
			{
				// Resets to an empty list even when PropertyValues was set to null, so later
				// Append calls have a list.
				if (PropertyValues != null)
				{
					PropertyValues.Clear();
				}
				else
				{
					PropertyValues = new List<IPropertyValue>(1);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in FlexListCellFragmentEvaluationResult.Clear: " + ex.Message);
			}
		}

		#endregion

		#region Private methods

		private string ReplaceFirst(string original, string oldValue, string newValue)
		{
			// Returns the input unchanged when oldValue is absent.
			int pos = original.IndexOf(oldValue);
			if (pos < 0)
			{
				return original;
			}

			return original.Remove(pos, oldValue.Length).Insert(pos, newValue);
		}

		#endregion

		#region Overridden methods

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("{");
			if ((ObjectIds != null) && (ObjectIds.Count > 0))
			{
				sb.Append(String.Join(" ", Array.ConvertAll<long, String>(ObjectIds.ToArray(), item => item.ToString())));
			}
			sb.Append("}");

			// Produces, for example, "EvalResult: 'abc' {12 34}".
			return string.Format("EvalResult: '{0}' {1}", GetText() ?? "null", sb.ToString());
		}

		#endregion

		#region Helper classes

		/// <summary>
		/// Mutable, so the merge loop in CreateContentInfo can grow ContentPart in place.
		/// </summary>
		private class ResultPart
		{
			#region Accessors

			public string ContentPart { get; set; }
			public bool IsFixedText { get; set; }

			#endregion

			#region Constructors

			public ResultPart(string contentPart, bool isFixedText)
			{
				ContentPart = contentPart;
				IsFixedText = isFixedText;
			}

			#endregion

			#region Overridden methods

			public override string ToString()
			{
				return string.Format("'{0}' Fixed: {1}", ContentPart, IsFixedText);
			}

			#endregion
		}

		#endregion
	}
}
