/*
 * Looks up ident codes in symbol databases, turns the stored text into component sets, and renders
 * the resulting circuits as a bitmap, SVG, DXF, PDF text or a project. AssembleIdentCode
 * normalizes the code and picks the 2D or main database handle. It passes the looked-up text
 * through CreateSymbolSet and SetBasicUnit. Every export method first calls
 * GetCircuitFromIdent_Async. The PDF and project methods then build a project with _f212e_, link
 * presentation position labels, evaluate the front-page template and hand everything to
 * 先儲存圖檔並處理共用元件. The static Ident and ident2D handles are shared by all instances and reused
 * between calls.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml; 
using System.Runtime.Caching;
using System.Windows.Forms;

namespace FTLib
{
	public partial class FTIdentCode
	{
		#region T2R IDs

		/// <summary>
		/// Every failure ends in null rather than an exception: empty input, a bad length or
		/// control characters, a failed lookup, or any exception. warnings is set to "" first so it
		/// is assigned on every exit path, and only CreateSymbolSet overwrites it.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> AssembleIdentCode(string identcode, bool set_used_layer_debug, double origin_offset, string domain, out string warnings, bool show_message = true)
		{
			warnings = "";
			try
			{
				if (string.IsNullOrEmpty(identcode))
				{
					return null;
				}
				// Trimming first keeps outer whitespace out of the length check, so " AB\n"
				// becomes "AB" and passes, while line breaks or tabs inside the code are rejected
				// below.
				identcode = identcode.Trim("\n\r\t ".ToCharArray());
				// With oldSymbols set, the "%" prefix is added before the length check, so a
				// one-character code "A" becomes "%A" and meets the two-character minimum.
				if (oldSymbols && !identcode.StartsWith("%"))
				{
					identcode = "%" + identcode;
				}
				// Accepted codes are 2 to 1000 characters long, counting any added "%", with no
				// inner \n, \r or \t.
				if (identcode.Length < 2 || identcode.Length > 1000 || identcode.Contains("\n") || identcode.Contains("\r") || identcode.Contains("\t"))
				{
					return null;
				}
				// The lookup runs only when _f1359_("Info") returns null or sym\sym5.lib exists
				// under the install path; otherwise control falls through to the final return
				// null.
				if (_f1359_("Info") == null || File.Exists(Path.Combine(SharedResources.inst_path, "sym\\sym5.lib")))
				{
					try
					{
						// Any non-empty domain other than "P" uses the 2D variant database, and a
						// null, empty or "P" domain uses the main database.
						if (!string.IsNullOrEmpty(domain) && domain != "P")
						{
							string db_filename = Path.Combine(SharedResources.DatabasePath, "X_VARIANTS2D.db");
							// The static handle is rebuilt when none exists yet or its database
							// file is gone; otherwise a handle from an earlier call, possibly made
							// by another instance, is reused.
							if (ident2D is null || !File.Exists(db_filename))
							{
								ident2D = new FTIdent._c14d_(db_filename, "ZalleviaSymbols2D", false);
							}
							// The 2D lookup passes the code unchanged together with the domain,
							// while the main lookup below upper-cases the code and passes no
							// domain.
							string circuit_text = ident2D._f2bd5_(identcode, domain);
							if (circuit_text != null && circuit_text.Length > 0)
							{
								// _f2bd7_ is called on the handle only after a non-empty lookup
								// result and before that text is parsed.
								ident2D._f2bd7_();
								FTCircuit.ComponentList<FTComponent> comps = CreateSymbolSet(circuit_text, set_used_layer_debug, out warnings);
								if (comps != null)
								{
									FTCircuit.SetBasicUnit(comps, origin_offset, false);
									return comps;
								}
								// In the 2D branch, a parse that yields null returns null here,
								// and an empty lookup result falls through to the final return
								// null.
								return null;
							}
						}
						else
						{
							string db_filename = Path.Combine(SharedResources.DatabasePath, "X_VARIANTS.db");
							// When a stream provider was supplied, the database comes from that
							// stream and _f3be6_ turns it into a file with the "db" extension;
							// .Result blocks the calling thread until the stream task completes.
							if (GetFileStreamAsync != null)
							{
								Stream db_stream = GetFileStreamAsync("X_VARIANTS.db").Result;
								db_filename = _f3be6_(db_stream, "db");
							}
							if (Ident is null || !File.Exists(db_filename))
							{
								Ident = new FTIdent._c14d_(db_filename, "ZalleviaSymbols", false);
							}
							// With the stream provider, the file written by _f3be6_ is deleted as
							// soon as the handle has been constructed on it.
							if (GetFileStreamAsync != null)
							{
								File.Delete(db_filename);
							}
							// The main database is queried with the upper-cased code, so "ab12"
							// and "AB12" give the same circuit text.
							string circuit_text = Ident._f2bd5_(identcode.ToUpper());
							if (circuit_text != null && circuit_text.Length > 0)
							{
								Ident._f2bd7_();
								FTCircuit.ComponentList<FTComponent> comps = CreateSymbolSet(circuit_text, set_used_layer_debug, out warnings);
								if (comps != null)
								{
									FTCircuit.SetBasicUnit(comps, origin_offset, false);
									try
									{
										// The loop keeps a component only if it is the sole one
										// with a non-empty DKI.sym_name; a second named component
										// resets symbol_comp to null and stops the loop, so two
										// named symbols mean no specification is applied.
										FTComponent symbol_comp = null;
										foreach (FTComponent comp_ in comps)
										{
											if (!string.IsNullOrEmpty(comp_.DKI.sym_name))
											{
												if (symbol_comp != null)
												{
													symbol_comp = null;
													break;
												}
												symbol_comp = comp_;
											}
										}
										if (symbol_comp != null)
										{
											// The specification key comes from the code as trimmed
											// and prefixed, not from the upper-cased form used for
											// the lookup.
											string sym_key = _f1e0a_(identcode, true);
											if (sym_key != null)
											{
												try
												{
													if (SharedResources.SymbolSpecification != null && SharedResources.SymbolSpecification.ContainsKey(sym_key))
													{
														SymbolSpec spec = SharedResources.SymbolSpecification[sym_key];
														FTComponent.DesignatingSystem designating_system = spec.designating_system;
														// A designating_system of 0 leaves the component
														// untouched; any other value marks it as a blueprint
														// object and copies the spec designation into both
														// designation and cm_id.
														if (designating_system != 0)
														{
															symbol_comp._f340c_.designating_system = designating_system;
															symbol_comp._f340c_.blueprint_object = true;
															symbol_comp.designation = symbol_comp._f340c_.cm_id = spec.designation;
														}
													}
												}
												catch
												{
												}
											}
										}
									}
									catch
									{
									}
									// Exceptions in the specification step are swallowed by the
									// surrounding catches, so the component set is still returned
									// with its basic unit already set.
									return comps;
								}
							}
						}
					}
					catch
					{
					}
				}
				return null;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// On every call, the entry points matching the process bitness are stored into the static
		/// delegate fields, and then getLicenseInfo1 is called. Its return code is passed back
		/// unchanged, and the counts, date and serial come back through the out parameters.
		/// </summary>
		public static int getLicenseInfoXTarcs(int product, int version, string serverNameOrIp, out int totalLicenses, out int usedLicenses, out uint todayDate, out uint serial)
		{
			if (Environment.Is64BitProcess)
			{
				getLicenseInfo1 = new GetLicenseInfo1_delegate(GetLicenseInfo1_64);
				getLicenseInfo2 = new GetLicenseInfo2_delegate(GetLicenseInfo2_64);
			}
			else
			{
				getLicenseInfo1 = new GetLicenseInfo1_delegate(GetLicenseInfo1_32);
				getLicenseInfo2 = new GetLicenseInfo2_delegate(GetLicenseInfo2_32);
			}
			int res = getLicenseInfo1(product, version, serverNameOrIp, out totalLicenses, out usedLicenses, out todayDate, out serial);
			return res;
		}

		private bool CheckT2R_()
		{
			// The product flags are combined bitwise, so 2 | 4 = 6 is sent as the product, with
			// version 5 and no server name.
			int PPLIB = 2, FastPlot = 4; // 0x0002,0x0004
			int totalLicenses, usedLicenses;
			uint todayDate = default, serial = default;
			// && binds tighter than ||, so this reads _f3c02_ || (result == 0 && totalLicenses >
			// 0). Once the flag is true, the license query is skipped on later calls and true is
			// returned straight away.
			if (_f3c02_ || getLicenseInfoXTarcs(PPLIB | FastPlot, 5, null, out totalLicenses, out usedLicenses, out todayDate, out serial) == 0 && totalLicenses > 0)
			{
				_f3c02_ = true;
			}
			return _f3c02_;
		}

		/// <summary>
		/// The database search runs on a thread-pool task and uses the static Ident handle,
		/// searching with domain, section and symbol_name.
		/// </summary>
		public async Task<string[]> GetSymDomains(string domain, string section, string part_number, string symbol_name)
		{
			return await Task.Run(() =>
			{
				return Ident.FindSymDomains(domain, section, symbol_name);
			});
		}

		/// <summary>
		/// The instance is returned only after SetAggregatorFiles_from_Stream has finished, so
		/// callers that read from streams get a fully loaded object.
		/// </summary>
		public static async Task<FTIdentCode> CreateAsync(Func<string, Task<Stream>> getFileStreamAsync)
		{
			FTIdentCode identCode = new FTIdentCode(getFileStreamAsync);
			await identCode.SetAggregatorFiles_from_Stream();
			return identCode;
		}

		/// <summary>
		/// imx is initialized lazily on first use. If InitializeIMX or the search throws, the
		/// message is traced and an empty array is returned; imx then stays null when
		/// initialization failed, so the next call tries again.
		/// </summary>
		public async Task<string[]> FindDomainsOfPartNumber(string partNumber)
		{
			try
			{
				if (imx is null)
				{
					imx = await InitializeIMX();
				}
				return imx.FindDomainsOfPartNumber(partNumber);
			}
			catch (Exception exc)
			{
				Trace.WriteLine("Exception in FTIdentCode.FindDomainsOfPartNumber: " + exc.Message);
			}
			return new string[0];
		}

		/// <summary>
		/// Assigns DKI data for part_number to the first eligible top-level component, adds a label
		/// and a designation, and then rebuilds the circuit's component list with the new
		/// components in front. When prj is null, a new project wrapping just this circuit is
		/// created and returned.
		/// </summary>
		private async Task<FTProject> ApplyIdentCodeToCircuit(FTCircuit circ, string domain, string section, string part_number, FTProject prj)
		{
			// The label position starts at (10, 10) and is passed by ref into _f212b_, which
			// receives both coordinates for placing label_comps.
			double label_y = 10.0;
			double label_x = 10.0;
			bool ident_assigned = false;
			FTCircuit.ComponentList<FTComponent> label_comps = new FTCircuit.ComponentList<FTComponent>();
			FTCircuit.ComponentList<FTComponent> comps = circ.Components;
			// The count from _f2130_ decides below whether the designation comes from _f2131_
			// (count > 1) or from AddDesignationText.
			int count = FTIdentCode._f2130_(comps);
			string label_template = FTConst.DKIType;
			FTCircuit overview_circ = null;
			FTComponent overview_comp = null;
			FTComponent designation_comp = null;
			FTCircuit.ComponentList<FTComponent> new_comps = new FTCircuit.ComponentList<FTComponent>();
			// A stand-alone project gets a root tree node holding only this circuit, so the
			// project-wide calls at the end have a project to work with.
			if (prj == null)
			{
				prj = new FTProject("");
				prj._f4252_ = new FTTreeNode(null);
				prj._f4252_._f4247_(circ);
			}
			foreach (FTComponent comp_ in comps)
			{
				// Every component is set to the Selected highlight, not only the one that receives
				// the ident.
				comp_.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
				// ident_assigned restricts the assignment to the first component with no parent,
				// with _f38b5_ false, and with either no DKI or a DKI build other than 2.
				if (comp_.parent_object == null && !comp_._f38b5_ && !ident_assigned && (comp_.DKI == null || comp_.DKI.build != 2))
				{
					ident_assigned = true;
					XMLInOut.DkiDbStruct dki = _f1e08_(part_number);
					// A part number unknown to _f1e08_ still gets a DKI record that holds only
					// partno, with _f1e91_ set.
					if (dki == null)
					{
						dki = new XMLInOut.DkiDbStruct { partno = part_number, _f1e91_ = true };
					}
					dki.ident1 = domain;
					dki.ident2 = section;
					comp_._f3448_(dki, circ._f2275_, false);
					comp_._f3826_(dki);
					comp_._f3827_();
					// A label is made only for a component without a text box. The template stays
					// DKIType unless build is 1 and _f13a6_ is 1 or 2, which selects DKIIdentCode1
					// or DKIIdentCode2.
					if (comp_.GraphProps.text_box == null)
					{
						if (comp_.DKI.build == 1)
						{
							if (comp_.DKI._f13a6_ == 1)
							{
								label_template = FTConst.DKIIdentCode1;
							}
							else if (comp_.DKI._f13a6_ == 2)
							{
								label_template = FTConst.DKIIdentCode2;
							}
						}
						await _f1eb6_(label_comps, comp_, 1, label_template, circ._f2275_, null);
					}
					if (count > 1)
					{
						if (SharedResources.IsFeatureEnabled(SharedResources.Features.ObjectBrowser))
						{
							if (prj != null)
							{
								// overview_comp is created only when the ObjectBrowser feature is
								// on, _f4292_ yields an overview circuit and the component's
								// _f38a6_ is true; otherwise it stays null for the rest of the
								// method.
								overview_circ = prj._f4292_(true);
								if (overview_circ != null && comp_._f38a6_)
								{
									overview_comp = new FTComponent(FTObject.ObjectType.Component);
								}
							}
						}
						designation_comp = FTIdentCode._f2131_(comp_, new DesignationFormat(), overview_comp);
						if (designation_comp != null)
						{
							new_comps.Add(designation_comp);
						}
					}
					else
					{
						await AddDesignationText(prj, comp_, new_comps, false);
					}
				}
			}
			// new_comps already holds any designation component, so the circuit's original
			// components follow it in the rebuilt list.
			new_comps.AddRange(comps);
			if (label_comps.Count > 0 && overview_comp != null)
			{
				_f212b_(ref label_x, new_comps, ref overview_comp, designation_comp, label_template, comps, ref label_y, label_comps, circ._f2275_, 1);
			}
			// Label components reach the circuit only together with an overview component; without
			// one, the labels made by _f1eb6_ are not added.
			if (overview_comp != null)
			{
				new_comps.AddRange(label_comps);
			}
			// The overview component goes through _f2f14_ before being added to the overview
			// circuit, and that circuit gets both change markers set.
			if (overview_comp != null && overview_circ != null)
			{
				overview_circ._f2f14_(new FTCircuit.ComponentList<FTComponent> { overview_comp }, true, true, true, true, true, prj, true, false);
				overview_circ.Components.Add(overview_comp);
				overview_circ.SetChangedFlag();
				overview_circ.IsChanged = true;
			}
			// The list is cleared before re-adding so no component appears twice. _f2f14_ sees the
			// complete new list first, and _f2d7f_ then supplies the list that replaces it.
			circ.Components.Clear();
			circ._f2f14_(new_comps, false, true, true, true, true, prj, true, true);
			circ.Components.AddRange(new_comps);
			circ.Components = FTCircuit._f2d7f_(circ.Components, circ, prj, out bool _, null);
			circ.SetChangedFlag();
			FTCircuit.UpdateTextLinks(circ, prj, ftkb);
			return prj;
		}

		/// <summary>
		/// Runs the synchronous GetCircuitFromIdent on a thread-pool task and returns the circuit,
		/// the new ident code and the warnings as one tuple; every export method below starts here.
		/// </summary>
		private async Task<(FTCircuit comps, string identcode, string warnings)> GetCircuitFromIdent_Async(string domain, string section, string part_number, string symbol_name, string plan_type)
		{
			return await Task.Run(() =>
			{
				System.Diagnostics.Debug.WriteLine(string.Format("get circuit from {0}, part number: {1}, symbol name: {2}", domain, part_number, symbol_name));
				string new_identcode, warnings;
				FTCircuit new_comps = GetCircuitFromIdent(domain, section, part_number, symbol_name, plan_type, out new_identcode, out warnings);
				return (new_comps, new_identcode, warnings);
			});
		}

		public async Task<(Bitmap bitmap, string warnings)> GetIdentCodeBitmap(string domain, string section, string part_number, string symbol_name, string plan_type)
		{
			// -1 for width and height is passed through to GetBitmap unchanged.
			return await GetIdentCodeBitmap(domain, section, part_number, symbol_name, -1, -1, plan_type);
		}

		public async Task<(Bitmap bitmap, string warnings)> GetIdentCodeBitmap(string domain, string section, string part_number, string symbol_name, int w, int h, string plan_type)
		{
			(FTCircuit circ, string identcode, string warnings) = await GetCircuitFromIdent_Async(domain, section, part_number, symbol_name, plan_type);

			// A null circuit gives a null bitmap, while the warnings are still returned.
			return (circ?.GetBitmap(w, h, -1), warnings);
		}

		public async Task<(string svg, string warnings)> GetIdentCodeSVG(string domain, string section, string part_number, string symbol_name, string AppName, string AppTitle, double scale, string plan_type)
		{
			(FTCircuit circ, string identcode, string warnings) = await GetCircuitFromIdent_Async(domain, section, part_number, symbol_name, plan_type);
			// The SVG style is written once per process to a temp file whose name has ".tmp"
			// replaced, so tmpA1.tmp becomes tmpA1_present1.svg. UTF8Encoding(true) writes a
			// byte-order mark, and later calls reuse the stored file name.
			if (SharedResources.odtstyle_filename == null && SharedResources.odt_styles.ContainsKey("present1.svg"))
			{
				SharedResources.odtstyle_filename = Path.GetTempFileName().Replace(".tmp", "_present1.svg");
				File.WriteAllText(SharedResources.odtstyle_filename, SharedResources.odt_styles["present1.svg"], new System.Text.UTF8Encoding(true));
			}
			string svg_ = string.Empty;
			// A null circuit leaves the SVG empty. If rendering throws, the SVG slot carries the
			// warnings text instead, so both tuple members then hold the warnings.
			if (circ != null)
			{
				try
				{
					// scale is passed by ref to GraphSizeSVG, but any changed value is not
					// returned to the caller.
					using (MemoryStream memoryStream = await Task.Run(() => circ.GraphSizeSVG(false, null, AppName, AppTitle, null, true, ref scale, SharedResources.odtstyle_filename, false)))
					{
						if (memoryStream != null)
						{
							if (memoryStream.ToArray() is byte[] barr)
							{
								svg_ = Encoding.UTF8.GetString(barr);
							}
						}
					}
				}
				catch (Exception exc)
				{
					string intro_text = FTAssert._f3b42_(exc);
					if (intro_text?.Length > 0)
					{
						Trace.WriteLine(intro_text);
					}
					svg_ = warnings;
				}
			}

			return (svg_, warnings);
		}

		public async Task<(string dxf, string warnings)> GetIdentCodeDXF(string domain, string section, string part_number, string symbol_name, string AppName, string AppTitle, double scale, string plan_type)
		{
			(FTCircuit circ, string identcode, string warnings) = await GetCircuitFromIdent_Async(domain, section, part_number, symbol_name, plan_type);

			string dxf_ = string.Empty;
			if (circ != null)
			{
				// GraphSizeDXF runs on the calling thread and outside the try, so only failures
				// while decoding the stream are caught and replaced by the warnings text. A null
				// stream fails the type test and leaves the DXF empty.
				using (MemoryStream memoryStream = circ.GraphSizeDXF(AppName, AppTitle, null, ref scale))
					try
					{
						if (memoryStream is MemoryStream memoryStream_)
						{
							if (memoryStream_.ToArray() is byte[] barr)
							{
								dxf_ = Encoding.UTF8.GetString(barr);
							}
						}
					}
					catch (Exception exc)
					{
						string intro_text = FTAssert._f3b42_(exc);
						if (intro_text?.Length > 0)
						{
							Trace.WriteLine(intro_text);
						}
						dxf_ = warnings;
					}
			}

			return (dxf_, warnings);
		}

		/// <summary>
		/// Builds a project around the circuit, links position labels, evaluates the front-page
		/// template and writes PostScript through 先儲存圖檔並處理共用元件. It then converts that output to PDF
		/// and returns the PDF file's bytes decoded as UTF-8 in the first tuple element, which
		/// stays "" when no PDF results.
		/// </summary>
		public async Task<(string dxf, FTCircuit circ, FTProject prj, string warnings)> GetIdentCodePDF(string domain, string section, string part_number, string symbol_name, string AppName, string AppTitle, double scale, string plan_type, bool save_single_file, string str_optional_plan_name, string lang, string prj_template)
		{
			string txt_of_pdf = "";
			FTCircuit new_comps = null;
			FTProject new_prj = null;
			(FTCircuit circ, string identcode, string warnings) = await GetCircuitFromIdent_Async(domain, section, part_number, symbol_name, plan_type);

			if (circ != null)
			{
				// The front-page template is written to a temp file once, and its path is reused
				// while that file still exists.
				if (!(SharedResources.front_page_contents_filename is string) || !File.Exists(SharedResources.front_page_contents_filename))
				{
					SharedResources.front_page_contents_filename = FTFunctions.WriteTempFile("present.index_template", SharedResources.front_page_contents, "xml");
				}
				try
				{
					new_comps = circ;
					// A null project from _f212e_ is replaced with an empty FTProject, so the
					// steps below always have a project.
					new_prj = await Task.Run(() => FTIdentCode._f212e_(circ, prj_template, lang)) ?? new FTProject();
					string tmp_index_filename = await Task.Run(() => FTCircuit.GetTempIndexFile(istemp: true, new_prj, ref str_optional_plan_name, null, null, null, null, null));
					FTProject.FTProjectFrontpageData frontpageData = await Task.Run(() => new_prj.EvalPresentationSettings());
					// A null AppName or AppTitle falls back to the first or second front-page
					// title.
					if (AppName == null)
					{
						AppName = frontpageData.title1;
					}
					if (AppTitle == null)
					{
						AppTitle = frontpageData.title2;
					}
					_ = new List<string>();
					bool succeed = await Task.Run(() =>
					{
						FTAssert.Assert(new_prj._f42f9_() != null);
						// Subnode is the first node under _f42f9_ whose name is not PrgState. If
						// there is none, a detached Presentations element with one empty Present
						// child is built, so the loop runs once with Pos "".
						if (!(new_prj._f42f9_().SelectSingleNode("//*[name()!='PrgState']") is XmlNode Subnode))
						{
							Subnode = new_prj._f42f9_().OwnerDocument.CreateElement("Presentations");
							XmlElement presentation_node = Subnode.OwnerDocument.CreateElement("Present");
							Subnode.AppendChild(presentation_node);
						}
						foreach (XmlNode presentationNode in Subnode.ChildNodes)
						{
							string str2 = presentationNode["Pos"]?.InnerText ?? "";
							string[] find_cids = new string[1]
							{
								"//*[contains(concat('-', translate(@id,',','-'), '-'), '-" + str2 + "-')]"
							};
							new_prj.it(find_cids, out string[] _, out XmlNode[] _, out FTCircuit[] _fcs, out FTComponent[] _fcomps, null);
							FTCircuit subCircuit = null;
							List<FTComponent> subCircuitComponents = new List<FTComponent>();
							FTCircuit equivalence = null;
							FTComponent equivalence_pos_label = null;
							foreach (FTCircuit fc_ in _fcs)
							{
								if (fc_ != null)
								{
									FTComponent component = null;
									if (fc_.Components != null)
									{
										foreach (FTComponent comp_ in fc_.Components)
										{
											if (!(comp_ != null))
											{
												continue;
											}
											// Each component's chain is followed through _f2e65_.
											// A continue in a for loop still runs the step
											// expression, so omitted entries are skipped without
											// ending the chain.
											for (FTComponent c_ = comp_; c_ != null; c_ = c_._f2e65_ as FTComponent)
											{
												if ((bool)c_.GraphProps.omit_from_pdf)
												{
													continue;
												}
												FTComponent.ComponentIdent[] idents = c_.Idents;
												foreach (FTComponent.ComponentIdent ident in idents)
												{
													// A component counts as found when looking up its
													// statement ID in the ident's graph circuit gives a
													// single match. The break leaves only the idents
													// loop, so a later match in the same circuit
													// overwrites component.
													if (ident._f3482_(c_)?.GraphCircuit is FTCircuit cc_)
													{
														string[] find_cids_2 = new string[1]
														{
															c_.GraphComponent.GetStatementID()
														};
														cc_.it(find_cids_2, out string[] _, out XmlNode[] _, out FTCircuit[] _, out FTComponent[] fcomps2, null);
														if (new FTCircuit.ComponentList<FTComponent>(fcomps2).SingleOrDefault() != null)
														{
															component = fcomps2[0];
															break;
														}
													}
												}
											}
										}
									}
									// subCircuit ends up as the last circuit with a match, and
									// subCircuitComponents keeps every circuit's match in order.
									if (component != null)
									{
										subCircuit = fc_;
										subCircuitComponents.Add(component);
									}
								}
							}
							// The same search repeats inside subCircuit to find an equivalence
							// label. That label is preferred, and otherwise the first component
							// found in the pass above is used.
							if (subCircuit?.Components != null)
							{
								FTComponent equPosLabel = null;
								foreach (FTComponent comp_2 in subCircuit.Components)
								{
									if (!(comp_2 != null))
									{
										continue;
									}
									for (FTComponent c_2 = comp_2; c_2 != null; c_2 = c_2._f2e65_ as FTComponent)
									{
										if ((bool)c_2.GraphProps.omit_from_pdf)
										{
											continue;
										}
										FTComponent.ComponentIdent[] idents2 = c_2.Idents;
										foreach (FTComponent.ComponentIdent ident2 in idents2)
										{
											if (ident2._f3482_(c_2)?.GraphCircuit is FTCircuit cc_2)
											{
												string[] find_cids_3 = new string[1]
												{
													c_2.GraphComponent.GetStatementID()
												};
												cc_2.it(find_cids_3, out string[] _, out XmlNode[] _, out FTCircuit[] _fcs2, out FTComponent[] _fcomps3, null);
												if (new FTCircuit.ComponentList<FTComponent>(_fcomps3).SingleOrDefault() != null)
												{
													equivalence = _fcs2[0];
													equPosLabel = _fcomps3[0];
													break;
												}
											}
										}
									}
								}
								if (equivalence != null)
								{
									equivalence_pos_label = equPosLabel;
								}
								else
								{
									equivalence_pos_label = subCircuitComponents.FirstOrDefault();
								}
							}
							// Linking also needs the Pos query itself to return a single
							// component, and the first circuit from that query becomes the
							// dynamic-content target.
							if (new FTCircuit.ComponentList<FTComponent>(_fcomps).SingleOrDefault() != null && equivalence_pos_label != null)
							{
								FTCircuit parent = _fcs[0];
								// equivalence_pos_label is set only when some subcircuit produced
								// a matching component, so this block is skipped when the search
								// above found none, even if exactly one component matched the
								// "Pos" query.
								if (!equivalence_pos_label.GraphProps.targets_for_dyncont.Contains(parent))
								{
									equivalence_pos_label.GraphProps.targets_for_dyncont.Add(parent);
								}
								// The shown position is one above Pos, so "3" becomes "4" and
								// "2.5" becomes "3.5".
								string dyncont_text = (float.Parse(str2) + 1f).ToString();
								equivalence_pos_label.GraphProps.dyncont_text = dyncont_text;
								FTComponent.ComponentIdent[] idents3 = equivalence_pos_label.GraphProps.idents;
								foreach (FTComponent.ComponentIdent ident3 in idents3)
								{
									bool dyncont2 = ident3.dyncont;
									// Every ident is switched to dynamic content, and _f3484_ runs
									// only for idents that were not dynamic before.
									ident3.dyncont = true;
									ident3.dync_text = dyncont_text;
									if (!dyncont2)
									{
										ident3._f3484_(equivalence_pos_label);
									}
								}
							}
						}
						// _f42c0_ receives the temp index file only after every presentation node
						// has been processed.
						new_prj._f42c0_(tmp_index_filename);
						return true;
					});
					// Two PostScript names are made: the non-temporary one feeds the input data
					// below, and the temporary one backs the monochrome PDF circuit.
					string pos_file = FTCircuit.GetTempPostScriptFile(new_prj, ref str_optional_plan_name, istemp: false, out var _);
					string pos_file1 = FTCircuit.GetTempPostScriptFile(new_prj, ref str_optional_plan_name, istemp: true, out var _);

					// Every circuit in the project is set to GraphScale 5 before the template text
					// is evaluated.
					foreach (FTCircuit c_ in new_prj) {
						c_.GraphScale = 5f;
					}

					new_prj._f4252_._f4251_();
					string new_text2 = await Task.Run(() => new_prj.EvalTemplateText(frontpageData.plan_type_output_file, frontpageData.branch, new_prj._f4292_(), new XString(new_prj.EvalTemplateMacros(frontpageData.title3, frontpageData.title1, frontpageData.title2)), null, new_prj._f4252_));
					(string, string)[] esikat1 = new (string, string)[2]
					{
						("siemensikat1.svg", "Siemensikat1.svg"),
						("etelikat1.svg", "ETELikat1.svg")
					};
					// For each header style present in odt_styles, the entity is "&" + Item2 +
					// ";". If the template contains it, a header pass runs with style 1 for the
					// first pair and style 2 for the second; the general resource pass then always
					// runs.
					for (int i = 0; i < esikat1.Length; i++)
					{
						(string, string) esikat1_key_value = esikat1[i];
						if (SharedResources.odt_styles.ContainsKey(esikat1_key_value.Item1))
						{
							string ST_ = "&" + esikat1_key_value.Item2 + ";";
							SharedResources.OdtStyleTypes style = (SharedResources.OdtStyleTypes)((i == 0) ? 1 : 2);
							if (new_text2.Contains(ST_))
							{
								new_text2 = SharedResources.CheckResourceFile(new_text2, new OdtInputOutputs(), SharedResources.OdtStyleTypes.PDFiCaseIkatHeader, true, style);
							}
						}
					}
					new_text2 = SharedResources.CheckResourceFile(new_text2, new OdtInputOutputs());

					string combinedText = await Task.Run(() =>
					{
						FTAssert.Assert(SharedResources.odt_styles.ContainsKey("page_size"));
						// The page size is the first line of the page_size style entry, or "A4"
						// when that entry is not a string.
						string page_size = SharedResources.odt_styles["page_size"] is string page_size_text ? page_size_text.Split('\n')[0] : "A4";
						FTCircuit.InputData input_data = new FTCircuit.InputData();
						// Both inputs point at the same PostScript file and page size, and only
						// _c131_ gets DoLastPage and Backside 2.
						input_data._c133_ = new FTFilename(pos_file, is_temporary: true);
						input_data._c133_.PageSize = new FTFilename.PageSizeByName(page_size);
						input_data._c131_ = new FTFilename(pos_file, is_temporary: true);
						input_data._c131_.PageSize = new FTFilename.PageSizeByName(page_size);
						input_data._c131_.DoLastPage = true;
						input_data._c131_.Backside = 2;
						OdtInputOutputs odtInputOutputs = new OdtInputOutputs();
						odtInputOutputs.all_plans_extension = "xsl|xslt";
						odtInputOutputs.appname = AppName + " v" + AppTitle;
						new_text2 = FTCircuit._f31f2_(file_from_parm: false, new_text2, null, input_data, odtInputOutputs, out bool _);

						// The extra PDF circuit is added to the project before the final call and
						// passed to it as the last argument; the project variant passes null
						// there.
						FTCircuit pdf_circ = new FTCircuit((FTKB)null, new_prj, pos_file1, false, false);
						pdf_circ.TempFile2 = true;
						pdf_circ.LayersAreMonochrome = true;
						new_prj.Add(pdf_circ);
						if (new_prj.BarTable == null)
						{
							new_prj.BarTable = new FTPBarTable(AppName + " v" + AppTitle);
						}

						return FTIdentCode.先儲存圖檔並處理共用元件(frontpageData, plan_type, frontpageData.branch, save_single_file, new_text2, ref str_optional_plan_name, tmp_index_filename, new_prj, pdf_circ);
					});
					// Text is read only if the conversion yields a file name whose PDF parse
					// returns a document; otherwise txt_of_pdf stays "".
					if (File.Exists(Path.ChangeExtension(pos_file, null) + null) && (await Task.Run(() => new FTFilename.InputFileBackup(pos_file)?.ConvertThisFromPS2PDF(false, FTFilename.OutputFormatPDF.Large, deleteinputfile: false, preview_dpi: 72, iszoomto50: false, page_size_cancel: true, isAtomic: false, null, out string _, out IEnumerable<string> _)))?.FirstOrDefault() is string pdfFile && new FTFilename(pdfFile)?.TryParseAsPDF?.FirstOrDefault() is FTPdfXLD.文件_c2bf_ pdf_file)
					{
						string path = Path.Combine(SharedResources.PpvPath, "..\\pdf");
						// The default name is the plan name, with "_中文" appended unless
						// save_single_file is set.
						string default_fname = str_optional_plan_name + (save_single_file ? "" : "_中文");
						string dxf;
						try
						{
							// The result of _c2bb_ is kept in a local, and exceptions from it
							// become null, so it never affects the returned tuple.
							dxf = await Task.Run(() => pdf_file?._c2bb_(path, part_number, default_fname, FTElektrikText._f171b_(false)?._f5088_() ?? "", 0, 0, AppName, AppTitle, SaveSeparatedSettingsAfterSaved: false));
						}
						catch (Exception)
						{
							dxf = null;
						}
						// The whole PDF file is read into one array with a single Read call and
						// then decoded as UTF-8 text.
						txt_of_pdf = await Task.Run(() =>
						{
							using (Stream stream = File.OpenRead(pdf_file.取檔名完整路徑()))
							{
								byte[] array = new byte[stream.Length];
								stream.Read(array, 0, array.Length);
								return Encoding.UTF8.GetString(array);
							}
						});
					}
				}
				finally
				{
					// The finally block runs on every exit from the try, so LoadDBsIfNull is
					// reached even when a step above throws.
					await Task.Run(() => SharedResources.LoadDBsIfNull());
				}
			}

			// The first tuple element, named dxf, holds the PDF text.
			return (txt_of_pdf, circ: new_comps, prj: new_prj, warnings);
		}

		/// <summary>
		/// Runs the same pipeline as GetIdentCodePDF up to 先儲存圖檔並處理共用元件, with no PDF circuit or
		/// conversion, so the first tuple element is always an empty string.
		/// </summary>
		public async Task<(string dxf, FTCircuit circ, FTProject prj, string warnings)> GetIdentCodeProject(string domain, string section, string part_number, string symbol_name, string AppName, string AppTitle, string plan_type, bool save_single_file, string str_optional_plan_name, string lang, string prj_template)
		{
			string txt_of_pdf = string.Empty;
			FTCircuit new_comps = null;
			FTProject new_prj = null;
			(FTCircuit circ, string identcode, string warnings) = await GetCircuitFromIdent_Async(domain, section, part_number, symbol_name, plan_type);

			if (circ != null)
			{
				if (!(SharedResources.front_page_contents_filename is string) || !File.Exists(SharedResources.front_page_contents_filename))
				{
					SharedResources.front_page_contents_filename = FTFunctions.WriteTempFile("present.index_template", SharedResources.front_page_contents, "xml");
				}
				try
				{
					new_comps = circ;
					new_prj = await Task.Run(() => FTIdentCode._f212e_(circ, prj_template, lang)) ?? new FTProject();
					string tmp_index_filename = await Task.Run(() => FTCircuit.GetTempIndexFile(istemp: true, new_prj, ref str_optional_plan_name, null, null, null, null, null));
					FTProject.FTProjectFrontpageData frontpageData = await Task.Run(() => new_prj.EvalPresentationSettings());
					if (AppName == null)
					{
						AppName = frontpageData.title1;
					}
					if (AppTitle == null)
					{
						// At this point AppTitle is null, so a second title "Plan" yields "Plan
						// v".
						AppTitle = frontpageData.title2 + " v" + (AppTitle ?? "");
					}
					_ = new List<string>();
					bool succeed = await Task.Run(() =>
					{
						FTAssert.Assert(new_prj._f42f9_() != null);
						if (!(new_prj._f42f9_().SelectSingleNode("//*[name()!='PrgState']") is XmlNode Subnode))
						{
							Subnode = new_prj._f42f9_().OwnerDocument.CreateElement("Presentations");
							XmlElement presentation_node = Subnode.OwnerDocument.CreateElement("Present");
							Subnode.AppendChild(presentation_node);
						}
						foreach (XmlNode presentationNode in Subnode.ChildNodes)
						{
							string str2 = presentationNode["Pos"]?.InnerText ?? "";
							string[] find_cids = new string[1]
							{
								"//*[contains(concat('-', translate(@id,',','-'), '-'), '-" + str2 + "-')]"
							};
							new_prj.it(find_cids, out string[] _, out XmlNode[] _, out FTCircuit[] _fcs, out FTComponent[] _fcomps, null);
							FTCircuit subCircuit = null;
							List<FTComponent> subCircuitComponents = new List<FTComponent>();
							FTCircuit equivalence = null;
							FTComponent equivalence_pos_label = null;
							foreach (FTCircuit fc_ in _fcs)
							{
								if (fc_ != null)
								{
									FTComponent component = null;
									if (fc_.Components != null)
									{
										foreach (FTComponent comp_ in fc_.Components)
										{
											if (!(comp_ != null))
											{
												continue;
											}
											for (FTComponent c_ = comp_; c_ != null; c_ = c_._f2e65_ as FTComponent)
											{
												if ((bool)c_.GraphProps.omit_from_pdf)
												{
													continue;
												}
												FTComponent.ComponentIdent[] idents = c_.Idents;
												foreach (FTComponent.ComponentIdent ident in idents)
												{
													if (ident._f3482_(c_)?.GraphCircuit is FTCircuit cc_)
													{
														string[] find_cids_2 = new string[1]
														{
															c_.GraphComponent.GetStatementID()
														};
														cc_.it(find_cids_2, out string[] _, out XmlNode[] _, out FTCircuit[] _, out FTComponent[] fcomps2, null);
														if (new FTCircuit.ComponentList<FTComponent>(fcomps2).SingleOrDefault() != null)
														{
															component = fcomps2[0];
															break;
														}
													}
												}
											}
										}
									}
									if (component != null)
									{
										subCircuit = fc_;
										subCircuitComponents.Add(component);
									}
								}
							}
							if (subCircuit?.Components != null)
							{
								FTComponent equPosLabel = null;
								foreach (FTComponent comp_2 in subCircuit.Components)
								{
									if (!(comp_2 != null))
									{
										continue;
									}
									for (FTComponent c_2 = comp_2; c_2 != null; c_2 = c_2._f2e65_ as FTComponent)
									{
										if ((bool)c_2.GraphProps.omit_from_pdf)
										{
											continue;
										}
										FTComponent.ComponentIdent[] idents2 = c_2.Idents;
										foreach (FTComponent.ComponentIdent ident2 in idents2)
										{
											if (ident2._f3482_(c_2)?.GraphCircuit is FTCircuit cc_2)
											{
												string[] find_cids_3 = new string[1]
												{
													c_2.GraphComponent.GetStatementID()
												};
												cc_2.it(find_cids_3, out string[] _, out XmlNode[] _, out FTCircuit[] _fcs2, out FTComponent[] _fcomps3, null);
												if (new FTCircuit.ComponentList<FTComponent>(_fcomps3).SingleOrDefault() != null)
												{
													equivalence = _fcs2[0];
													equPosLabel = _fcomps3[0];
													break;
												}
											}
										}
									}
								}
								if (equivalence != null)
								{
									equivalence_pos_label = equPosLabel;
								}
								else
								{
									equivalence_pos_label = subCircuitComponents.FirstOrDefault();
								}
							}
							if (new FTCircuit.ComponentList<FTComponent>(_fcomps).SingleOrDefault() != null && equivalence_pos_label != null)
							{
								FTCircuit parent = _fcs[0];
								if (!equivalence_pos_label.GraphProps.targets_for_dyncont.Contains(parent))
								{
									equivalence_pos_label.GraphProps.targets_for_dyncont.Add(parent);
								}
								string dyncont_text = (float.Parse(str2) + 1f).ToString();
								equivalence_pos_label.GraphProps.dyncont_text = dyncont_text;
								FTComponent.ComponentIdent[] idents3 = equivalence_pos_label.GraphProps.idents;
								foreach (FTComponent.ComponentIdent ident3 in idents3)
								{
									bool dyncont2 = ident3.dyncont;
									ident3.dyncont = true;
									ident3.dync_text = dyncont_text;
									if (!dyncont2)
									{
										ident3._f3484_(equivalence_pos_label);
									}
								}
							}
						}
						new_prj._f42c0_(tmp_index_filename);
						return true;
					});
					string pos_file = FTCircuit.GetTempPostScriptFile(new_prj, ref str_optional_plan_name, istemp: false, out var _);

					new_prj._f4252_._f4251_();
					string new_text2 = await Task.Run(() => new_prj.EvalTemplateText(frontpageData.plan_type_output_file, frontpageData.branch, new_prj._f4292_(), new XString(new_prj.EvalTemplateMacros(frontpageData.title3, frontpageData.title1, frontpageData.title2)), null, new_prj._f4252_));
					(string, string)[] esikat1 = new (string, string)[2]
					{
						("siemensikat1.svg", "Siemensikat1.svg"),
						("etelikat1.svg", "ETELikat1.svg")
					};
					for (int i = 0; i < esikat1.Length; i++)
					{
						(string, string) esikat1_key_value = esikat1[i];
						if (SharedResources.odt_styles.ContainsKey(esikat1_key_value.Item1))
						{
							string ST_ = "&" + esikat1_key_value.Item2 + ";";
							SharedResources.OdtStyleTypes style = (SharedResources.OdtStyleTypes)((i == 0) ? 1 : 2);
							if (new_text2.Contains(ST_))
							{
								new_text2 = SharedResources.CheckResourceFile(new_text2, new OdtInputOutputs(), SharedResources.OdtStyleTypes.PDFiCaseIkatHeader, true, style);
							}
						}
					}
					new_text2 = SharedResources.CheckResourceFile(new_text2, new OdtInputOutputs());
					string combinedText = await Task.Run(() =>
					{
						FTAssert.Assert(SharedResources.odt_styles.ContainsKey("page_size"));
						string page_size = SharedResources.odt_styles["page_size"] is string page_size_text ? page_size_text.Split('\n')[0] : "A4";
						FTCircuit.InputData input_data = new FTCircuit.InputData();
						input_data._c133_ = new FTFilename(pos_file, is_temporary: true);
						input_data._c133_.PageSize = new FTFilename.PageSizeByName(page_size);
						input_data._c131_ = new FTFilename(pos_file, is_temporary: true);
						input_data._c131_.PageSize = new FTFilename.PageSizeByName(page_size);
						input_data._c131_.DoLastPage = true;
						input_data._c131_.Backside = 2;
						OdtInputOutputs odtInputOutputs = new OdtInputOutputs();
						odtInputOutputs.all_plans_extension = "xsl|xslt";
						// The application name here is AppName and AppTitle joined with no
						// separator, unlike the " v" joint used in the PDF variant.
						odtInputOutputs.appname = AppName + AppTitle;
						new_text2 = FTCircuit._f31f2_(file_from_parm: false, new_text2, null, input_data, odtInputOutputs, out bool _);

						if (new_prj.BarTable == null)
						{
							new_prj.BarTable = new FTPBarTable(AppName + AppTitle);
						}

						return FTIdentCode.先儲存圖檔並處理共用元件(frontpageData, plan_type, frontpageData.branch, save_single_file, new_text2, ref str_optional_plan_name, tmp_index_filename, new_prj, null);
					});
				}
				finally
				{
					await Task.Run(() => SharedResources.LoadDBsIfNull());
				}
			}

			return (txt_of_pdf, circ: new_comps, prj: new_prj, warnings);
		}

		#endregion

		/// <summary>
		/// Orders components by origin X. The difference is truncated to int, so 10.4 against 10.0
		/// gives 0 and the two compare as equal, and so do differences up to just under 1 in either
		/// direction.
		/// </summary>
		private class OriginXComparer : IComparer<FTComponent>
		{
			public int Compare(FTComponent a, FTComponent b)
			{
				int differ = (int)(a.GraphProps.origin.X - b.GraphProps.origin.X);
				return differ;
			}
		}

		private static Dictionary<long, string> ori_con_designations = new Dictionary<long, string>();

		/// <summary>
		/// Handle for the main symbol database, created lazily by AssembleIdentCode and shared by
		/// every instance until its file no longer exists.
		/// </summary>
		private static FTIdent._c14d_ Ident = null;

		/// <summary>
		/// Handle for the 2D variant database, created and reused on the same terms as Ident.
		/// </summary>
		private static FTIdent._c14d_ ident2D = null;

		private static Dictionary<string, FTCircuit> sym_lib_graphics = new Dictionary<string, FTCircuit>();

		/// <summary>
		/// Clones comps through a temporary circuit, appends the clones to circs and shifts each
		/// clone's origin X by x_offset. It returns the largest of x_offset and the clones' right
		/// edges, read after shifting, plus a gap of 24. With offset 100 and edges 130 and 160 the
		/// result is 184; null comps returns the offset unchanged.
		/// </summary>
		internal static double AppendClonedComponents(FTCircuit.ComponentList<FTComponent> circs, FTCircuit.ComponentList<FTComponent> comps, double x_offset)
		{
			if (comps != null)
			{
				FTCircuit.ComponentList<FTComponent> comps_clone = new FTCircuit((FTKB)null, comps).Clone(true, true, true);

				// The clones are appended before they are shifted; the shift applies to those same
				// objects, so circs sees the shifted positions.
				circs.AddRange(comps_clone);
				double right = x_offset;
				foreach (FTComponent comp_2 in comps_clone)
				{
					comp_2.GraphProps.origin.X += x_offset;

					if (comp_2.GraphProps.right > right)
					{
						right = comp_2.GraphProps.right;
					}
				}

				x_offset = right + 24.0;
			}
			return x_offset;
		}
	}
}
