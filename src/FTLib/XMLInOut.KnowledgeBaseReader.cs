/*
 * Builds an FTKB knowledge base from an XML file, or adds to one from an XML string, and also
 * holds a small bitmap-drawing overload. make_FT_KB walks the groups inside the root element in
 * document order. It fills the shared enumerations and aliases dictionaries and the grafcet
 * condition list, and hands each section element to the recursive private Add_section, which turns
 * it into an FTClass with parameters, gates and slots. The public Add_section(string) reuses the
 * knowledge base and dictionaries left by an earlier make_FT_KB, so it only works after one has
 * succeeded. Both entry points close the reader in a finally block and then set it to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FTLib;
using imx;
using FTIdent;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace FTLib
{
	public partial class XMLInOut
	{
		#region Knowledge base input
		//==============================================================
		private void Add_section( XmlReader input, FTKB.FTClass current_class, 
			Dictionary<string, Dictionary<string, int>> enumerations, Dictionary<string, Dictionary<string, int>> parent_enum_mapping,
			Dictionary<string, Dictionary<string, string>> aliases )
		{
			// Reads one section element and its nested children into a class below current_class.
			// The reader must be positioned on the section's start tag; a non-empty section that
			// reads through normally leaves the reader on its own end tag. Any exception ends the
			// section silently, and whatever was already added to the class stays.
			bool exclude_from_release_version = ReadBoolAttribute( "exclude-from-release-version", false );

			// SECTION
			try
			{
				// The section type comes from the _f45cf_ attribute and falls back to _f45e9_.
				// When both are empty, no class is looked up or changed.
				string section_type = ReadString( _f45cf_, "" );
				
				if(section_type == null || section_type.Length < 1)
				{
					section_type = ReadString( _f45e9_, "" );
				}
				if(section_type != null && section_type.Length > 0)
				{
					// file_version defaults to 100 when the attribute is absent, and it is the
					// value the version check below compares with.
					int file_version = ReadIntegerAttribute(_f4597_, 100);

					// find an existing section matching this format
					FTKB.FTClass section_class = _f12fb_.GetClass(section_type, current_class, file_version, true);

					// The catalogue already holds a newer definition of this type, so this older
					// one is dropped, children included, and the reader moves past it.
					if (section_class.version > file_version)
					{
						SkipElement();
						return;
					}

					if (exclude_from_release_version)
					{
						// This only ever sets the mark, so a false or missing attribute never
						// clears a mark left by an earlier definition of the same type.
						section_class.quick_deploy_only = true;
					}

					// The optional string attributes below overwrite the class only when present
					// and non-empty, so a later definition keeps earlier values for any attribute
					// it omits. The wrap, tab, version, domains and help-id reads that follow
					// assign every time.
					string parameter_tag = ReadString(_f45da_, "");
					if (parameter_tag != null && parameter_tag.Length > 0)
					{
						section_class.section_parameter_tag = parameter_tag;
					}

					string s_name;
					s_name = ReadString("title", "");
					if (!string.IsNullOrEmpty(s_name))
					{
						section_class.Title = s_name;
					}

					s_name = ReadString(_f460e_, "");
					if (!string.IsNullOrEmpty(s_name))
					{
						section_class.target_num = s_name;
					}

					s_name = ReadString(_f46ea_, "");
					if (!string.IsNullOrEmpty(s_name))
					{
						section_class.object_name = s_name;
					}

					s_name = ReadString(_f460f_, "");
					if (s_name != null && s_name.Length > 0)
					{
						section_class.popup = s_name;
					}

					section_class._wrapText = ReadBoolAttribute(_f4611_, false);
					section_class.has_tab = ReadBoolAttribute( _f460c_, false);
					// The class's current file_version is the fallback, so it changes only when
					// the attribute is given.
					section_class.file_version = ReadIntegerAttribute("file-version", section_class.file_version);
					section_class.domains = ReadString("domains", "PHE");
					section_class.HelpTopic = ReadString("help-id", null);

					// The whole _f45e9_ value is tried first as an alias key. Otherwise each
					// space-separated word is tried: the first match becomes display_names and
					// later matches are appended to alias_display_names. For example, "pump valve"
					// with both words in aliases gives display_names = aliases["pump"] plus one
					// alias_display_names entry, aliases["valve"].
					s_name = ReadString(_f45e9_, "");
					if (s_name != null && s_name.Length > 0)
					{
						section_class.section_type = s_name;

						if (aliases.ContainsKey(s_name))
						{
							section_class.display_names = aliases[s_name];
						}
						else
						{
							string[] alias_names = s_name.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

							for (int i = 0; i < alias_names.Length; ++i)
							{
								string alias_name = alias_names[i];

								if (aliases.ContainsKey(alias_name))
								{
									if (section_class.display_names.Count < 1)
									{
										section_class.display_names = aliases[alias_name];
									}
									else
									{
										section_class.alias_display_names.Add(aliases[alias_name]);
									}
								}
							}
						}
					}

					// As a last fallback the parameter tag is used as an alias key. This also runs
					// when no _f45e9_ attribute was given.
					if (section_class.display_names.Count == 0 && aliases.ContainsKey(parameter_tag))
					{
						section_class.display_names = aliases[parameter_tag];
					}

					// CHILD ITEMS
					if(!input.IsEmptyElement)
					{
						// This is a copy of the parent's mapping. Enumeration parameters declared
						// here are therefore visible to nested sections, but not to the parent or
						// to sibling sections.
						Dictionary<string, Dictionary<string, int>> current_enum_mapping = new Dictionary<string, Dictionary<string, int>>(parent_enum_mapping);

						// Gate, parameter, VAR and facet elements are read from their attributes
						// alone, so the first end tag reached is taken as this section's own.
						// Nested sections and unknown elements consume their whole subtree before
						// the loop continues.
						while (input.Read())
						{
							if (input.NodeType == XmlNodeType.Element)
							{
								if (input.Name == _f45d9_)
								{
									Add_section(input, section_class, enumerations, current_enum_mapping, aliases);
								}
								// GATE
								else if (input.Name == _f456f_)
								{
									// Each gate attribute is stored as a slot string prefixed with
									// the gate number, so several gates share one slot name. For
									// gate "A" with id "3", the slot "gate_num" gets "A:3". A gate
									// without a _f45cf_ attribute adds nothing.
									string gate_num = ReadString(_f45cf_, "");
									string gate_id = ReadString(_f45e9_, "");

									if (gate_num != null && gate_num.Length > 0)
									{
										int gn = 15;
										// Only a numeric id is recorded. If TryParse fails, the
										// gate_num slot is skipped but the other attributes are
										// still stored.
										bool succeeded = Int32.TryParse(gate_id, out gn);

										if (succeeded)
										{
											section_class.AddSlotString("gate_num", gate_num + ":" + gn.ToString());
										}

										// A gate numbered "M" whose _f45f4_ attribute contains
										// "label" is left out of the _f45cf_ slot. Its other
										// attributes are still added.
										if (gate_num != "M" || !ReadString(_f45f4_, "").Contains("label"))
											section_class.AddSlotString(_f45cf_, gate_num);

										s_name = ReadString(_f45f8_, "");
										if (!string.IsNullOrEmpty(s_name))
										{
											section_class.AddSlotString(_f45f8_, gate_num + ":" + s_name);
										}

										s_name = ReadString(_f45f6_, "");
										if (!string.IsNullOrEmpty(s_name))
										{
											section_class.AddSlotString(_f45f6_, gate_num + ":" + s_name);
										}

										s_name = ReadString(_f45f5_, "");
										if (!string.IsNullOrEmpty(s_name))
										{
											section_class.AddSlotString(_f45f5_, gate_num + ":" + s_name);
										}

										s_name = ReadString(_f45f7_, "");
										if (!string.IsNullOrEmpty(s_name))
										{
											section_class.AddSlotString(_f45f7_, gate_num + ":" + s_name);
										}

										int i_name = ReadIntegerAttribute(_f458a_, 0);
										if (i_name != 0)
										{
											section_class.AddSlotString(_f458a_, gate_num + ":" + i_name.ToString());
										}

										i_name = ReadIntegerAttribute(_f458b_, 0);
										if (i_name != 0)
										{
											section_class.AddSlotString(_f458b_, gate_num + ":" + i_name.ToString());
										}

										// Only non-default values are stored:
										// warning-open-connector when false and sim-only when
										// true. Gate "A" therefore gets "A:False" or "A:True" only
										// where it deviates from the default.
										bool _b_name = ReadBoolAttribute("warning-open-connector", true);
										if (!_b_name)
										{
											section_class.AddSlotString("warning-open-connector", gate_num + ":" + _b_name.ToString());
										}

										_b_name = ReadBoolAttribute("sim-only", false);
										if (_b_name)
										{
											section_class.AddSlotString("sim-only", gate_num + ":" + _b_name.ToString());
										}

										s_name = ReadString(_f473c_, "");
										if (!string.IsNullOrEmpty(s_name))
										{
											section_class.AddSlotString(_f473c_, gate_num + ":" + s_name);
										}
									}
								}
								// PARAMETER
								else if (input.Name == _f45db_ || input.Name == _f45dc_ || input.Name == _f45dd_ || input.Name == _f45e6_ || input.Name == _f45e7_)
								{
									// All attributes are read before the name check, and a
									// parameter without a name is ignored entirely.
									string parameter_name = ReadString(_f45cf_, "");
									string parameter_type = ReadString(_f45ee_, "");
									string parameter_display_name = ReadString(_f45f0_, "");
									string constraints = ReadString("constraints", "");
									string parameter_caption = ReadString(_f45f1_, "");
									string parameter_caption_eng = ReadString(_f45f2_, "");
									int num_units = ReadIntegerAttribute(_f45b1_, 0);
									// Whether AddParameter receives a current value depends only
									// on a non-empty _f455f_ attribute. Each type branch picks the
									// overload with or without that extra value.
									bool has_default_value = !string.IsNullOrEmpty(input.GetAttribute(_f455f_));
									int section_label_id = ReadIntegerAttribute(_f45ff_, -1);
									double real_min_value = ReadDoubleAttribute(_f4600_, 0);
									double real_max_value = ReadDoubleAttribute(_f4601_, 1);
									bool _random_at_sim_start = ReadBoolAttribute("random-at-sim-start", false);

									if (parameter_name != null && parameter_name.Length > 0)
									{
										string type_name;
										bool _variable;
										bool _link;
										string _low_limit;
										string _high_limit;
										string ctrl_sync;
										string offline_val;
										string popup;
										string fs4_domain;

										type_name = ReadString(_f4576_, "");
										_variable = ReadBoolAttribute("sim-var", true);
										_link = ReadBoolAttribute("link", false);
										_low_limit = ReadString(_f4685_, "");
										_high_limit = ReadString(_f4687_, "");
										ctrl_sync = ReadString("controller-sync", "");
										offline_val = ReadString("offline-val", "");
										popup = ReadString("popup", "");
										fs4_domain = ReadString("fs4-domain", "");

										Dictionary<string, int> variable_dictionary = new Dictionary<string, int>();

										// fs4-domain holds space-separated name:value pairs. For
										// example, "a:1 b:2 c x:y" yields {a:1, b:2}, skipping
										// entries without exactly one colon or with a non-integer
										// value. A repeated name makes Dictionary.Add throw, which
										// ends the whole section through the outer catch.
										if (!string.IsNullOrEmpty(fs4_domain))
										{
											string[] fs4_list = fs4_domain.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

											if (fs4_list != null && fs4_list.Length > 0)
											{
												foreach (string fs4_var_name_val in fs4_list)
												{
													string[] fs4_var_name_val_pair = fs4_var_name_val.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

													if (fs4_var_name_val_pair != null && fs4_var_name_val_pair.Length == 2)
													{
														string name = fs4_var_name_val_pair[0];
														int val = 0;
														bool succeeded = Int32.TryParse(fs4_var_name_val_pair[1], out val);
														if (succeeded)
														{
															variable_dictionary.Add(name, val);
														}
													}
												}
											}
										}

										FTKB.FTClass.FTParameter parameter = null;
										// The _f4576_ attribute selects the value type. A type
										// that is none of the four names and not in enumerations
										// leaves parameter null, yet the tag, label, range and
										// random settings below are still applied by name.
										if (type_name == "Real")
										{
											if (has_default_value)
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, _low_limit, _high_limit, ReadDoubleAttribute(_f45e0_, 0.0), ReadDoubleAttribute(_f45e3_, 0.0), ReadDoubleAttribute(_f45e4_, 0.0), ReadDoubleAttribute(_f455f_, 0.0));
											}
											else
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, _low_limit, _high_limit, ReadDoubleAttribute(_f45e0_, 0.0), ReadDoubleAttribute(_f45e3_, 0.0), ReadDoubleAttribute(_f45e4_, 0.0));
											}
										}
										else if (type_name == "Integer")
										{
											if (has_default_value)
											{
												parameter = section_class.AddParameter(
													parameter_name, parameter_type, ReadIntegerAttribute(_f45e0_, 0),
													ReadIntegerAttribute(_f45e3_, 0), ReadIntegerAttribute(_f45e4_, 0), ReadIntegerAttribute(_f455f_, 0));
											}
											else
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type,
													ReadIntegerAttribute(_f45e0_, 0), ReadIntegerAttribute(_f45e3_, 0), ReadIntegerAttribute(_f45e4_, 0));
											}
										}
										else if (type_name == "String")
										{
											if (has_default_value)
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, ReadString(_f45e0_, ""), ReadString(_f455f_, ""));
											}
											else
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, ReadString(_f45e0_, ""));
											}
										}
										else if (type_name == "Boolean")
										{
											if (has_default_value)
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, ReadBoolAttribute(_f45e0_, false), ReadBoolAttribute(_f455f_, false));
											}
											else
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, ReadBoolAttribute(_f45e0_, false));
											}
										}
										else if (enumerations.ContainsKey(type_name))
										{
											string default_selection = ReadString(_f45e0_, "");
											string current_selection = ReadString(_f455f_, "");

											// Selections are stored as the enumeration's integer
											// values, and a name missing from the enumeration maps
											// to 0. For example, with {Off:0, On:1}, a default of
											// "On" and a current value of "Auto" give def_val 1
											// and val 0.
											int def_val = enumerations[type_name].ContainsKey(default_selection) ? enumerations[type_name][default_selection] : 0;
											int val = enumerations[type_name].ContainsKey(current_selection) ? enumerations[type_name][current_selection] : 0;

											if (has_default_value)
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, def_val, ReadIntegerAttribute(_f45e3_, 0), ReadIntegerAttribute(_f45e4_, 0), val);
											}
											else
											{
												parameter = section_class.AddParameter(parameter_name, parameter_type, def_val, ReadIntegerAttribute(_f45e3_, 0), ReadIntegerAttribute(_f45e4_, 0));
											}

											// Within this section's scope the first mapping for a
											// parameter name wins, and nested sections inherit it
											// through the copy made above.
											if (!current_enum_mapping.ContainsKey(parameter_name))
											{
												current_enum_mapping.Add(parameter_name, enumerations[type_name]);
											}
										}

										if (variable_dictionary.Count > 0)
											section_class.SetValueMapping(parameter_name, variable_dictionary);

										// input.Name is still the element name here, one of the
										// five parameter tags, so the tag records which kind of
										// element declared the parameter.
										section_class.SetParameterTag(parameter_name, input.Name, _variable, _link);

										if (section_label_id >= 0)
											section_class.set_parameter_label_id(parameter_name, section_label_id);

										// The min is applied only when above 0 and the max only
										// when not 1, so a min of 0 or below, or a max of 1,
										// leaves the class's limits untouched.
										if (real_min_value > 0)
											section_class.set_parameter_min(parameter_name, real_min_value);

										if (real_max_value != 1)
											section_class.set_parameter_max(parameter_name, real_max_value);

										if (_random_at_sim_start)
											section_class.set_start_random_value(parameter_name);

										if (parameter != null)
										{
											if (!string.IsNullOrEmpty(parameter_display_name))
											{
												parameter.display_name = parameter_display_name;
											}

											if (!string.IsNullOrEmpty(constraints))
												parameter.constraints = constraints;

											if (!string.IsNullOrEmpty(parameter_caption))
												parameter.caption = parameter_caption;

											if (!string.IsNullOrEmpty(parameter_caption_eng))
												parameter.caption_eng = parameter_caption_eng;

											// A positive unit count also makes the parameter
											// visible, and customizable unless the attribute says
											// false. Without units, neither flag is touched.
											if (num_units > 0)
											{
												parameter.num_units = num_units;
												parameter.visible = true;
												parameter.customizable = ReadBoolAttribute("customizable", true);
											}

											if (!string.IsNullOrEmpty(ctrl_sync))
												parameter.controller_sync = ctrl_sync;

											if (!string.IsNullOrEmpty(offline_val))
												parameter.offline_val = offline_val;

											if (!string.IsNullOrEmpty(popup))
												parameter.popup = popup;
										}
									}
								}
								// VARIABLE
								else if (input.Name == "VAR")
								{
									// A VAR with type "picture" sets the class symbol. Any other
									// type names a slot whose value is parsed according to the
									// _f4576_ attribute.
									string var_type = ReadString(_f45ee_, "");

									if (!string.IsNullOrEmpty(var_type))
									{
										if (var_type == "picture")
										{
											string picture_name = ReadString(_f45e0_, "");

											if (picture_name != null && picture_name.Length > 0)
											{
												section_class.Symbol = picture_name;
											}
										}
										else
										{
											// A value that fails int.Parse or bool.Parse is
											// dropped by the empty catch, which affects only this
											// VAR. Value types other than the three listed are
											// ignored.
											try
											{
												string var_param_type = ReadString(_f4576_, "");
												string var_param_val_string = ReadString(_f45e0_, "");

												if (var_param_type == "String")
												{
													section_class.SetSlotString(var_type, var_param_val_string);
												}
												else if (var_param_type == "Integer")
												{
													section_class.SetSlotInt(var_type, int.Parse(var_param_val_string));
												}
												else if (var_param_type == "Boolean")
												{
													section_class.SetSlotBool(var_type, bool.Parse(var_param_val_string));
												}
											}
											catch
											{
											}
										}
									}
								}
								else if (input.Name == "facet")
								{
									// Facets go into the same slot store as VAR values, under the
									// key slot:name. For example, slot "color" and name "default"
									// give "color:default".
									string facet_name = ReadString(_f45ee_, "");
									string facet_slot = ReadString("slot", "");

									if (facet_name != null && facet_slot != null)
									{
										try
										{
											string var_param_type = ReadString(_f4576_, "");
											string var_param_val_string = ReadString(_f45e0_, "");

											if (var_param_type == "String")
											{
												section_class.SetSlotString(facet_slot + ":" + facet_name, var_param_val_string);
											}
											else if (var_param_type == "Integer")
											{
												section_class.SetSlotInt(facet_slot + ":" + facet_name, int.Parse(var_param_val_string));
											}
											else if (var_param_type == "Boolean")
											{
												section_class.SetSlotBool(facet_slot + ":" + facet_name, bool.Parse(var_param_val_string));
											}
										}
										catch
										{
										}
									}
								}
								else // SKIP TAG
								{
									// Unknown elements are skipped together with their subtree, so
									// their end tags cannot end this loop.
									SkipElement();
								}
							}
							else if (input.NodeType == XmlNodeType.EndElement)
							{
								// Reached on the section's own end tag, which leaves the reader
								// there for the caller's next Read.
								break;
							}
						}
					}
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Loads the XML file into the knowledge base held in _f12fb_ and returns it. Returns null
		/// when opening fails, any exception occurs, or the root class ends up with no children. An
		/// existing _f12fb_ is not replaced, so sections from this file are merged into classes
		/// already loaded.
		/// </summary>
		public FTKB make_FT_KB( string filename )
		{
			try
			{
				if (_f12fb_ == null)
					_f12fb_ = new FTKB();

				if (filename != null)
				{
					if (!OpenInput(filename))
						return null;
				}

				try
				{
					// track the last modified date to recognize file changes after the read
					_f12fb_.LastWriteTime = File.GetLastWriteTime(filename);

					// setup dictionaries and read in data
					enumerations = new Dictionary<string, Dictionary<string, int>>();
					// The enumerations and aliases fields are replaced on every load, and
					// Add_section(string) later reuses them.
					aliases = new Dictionary<string, Dictionary<string, string>>();

					// The outer loop looks for the _f4593_ element, and the inner loop dispatches
					// each _f459a_ group by its _f4576_ attribute. Groups are handled in document
					// order, so enumeration and object-name groups must come before the section
					// groups that look them up.
					while (input.Read())
					{
						if (input.NodeType == XmlNodeType.Element && input.Name == _f4593_)
						{
							while (input.Read())
							{
								if (input.NodeType == XmlNodeType.Element)
								{
									if (input.Name == _f459a_)
									{
										string group_type = ReadString(_f4576_, "");

										if (group_type == "enumerations")
										{
											while (input.Read())
											{
												if (input.NodeType == XmlNodeType.Element)
												{
													if (input.Name == "enumeration")
													{
														string enumeration_name;
														// LoadEnumeration reads the whole enumeration
														// element. One without a name is discarded, and a
														// repeated name throws from Add, which ends the load
														// with a null result.
														Dictionary<string, int> new_enumeration = LoadEnumeration(input, out enumeration_name);

														if (enumeration_name != null)
														{
															enumerations.Add(enumeration_name, new_enumeration);
														}
													}
												}
												else if (input.NodeType == XmlNodeType.EndElement)
												{
													break;
												}
											}
										}
										else if (group_type == "grafcet-conditions")
										{
											while (input.Read())
											{
												if (input.NodeType == XmlNodeType.Element)
												{
													if (input.Name == "condition")
													{
														if (input.HasAttributes)
														{
															// A condition is kept only when all four attributes
															// are non-empty. mo-names is split on space, comma
															// and semicolon without dropping empty parts, so "a,
															// b" gives the list "a", "", "b".
															string comp_type = ReadString("comp-type", null);
															string mo_names = ReadString("mo-names", null);
															string action = ReadString("action", null);
															string condition = ReadString("condition", null);

															if (!string.IsNullOrEmpty(comp_type) && !string.IsNullOrEmpty(mo_names) &&
																!string.IsNullOrEmpty(action) && !string.IsNullOrEmpty(condition))
															{
																FTKB.FTGrafcetCondition _conditions = new FTKB.FTGrafcetCondition(comp_type,
																	new List<string>(mo_names.Split(" ,;".ToCharArray())), action, condition);
																_f12fb_.defined_grafcet_conditions.Add(_conditions);
															}
														}
													}
												}
												else if (input.NodeType == XmlNodeType.EndElement)
												{
													break;
												}
											}
										}
										else if (group_type == "object-names")
										{
											while (input.Read())
											{
												if (input.NodeType == XmlNodeType.Element && input.Name == "text" && input.HasAttributes)
												{
													// The key is the _f45e9_ attribute, or _f45da_ when
													// the first is empty. Every other attribute whose
													// value is neither empty nor "?" is stored under its
													// own name. A duplicate key throws from Add, and the
													// whole load then returns null.
													string alias_name = ReadString(_f45e9_, null);
													string display_name = ReadString(_f45da_, null);

													if (string.IsNullOrEmpty(alias_name) && !string.IsNullOrEmpty(display_name))
														alias_name = display_name;

													if (alias_name != null)
													{
														Dictionary<string, string> _attributes = new Dictionary<string, string>(input.AttributeCount);

														input.MoveToFirstAttribute();

														do
														{
															// Inside a do-while, continue jumps to the
															// MoveToNextAttribute condition, so the two key
															// attributes are skipped without ending the loop.
															if (input.Name == _f45e9_ || input.Name == _f45da_)
																continue;

															string value = input.Value;

															if (!string.IsNullOrEmpty(value) && value != "?")
															{
																_attributes.Add(input.Name, value);
															}
														} while (input.MoveToNextAttribute());

														aliases.Add(alias_name, _attributes);

														// Moves the reader back from the last attribute to
														// the element, so the next Read advances normally.
														input.MoveToElement();
													}
												}
												else if (input.NodeType == XmlNodeType.EndElement)
												{
													break;
												}
											}
										}
										else if (group_type == _f45d8_)
										{
											while (input.Read())
											{
												if (input.NodeType == XmlNodeType.Element)
												{
													if (input.Name == _f45d9_)
													{
														// Every top-level section starts with an empty
														// enumeration mapping and is attached to the root
														// class.
														Dictionary<string, Dictionary<string, int>> current_enum_mapping = new Dictionary<string, Dictionary<string, int>>();
														Add_section(input, _f12fb_.root, enumerations, current_enum_mapping, aliases);
													}
												}
												else if (input.NodeType == XmlNodeType.EndElement)
												{
													break;
												}
											}
										}
										else // SKIP TAG
										{
											SkipElement();
										}
									}
									else // SKIP TAG
									{
										SkipElement();
									}
								}
								else if (input.NodeType == XmlNodeType.EndElement)
								{
									break;
								}
							}
							// After the root element's contents are read, the outer loop keeps
							// going until the next end tag or the end of input.
							continue;
						}
						else if (input.NodeType == XmlNodeType.EndElement)
						{
							break;
						}
					}
				}
				finally
				{
					// Runs on success and on exceptions alike, so the file is released either way
					// and later calls must open their own reader.
					input.Close();
					input = null;
				}

				// A load that leaves the root with no classes discards the whole knowledge base,
				// including classes merged from earlier loads. The field then stays null for later
				// calls.
				if (_f12fb_.root.Children == null || _f12fb_.root.Children.Count < 1)
				{
					_f12fb_ = null;
				}

				return _f12fb_;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Parses an XML string laid out like a knowledge base file, but reads only section groups.
		/// Sections are added under the existing root, using the enumerations and aliases from the
		/// last make_FT_KB. Returns the same knowledge base object, or null when none is loaded,
		/// the stream cannot be opened, or an exception occurs.
		/// </summary>
		public FTKB Add_section( string embedded_str )
		{
			try
			{
				if (_f12fb_ == null)
				{
					return null;
				}
				// The string is encoded as UTF-8 bytes so the XML reader can parse it from a
				// stream.
				using ( MemoryStream stream = new MemoryStream( Encoding.UTF8.GetBytes( embedded_str ) ) )
				{
					if (stream == null || !open_stream(stream))
						return null;

					try
					{
						while (input.Read())
						{
							if (input.NodeType == XmlNodeType.Element && input.Name == _f4593_)
							{
								while (input.Read())
								{
									if (input.NodeType == XmlNodeType.Element)
									{
										if (input.Name == _f459a_)
										{
											string group_type = ReadString(_f4576_, "");

											// Enumeration, condition and object-name groups in the
											// string are skipped, so types or aliases they define
											// are not available to these sections.
											if (group_type == _f45d8_)
											{
												while (input.Read())
												{
													if (input.NodeType == XmlNodeType.Element)
													{
														if (input.Name == _f45d9_)
														{
															Dictionary<string, Dictionary<string, int>> current_enum_mapping = new Dictionary<string, Dictionary<string, int>>();
															Add_section(input, _f12fb_.root, enumerations, current_enum_mapping, aliases);
														}
													}
													else if (input.NodeType == XmlNodeType.EndElement)
													{
														break;
													}
												}
											}
											else // SKIP TAG
											{
												SkipElement();
											}
										}
										else // SKIP TAG
										{
											SkipElement();
										}
									}
									else if (input.NodeType == XmlNodeType.EndElement)
									{
										break;
									}
								}
								continue;
							}
							else if (input.NodeType == XmlNodeType.EndElement)
							{
								break;
							}
						}
					}
					finally
					{
						input.Close();
						input = null;
					}
				}
				return _f12fb_;
			}
			catch
			{
			}
			return null;
		}
		#endregion

		#region View bitmap support

		/// <summary>
		/// Convenience overload that calls the full draw_FT_bitmap, discards the project it
		/// produces, and passes null as the final argument.
		/// </summary>
		public Bitmap draw_FT_bitmap( string filename, Graphics _graph, int width, int height, bool force_width, BackgroundWorker _bWorker )
		{
			FTProject _project = null;

			return draw_FT_bitmap( filename, _graph, width, height, force_width, out _project, _bWorker, null );
		}
		#endregion
	}
}
