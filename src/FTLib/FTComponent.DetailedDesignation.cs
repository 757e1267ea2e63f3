/*
 * Pastes tab-separated clipboard rows into an attribute grid, and turns designations into text and
 * back using bracketed templates such as "[=%IN%][-%CM%]". DetailedDesignation.FormatDesignation
 * picks a template by designating system, settles which inherited parts to show, and hands off to
 * FormatString. FormatString fills or drops each placeholder bracket, using FormatSegment to walk
 * the inherited_object chain. Parse runs the other way: it escapes a circuit's template into a
 * regex through FormatString and splits typed text into parts on a clone. The remaining classes
 * hold data and make copies that duplicate their nested endpoints, terminals and wires.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;
using System.Drawing.Design;
using System.Linq;

#endregion
using FTLib;

namespace FTLib {
#region class FTComponent
public partial class FTComponent : FTObject, IEnumerable {
#region class ComponentAttribute
	public partial class ComponentAttribute {
		/// <summary>
		/// Prefers the clipboard's _f3887_ data and falls back to plain text. Each non-empty line
		/// is a record whose first field is a key; a matching row is updated in place, and
		/// otherwise a new row is appended. Every exception is swallowed, so a failure partway
		/// leaves earlier rows already changed.
		/// </summary>
		public static void PasteFromClipboard(DataGridView dgv) {
			try {
				String		sText = "";
				if (Clipboard.ContainsData (ComponentAttribute._f3887_))
					sText = (String) Clipboard.GetData (ComponentAttribute._f3887_);
				if (String.IsNullOrEmpty (sText) && Clipboard.ContainsText ())
					sText = Clipboard.GetText ();
				if (!String.IsNullOrEmpty (sText)) {
					// With a three-column grid the third pasted field is skipped and the
					// description still comes from the fourth. For example, "Len\t5\tTrue\tlength"
					// sets Value to 5 and Description to "length".
					Boolean	b3Cols = dgv.ColumnCount < 4;	// Name, Value and Description, no Public column
					if (sText.Length > 0) {
						String[]	sRows = sText.Split(new String[]{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
						foreach (String sRow in sRows) {
							// Leading tabs are trimmed so that the name lands at index 0. Lines
							// with only one field are ignored.
							String[]	sCols = sRow.TrimStart('\t').Split(new Char[] { '\t' });
							if (sCols.Length > 1) {
								Boolean	bExists = false;
								foreach (DataGridViewRow dgvr in dgv.Rows) {
									if (dgvr.Cells[0].Value is String) {
										String	sCurName = dgvr.Cells[0].Value.ToString ();
										// For a row tagged with a ComponentAttribute, the key is
										// its id when one is set, otherwise its name, and never
										// the displayed cell text.
										if (dgvr.Tag != null && dgvr.Tag is ComponentAttribute) {
											ComponentAttribute ca = (ComponentAttribute) dgvr.Tag;
											if (!String.IsNullOrEmpty(ca.id))
												sCurName = ca.id;
											else sCurName = ca.name;
										}
										if (sCols [0] == sCurName) {
											bExists = true;
											dgvr.Cells[1].Value = sCols[1];
											if (sCols.Length > 2) {
												if (b3Cols) {
													if (sCols.Length > 3)
														dgvr.Cells[2].Value = sCols[3];
												} else {
													// Only "true" or "false", in any letter case,
													// changes the checkbox; any other text leaves it as
													// it was.
													if (sCols[2].ToLower() == "true")
														dgvr.Cells[2].Value = true;
													else if (sCols[2].ToLower() == "false")
														dgvr.Cells[2].Value = false;
													if (sCols.Length > 3)
														dgvr.Cells[3].Value = sCols[3];
												}
											}
											// Only the first row with the same key is updated.
											break;
										}
									}
								}
								if (!bExists) {
									DataGridViewRow	row = new DataGridViewRow ();
									// The cell Tags keep the pasted name and value alongside the
									// displayed values.
									row.Tag = new ComponentAttribute (sCols[0], "", "");
									if (b3Cols) {
										row.Cells.AddRange(new DataGridViewCell[]{new DataGridViewTextBoxCell(), new DataGridViewTextBoxCell(), new DataGridViewTextBoxCell()});
										row.Cells[0].Tag = sCols[0];
										row.Cells[0].Value = sCols[0];
										row.Cells[1].Tag = sCols[1];
										row.Cells[1].Value = sCols[1];
										if (sCols.Length > 3)
											row.Cells[2].Value = sCols[3];
									} else {
										row.Cells.AddRange(new DataGridViewCell[]{new DataGridViewTextBoxCell(), new DataGridViewTextBoxCell(), new DataGridViewCheckBoxCell(), new DataGridViewTextBoxCell()});
										row.Cells[0].Tag = sCols[0];
										row.Cells[0].Value = sCols[0];
										row.Cells[1].Tag = sCols[1];
										row.Cells[1].Value = sCols[1];
										if (sCols.Length > 2) {
											// For a new row the flag is set only by the exact text
											// "True"; otherwise the checkbox cell stays unset.
											if (sCols [2] == "True")
												row.Cells[2].Value = true;
											if (sCols.Length > 3)
												row.Cells[3].Value = sCols[3];
										}
									}
									dgv.Rows.Add(row);
								}
							}
						}
					}
				}
			} catch { }
		}
	} // class ComponentAttribute
#endregion
#region class DetailedDesignation
	/// <summary>
	/// Stores the designation parts IN, CT, CM and LC, flags telling whether each is inherited, and
	/// a link to the object it inherits from, which FormatSegment follows.
	/// </summary>
	public class DetailedDesignation {
		public string designation;
		public long designation_id;
		public string display_text;
		public string in_id = null;
		public string circ_id = null;
		public DetailedDesignation inherited_object = null;
		public string description = null;
		/// <summary>
		/// "\0" marks "no own delimiter": FormatSegment then uses the text around the placeholder
		/// inside the template brackets, and FormatString strips any "\0" that is left over.
		/// </summary>
		public string cm_pre = "\0";
		public string cm_id = null;
		public string cm_post = "\0";
		public string loc_id = null;
		/// <summary>
		/// When a flag is true, FormatDesignation keeps the caller's value for that part instead of
		/// this object's id, and Parse compares typed text with the circuit default for that part.
		/// </summary>
		public bool inherited_in = true;
		public bool inherited_loc = true;
		public bool inherited_circ = false;

		public DesignatingSystem designating_system = DesignatingSystem.Standard;

		public bool blueprint_object = false;
		// Read and written as "suppress-inherited" (written only when false); FormatDesignation takes it as isShowingInherited.
		public bool _f319f_ = true;
		// Read and written as "parent-object" (written when not empty).
		public string _f1ca4_ = null;
		public bool show_blueprint_object = true;
		// The designation is built from its parts (FormatDesignation) unless the designating system is None, the free input (FTComponent.OptimizeAndTransform).
		public bool AutoDesignation { get { return designating_system != DesignatingSystem.None; } }
		// Page prefix of the circuit a blueprint object was made in (FTCircuit.LinksAndDesignations sets it from the circuit's circuit_number);
		// an explicit one overrides the source circuit's prefix when the designation is formatted (FTComponent.DomainQueries).
		public string _f54c_ = null;

		/// <summary>
		/// A shallow copy, so the clone shares inherited_object with the original.
		/// </summary>
		public DetailedDesignation Clone () {
			return (DetailedDesignation)this.MemberwiseClone ();
		}

		/// <summary>
		/// The src_* references are in-out: a part that is not inherited overwrites the caller's
		/// value. When isShowingInherited is set, a part equal to its displayed inherited value is
		/// set to null, which removes its bracket. The template is the electric one for Electric,
		/// the fluidic one for Standard, and the utility one for every other system.
		/// </summary>
		public string FormatDesignation(DesignationFormat formatStrings, bool isShowingInherited, ref string src_inherited_in_id, ref string src_inherited_circ_id, ref string src_inherited_loc_id,
										  string disp_inherited_in_id, string disp_inherited_circ_id, string disp_inherited_loc_id, string pn, string ref_loc) {
			// Tabs are removed from the description
			string	tmp_description = this.description;
			if (!String.IsNullOrEmpty (tmp_description))
				tmp_description = tmp_description.Replace ("\t", "");
			if (!this.inherited_in)
				src_inherited_in_id = this.in_id;
			if (!this.inherited_circ)
				src_inherited_circ_id = this.circ_id;
			if (!this.inherited_loc)
				src_inherited_loc_id = this.loc_id;
			// Formatting
			String		format;
			if (designating_system == DesignatingSystem.Electric)
				format = formatStrings.electric;
			else if (designating_system == DesignatingSystem.Standard)
				format = formatStrings.fluidic;
			else
				format = formatStrings.utility;
			// Values equal to the displayed inherited ones are not shown
			if (isShowingInherited) {
				// For example, src "=A1" and disp "=A1" become null, so "[=%IN%]" disappears, and
				// the caller's variable is null afterwards.
				if (src_inherited_in_id == disp_inherited_in_id)
					src_inherited_in_id = null;
				if (src_inherited_circ_id == disp_inherited_circ_id)
					src_inherited_circ_id = null;
				if (src_inherited_loc_id == disp_inherited_loc_id)
					src_inherited_loc_id = null;
			}
			return FormatString (format, src_inherited_in_id, src_inherited_circ_id, tmp_description, this.inherited_object, this.cm_pre, this.cm_id, this.cm_post, src_inherited_loc_id, null, pn, ref_loc);
		}

		/// <summary>
		/// Form without a reference location (FTCircuit.LayersAndLineDesignations renumbering): CL and RW stay empty, so their brackets are removed.
		/// </summary>
		public static String FormatString(String format, string in_id, string circ_id, string description, DetailedDesignation parent_did,
													 string cm_pre, string cm_id, string cm_post, string loc_id, string cn_id, string pn) {
			// Passing a null ref_loc leaves CL and RW empty.
			return FormatString (format, in_id, circ_id, description, parent_did, cm_pre, cm_id, cm_post, loc_id, cn_id, pn, null);
		}

		/// <summary>
		/// Placeholders are handled in the order IN, CT, CM, LC, PN, CL, RW, CN. Each bracket pair
		/// containing a placeholder is either replaced with its text or removed whole. When the
		/// template has no %CM%, or an exception occurs, the result is cm_id, or "&lt;?&gt;" if
		/// cm_id is empty.
		/// </summary>
		public static String FormatString(String format, string in_id, string circ_id, string description, DetailedDesignation parent_did,
													 string cm_pre, string cm_id, string cm_post, string loc_id, string cn_id, string pn,
													 string ref_loc) {
			try {
				bool is_substitution = true;
				string cl = null, rw = null;
				// ref_loc "C\t4" gives CL "C" and RW "4"; any other number of tab-separated fields
				// leaves both null.
				if (ref_loc != null) {
					string [] arr = ref_loc.Split ('\t');
					if (arr.Length == 2) {
						cl = arr [0];
						rw = arr [1];
					}
				}
				// A template without %CM% gets no substitution at all.
				if ((format != null) && (format.Length > 0) && (format.Contains ("%CM%"))) {

					// if there is no IN value, remove all brackets that contain %IN%
					if (String.IsNullOrEmpty (in_id)) {
						// The pattern matches one unnested bracket pair containing the
						// placeholder, so "[=%IN%]" is removed together with its delimiter.
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%IN%[^\[\]]*?\]", "");
					} else {
						// Part number 1 makes FormatSegment prepend the IN values of ancestors.
						format = FormatSegment (format, @"\[(?<pre>[^\[\]]*?)%IN%(?<post>[^\[\]]*?)\]", parent_did, in_id, 1, "\0", "\0", null, true);
					}

					// if there is no CT value, remove all brackets that contain %CT%
					if (String.IsNullOrEmpty (circ_id)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%CT%[^\[\]]*?\]", "");
					} else {
						format = FormatSegment (format, @"\[(?<pre>[^\[\]]*?)%CT%(?<post>[^\[\]]*?)\]", parent_did, circ_id, 3, "\0", "\0", null, true);
					}

					// if there is no CM value, remove all brackets that contain %CM%
					if (String.IsNullOrEmpty (cm_id)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%CM%[^\[\]]*?\]", "");
					} else {
						// if %PN% directly precedes %CM%, it is substituted together with it
						if (!String.IsNullOrEmpty (pn) && format.Contains ("%PN%") && format.IndexOf ("%PN%") < format.IndexOf ("%CM%") && Regex.IsMatch (format, @"\[[^\[\]]*?%PN%[^\[\]]*?\]\[[^\[\]]*?%CM%[^\[\]]*?\]")) {
							format = FormatSegment (format, @"\[(?<ppre>[^\[\]]*?)%PN%(?<ppost>[^\[\]]*?)\]\[(?<pre>[^\[\]]*?)%CM%(?<post>[^\[\]]*?)\]", parent_did, cm_id, 0, cm_pre, cm_post, pn, is_substitution);
						} else {
							format = FormatSegment (format, @"\[(?<pre>[^\[\]]*?)%CM%(?<post>[^\[\]]*?)\]", parent_did, cm_id, 0, cm_pre, cm_post, null, true);
						}
					}

					// if there is no LC value, remove all brackets that contain %LC%
					if (String.IsNullOrEmpty (loc_id)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%LC%[^\[\]]*?\]", "");
					} else {
						format = FormatSegment (format, @"\[(?<pre>[^\[\]]*?)%LC%(?<post>[^\[\]]*?)\]", parent_did, loc_id, 2, "\0", "\0", null, true);
					}

					// Evaluate PN
					if (String.IsNullOrEmpty (pn)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%PN%[^\[\]]*?\]", "");
					} else {
						// Unlike the chained parts, PN, CL, RW and CN are inserted once with the
						// bracket's own surrounding text.
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[(?<pre>[^\[\]]*?)%PN%(?<post>[^\[\]]*?)\]", "${pre}" + pn + "${post}");
					}

					// Evaluate CL
					if (String.IsNullOrEmpty (cl)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%CL%[^\[\]]*?\]", "");
					} else {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[(?<pre>[^\[\]]*?)%CL%(?<post>[^\[\]]*?)\]", "${pre}" + cl + "${post}");
					}

					// Evaluate RW
					if (String.IsNullOrEmpty (rw)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%RW%[^\[\]]*?\]", "");
					} else {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[(?<pre>[^\[\]]*?)%RW%(?<post>[^\[\]]*?)\]", "${pre}" + rw + "${post}");
					}

					// Evaluate CN
					if (String.IsNullOrEmpty (cn_id)) {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[[^\[\]]*?%CN%[^\[\]]*?\]", "");
					} else {
						format = System.Text.RegularExpressions.Regex.Replace (format, @"\[(?<pre>[^\[\]]*?)%CN%(?<post>[^\[\]]*?)\]", "${pre}" + cn_id + "${post}");
					}
					if (!string.IsNullOrEmpty (format)) {
						// Removes tabs and any "\0" delimiter markers that were left in place.
						format = format.Replace ("\t", "").Replace ("\0", "");
					}
					return format;
				}
			} catch {
			}
			return cm_id == null || cm_id.Length < 1 ? "<?>" : cm_id;
		}

		// part: 0 = CM, 1 = IN, 2 = LC, 3 = CT
		private static String FormatSegment ( String format, String pattern, DetailedDesignation parent_did, string value, int part,
														string cm_pre = "\0", string cm_post = "\0", string pn = null, bool is_substitution = true) {
			try {
				try {
					HashSet<DetailedDesignation> dids = new HashSet<DetailedDesignation> ();
					var match = System.Text.RegularExpressions.Regex.Match (format, pattern);
					// A group name that the pattern lacks yields an empty string, so PN text is
					// empty for single-bracket patterns.
					string pre = match.Groups ["pre"]?.ToString() ?? "", post = match.Groups ["post"]?.ToString() ?? "", ppre = match.Groups ["ppre"]?.ToString() ?? "", ppost = match.Groups ["ppost"]?.ToString() ?? "";
					String s = "";
					string current = value;
					string current_pn = pn;
					string last_pn = null;
					if (parent_did != null)
						last_pn = parent_did.designation;
					// The loop stops when an ancestor's value for the part is null, when the chain
					// ends, or when the next ancestor has already been visited, which guards
					// against cycles.
					while (current != null) {
						string cur_pre = cm_pre == "\0" ? pre : cm_pre;
						string cur_post = cm_post == "\0" ? post : cm_post;
						string c = cur_pre + current + cur_post;
						if (!string.IsNullOrEmpty (current_pn)) {
							// PN is written only when it differs from the designation of the level
							// above, so an unchanged PN is not repeated. When is_substitution is
							// false, PN is written every time.
							if (!is_substitution || current_pn != last_pn) {
								c = ppre + current_pn + ppost + c;
								last_pn = current_pn;
							} else {
								if (string.IsNullOrEmpty (cur_pre) && !string.IsNullOrEmpty (ppre))
									c = ppre + c;
							}
						}
						// CM levels are always prepended, even when their text repeats.
						if (part == 0 || c != s)
							s = c + s;

						if (parent_did != null) {
							dids.Add(parent_did);
							switch (part) {
							// For CM, each step also takes the ancestor's own delimiters and, when
							// a PN was given, its designation as the next PN.
							case 0:
								current = parent_did.cm_id;
								cm_pre = parent_did.cm_pre;
								cm_post = parent_did.cm_post;
								if (pn != null)
									current_pn = parent_did.designation;
								break;
							case 1:
								current = parent_did.in_id;
								break;
							case 2:
								current = parent_did.loc_id;
								break;
							case 3:
								current = parent_did.circ_id;
								break;
							}
							parent_did = parent_did.inherited_object;
							if (parent_did != null)
								last_pn = parent_did.designation;
							else
								last_pn = null;
							if (dids.Contains (parent_did))
								break;
						} else {
							break;
						}
					}
					// Every match of the pattern in the template receives the same built text.
					return System.Text.RegularExpressions.Regex.Replace (format, pattern, s);
				} catch {}
				// If building the text fails, the bare value is substituted; if that also fails,
				// the bare value is returned in place of the template.
				return System.Text.RegularExpressions.Regex.Replace (format, pattern, value);
			} catch {}
			return value;
		}

		/// <summary>
		/// Takes every part, the description and the parent from d, and leaves CN empty.
		/// </summary>
		public static string FormatString ( String format, DetailedDesignation d, string pn, string ref_loc ) {
			return FormatString (format, d.in_id, d.circ_id, d.description, d.inherited_object, d.cm_pre, d.cm_id, d.cm_post, d.loc_id, null, pn, ref_loc);
		}

		/// <summary>
		/// Works on a clone of ori_dsg and returns null when the template lacks %CM%, when an
		/// exception occurs, or when the text does not match and set_to_default is false.
		/// </summary>
		public static DetailedDesignation Parse (String new_value, FTProject prj, FTCircuit circ,
												 DetailedDesignation ori_dsg, bool set_to_default) {
			try {
				// get default format
				String default_format_string = circ._f2e49_ (prj, ori_dsg.designating_system);
				if (default_format_string != null && default_format_string.Contains ("%CM%")) {
					DetailedDesignation new_dsg = ori_dsg.Clone ();
					try {
						// The template is split at "]", and only segments whose delimiters both
						// occur in new_value are kept. For "[=%IN%][-%CM%]" and "-K1", the IN
						// segment is dropped because "=" is absent, leaving "[-%CM%]".
						String[] delims = default_format_string.Split ("]".ToCharArray (), StringSplitOptions.RemoveEmptyEntries);
						if (delims.Length > 0) {
							StringBuilder sb = new StringBuilder ();
							foreach (var _dp_text in delims) {
								var match = System.Text.RegularExpressions.Regex.Match (System.Text.RegularExpressions.Regex.Escape(_dp_text.TrimStart('[')), "^(?<del1>.*?)%..%(?<del2>.*?)$");
								var delimiter1 = System.Text.RegularExpressions.Regex.Unescape (match.Groups ["del1"].Value);
								var delimiter2 = System.Text.RegularExpressions.Regex.Unescape (match.Groups ["del2"].Value);
								if (new_value.Contains (System.Text.RegularExpressions.Regex.Unescape (delimiter1)) && new_value.Contains (System.Text.RegularExpressions.Regex.Unescape (delimiter2)))				// Select the text within delimiters
									sb.Append (_dp_text+"]");				// add text removed by split back
							}
							default_format_string = sb.ToString ();
						}
					} catch { }
					// Convert the format string to a regexp.
					default_format_string = FormatString (Regex.Escape (default_format_string).Replace ("\\[", "[").Replace ("\\]", "]"), "(?<in>.*?)", "(?<ct>.*?)", null, null, "\0", "(?<cm>.*?)", "\0", "(?<lc>.*?)", null, circ.circuit_number, null);
					// Where two groups touch with nothing between them, CT is limited to digits so
					// that a boundary can be found.
					if (default_format_string.Contains (")(")) {
						default_format_string = default_format_string.Replace ("(?<ct>.*?)", "(?<ct>\\d*?)");
					}
					// Remove the leading delimiter if the new value does not contain it.
					Match match3 = System.Text.RegularExpressions.Regex.Match (default_format_string, @"^(?<del>[^\(].*?)\(.*?\)");
					if (match3.Length > 0) {
						var existing_delimiter = match3.Groups ["del"].Value;
						if (!new_value.Contains (System.Text.RegularExpressions.Regex.Unescape (existing_delimiter))) {
							default_format_string = System.Text.RegularExpressions.Regex.Replace (default_format_string, @"^" + Regex.Escape (existing_delimiter), "");
						}
					}
					// Remove the delimiter before the CM group if the new value does not contain it.
					Match match4 = System.Text.RegularExpressions.Regex.Match (default_format_string, @"^.*?\)(?<del>.+?)\(.*?cm.*?\)");
					if (match4.Length > 0) {
						var prefix_delimiter = match4.Groups ["del"].Value;
						if (!new_value.Contains (System.Text.RegularExpressions.Regex.Unescape (prefix_delimiter))) {
							default_format_string = System.Text.RegularExpressions.Regex.Replace (default_format_string, @"^.*?\)" + Regex.Escape (prefix_delimiter), "");
						}
					}
					// Remove the delimiter after the CM group if the new value does not contain it.
					Match match5 = System.Text.RegularExpressions.Regex.Match (default_format_string, @"\(.*?cm.*?\)(?<del>.+?)\(.*?$");
					if (match5.Length > 0) {
						var postfix_delimiter = match5.Groups ["del"].Value;
						if (!new_value.Contains (System.Text.RegularExpressions.Regex.Unescape (postfix_delimiter))) {
							default_format_string = System.Text.RegularExpressions.Regex.Replace (default_format_string, Regex.Escape (postfix_delimiter) + @"\(.*?$", "");
						}
					}
					//Try to match
					default_format_string = "^" + default_format_string + "$";
					// The match must cover the whole text and give a non-empty CM. In the example,
					// "^-(?<cm>.*?)$" on "-K1" gives CM "K1".
					Match match2 = System.Text.RegularExpressions.Regex.Match (new_value, default_format_string, RegexOptions.ExplicitCapture | RegexOptions.RightToLeft);
					if (match2.Value == new_value && match2.Groups ["cm"].Length > 0) {
						// Inherited parts are compared with the circuit's defaults. A parsed value
						// that differs turns inheritance off, an equal one is stored with
						// inheritance kept, and an empty group leaves the part unchanged.
						var def_in_id = new_dsg.inherited_in ? circ._f2e52_ (prj) : new_dsg.in_id;
						var def_circ_id = new_dsg.inherited_circ ? circ._f2e53_(prj) : new_dsg.circ_id;
						var def_loc_id = new_dsg.inherited_loc ? circ._f2e54_ (prj) : new_dsg.loc_id;
						if (default_format_string.Contains ("<in>")) {
							var in_value = match2.Groups ["in"].Value;
							if (!string.IsNullOrEmpty (in_value)) {
								if (new_dsg.inherited_in && in_value != def_in_id)
									new_dsg.inherited_in = false;
								new_dsg.in_id = in_value;
							}
						}
						if (default_format_string.Contains ("<lc>")) {
							var loc_value = match2.Groups ["lc"].Value;
							if (!string.IsNullOrEmpty (loc_value)) {
								if (new_dsg.inherited_loc && loc_value != def_loc_id)
									new_dsg.inherited_loc = false;
								new_dsg.loc_id = loc_value;
							}
						}
						if (default_format_string.Contains ("<ct>")) {
							var circ_value = match2.Groups ["ct"].Value;
							if (!string.IsNullOrEmpty (circ_value)) {
								if (new_dsg.inherited_circ && circ_value != def_circ_id)
									new_dsg.inherited_circ = false;
								new_dsg.circ_id = circ_value;
							}
						}
						if (default_format_string.Contains ("<cm>")) {
							new_dsg.cm_id = match2.Groups ["cm"].Value;
							try {
								// Every "^" is removed and the extracted CM is matched against the
								// pattern again; a non-empty inner CM group replaces it.
								if (default_format_string.StartsWith ("^"))
									default_format_string = default_format_string.Replace ("^", "");
								Match match0 = System.Text.RegularExpressions.Regex.Match (new_dsg.cm_id, default_format_string, RegexOptions.ExplicitCapture | RegexOptions.RightToLeft);
								if (match0.Groups.Count > 0 && match0.Groups ["cm"] != null && !string.IsNullOrEmpty (match0.Groups ["cm"].Value))
									new_dsg.cm_id = match0.Groups ["cm"].Value;
							} catch { }
						}
					} else if (set_to_default) {
						// The whole text becomes the CM id, and the other parts keep their cloned
						// values.
						new_dsg.cm_id = new_value;
					} else {
						return null;
					}
					return new_dsg;
				}
			} catch { }
			return null;
		}
	} // class DetailedDesignation
#endregion
#region class PinCrossRef
	public class PinCrossRef {
		/// <summary>
		/// Starts as an empty array, not null.
		/// </summary>
		public Entry [] entries = new Entry [0];
		public class Entry {
			public string pin1, pin2, pin3, component, description;
			public long terminal_id;
		}
	}
#endregion
#region class TargetDesignation
	public class TargetDesignation {
		public string designation = null, label = null;
		private string custom_label = null;
		public string display_label {
			get {
				// A custom label set through display_label takes priority; setting null brings
				// back label.
				return custom_label != null ? custom_label : label;
			}
			set {
				custom_label = value;
			}
		}
		public string note = null;
		public int position;
		public bool modified=false;
		public string tooltip;
		public bool visible = true;
		public bool show_level = false;
		// Reversed orientation of the terminal (file tag "reverse-orientation", written only when set).
		public bool _f2858_ = false;
		public Endpoint source = new Endpoint(), destination = new Endpoint();
		public class Endpoint {
			public string target;
			public long object_id;
			public string component, terminal, pin;
			public long [] path;
			public Endpoint Clone () {
				Endpoint copy = (Endpoint)MemberwiseClone ();
				if(path!=null)
					copy.path = (long [])path.Clone ();
				return copy;
			}
		}
		public int level = 1;
		public string full_designation {
			get {
				// Designation "X2", show_level true and level 3 give "X2.3"; a null designation
				// gives "".
				return designation == null ? "" : show_level ? designation+"."+level.ToString() : designation;
			}
		}
		/// <summary>
		/// Both endpoints are cloned along with their path arrays, so changing a copy's path leaves
		/// the original unchanged.
		/// </summary>
		public TargetDesignation Clone () {
			var copy = (TargetDesignation)MemberwiseClone ();
			copy.source = source.Clone();
			copy.destination = destination.Clone();
			return copy;
		}
	}
#endregion
#region class Symbol
	public class Symbol {
		public Terminal [] terminals = new Terminal [0];
		/// <summary>
		/// Each terminal is cloned into a new array, so enabling or relabelling a terminal on the
		/// copy does not affect the original.
		/// </summary>
		public Symbol Clone () {
			Symbol copy = (Symbol)MemberwiseClone ();
			if (terminals != null) {
				copy.terminals = new Terminal [terminals.Length];
				for(var i=0;i<terminals.Length;i++)
					copy.terminals [i] = terminals [i].Clone ();
			}
			return copy;
		}
		public class Terminal {
			public String label = null;
			public long terminal_id = 0;
			public bool enabled = true;
			public String name;
			public Terminal Clone () {
				Terminal copy = (Terminal)MemberwiseClone ();
				return copy;
			}
		}
		/// <summary>
		/// Returns a 1-based position, or -1 when no terminal has the id; the second terminal gives
		/// 2.
		/// </summary>
		public int IndexOfTerminal (long t_id) {
			try {
				int i = 1;
				foreach (Terminal terminal in terminals) {
					if (terminal.terminal_id == t_id)
						return i;
					++i;
				}
			} catch { }
			return -1;
		}
		/// <summary>
		/// Returns a 0-based index or -1. A numeric designation is read as a 1-based number, so "2"
		/// gives index 1 if that terminal is enabled; otherwise the first enabled terminal with an
		/// equal label is used, then any enabled terminal.
		/// </summary>
		public int FindTerminal (TargetDesignation td) {
			try {
				String s = td != null ? td.designation : null;
				if (!String.IsNullOrEmpty (s)) {
					int i;
					if (int.TryParse (s, out i) && i > 0 && i <= terminals.Length && terminals[i-1].enabled)
						return i - 1;
					for (int j = 0; j < terminals.Length; ++j) {
						if (terminals [j].enabled && terminals [j].label == s)
							return j;
					}
				}
				for(int i=0;i<terminals.Length;++i)
					if(terminals[i].enabled)
						return i;
			} catch { }
			return -1;
		}
		/// <summary>
		/// Entries read "n" or "n: label", counting from 1, and terminal p is listed even when
		/// disabled. p_string receives p's entry, or just the number when there is none; the method
		/// returns null on failure.
		/// </summary>
		public String[] GetTerminalList (int p, out String p_string) {
			p_string = p.ToString ();
			try {
				List<String> sl = new List<String>(terminals.Length);
				for (int i = 0; i < terminals.Length; ++i) {
					if (terminals [i].enabled || i + 1 == p) {
						int n = i + 1;
						String s = n.ToString ();
						if (terminals [i].label != null)
							s = s + ": " + terminals [i].label; // label
						if(n == p)
							p_string = s;
						sl.Add (s);
					}
				}
				return sl.ToArray();
			} catch { }
			return null;
		}
	}
#endregion
#region class PictureColumnHeader - contains an image
	public class PictureColumnHeader {
		public String text = null;
		public System.Drawing.Bitmap bmp = null;
	}
#endregion
#region class WireGroup - contains one or more wires
	public partial class WireGroup {
		private string _f390d_ = null;
		public WireGroupEntry main_wire;
		public String label {
			get {
				// Returns the value set through label, and falls back to _f390c_ while none has
				// been set.
				return _f390d_ != null ? _f390d_ : _f390c_;
			}
			set {
				_f390d_ = value;
			}
		}
		/// <summary>
		/// The wire list is rebuilt from clones of each entry, and main_wire is cloned separately.
		/// </summary>
		public WireGroup Clone () {
			WireGroup copy =(WireGroup)MemberwiseClone ();
			if (wires != null) {
				copy.wires = new List <WireGroupEntry> ( wires.Count );
				for (int i = 0; i < wires.Count; ++i)
					copy.wires.Add (wires[i].Clone ());
			}
			if (main_wire != null)
				copy.main_wire = main_wire.Clone ();
			return copy;
		}
	}
#endregion
} // class FTComponent
#endregion
} // namespace FTLib
