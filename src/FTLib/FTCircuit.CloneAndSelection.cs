/*
 * Builds detached copies of a circuit's components and answers selection and visibility queries
 * over its component list. Clone works in passes. First, under the circuit lock, it copies each
 * component and the lines on its connectors. Next it redirects each copy's references
 * (connections, labels, groups, member lists, attribute texts) through the _f34bf_ field and drops
 * those pointing outside this circuit. When new IDs are requested, it then rewrites stored numeric
 * IDs using a table from CollectObjectIDs, and finally clears _f34bf_ on the copies.
 * RemoveUnnecessaryObjects prunes loose line ends and unused connectors until a pass changes
 * nothing, and most query methods take a max where a positive value stops the scan at that many
 * matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Returns a new list holding a copy of each component in this circuit, with the copies'
		/// references aimed at each other rather than at the originals. References to components
		/// outside this circuit are set to null or dropped from lists. The list is registered
		/// through RegisterClonedComponents before the lock is released, while rewriting of stored
		/// numeric IDs happens afterwards, outside the lock. Copies are returned with changed set
		/// to false.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> Clone(bool copy_primitives, bool assign_new_ids, bool copy_attributes)
		{
			copy_attributes = true;
			ComponentList<FTComponent> CArrayList = null;
			// Scratch list reused by every GetAllConnectors call in this method.
			List<FTConnector> list = new List<FTConnector>();
			// The lock covers copying, relinking and registration, so all copies are taken from
			// one state of Components.
			lock (this)
			{
				// The copy keeps the same deleted_ids list contents, but as a separate list so
				// reordering one circuit does not affect the other.
				CArrayList = new ComponentList<FTComponent>(this.Components.Count, this.Components._fea7_)
				{
					deleted_ids = new List<long>(this.Components.deleted_ids)
				};
				// Keyed by original component IDs, and only membership is ever tested, to decide
				// whether a referenced component belongs to this circuit. Dictionary.Add throws if
				// two components share an ID, which ends the clone with that exception.
				Dictionary<long, FTComponent> dictionary = new Dictionary<long, FTComponent>(this.Components.Count);
				foreach (FTComponent ftcomponent in this.Components)
				{
					FTComponent ftcomponent2 = ftcomponent.Clone(copy_primitives, assign_new_ids, copy_attributes);
					CArrayList.Add(ftcomponent2);
					dictionary.Add(ftcomponent.ID, ftcomponent2);
					// Walks the layers of original and copy in parallel by index, so the copy is
					// read as having the same layer count and connector array lengths as its
					// original.
					for (int i = 0; i < ftcomponent.GraphProps.Layers.Length; i++)
					{
						FTComponent.ComponentGraphics.GraphicsLayer layer = ftcomponent.GraphProps.Layers[i];
						FTComponent.ComponentGraphics.GraphicsLayer layer2 = ftcomponent2.GraphProps.Layers[i];
						if (layer._f36d1_ != null && layer._f36d1_.Length != 0)
						{
							for (int j = 0; j < layer._f36d1_.Length; j++)
							{
								FTConnector ftconnector = layer._f36d1_[j];
								FTConnector ftconnector2 = layer2._f36d1_[j];
								// Lines hang off connectors rather than sitting in Components, so
								// each one is copied here and linked to the copied connector in
								// both directions.
								if (ftconnector.line != null)
								{
									FTLine ftline = ftconnector.line.Clone(assign_new_ids, copy_attributes, true);
									ftconnector2.line = ftline;
									ftline.connector = ftconnector2;
								}
							}
						}
					}
				}
				// Second pass, run once every copy exists: for each reference a copy holds, the
				// object stored in that reference's _f34bf_ field is put in its place.
				foreach (FTComponent ftcomponent3 in CArrayList)
				{
					foreach (FTConnector ftconnector3 in ftcomponent3.GetAllConnectors(list))
					{
						// The copied connector's _f34bf_ is followed to a connector whose
						// connection is looked up and mapped the same way.
						FTConnector ftconnector4 = (FTConnector)ftconnector3._f34bf_;
						FTConnector connection = ftconnector4.connection;
						if (connection != null)
						{
							// A partner without an _f34bf_ value leaves the connection null;
							// otherwise the partner's connection is set back to this connector, so
							// both ends agree even if the partner is visited later.
							ftconnector3.connection = (FTConnector)connection._f34bf_;
							if (ftconnector3.connection != null)
							{
								ftconnector3.connection.connection = ftconnector3;
							}
						}
						// A connector label is redirected only when its _f34bf_ is set; it is then
						// kept only if it belongs to this circuit, and gets the connector's ID as
						// owner and the connector as parent_object. With _f34bf_ null the
						// reference is left untouched.
						FTComponent attached_component = ftconnector3.label_component;
						if (attached_component != null)
						{
							if (attached_component._f34bf_ != null)
							{
								bool ftcomponent4 = dictionary.ContainsKey(ftconnector3.label_component.ID);
								if (ftcomponent4)
								{
									ftconnector3.label_component = (FTComponent)ftconnector3.label_component._f34bf_;
									this.SetOwnerId(ftconnector3.label_component, ftconnector3.ID);
									ftconnector3.label_component.parent_object = ftconnector3;
								}
								else
								{
									ftconnector3.label_component = null;
								}
							}
						}
						FTLine line2 = ftconnector3.line;
						if (line2 != null)
						{
							FTLine line3 = line2;
							// Same keep-or-clear rule as connector labels, but with the line as
							// owner and parent and no _f34bf_ check first.
							if (line3.label_component != null)
							{
								bool ftcomponent5 = dictionary.ContainsKey(line3.label_component.ID);
								if (ftcomponent5)
								{
									line3.label_component = (FTComponent)line3.label_component._f34bf_;
									this.SetOwnerId(line3.label_component, line3.ID);
									line3.label_component.parent_object = line3;
								}
								else
								{
									line3.label_component = null;
								}
							}
							if (copy_attributes)
							{
								// Attribute texts get the attribute's ID as owner but the line as
								// parent_object. An in-circuit text whose _f34bf_ is null keeps
								// its old reference, and an out-of-circuit one is cleared.
								foreach (FTComponent.ComponentAttribute componentAttribute in line3._f344f_)
								{
									if (componentAttribute.text_component != null)
									{
										bool ftcomponent6 = dictionary.ContainsKey(componentAttribute.text_component.ID);
										if (ftcomponent6)
										{
											if (componentAttribute.text_component._f34bf_ != null)
											{
												componentAttribute.text_component = (FTComponent)componentAttribute.text_component._f34bf_;
												this.SetOwnerId(componentAttribute.text_component, componentAttribute.ID);
												componentAttribute.text_component.parent_object = line3;
											}
										}
										else
										{
											componentAttribute.text_component = null;
										}
									}
								}
							}
						}
					}
					// Rebuilt as a new list of mapped members, dropping any member without
					// _f34bf_; each kept member gets this copy as parent_object. Example: three
					// members of which one has no _f34bf_ give a list of two.
					if (ftcomponent3._f395a_ != null)
					{
						List<FTComponent> list2 = new List<FTComponent>(ftcomponent3._f395a_.Count);
						foreach (FTComponent ftcomponent7 in ftcomponent3._f395a_)
						{
							if (ftcomponent7._f34bf_ != null)
							{
								list2.Add((FTComponent)ftcomponent7._f34bf_);
								((FTComponent)ftcomponent7._f34bf_).parent_object = ftcomponent3;
							}
						}
						ftcomponent3._f395a_ = list2;
					}
					// connector_list, cable_list and connected_to are rebuilt the same way,
					// dropping unmapped members, but no parent_object is set on them.
					if (ftcomponent3.connector_list != null)
					{
						FTCircuit.ComponentList<FTComponent> CArrayList2 = new FTCircuit.ComponentList<FTComponent>(ftcomponent3.connector_list.Count, this._fea7_);
						foreach (FTComponent cconnector in ftcomponent3.connector_list)
						{
							if (cconnector._f34bf_ != null)
							{
								CArrayList2.Add((FTComponent)cconnector._f34bf_);
							}
						}
						ftcomponent3.connector_list = CArrayList2;
					}
					if (ftcomponent3.cable_list != null)
					{
						FTCircuit.ComponentList<FTComponent> CArrayList3 = new FTCircuit.ComponentList<FTComponent>(ftcomponent3.cable_list.Count, this._fea7_);
						foreach (FTComponent ccable in ftcomponent3.cable_list)
						{
							if (ccable._f34bf_ != null)
							{
								CArrayList3.Add((FTComponent)ccable._f34bf_);
							}
						}
						ftcomponent3.cable_list = CArrayList3;
					}
					// Unlike connector labels, no _f34bf_ check happens here: an in-circuit label
					// is replaced by its _f34bf_ value even if that value is null.
					FTComponent clinked_to = ftcomponent3.label_component;
					if (clinked_to != null)
					{
						bool ftcomponent8 = dictionary.ContainsKey(ftcomponent3.label_component.ID);
						if (ftcomponent8)
						{
							ftcomponent3.label_component = (FTComponent)ftcomponent3.label_component._f34bf_;
							this.SetOwnerId(ftcomponent3.label_component, ftcomponent3.ID);
							ftcomponent3.label_component.parent_object = ftcomponent3;
						}
						else
						{
							ftcomponent3.label_component = null;
						}
					}
					// Group membership survives only when the group parent is in this circuit;
					// otherwise the copy becomes ungrouped. GroupParent and end_component get no
					// owner ID or parent_object.
					FTComponent cparent_component = ftcomponent3.GroupParent;
					if (cparent_component != null)
					{
						bool ftcomponent9 = dictionary.ContainsKey(ftcomponent3.GroupParent.ID);
						if (ftcomponent9)
						{
							ftcomponent3.GroupParent = (FTComponent)ftcomponent3.GroupParent._f34bf_;
						}
						else
						{
							ftcomponent3.GroupParent = null;
						}
					}
					if (ftcomponent3.connected_to != null)
					{
						FTCircuit.ComponentList<FTComponent> CArrayList4 = new FTCircuit.ComponentList<FTComponent>(ftcomponent3.connected_to.Count, this._fea7_);
						foreach (FTComponent cconnected_to in ftcomponent3.connected_to)
						{
							if (cconnected_to._f34bf_ != null)
							{
								CArrayList4.Add((FTComponent)cconnected_to._f34bf_);
							}
						}
						ftcomponent3.connected_to = CArrayList4;
					}
					FTComponent cend = ftcomponent3.end_component;
					if (cend != null)
					{
						bool ftcomponent10 = dictionary.ContainsKey(ftcomponent3.end_component.ID);
						if (ftcomponent10)
						{
							ftcomponent3.end_component = (FTComponent)ftcomponent3.end_component._f34bf_;
						}
						else
						{
							ftcomponent3.end_component = null;
						}
					}
					// Same attribute rule as for lines, with this copy as parent_object.
					if (copy_attributes)
					{
						foreach (FTComponent.ComponentAttribute componentAttribute2 in ftcomponent3._f344f_)
						{
							if (componentAttribute2.text_component != null)
							{
								bool ftcomponent11 = dictionary.ContainsKey(componentAttribute2.text_component.ID);
								if (ftcomponent11)
								{
									if (componentAttribute2.text_component._f34bf_ != null)
									{
										componentAttribute2.text_component = (FTComponent)componentAttribute2.text_component._f34bf_;
										this.SetOwnerId(componentAttribute2.text_component, componentAttribute2.ID);
										componentAttribute2.text_component.parent_object = ftcomponent3;
									}
								}
								else
								{
									componentAttribute2.text_component = null;
								}
							}
						}
					}
				}
				// Called once with the full list, still inside the lock.
				this.RegisterClonedComponents(CArrayList);
			}
			// Third pass: copies can still hold IDs of other objects as plain numbers. The table
			// from CollectObjectIDs is read as ID to object, and each stored ID whose object has
			// an _f34bf_ value is replaced by that value's ID; unmappable IDs are kept.
			if (assign_new_ids)
			{
				Hashtable hashtable = new Hashtable();
				this.CollectObjectIDs(hashtable);
				foreach (FTComponent ftcomponent12 in CArrayList)
				{
					// An exception while remapping one component abandons the rest of that
					// component's remapping, but the loop goes on to the next copy.
					try
					{
						// Only text boxes that are dialog elements get their attribute ID arrays
						// rewritten, each entry mapped through MapToCloneId into a new array that
						// replaces the old one.
						if (ftcomponent12.GraphProps.text_box != null && ftcomponent12.GraphProps.text_box.IsDialogElement)
						{
							try
							{
								if (ftcomponent12.GraphProps.text_box.attributeIds != null && ftcomponent12.GraphProps.text_box.attributeIds.Length != 0)
								{
									long[] cc = new long[ftcomponent12.GraphProps.text_box.attributeIds.Length];
									for (int k = 0; k < ftcomponent12.GraphProps.text_box.attributeIds.Length; k++)
									{
										long num2 = ftcomponent12.GraphProps.text_box.attributeIds[k];
										cc[k] = FTCircuit.MapToCloneId(hashtable, num2);
									}
									ftcomponent12.GraphProps.text_box.attributeIds = cc;
								}
							}
							catch
							{
							}
							try
							{
								if (ftcomponent12.GraphProps.text_box.attributeIdLists != null && ftcomponent12.GraphProps.text_box.attributeIdLists.Length != 0)
								{
									long[][] cc2 = new long[ftcomponent12.GraphProps.text_box.attributeIdLists.Length][];
									for (int l = 0; l < ftcomponent12.GraphProps.text_box.attributeIdLists.Length; l++)
									{
										cc2[l] = new long[ftcomponent12.GraphProps.text_box.attributeIdLists[l].Length];
										for (int j2 = 0; j2 < ftcomponent12.GraphProps.text_box.attributeIdLists[l].Length; j2++)
										{
											long num3 = ftcomponent12.GraphProps.text_box.attributeIdLists[l][j2];
											cc2[l][j2] = FTCircuit.MapToCloneId(hashtable, num3);
										}
									}
									ftcomponent12.GraphProps.text_box.attributeIdLists = cc2;
								}
							}
							catch
							{
							}
						}
						// target_id and iid values of zero or less are treated as unset and left
						// alone.
						if (ftcomponent12.link_info.target_id > 0L)
						{
							long num4 = ftcomponent12.link_info.target_id;
							if (hashtable.ContainsKey(num4))
							{
								object obj = hashtable[num4];
								if (obj is FTComponent && ((FTComponent)obj)._f34bf_ != null)
								{
									ftcomponent12.link_info.target_id = ((FTComponent)obj)._f34bf_.ID;
								}
							}
						}
						if (ftcomponent12.iid > 0L)
						{
							long num5 = ftcomponent12.iid;
							if (hashtable.ContainsKey(num5))
							{
								object obj2 = hashtable[num5];
								if (obj2 is FTComponent && ((FTComponent)obj2)._f34bf_ != null)
								{
									ftcomponent12.iid = ((FTComponent)obj2)._f34bf_.ID;
								}
							}
						}
						// Terminal IDs, _fd30_ entries and the single IDs above map only when the
						// table entry is a component; wire ends need a connector and _f196b_ needs
						// a line.
						if (ftcomponent12.ObjType == FTObject.ObjectType.TerminalStrip && ftcomponent12.TerminalStrip != null && ftcomponent12.TerminalStrip.terminals != null)
						{
							foreach (FTComponent.Symbol.Terminal terminal in ftcomponent12.TerminalStrip.terminals)
							{
								long component_id = terminal.terminal_id;
								if (hashtable.ContainsKey(component_id))
								{
									object obj3 = hashtable[component_id];
									if (obj3 is FTComponent && ((FTComponent)obj3)._f34bf_ != null)
									{
										terminal.terminal_id = ((FTComponent)obj3)._f34bf_.ID;
									}
								}
							}
						}
						bool flag = ftcomponent12.ObjType == FTObject.ObjectType._e160_ && ftcomponent12._e160_ != null && ftcomponent12._e160_.cables != null;
						if (flag)
						{
							foreach (FTComponent.CableLinks.CableLink entry in ftcomponent12._e160_.cables)
							{
								long component_id2 = entry._fd30_;
								if (hashtable.ContainsKey(component_id2))
								{
									object obj4 = hashtable[component_id2];
									if (obj4 is FTComponent && ((FTComponent)obj4)._f34bf_ != null)
									{
										entry._fd30_ = ((FTComponent)obj4)._f34bf_.ID;
									}
								}
							}
						}
						bool ftcomponent13 = ftcomponent12.ObjType == FTObject.ObjectType.Cable && ftcomponent12.Cable != null && ftcomponent12.Cable.wires != null;
						if (ftcomponent13)
						{
							foreach (FTComponent.WireGroup.WireGroupEntry wire in ftcomponent12.Cable.wires)
							{
								long end1_id = wire._f3905_;
								if (hashtable.ContainsKey(end1_id))
								{
									object obj5 = hashtable[end1_id];
									if (obj5 is FTConnector && ((FTConnector)obj5)._f34bf_ != null)
									{
										wire._f3905_ = ((FTConnector)obj5)._f34bf_.ID;
									}
								}
								long end2_id = wire._f3906_;
								if (hashtable.ContainsKey(end2_id))
								{
									object obj6 = hashtable[end2_id];
									if (obj6 is FTConnector && ((FTConnector)obj6)._f34bf_ != null)
									{
										wire._f3906_ = ((FTConnector)obj6)._f34bf_.ID;
									}
								}
								long line_id = wire._f196b_;
								if (hashtable.ContainsKey(line_id))
								{
									object obj7 = hashtable[line_id];
									if (obj7 is FTLine && ((FTLine)obj7)._f34bf_ != null)
									{
										wire._f196b_ = ((FTLine)obj7)._f34bf_.ID;
									}
								}
							}
						}
						// Connector links map component_id and connector_id independently, each
						// only when the looked-up object has the expected type.
						foreach (FTConnector ftconnector5 in ftcomponent12.GetAllConnectors(list))
						{
							if (ftconnector5.link != null)
							{
								try
								{
									long num6 = ftconnector5.link.component_id;
									if (hashtable.ContainsKey(num6))
									{
										object obj8 = hashtable[num6];
										bool flag2 = obj8 is FTComponent && ((FTComponent)obj8)._f34bf_ != null;
										if (flag2)
										{
											ftconnector5.link.component_id = ((FTComponent)obj8)._f34bf_.ID;
										}
									}
									long num7 = ftconnector5.link.connector_id;
									if (hashtable.ContainsKey(num7))
									{
										object obj9 = hashtable[num7];
										bool flag3 = obj9 is FTConnector && ((FTConnector)obj9)._f34bf_ != null;
										if (flag3)
										{
											ftconnector5.link.connector_id = ((FTConnector)obj9)._f34bf_.ID;
										}
									}
								}
								catch
								{
								}
							}
						}
						// Unlike the other remaps, each entry is zeroed before lookup, so an ID
						// that cannot be mapped ends as 0. Example: {12, 40, 7} where only 40 maps
						// to a connector copy with ID 88 becomes {0, 88, 0}. Any exception
						// replaces the array with three zeros.
						bool flag4 = ftcomponent12._e164_ != null;
						if (flag4)
						{
							try
							{
								for (int m = 0; m < ftcomponent12._e164_._f393d_.Length; m++)
								{
									long num8 = ftcomponent12._e164_._f393d_[m];
									ftcomponent12._e164_._f393d_[m] = 0L;
									bool flag5 = hashtable.ContainsKey(num8);
									if (flag5)
									{
										object obj10 = hashtable[num8];
										if (obj10 is FTConnector && ((FTConnector)obj10)._f34bf_ != null)
										{
											ftcomponent12._e164_._f393d_[m] = ((FTConnector)obj10)._f34bf_.ID;
										}
									}
								}
							}
							catch
							{
								ftcomponent12._e164_._f393d_ = new long[3];
							}
						}
					}
					catch
					{
					}
				}
			}
			// Runs last and on every call, because the relinking pass reads _f34bf_ on the copied
			// connectors. Clears _f34bf_ on each copy, its attributes, connectors, lines and line
			// attributes, and marks the copy unchanged.
			foreach (FTComponent ftcomponent14 in CArrayList)
			{
				ftcomponent14._f34bf_ = null;
				foreach (FTComponent.ComponentAttribute componentAttribute3 in ftcomponent14._f344f_)
				{
					componentAttribute3._f34bf_ = null;
				}
				foreach (FTConnector ftconnector6 in ftcomponent14.GetAllConnectors(list))
				{
					ftconnector6._f34bf_ = null;
					FTLine line4 = ftconnector6.line;
					if (line4 != null)
					{
						line4._f34bf_ = null;
						foreach (FTComponent.ComponentAttribute componentAttribute4 in ftconnector6.line._f344f_)
						{
							componentAttribute4._f34bf_ = null;
						}
					}
				}
				ftcomponent14.changed = false;
			}
			return CArrayList;
		}

		/// <summary>
		/// Returns the ID reached through the _f34bf_ of the component, connector, line or
		/// attribute registered under id. An absent ID, an object of another type, a null _f34bf_
		/// or any exception returns id unchanged. Example: 42 registered to a connector whose
		/// _f34bf_ has ID 97 gives 97, and an unregistered 42 gives 42.
		/// </summary>
		private static long MapToCloneId(Hashtable objects, long id)
		{
			try
			{
				bool flag = objects.ContainsKey(id);
				if (flag)
				{
					object obj = objects[id];
					bool flag2 = obj is FTComponent;
					if (flag2)
					{
						bool flag3 = ((FTComponent)obj)._f34bf_ != null;
						if (flag3)
						{
							return ((FTComponent)obj)._f34bf_.ID;
						}
					}
					else
					{
						bool flag4 = obj is FTConnector;
						if (flag4)
						{
							bool flag5 = ((FTConnector)obj)._f34bf_ != null;
							if (flag5)
							{
								return ((FTConnector)obj)._f34bf_.ID;
							}
						}
						else
						{
							bool flag6 = obj is FTLine;
							if (flag6)
							{
								bool flag7 = ((FTLine)obj)._f34bf_ != null;
								if (flag7)
								{
									return ((FTLine)obj)._f34bf_.ID;
								}
							}
							else
							{
								bool flag8 = obj is FTComponent.ComponentAttribute;
								if (flag8)
								{
									bool flag9 = ((FTComponent.ComponentAttribute)obj)._f34bf_ != null;
									if (flag9)
									{
										return ((FTComponent.ComponentAttribute)obj)._f34bf_.ID;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}
			return id;
		}

		/// <summary>
		/// For each selected component with a group parent, calls _f38c1_ with the Selected state
		/// and ObjectTypes.All on the object GetGroupRoot returns for it.
		/// </summary>
		public void SyncGroupSelection()
		{
			foreach (FTComponent ftcomponent in this.Components)
			{
				bool flag = ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected && ftcomponent.GroupParent != null;
				if (flag)
				{
					ftcomponent.GetGroupRoot()._f38c1_(FTComponent.ComponentGraphics.HighlightState.Selected, FTCircuit.ObjectTypes.All, false, 0, false);
				}
			}
		}

		/// <summary>
		/// Returns true if at least one component was removed from Components.
		/// </summary>
		public bool RemoveUnnecessaryObjects()
		{
			List<FTConnector> list = new List<FTConnector>();
			// For each Module, connectors whose connection leads to a connector on the same module
			// get _f39d1_ before any pruning.
			foreach (FTComponent ftcomponent in this.Components)
			{
				bool flag = ftcomponent.ObjType == FTObject.ObjectType.Module;
				if (flag)
				{
					foreach (FTConnector ftconnector in ftcomponent.GetAllConnectors(list))
					{
						bool flag2 = ftconnector.connection != null && ftconnector.connection.component == ftcomponent;
						if (flag2)
						{
							ftconnector._f39d1_();
						}
					}
				}
			}
			bool flag3 = false;
			bool flag4;
			// Each removal breaks out of the foreach, since Components changed under it, and the
			// do loop restarts the scan from the start. The loop ends after a full pass with no
			// removal, so three removable line ends take four passes.
			do
			{
				flag4 = false;
				foreach (FTComponent ftcomponent2 in this.Components)
				{
					bool flag5 = ftcomponent2.ObjType == FTObject.ObjectType.LineEnd;
					if (flag5)
					{
						try
						{
							// A line end is read as the first two connectors of its first layer.
							// It is removed when neither is connected, when _f324c_ returns true
							// for the pair, or when reading them throws, but only if it has no
							// GroupParent.
							FTConnector ftconnector2 = ftcomponent2.GraphProps.Layers[0]._f36d1_[0];
							FTConnector ftconnector3 = ftcomponent2.GraphProps.Layers[0]._f36d1_[1];
							FTConnector connection = ftconnector2.connection;
							FTConnector connection2 = ftconnector3.connection;
							bool flag6 = connection == null && connection2 == null;
							if (flag6)
							{
								bool flag7 = ftcomponent2.GroupParent == null;
								if (flag7)
								{
									this.Components.Remove(ftcomponent2);
									flag3 = true;
									flag4 = true;
									break;
								}
							}
							bool flag8 = ftcomponent2._f324c_(ftconnector2, ftconnector3);
							if (flag8)
							{
								bool flag9 = ftcomponent2.GroupParent == null;
								if (flag9)
								{
									this.Components.Remove(ftcomponent2);
									flag3 = true;
									flag4 = true;
									break;
								}
							}
						}
						catch
						{
							bool flag10 = ftcomponent2.GroupParent == null;
							if (flag10)
							{
								this.Components.Remove(ftcomponent2);
								flag3 = true;
								flag4 = true;
								break;
							}
						}
					}
					// Also runs for line ends that stayed. Each unconnected connector owned by the
					// component is passed to _f3968_; a true result restarts the scan of its
					// connectors, which ends once a full scan gets no true result. An exception
					// silently ends this step for that component.
					try
					{
						bool flag11 = ftcomponent2.removes_unused_connectors;
						if (flag11)
						{
							bool restart;
							do
							{
								restart = false;
								foreach (FTConnector ftconnector4 in ftcomponent2.GetAllConnectors(list))
								{
									bool flag12 = ftconnector4.connection == null && ftconnector4.component == ftcomponent2 && ftcomponent2._f3968_(ftconnector4);
									if (flag12)
									{
										restart = true;
										break;
									}
								}
							}
							while (restart);
						}
					}
					catch
					{
					}
				}
			}
			while (flag4);
			return flag3;
		}

		/// <summary>
		/// Asks each query for at most one match so each scan can stop at the first selected item;
		/// any exception reports false.
		/// </summary>
		public bool HasSelectedObject()
		{
			bool result;
			try
			{
				result = (this.SelectedComponents(1).Count > 0 || this.SelectedLines(1).Count > 0 || this.SelectedConnectors(1).Count > 0);
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Lines are not in Components, so they are found through each component's connectors. An
		/// exception returns the lines found so far.
		/// </summary>
		public List<FTLine> SelectedLines(int max)
		{
			List<FTLine> list = new List<FTLine>(this.Components.Count);
			List<FTConnector> list2;
			try
			{
				list2 = new List<FTConnector>();
				foreach (FTComponent ftcomponent in this.Components)
				{
					foreach (FTConnector ftconnector in ftcomponent.GetAllConnectors(list2))
					{
						bool flag = ftconnector.line != null && ftconnector.line.GraphProps.state == FTLine.LineGraphics.State.Selected;
						if (flag)
						{
							list.Add(ftconnector.line);
							bool flag2 = max > 0 && list.Count >= max;
							if (flag2)
							{
								return list;
							}
						}
					}
				}
			}
			catch
			{
			}
			return list;
		}

		/// <summary>
		/// A component counts when visible, its layer is between 0 and 255, and the drawing layer
		/// at that index is null or visible. Example: layer 300 is excluded, and layer 3 with a
		/// null DrawingLayers entry is included. Any exception returns an empty list rather than
		/// the partial one.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> VisibleComponents(int max)
		{
			ComponentList<FTComponent> CArrayList;
			try
			{
				CArrayList = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
				foreach (FTComponent ftcomponent in this.Components)
				{
					bool visible = ftcomponent.GraphProps.visible;
					if (visible)
					{
						int layer = ftcomponent.GraphProps.layer;
						bool flag = layer < 0 || layer > 255 || (this.DrawingLayers.Layers[layer] != null && !this.DrawingLayers.Layers[layer].visible);
						if (!flag)
						{
							CArrayList.Add(ftcomponent);
							bool flag2 = max > 0 && CArrayList.Count >= max;
							if (flag2)
							{
								return CArrayList;
							}
						}
					}
				}
				return CArrayList;
			}
			catch
			{
			}
			return new FTCircuit.ComponentList<FTComponent>();
		}

		public FTCircuit.ComponentList<FTComponent> VisibleComponents()
		{
			// -1 means no limit.
			return this.VisibleComponents(-1);
		}

		/// <summary>
		/// True once any component has a layer above zero; negative layers, no components or an
		/// exception give false.
		/// </summary>
		public bool HasLayeredComponents
		{
			get
			{
				try
				{
					foreach (FTComponent ftcomponent in this.Components)
					{
						bool flag = ftcomponent.GraphProps.layer > 0;
						if (flag)
						{
							return true;
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// True only for a component that is confined and whose App has confinement on; a null
		/// Components or an exception gives false.
		/// </summary>
		public bool HasConfinedComponents
		{
			get
			{
				try
				{
					bool flag = this.Components != null;
					if (flag)
					{
						foreach (FTComponent ftcomponent in this.Components)
						{
							bool flag2 = ftcomponent.App != null && ftcomponent.App.confinement && ftcomponent.confined;
							if (flag2)
							{
								return true;
							}
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Tests the connector's own selection state, whatever its component's state. On exception
		/// returns the matches found so far.
		/// </summary>
		public List<FTConnector> SelectedConnectors(int max)
		{
			List<FTConnector> list = new List<FTConnector>(this.Components.Count);
			List<FTConnector> list2;
			try
			{
				list2 = new List<FTConnector>();
				foreach (FTComponent ftcomponent in this.Components)
				{
					foreach (FTConnector ftconnector in ftcomponent.GetAllConnectors(list2))
					{
						bool flag = ftconnector.GraphProps.state == FTConnector.ConnectorGraphics.State.Selected;
						if (flag)
						{
							list.Add(ftconnector);
							bool flag2 = max > 0 && list.Count >= max;
							if (flag2)
							{
								return list;
							}
						}
					}
				}
			}
			catch
			{
			}
			return list;
		}

		public List<FTConnector> SelectedConnectors()
		{
			return this.SelectedConnectors(-1);
		}

		/// <summary>
		/// Copies the selection and sorts it with ConnectorYXComparer; if an exception occurs, the
		/// list is returned as it stood.
		/// </summary>
		public List<FTConnector> SortedSelectedConnectors()
		{
			List<FTConnector> list = new List<FTConnector>();
			try
			{
				foreach (FTConnector item in this.SelectedConnectors())
				{
					list.Add(item);
				}
				list.Sort(new FTCircuit.ConnectorYXComparer());
			}
			catch
			{
			}
			return list;
		}

		/// <summary>
		/// No exception handling here, unlike the line and connector queries, so errors reach the
		/// caller.
		/// </summary>
		public ComponentList<FTComponent> SelectedComponents(int max)
		{
			ComponentList<FTComponent> CArrayList = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
			foreach (FTComponent ftcomponent in this.Components)
			{
				bool flag = ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected;
				if (flag)
				{
					CArrayList.Add(ftcomponent);
					bool flag2 = max > 0 && CArrayList.Count >= max;
					if (flag2)
					{
						return CArrayList;
					}
				}
			}
			return CArrayList;
		}

		public ComponentList<FTComponent> SelectedComponents()
		{
			return this.SelectedComponents(-1);
		}

		/// <summary>
		/// Also excludes hidden and suppressed components; GraphProps.visible and drawing layers
		/// are not checked here.
		/// </summary>
		public ComponentList<FTComponent> SelectedVisibleComponents(int max)
		{
			ComponentList<FTComponent> CArrayList = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
			foreach (FTComponent ftcomponent in this.Components)
			{
				bool flag = ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected && !ftcomponent.hidden && !ftcomponent.suppressed;
				if (flag)
				{
					CArrayList.Add(ftcomponent);
					bool flag2 = max > 0 && CArrayList.Count >= max;
					if (flag2)
					{
						return CArrayList;
					}
				}
			}
			return CArrayList;
		}

		public ComponentList<FTComponent> SelectedVisibleComponents()
		{
			return this.SelectedVisibleComponents(-1);
		}

		public ComponentList<FTComponent> SelectedModules(int max)
		{
			ComponentList<FTComponent> CArrayList = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
			foreach (FTComponent ftcomponent in this.Components)
			{
				bool flag = ftcomponent.ObjType == FTObject.ObjectType.Module && ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected;
				if (flag)
				{
					CArrayList.Add(ftcomponent);
					bool flag2 = max > 0 && CArrayList.Count >= max;
					if (flag2)
					{
						return CArrayList;
					}
				}
			}
			return CArrayList;
		}

		public ComponentList<FTComponent> SelectedModules()
		{
			return this.SelectedModules(-1);
		}

		/// <summary>
		/// Takes no limit and returns all matches as an untyped ArrayList.
		/// </summary>
		public ArrayList SelectedComponentsWithEventHandlers()
		{
			ArrayList arrayList = new ArrayList(this.Components.Count);
			foreach (FTComponent ftcomponent in this.Components)
			{
				bool flag = ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected && ftcomponent.event_handlers != null && ftcomponent.event_handlers.Count > 0;
				if (flag)
				{
					arrayList.Add(ftcomponent);
				}
			}
			return arrayList;
		}

		/// <summary>
		/// Collects text-box components that follow their owner and are selected themselves or
		/// through a selected group parent. With only_if_owner_is_not_selected, a text whose
		/// parent_object is a connector on a selected component is skipped. A component whose test
		/// throws is skipped and the scan continues.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> SelectedTextComponents(int max, bool only_if_owner_is_not_selected)
		{
			ComponentList<FTComponent> CArrayList = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
			foreach (FTComponent ftcomponent in this.Components)
			{
				try
				{
					bool flag = ftcomponent.GraphProps.text_box != null && ftcomponent.GraphProps.text_box.follows_owner && (ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected || (ftcomponent.GroupParent != null && ftcomponent.GroupParent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected));
					if (flag)
					{
						bool flag2 = true;
						bool flag3 = only_if_owner_is_not_selected;
						if (flag3)
						{
							bool flag4 = ftcomponent.parent_object != null && ftcomponent.parent_object is FTConnector;
							if (flag4)
							{
								FTConnector ftconnector = (FTConnector)ftcomponent.parent_object;
								bool flag5 = ftconnector.component != null && ftconnector.component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected;
								if (flag5)
								{
									flag2 = false;
								}
							}
						}
						bool flag6 = flag2;
						if (flag6)
						{
							CArrayList.Add(ftcomponent);
							bool flag7 = max > 0 && CArrayList.Count >= max;
							if (flag7)
							{
								return CArrayList;
							}
						}
					}
				}
				catch
				{
				}
			}
			return CArrayList;
		}

		/// <summary>
		/// Only selected components with no GroupParent count. Any exception returns null instead
		/// of a list, so a caller can get null as well as an empty list.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> SelectedGroups(int max)
		{
			FTCircuit.ComponentList<FTComponent> result;
			try
			{
				ComponentList<FTComponent> CArrayList = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
				foreach (FTComponent ftcomponent in this.Components)
				{
					bool flag = ftcomponent.GroupParent == null && ftcomponent.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected;
					if (flag)
					{
						CArrayList.Add(ftcomponent);
						bool flag2 = max > 0 && CArrayList.Count >= max;
						if (flag2)
						{
							return CArrayList;
						}
					}
				}
				result = CArrayList;
			}
			catch
			{
				result = null;
			}
			return result;
		}

		public FTCircuit.ComponentList<FTComponent> SelectedGroups()
		{
			// -1 means no limit.
			return this.SelectedGroups(-1);
		}
	}
}
