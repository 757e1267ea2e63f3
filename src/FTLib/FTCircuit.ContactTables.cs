/*
 * Builds switching-element tables for the label connectors in a circuit's component list, in two
 * passes. The first pass finds components whose `_f394c_` is user placed and whose virtual
 * connector is an electric label; it either positions and shows or hides the existing label
 * component, or creates a new Table component linked both ways to the connector. New tables are
 * appended to `comps` before the second pass, so the second pass includes them. The second pass
 * turns each visible table's pin cross-reference entries into rows, fills the `contact-image.xml`
 * template in memory, renders it with `TableRenderer`, imports the result as a circuit and passes
 * it to `_f2f9b_`; whatever `_f2f9b_` collects in `newTables` is appended at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Returns the same `comps` list, extended with new components, or null if the worker asks
		/// to cancel during the second pass. An exception for one component is swallowed and only
		/// skips that component; an exception outside the loops still returns `comps`.
		/// </summary>
		private static FTCircuit.ComponentList<FTComponent> _f2f9c_(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, Hashtable objectsById, SharedResources.TranslationTable translations, double textHeight, BackgroundWorker worker)
		{
			FTCircuit.ComponentList<FTComponent> result;
			try
			{
					FTCircuit.ComponentList<FTComponent> newTables = new FTCircuit.ComponentList<FTComponent>();
					// This flag sets the visibility of existing labels and decides whether missing
					// tables are created at all.
					bool showTables = ref_circ._f2d07_;
					using (FTCircuit.ComponentList<FTComponent>.Enumerator enumerator = comps.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							FTComponent comp = enumerator.Current;
							try
							{
								// First pass: attach a table to each label connector. New tables
								// are only collected here and added to comps after this pass, so
								// the list is never changed while it is being enumerated.
								bool flag = comp._f394c_ != null && comp._f394c_.user_placed;
								if (flag)
								{
									FTConnector connector = comp.FindVirtualConnector();
									bool flag2 = connector != null && connector.domain == FTObject.Domain.ElectricLabel;
									if (flag2)
									{
										FTComponent label = connector.label_component;
										bool flag3 = label != null;
										if (flag3)
										{
											// A negative origin coordinate marks a label that has
											// not been placed yet. It gets the same placement as a
											// new table: the point `_f2d77_` returns for `comp`,
											// moved 30 units to the left.
											bool flag4 = label.GraphProps.origin.X < 0.0 || label.GraphProps.origin.Y < 0.0;
											if (flag4)
											{
												label.GraphProps.origin = _f2d77_(comps, comp, 0.5, 1.0, 0.0, 20.0, 0, 1);
												label.GraphProps.origin.X -= 30.0;
											}
											FTComponent ftcomponent = label;
											ftcomponent.GraphProps.visible = showTables;
										}
										else
										{
											bool flag5 = showTables;
											if (flag5)
											{
												// The new table is 10 by 10 units and takes the
												// component's layer or the circuit's new-object
												// layer, depending on `DrawingLayers._f2da1_`. The
												// two-way link set below lets the second pass reach
												// the connector through `parent_object`.
												FTComponent ftcomponent2 = new FTComponent(FTObject.ObjectType.Table, null, false);
												ftcomponent2.GraphProps.origin = _f2d77_(comps, comp, 0.5, 1.0, 0.0, 20.0, 0, 1);
												ftcomponent2.GraphProps.origin.X = ftcomponent2.GraphProps.origin.X - 30.0;
												ftcomponent2.GraphProps.extent.Width = 10.0;
												ftcomponent2.GraphProps.extent.Height = 10.0;
												ftcomponent2.GraphProps.layer = (ref_circ.DrawingLayers._f2da1_ ? comp.GraphProps.layer : ref_circ.DrawingLayers.new_object_layer);
												ftcomponent2.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[]
												{
													comp.designation + "SwitchingElementsTable"
												}, SharedResources.FontName, textHeight, FontStyle.Regular, 0.0, Color.Black, FTComponent.ComponentGraphics._f354f_.Center, FTComponent.ComponentGraphics._f3550_.Top, FTComponent.ComponentGraphics.FTTextBox.TextType.SwitchingElementsTable);
												ftcomponent2.GraphProps.text_box.SwitchingElementsTable.font_size = textHeight;
												ftcomponent2.GraphProps.text_box.attributeIds = new long[]
												{
													connector.ID
												};
												newTables.Add(ftcomponent2);
												connector.label_component = ftcomponent2;
												ftcomponent2.parent_object = connector;
											}
										}
									}
								}
							}
							catch
							{
							}
						}
					}
					// The tables are added only after enumeration ends, because adding to a list
					// while enumerating it would throw. `newTables` is then reused to collect the
					// components `_f2f9b_` produces.
					if (newTables.Count > 0)
					{
						comps.AddRange(newTables);
						newTables = new FTCircuit.ComponentList<FTComponent>();
					}
					using (FTCircuit.ComponentList<FTComponent>.Enumerator enumerator = comps.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							FTComponent comp2 = enumerator.Current;
							try
							{
								// Only visible tables that carry switching-element data are
								// rendered, so labels hidden in the first pass are skipped here.
								bool flag9 = comp2.GraphProps.visible && comp2.GraphProps.text_box != null && comp2.GraphProps.text_box.IsSwitchingElementsTable && comp2.GraphProps.text_box.SwitchingElementsTable != null;
								if (flag9)
								{
									// Cancellation is checked once per table, and the caller gets
									// null instead of a partly updated list.
									bool flag10 = worker != null && worker.CancellationPending;
									if (flag10)
									{
										return null;
									}
									FTCircuit.SwitchingElementsTable st_swtbl = comp2.GraphProps.text_box.SwitchingElementsTable;
									List<string> list = new List<string>();
									object obj = comp2.parent_object;
									// If the parent is not a connector, the row list stays empty
									// and the template is rendered without a contacts block.
									bool flag11 = obj is FTConnector;
									if (flag11)
									{
										FTConnector ftconnector = (FTConnector)obj;
										FTComponent component = ftconnector.component;
										bool flag12 = component._f3955_ != null && component._f3955_.entries != null;
										if (flag12)
										{
											int num = 0;
											using (IEnumerator<FTComponent.PinCrossRef.Entry> enumerator3 = ((IEnumerable<FTComponent.PinCrossRef.Entry>)component._f3955_.entries).GetEnumerator())
											{
												while (enumerator3.MoveNext())
												{
													FTComponent.PinCrossRef.Entry @switch = enumerator3.Current;
													// The sort key is the lowercased `pin1`, padded to
													// eight digits when it parses as an integer. For
													// example, "7" becomes "00000007" and "12" becomes
													// "00000012", so 7 sorts before 12, whereas plain
													// string order would put "12" first.
													string text = @switch.pin1.ToLower();
													int num2;
													bool flag13 = int.TryParse(text, out num2);
													if (flag13)
													{
														text = string.Format("{0:D8}", num2);
													}
													string text2 = @switch.pin1;
													string text3 = @switch.pin2;
													string text4 = @switch.pin3;
													string text5 = @switch.component;
													string text6 = @switch.description;
													// The row has eight tab-separated fields: sort key,
													// designation, description, pin1, pin2, pin3,
													// component and terminal id. Designation and
													// description lose their leading and trailing tabs
													// so the later split keeps the fields aligned.
													string text7 = string.Concat(new string[]
													{
														text,
														"\t",
														TrimTabs(component.designation),
														"\t",
														TrimTabs(text6),
														"\t",
														text2,
														"\t",
														text3,
														"\t",
														text4,
														"\t",
														text5,
														"\t",
														@switch.terminal_id.ToString()
													});
													// Angle brackets become dashes so that the values,
													// written later into XML attribute text, do not open
													// or close tags.
													text7 = text7.Replace("<", "-");
													text7 = text7.Replace(">", "-");
													list.Add(text7);
													num++;
												}
											}
											// If the cross-reference has no entries, the table is
											// hidden and no rendering is done for it.
											bool flag14 = num < 1;
											if (flag14)
											{
												list.Add("zzz\t" + component.designation + "\t" + FTConst.ChangeoverState + "\t#\t#\t#\t#");
												comp2.GraphProps.visible = false;
												continue;
											}
										}
										else
										{
											// If the connector's component has no cross-reference
											// entries, the table is hidden and skipped.
											comp2.GraphProps.visible = false;
											continue;
										}
									}
									// Sorting on the leading key orders the table rows by `pin1`.
									list.Sort();
									// Absolute values keep the scale factors positive for mirrored
									// tables. These values feed both the template's export scale
									// and `_f2f9b_`.
									double num3 = Math.Abs(comp2.GraphProps.scale_x);
									double num4 = Math.Abs(comp2.GraphProps.scale_y);
									string text8 = Path.Combine(SharedResources.TemplatePath, "contact-image.xml");
									string[] array = SharedResources.ReadTemplateLines(text8);
									int num6 = 0;
									FTCircuit ftcircuit = null;
									using (MemoryStream memoryStream = new MemoryStream())
									{
										using (StreamWriter streamWriter = new StreamWriter(memoryStream))
										{
											bool flag15 = false;
											// Every branch advances `num6`, but the end of the
											// array is checked only after a plain copied line. The
											// template must therefore end with such a line;
											// otherwise indexing past the end throws, and the
											// catch below drops this table.
											for (;;)
											{
												string text9 = array[num6];
												// `flag15` marks lines inside the template's own
												// styles section. Those lines, through the closing
												// `</section>`, are dropped and replaced by the
												// generated styles written just before the tables
												// section.
												bool flag16 = flag15 && text9.Contains("</section>");
												if (flag16)
												{
													flag15 = false;
													num6++;
												}
												else
												{
													bool flag17 = flag15 || text9.Contains("<section type=\"styles\"");
													if (flag17)
													{
														flag15 = true;
														num6++;
													}
													else
													{
														bool flag18 = text9.Contains("~");
														if (flag18)
														{
															// Only the first `~word` token on a line is
															// replaced, with its translation from `TransProg`.
															Match match = Regex.Match(text9, "(~\\w*)");
															bool flag19 = match.Success && match.Groups.Count > 1;
															if (flag19)
															{
																text9 = text9.Replace(match.Groups[1].ToString(), SharedResources.TransProg(match.Groups[1].ToString()));
															}
														}
														bool flag20 = text9.Contains("<section type=\"tables\"");
														if (flag20)
														{
															// Two styles, "link" and "conn-descr", share the
															// table's font and style at height 8. Colors are
															// written as eight-digit ARGB hex, so `Color.Black`
															// becomes `#FF000000`.
															streamWriter.WriteLine("<section type=\"styles\">");
															StringBuilder stringBuilder = new StringBuilder();
															streamWriter.Write("<style name=\"link\" ");
															stringBuilder.Append("font=\"" + st_swtbl.font_name + "\" ");
															stringBuilder.Append("height=\"" + 8.ToString() + "\" ");
															stringBuilder.Append("style=\"" + XMLInOut.FontStyleToString(st_swtbl.font_style) + "\" ");
															stringBuilder.Append("color=\"" + string.Format("#{0:X8}", st_swtbl.fore_color.ToArgb()) + "\" ");
															stringBuilder.Append("grid-color=\"" + string.Format("#{0:X8}", st_swtbl._f244_.ToArgb()) + "\" ");
															streamWriter.Write(stringBuilder);
															streamWriter.WriteLine("/>");
															stringBuilder = new StringBuilder();
															streamWriter.Write("<style name=\"conn-descr\" ");
															stringBuilder.Append("font=\"" + st_swtbl.font_name + "\" ");
															stringBuilder.Append("height=\"" + 8.ToString() + "\" ");
															stringBuilder.Append("style=\"" + XMLInOut.FontStyleToString(st_swtbl.font_style) + "\" ");
															stringBuilder.Append("color=\"" + string.Format("#{0:X8}", st_swtbl.fore_color.ToArgb()) + "\" ");
															stringBuilder.Append("grid-color=\"" + string.Format("#{0:X8}", st_swtbl._f244_.ToArgb()) + "\" ");
															streamWriter.Write(stringBuilder);
															streamWriter.WriteLine("/>");
															streamWriter.WriteLine("</section>");
															streamWriter.WriteLine(text9);
															num6++;
														}
														else
														{
															bool flag21 = text9.Contains("<table ");
															if (flag21)
															{
																double line_space = 1.0;
																double cell_space = 1.0;
																// Text is laid out at height 8, so this factor
																// scales it to the table's font size. For example,
																// `font_size` 12 with `scale_x` 1 gives
																// `exp-scale-x` 1.5.
																double value = st_swtbl.font_size / 8.0;
																text9 = text9.Replace("<table ", "<table " + string.Format(SharedResources.NumberFormat, "exp-scale-x=\"{0}\" exp-scale-y=\"{1}\" line-space=\"{2}\" cell-space=\"{3}\" ", new object[]
																{
																	num3 * value,
																	num4 * value,
																	line_space,
																	cell_space
																}));
																streamWriter.WriteLine(text9);
																bool flag22 = list != null && list.Count > 0;
																if (flag22)
																{
																	streamWriter.WriteLine("<contacts>");
																	int num8 = 0;
																	while (num8 < list.Count)
																	{
																		// A row needs at least eight fields. The sort key
																		// and designation (fields 0 and 1) are not written;
																		// the description becomes the contact type.
																		string[] array2 = list[num8].Split(new char[]
																		{
																			'\t'
																		});
																		bool flag23 = array2.Length > 7;
																		if (flag23)
																		{
																			streamWriter.WriteLine(string.Concat(new string[]
																			{
																				"<contact type=\"",
																				array2[2],
																				"\" pin1=\"",
																				array2[3],
																				"\" pin2=\"",
																				array2[4],
																				"\" pin3=\"",
																				array2[5],
																				"\" link=\"",
																				array2[6],
																				"\" link-refs=\"",
																				array2[7],
																				"\" />"
																			}));
																		}
																		num8++;
																	}
																	streamWriter.WriteLine("</contacts>");
																}
																num6++;
															}
															else
															{
																streamWriter.WriteLine(text9);
																num6++;
																bool flag24 = num6 >= array.Length;
																if (flag24)
																{
																	break;
																}
															}
														}
													}
												}
											}
											// Flushing pushes the writer's buffered text into the
											// stream, and rewinding lets the renderer read it from
											// the start.
											streamWriter.Flush();
											memoryStream.Position = 0L;
											FTTable.TableRenderer tableRenderer = new FTTable.TableRenderer();
											// If the render result is null, or the stream fails to
											// open or import, `ftcircuit` stays null and nothing
											// is added for this table.
											MemoryStream memoryStream2 = tableRenderer.Render(memoryStream, false);
											bool flag25 = memoryStream2 != null;
											if (flag25)
											{
												XMLInOut xmlinOut = new XMLInOut(null)
												{
													_f475c_ = true,
													_f4758_ = true
												};
												bool flag26 = xmlinOut.open_stream(memoryStream2);
												if (flag26)
												{
													ftcircuit = xmlinOut.Import_FT2(null, null);
												}
											}
										}
									}
									bool flag27 = ftcircuit != null;
									if (flag27)
									{
										// Components collected by `_f2f9b_` are added to `comps`
										// only after this enumeration ends.
										_f2f9b_(ref_circ, newTables, comp2, num3, num4, ftcircuit, false);
									}
								}
							}
							catch
							{
							}
						}
					}
					bool flag28 = newTables.Count > 0;
					if (flag28)
					{
						comps.AddRange(newTables);
					}
			}
			catch
			{
			}
			result = comps;
			return result;
		}

		/// <summary>
		/// Resolves a component's description. When the component's own DKI description is
		/// non-empty, it is returned through `_f3912_` with the translations. Otherwise the method
		/// follows a positive `designation_id` to another `FTComponent` in `objectsById` and
		/// repeats there. It returns an empty string when there is no such component or when an
		/// exception is thrown.
		/// </summary>
		private static string _f2fa3_(FTComponent comp, Hashtable objectsById, SharedResources.TranslationTable translations)
		{
			string result;
			try
			{
				bool flag = !string.IsNullOrEmpty(comp.DKI.description);
				if (flag)
				{
					result = comp.DKI._f3912_(translations);
				}
				else
				{
					bool flag2 = comp._f340c_.designation_id > 0L && objectsById.ContainsKey(comp._f340c_.designation_id) && objectsById[comp._f340c_.designation_id] is FTComponent;
					if (flag2)
					{
						result = _f2fa3_((FTComponent)objectsById[comp._f340c_.designation_id], objectsById, translations);
					}
					else
					{
						result = "";
					}
				}
			}
			catch
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Null or empty input gives an empty string. Otherwise only leading and trailing tabs are
		/// removed, and inner tabs stay.
		/// </summary>
		private static string TrimTabs(string str)
		{
			string text = string.IsNullOrEmpty(str) ? "" : str.Trim(new char[]
			{
				'\t'
			});
			return text;
		}
	}
}
