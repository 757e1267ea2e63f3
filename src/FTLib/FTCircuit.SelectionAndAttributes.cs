/*
 * Answers selection queries over the circuit's Components list, builds four-connector junction
 * components, and writes attribute grids from a DataGridView back onto a component or line. Every
 * query walks Components in order, filters on HighlightState.Selected plus a mix of parent, group
 * and flag tests, and caps the result when max is positive. The two Apply methods rebuild or
 * update attribute records row by row, then show, hide, create or remove the text components that
 * display them. Each new label is added to Components with parent_object set to its owner, so the
 * unattached-selection queries leave it out. CollectComponentNames wraps its scan in
 * SetHighlighted(false) and ClearHighlighted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Web;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Pushes each component's highlight state down to what it holds: a component of type
        /// _e15b_ with a non-null _f388a_ calls _f38c2_ on every entry of that collection, and a
        /// Table calls _f38c2_ on its _f388b_ when that is set. Components of other types are left
        /// alone, as are _e15b_ components whose _f388a_ is null.
        /// </summary>
        public void SyncGroupSelectionStates()
        {
            foreach (FTComponent component in Components)
            {
                // The state is read once per owner, so every member of one owner receives the same
                // value.
                FTComponent.ComponentGraphics.HighlightState state = component.GraphProps.state;
                if (component.ObjType == FTObject.ObjectType._e15b_ && component._f388a_ != null)
                {
                    foreach (FTComponent fc in component._f388a_)
                    {
                        fc._f38c2_(state);
                    }
                }
                else if (component.ObjType == FTObject.ObjectType.Table)
                {
                    if (component._f388b_ != null)
                    {
                        component._f388b_._f38c2_(state);
                    }
                }
            }
        }

        /// <summary>
        /// Collects selected _e15b_ components that head a non-empty _f388a_ collection, have no
        /// GroupParent, and have both _f38aa_ and _f38ae_ false. A positive max stops the scan
        /// early; zero or a negative max means no limit.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedGroups(int max)
        {
            // Capacity is Components.Count, the most entries the list can ever hold, so adding
            // never needs to grow it.
            FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
            foreach (FTComponent component in this.Components)
            {
                // The null test on _f388a_ comes before Count, so the && chain never reads Count
                // on a null collection.
                if ((!component._f38aa_ && component.GroupParent == null) && (((component._f388a_ != null) && (component._f388a_.Count > 0)) && (component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)))
                {
                    if (component.ObjType == FTObject.ObjectType._e15b_ && !component._f38ae_)
                    {
                        lst.Add(component);
                        // With max = 2, the method returns as soon as the second match is added,
                        // and later components are never examined.
                        if ((max > 0) && (lst.Count >= max))
                        {
                            return lst;
                        }
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Passes -1, which fails the max &gt; 0 test, so every matching group is returned.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedGroups()
        {
            return this.GetSelectedGroups(-1);
        }

        /// <summary>
        /// Returns selected components with _f38b5_ false whose parent is not also selected, so a
        /// selection holds each attached item only through its selected parent. The try sits inside
        /// the loop, so a component whose test throws is skipped and the scan goes on with the next
        /// one.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedFreeComponents(int max)
        {
            FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
            foreach (FTComponent component in this.Components)
            {
                try
                {
                    if (component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected && !component._f38b5_)
                    {
                        // flag stays false unless one of the three parent cases below accepts the
                        // component.
                        bool flag = false;
                        // With no parent_object the component stands on its own and is always
                        // accepted.
                        if (component.parent_object == null)
                        {
                            flag = true;
                        }
                        else if (component.parent_object is FTComponent && ((FTComponent) component.parent_object).GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected)
                        {
                            // A parent component that is not itself selected leaves this component
                            // as the top of its part of the selection.
                            flag = true;
                        }
                        else if (component.parent_object is FTConnector && ((FTConnector) component.parent_object).GraphProps.state != FTConnector.ConnectorGraphics.State.Selected && ((FTConnector) component.parent_object).component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected)
                        {
                            // When the parent is a connector, both the connector and the component
                            // that owns it must be unselected. If either is selected, the owner
                            // already covers this item.
                            flag = true;
                        }
                        // A parent_object that is neither FTComponent nor FTConnector leaves flag
                        // false, so such a component is never returned here.
                        if (flag)
                        {
                            lst.Add(component);
                            if ((max > 0) && (lst.Count >= max))
                            {
                                return lst;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return lst;
        }

        /// <summary>
        /// Same parent rules and max handling as GetSelectedFreeComponents, but without the _f38b5_
        /// test. With no cap it therefore returns every component that method returns, plus the
        /// selected ones whose _f38b5_ is true.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetAllSelectedFreeComponents(int max)
        {
            FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
            foreach (FTComponent component in this.Components)
            {
                try
                {
                    if (component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)
                    {
                        bool flag = false;
                        if (component.parent_object == null)
                        {
                            flag = true;
                        }
                        else if (component.parent_object is FTComponent && ((FTComponent) component.parent_object).GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected)
                        {
                            flag = true;
                        }
                        else if (component.parent_object is FTConnector && ((FTConnector) component.parent_object).GraphProps.state != FTConnector.ConnectorGraphics.State.Selected && ((FTConnector) component.parent_object).component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected)
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            lst.Add(component);
                            if ((max > 0) && (lst.Count >= max))
                            {
                                return lst;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return lst;
        }

        /// <summary>
        /// Tests the selection state of GetGroupRoot() instead of the component's own state.
        /// Unselected members of a selected group are therefore picked up, while the parent checks
        /// still look at the component's own parent_object. A component for which GetGroupRoot or
        /// any later test throws is skipped.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetFreeComponentsWithSelectedRoot(int max)
        {
            FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
            foreach (FTComponent component in this.Components)
            {
                try
                {
                    if (component.GetGroupRoot().GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)
                    {
                        bool flag = false;
                        if (component.parent_object == null)
                        {
                            flag = true;
                        }
                        else if (component.parent_object is FTComponent && ((FTComponent) component.parent_object).GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected)
                        {
                            flag = true;
                        }
                        else if (component.parent_object is FTConnector && ((FTConnector) component.parent_object).GraphProps.state != FTConnector.ConnectorGraphics.State.Selected && ((FTConnector) component.parent_object).component.GraphProps.state != FTComponent.ComponentGraphics.HighlightState.Selected)
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            lst.Add(component);
                            if ((max > 0) && (lst.Count >= max))
                            {
                                return lst;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return lst;
        }

        /// <summary>
        /// Selected components with no parent_object and no GroupParent, with _f38aa_ false, and
        /// not of type Table. Unlike the free-component queries, the try wraps the whole loop.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedUnattachedComponents(int max)
        {
            try
            {
                FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
                foreach (FTComponent component in this.Components)
                {
                    if ((((component.parent_object == null) && (component.ObjType != FTObject.ObjectType.Table)) && ((component.GroupParent == null) && !component._f38aa_)) && (component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected))
                    {
                        lst.Add(component);
                        if ((max > 0) && (lst.Count >= max))
                        {
                            return lst;
                        }
                    }
                }
                // Reached only when the scan finishes without an exception and without hitting the
                // cap.
                return lst;
            }
            catch
            {
            }
            // After any exception, the matches gathered so far are dropped and an empty list with
            // capacity 1 is returned instead.
            return new FTCircuit.ComponentList<FTComponent>(1, this._fea7_);
        }

        /// <summary>
        /// Like GetSelectedUnattachedComponents, except that the parent test is an OR: a Table
        /// qualifies even when it has a parent_object. There is no try here, so exceptions reach
        /// the caller.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedRootComponents(int max)
        {
            FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
            foreach (FTComponent component in this.Components)
            {
                if (((((component.parent_object == null) || (component.ObjType == FTObject.ObjectType.Table)) && ((component.GroupParent == null) && !component._f38aa_)) && (component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)))
                {
                    lst.Add(component);
                    if ((max > 0) && (lst.Count >= max))
                    {
                        return lst;
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// The -1 cap disables the early return, so all matches are returned.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedRootComponents()
        {
            return this.GetSelectedRootComponents(-1);
        }

        /// <summary>
        /// Drops the parent_object test entirely, keeping only _f38aa_, GroupParent and the
        /// Selected state. Selected components attached to a connector or to another component are
        /// therefore included here, though the root and unattached queries leave them out.
        /// </summary>
        public FTCircuit.ComponentList<FTComponent> GetSelectedTopLevelComponents(int max)
        {
            FTCircuit.ComponentList<FTComponent> lst = new FTCircuit.ComponentList<FTComponent>(this.Components.Count, this._fea7_);
            foreach (FTComponent component in this.Components)
            {
                // A component inside a group (GroupParent set) is left out even if selected.
                // Presumably its group is reported by GetSelectedGroups instead.
                if ((!component._f38aa_ && (component.GroupParent == null)) && (component.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected))
                {
                    lst.Add(component);
                    if ((max > 0) && (lst.Count >= max))
                    {
                        return lst;
                    }
                }
            }
            return lst;
        }

        public FTCircuit.ComponentList<FTComponent> GetSelectedTopLevelComponents()
        {
            return this.GetSelectedTopLevelComponents(-1);
        }

        /// <summary>
        /// Creates a junction component of type _e159_ under parent, adds it to Components and
        /// returns it. The junction is a 12 by 12 box centred on (cx, cy) and carries four
        /// connectors of the given medium on its first graphics layer. When marked is true it also
        /// receives the PotentialDesignation attribute with empty strings and is flagged as a
        /// circuit terminal. Junctions are always kept out of parts lists.
        /// </summary>
        public FTComponent AddJunction(FTObject.Domain medium, double cx, double cy, FTComponent.ComponentGraphics.TriConStyle style, bool marked, FTComponent parent)
        {
            FTComponent component = new FTComponent(FTObject.ObjectType._e159_, parent, true);
            component.GraphProps.tricon_style = style;
            if (marked)
            {
                component.SetAttribute(FTConst.PotentialDesignation, "", "");
                component.is_circuit_terminal = true;
            }
            component._f3406_.MoName = FTObject.GetMultiPinName(component.ObjType, medium);
            component.display_in_parts_lists = false;
            this.Components.Add(component);
            // The origin is the top-left corner, offset by half the 12.0 extent: cx = 100, cy = 50
            // gives origin (94, 44), so the box spans 94 to 106 and 44 to 56.
            component.GraphProps.origin = new PointD(cx - 6.0, cy - 6.0);
            component.GraphProps.extent = new SizeD(12.0, 12.0);
            FTConnector connector = new FTConnector(medium);
            FTConnector connector2 = new FTConnector(medium);
            FTConnector connector3 = new FTConnector(medium);
            FTConnector connector4 = new FTConnector(medium);
            // AddConnector below always targets Layers[0], so a "connectors" layer is created
            // first when the component has no layers at all.
            if (component.GraphProps.Layers.Length < 1)
            {
                component.GraphProps.AddLayer("connectors");
            }
            component.AddConnector(component.GraphProps.Layers[0], connector);
            component.AddConnector(component.GraphProps.Layers[0], connector2);
            component.AddConnector(component.GraphProps.Layers[0], connector3);
            component.AddConnector(component.GraphProps.Layers[0], connector4);
            // Only when _f12fb_ is set does each connector get a _f2e78_ value, taken with its
            // index 0 to 3 in the order the connectors were added. Otherwise _f2d74_ keeps
            // whatever FTConnector's constructor gave it.
            if (this._f12fb_ != null)
            {
                connector._f2d74_ = this._f2e78_(medium, 0);
                connector2._f2d74_ = this._f2e78_(medium, 1);
                connector3._f2d74_ = this._f2e78_(medium, 2);
                connector4._f2d74_ = this._f2e78_(medium, 3);
            }
            // All four connectors get the same (0, 0) value for _f3997_ and the same 10 by 10
            // extent, so none differs from another in position or size.
            connector.GraphProps._f3997_ = connector2.GraphProps._f3997_ = connector3.GraphProps._f3997_ = connector4.GraphProps._f3997_ = new PointD(0.0, 0.0);
            connector.GraphProps.extent = connector2.GraphProps.extent = connector3.GraphProps.extent = connector4.GraphProps.extent = new SizeD(10.0, 10.0);
            return component;
        }

        /// <summary>
        /// Unpacks the point into the coordinate overload, which carries the same centring and
        /// connector setup.
        /// </summary>
        public FTComponent AddJunction(FTObject.Domain medium, PointD center, FTComponent.ComponentGraphics.TriConStyle style, bool marked, FTComponent parent)
        {
            return this.AddJunction(medium, center.X, center.Y, style, marked, parent);
        }

        /// <summary>
        /// Linear scan that returns the first attribute whose name equals the given one by ordinal,
        /// case-sensitive string ==. A null or empty array yields null, and so does any exception
        /// during the scan, because the catch falls through to the final return.
        /// </summary>
        private FTComponent.ComponentAttribute FindAttributeByName(string name, FTComponent.ComponentAttribute[] list)
        {
            try
            {
                if ((list != null) && (list.Length != 0))
                {
                    foreach (FTComponent.ComponentAttribute attribute in list)
                    {
                        if (attribute.name == name)
                        {
                            return attribute;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the UserAttributes of a component or line from the grid, one attribute per row
        /// that has a name, in grid order. Column 0 is the name, column 1 the value, and column 2
        /// either a show checkbox (with column 3 as the third text) or the third text itself. A new
        /// attribute keeps the ID of the old attribute it matches, so existing labels stay linked.
        /// Checked rows get a visible label, reused or newly created; unchecked rows hide theirs.
        /// Labels of old attributes that no row claimed are removed from Components. Any other
        /// object type returns without change.
        /// </summary>
        public void ApplyUserAttributes(FTObject obj, DataGridView grid, int position, FTProject prj)
        {
            if (((obj != null) && (grid != null)) && (grid.Rows != null))
            {
                FTComponent component = null;
                FTLine line = null;
                List<FTComponent.ComponentAttribute> list = null;
                int layer = 0;
                string designation = null;
                if (obj is FTComponent)
                {
                    component = (FTComponent) obj;
                    list = component.UserAttributes;
                    designation = component.designation;
                    layer = component.GraphProps.layer;
                }
                else
                {
                    if (!(obj is FTLine))
                    {
                        return;
                    }
                    line = (FTLine) obj;
                    list = line.UserAttributes;
                    designation = line.designation;
                    layer = line.GraphProps.layer;
                }
                FTComponent.ComponentAttribute[] attributeArray = null;
                // An existing list is snapshotted into attributeArray and then cleared in place,
                // so the same List instance is refilled and later assigned back. The snapshot
                // keeps the old IDs and labels available for matching.
                if (list == null)
                {
                    list = new List<FTComponent.ComponentAttribute>(grid.Rows.Count);
                }
                else
                {
                    attributeArray = list.ToArray();
                    list.Clear();
                }
                // Records every ID handed out in this pass, so that each old ID is reused at most
                // once. If two rows both match old attribute 7, the first takes ID 7 and the
                // second keeps the ID its constructor gave it.
                List<long> list2 = new List<long>(grid.Rows.Count);
                foreach (DataGridViewRow row in grid.Rows)
                {
                    try
                    {
                        // Rows whose name cell is empty produce no attribute. If such a row
                        // matched an old attribute, that attribute's label is removed in the
                        // cleanup below.
                        if (row.Cells[0].Value != null)
                        {
                            string name = row.Cells[0].Value.ToString();
                            // Precedence for the name: the displayed text, then a string Tag on
                            // the cell, then the tag attribute's own name when the name cell is
                            // read-only.
                            if ((row.Cells[0].Tag != null) && (row.Cells[0].Tag is string))
                            {
                                name = (string) row.Cells[0].Tag;
                            }
                            // A row Tag that is not a ComponentAttribute makes this cast throw,
                            // and the catch drops the row.
                            FTComponent.ComponentAttribute tag = (FTComponent.ComponentAttribute) row.Tag;
                            if (row.Cells[0].ReadOnly && (tag != null))
                            {
                                name = tag.name;
                            }
                            string str3 = (row.Cells[1].Value == null) ? "" : row.Cells[1].Value.ToString();
                            // A string Tag on the value cell overrides its displayed text, in the
                            // same way as for the name.
                            if ((row.Cells[1].Tag != null) && (row.Cells[1].Tag is string))
                            {
                                str3 = (string) row.Cells[1].Tag;
                            }
                            bool flag = false;
                            string str4 = "";
                            // The grid layout is detected per row: without a checkbox in column 2,
                            // flag stays false, so any existing label for the row is hidden, not
                            // shown.
                            if (row.Cells[2] is DataGridViewCheckBoxCell)
                            {
                                // A null checkbox value counts as unchecked.
                                flag = (row.Cells[2].Value != null) && ((bool) row.Cells[2].Value);
                                str4 = (row.Cells[3].Value == null) ? "" : row.Cells[3].Value.ToString();
                            }
                            else
                            {
                                str4 = (row.Cells[2].Value == null) ? "" : row.Cells[2].Value.ToString();
                            }
                            FTComponent.ComponentAttribute attribute2 = new FTComponent.ComponentAttribute(name, str3, str4);
                            // A row without a Tag is matched to an old attribute by name, so a row
                            // renamed in the grid and lacking a Tag starts fresh with a new ID.
                            if (tag == null)
                            {
                                tag = this.FindAttributeByName(name, attributeArray);
                            }
                            // An old ID is taken over only if no earlier row already claimed it.
                            if ((tag != null) && !list2.Contains(tag.ID))
                            {
                                attribute2.ID = tag.ID;
                            }
                            // The new ID is recorded whether reused or fresh, and this list
                            // decides which old labels survive the cleanup.
                            list2.Add(attribute2.ID);
                            bool flag2 = false;
                            if (tag != null)
                            {
                                // _f3884_ is carried over from the matched old attribute. A
                                // brand-new attribute keeps its constructor value.
                                attribute2._f3884_ = tag._f3884_;
                                if (flag)
                                {
                                    // An existing label is looked up again by ID, so a label that
                                    // is no longer in the circuit counts as missing and a new one
                                    // is built. A found label is shown, relinked to the new
                                    // attribute, and given the variable line designation.name, for
                                    // example "K1.Coil".
                                    if (tag.text_component != null)
                                    {
                                        FTComponent labelComponent = this.FindComponent(tag.text_component.ID);
                                        if (labelComponent != null)
                                        {
                                            labelComponent.GraphProps.visible = true;
                                            attribute2.text_component = labelComponent;
                                            labelComponent.GraphProps.text_box.variableLines = new string[] { designation + "." + name };
                                            labelComponent.GraphProps.text_box.attributeIds = new long[] { attribute2.ID };
                                        }
                                        else
                                        {
                                            flag2 = true;
                                        }
                                    }
                                    else
                                    {
                                        flag2 = true;
                                    }
                                }
                                else if (tag.text_component != null)
                                {
                                    // Unchecking hides the old label but keeps it linked to the
                                    // attribute, so checking the box later can reuse it without
                                    // creating a new one.
                                    FTComponent component3 = this.FindComponent(tag.text_component.ID);
                                    if (component3 != null)
                                    {
                                        attribute2.text_component = component3;
                                        component3.GraphProps.visible = false;
                                    }
                                }
                            }
                            else if (flag)
                            {
                                // A row with no old attribute and a checked box always needs a
                                // newly created label.
                                flag2 = true;
                            }
                            if (flag2)
                            {
                                FTCircuit.AttributeDisplay display = null;
                                // The auto display settings are searched only when an old
                                // attribute exists. The match needs the same name and
                                // is_user_attrib true, and the first match wins. With no match,
                                // display stays null, the label gets the default placement and a
                                // fixed 10 by 10 extent.
                                foreach (FTCircuit.AttributeDisplay candidate in this.FindCircuitAutoAttributeDisplay(prj))
                                {
                                    if ((tag != null) && (candidate.attrib_name == tag.name) && candidate.is_user_attrib)
                                    {
                                        display = candidate;
                                        break;
                                    }
                                }
                                {
                                    // The label's parent is _f3891_ of the component, or for a
                                    // line _f3891_ of the component that owns the line's
                                    // connector.
                                    FTComponent parent = null;
                                    if (component != null)
                                    {
                                        parent = component._f3891_;
                                    }
                                    else if (line != null)
                                    {
                                        parent = line.connector.component._f3891_;
                                    }
                                    FTComponent component2 = new FTComponent(FTObject.ObjectType.Text, parent, false);
                                    FTComponent.ComponentGraphics._f354f_ halign = FTComponent.ComponentGraphics._f354f_.Center;
                                    FTComponent.ComponentGraphics._f3550_ valign = FTComponent.ComponentGraphics._f3550_.Top;
                                    // For a line, position and 10.0 go to line._f346f_, which
                                    // returns the origin and a rotation. The returned alignment is
                                    // discarded, so the line label stays Center/Top.
                                    if (line != null)
                                    {
                                        FTComponent.ComponentGraphics._f354f_ lineAlign;
                                        double num;
                                        component2.GraphProps.origin = line._f346f_(out lineAlign, out num, position, 10.0);
                                        component2.GraphProps.rotation = num;
                                    }
                                    else if (!(component == null))
                                    {
                                        // Components with _f3895_ set skip the display settings. A
                                        // name ending in "label1" uses _f346f_(0.5, 0.0, 0.0,
                                        // -10.0, 0, -1) with Left/Bottom alignment, and every
                                        // other name uses _f346f_(0.5, 1.0, 0.0, 0.0, 0, 1) with
                                        // Left/Top.
                                        if (component._f3895_)
                                        {
                                            if (name.EndsWith("label1"))
                                            {
                                                component2.GraphProps.origin = component._f346f_(0.5, 0.0, 0.0, -10.0, 0, -1);
                                                halign = FTComponent.ComponentGraphics._f354f_.Left;
                                                valign = FTComponent.ComponentGraphics._f3550_.Bottom;
                                            }
                                            else
                                            {
                                                component2.GraphProps.origin = component._f346f_(0.5, 1.0, 0.0, 0.0, 0, 1);
                                                halign = FTComponent.ComponentGraphics._f354f_.Left;
                                                valign = FTComponent.ComponentGraphics._f3550_.Top;
                                            }
                                        }
                                        else if (display != null)
                                        {
                                            // Default position: the origin comes from _f382d_, and
                                            // vertical alignment flips to Bottom when that
                                            // origin's Y is less than the Top of the _f357b_
                                            // rectangle. With Top = 100 and Y = 90 the label
                                            // becomes Bottom-aligned; with Y = 120 it stays Top.
                                            if (display.pos == DesignationPos.Default)
                                            {
                                                halign = FTComponent.ComponentGraphics._f354f_.Center;
                                                valign = FTComponent.ComponentGraphics._f3550_.Top;
                                                component2.GraphProps.origin = component._f382d_();
                                                double y = component2.GraphProps.origin.Y;
                                                RectangleD ed = component.GraphProps._f357b_();
                                                if (y < ed.Top)
                                                {
                                                    valign = FTComponent.ComponentGraphics._f3550_.Bottom;
                                                }
                                            }
                                            else
                                            {
                                                // Any other DesignationPos lets _f346f_ choose both
                                                // the origin and the two alignments.
                                                component2.GraphProps.origin = component._f346f_(display.pos, out halign, out valign);
                                            }
                                        }
                                        else
                                        {
                                            component2.GraphProps.origin = component._f346f_();
                                        }
                                    }
                                    // When _f2da1_ is set the label shares its owner's layer;
                                    // otherwise it goes on the drawing's new_object_layer.
                                    component2.GraphProps.layer = this.DrawingLayers._f2da1_ ? layer : this.DrawingLayers.new_object_layer;
                                    component2.display_in_parts_lists = false;
                                    // The text starts as designation.name, the same form used for
                                    // variableLines, and is replaced by the attribute's value
                                    // whenever that value is non-empty.
                                    component2.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { designation + "." + name }, FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_, 0.0, Color.Black, halign, valign, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                                    // attributeIds ties the label to the attribute's ID, which may
                                    // be an old reused ID or a fresh one.
                                    component2.GraphProps.text_box.attributeIds = new long[] { attribute2.ID };
                                    if (!string.IsNullOrEmpty(attribute2.value))
                                    {
                                        component2.GraphProps.text_box.lines[0] = attribute2.value;
                                    }
                                    // The display's frame style is applied only when it differs
                                    // from Default. Without a display the extent is fixed at 10 by
                                    // 10.
                                    if (display != null)
                                    {
                                        if (display._f2d28_ != FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                        {
                                            component2.GraphProps.text_box.FrameStyle = display._f2d28_;
                                        }
                                    }
                                    else
                                    {
                                        component2.GraphProps.extent.Width = 10.0;
                                        component2.GraphProps.extent.Height = 10.0;
                                    }
                                    // The label joins Components with parent_object set to the
                                    // owner, so GetSelectedUnattachedComponents and
                                    // GetSelectedRootComponents never return it as a separate
                                    // selection. GetTextBounds runs last, after text and alignment
                                    // are set.
                                    this.Components.Add(component2);
                                    attribute2.text_component = component2;
                                    component2.parent_object = obj;
                                    component2.GraphProps.GetTextBounds();
                                }
                            }
                            // Attributes are appended in grid order, so the rebuilt list follows
                            // the row order. A row that throws is caught and contributes nothing.
                            list.Add(attribute2);
                        }
                    }
                    catch
                    {
                    }
                }
                // The refilled list is stored back on the owner. For a previously non-null list
                // this is the same instance that was cleared above.
                if (component != null)
                {
                    component.UserAttributes = list;
                }
                else if (line != null)
                {
                    line.UserAttributes = list;
                }
                try
                {
                    // Without a previous list there are no orphans to remove. Otherwise, each old
                    // attribute whose ID no row reused loses its label from Components, while the
                    // attribute object itself is simply no longer referenced from the list.
                    if (attributeArray != null)
                    {
                        foreach (FTComponent.ComponentAttribute attribute3 in attributeArray)
                        {
                            if (!list2.Contains(attribute3.ID) && (attribute3.text_component != null))
                            {
                                this.Components.Remove(attribute3.text_component);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes grid values into the existing DkiAttributes of a component or line in place,
        /// instead of rebuilding a list. Only rows tagged with a ComponentAttribute whose _f3884_
        /// is false take part. Each is found in dki by id through _f3919_, or by name through
        /// _f3918_, and gets its value updated and its label shown or hidden. Afterwards, every id
        /// in _f3913_, together with each _f3914_ id absent from the grid, is passed to _f3917_,
        /// and the labels of those absent attributes are removed from Components.
        /// </summary>
        public void ApplyDkiAttributes(FTObject obj, DataGridView grid, int position, FTProject prj)
        {
            if (((obj != null) && (grid != null)) && (grid.Rows != null))
            {
                FTComponent component = null;
                FTLine line = null;
                FTComponent.DkiAttributes dki = null;
                int layer = 0;
                string designation = null;
                if (obj is FTComponent)
                {
                    component = (FTComponent) obj;
                    dki = component.DKI;
                    designation = component.designation;
                    layer = component.GraphProps.layer;
                }
                else
                {
                    if (!(obj is FTLine))
                    {
                        return;
                    }
                    line = (FTLine) obj;
                    dki = line.DKI;
                    designation = line.designation;
                    layer = line.GraphProps.layer;
                }
                // Ids of the rows that took part in this pass. The cleanup treats any attribute in
                // _f3914_ whose id is missing here as dropped.
                List<string> list = new List<string>(grid.Rows.Count);
                foreach (DataGridViewRow row in grid.Rows)
                {
                    try
                    {
                        FTComponent.ComponentAttribute tag;
                        // The "as" cast yields null for a Tag of another type, so such rows and
                        // rows with _f3884_ true are skipped and their ids never enter list. An
                        // attribute of those rows listed in _f3914_ is therefore treated as
                        // dropped in the cleanup.
                        if (((row.Cells[0].Value != null) && (row.Tag != null)) && (((tag = (row.Tag as FTComponent.ComponentAttribute)) != null) && !tag._f3884_))
                        {
                            string str = row.Cells[0].Value.ToString();
                            string id = tag.id;
                            list.Add(id);
                            string str3 = (row.Cells[1].Value == null) ? "" : row.Cells[1].Value.ToString();
                            FTComponent.ComponentAttribute attribute2 = dki._f3919_(id);
                            if (attribute2 == null)
                            {
                                attribute2 = dki._f3918_(str);
                            }
                            // The show flag is read only when the row has a third cell, and a null
                            // value counts as unchecked.
                            bool flag = (row.Cells.Count > 2) && ((row.Cells[2].Value != null) && ((bool) row.Cells[2].Value));
                            bool flag2 = false;
                            if (attribute2 != null)
                            {
                                // This takes str3, so a null value cell gives an empty value.
                                attribute2.value = str3;
                                if (flag)
                                {
                                    if (attribute2.text_component != null)
                                    {
                                        FTComponent label = this.FindComponent(attribute2.text_component.ID);
                                        if (label != null)
                                        {
                                            label.GraphProps.visible = true;
                                            // The variable line uses the id when it is non-empty
                                            // and falls back to the name cell otherwise:
                                            // designation "K1" with id "" and name "Volt" gives
                                            // "K1.Volt". The label's attribute link is not
                                            // reassigned here because attribute2 is the same
                                            // object.
                                            label.GraphProps.text_box.variableLines = new string[] { ((((id != null) && (id.Length > 0)) ? (designation + "." + id) : (designation + "." + str))) };
                                        }
                                        else
                                        {
                                            flag2 = true;
                                        }
                                    }
                                    else
                                    {
                                        flag2 = true;
                                    }
                                }
                                else if (attribute2.text_component != null)
                                {
                                    // Unchecking only hides the found label, and the link stays,
                                    // so checking the box later reuses it.
                                    FTComponent component3 = this.FindComponent(attribute2.text_component.ID);
                                    if (component3 != null)
                                    {
                                        component3.GraphProps.visible = false;
                                    }
                                }
                            }
                            else if (flag)
                            {
                                flag2 = true;
                            }
                            if (flag2)
                            {
                                // The auto display match here requires is_user_attrib false and
                                // compares against the attribute's id instead of its name, the
                                // reverse of the user-attribute path.
                                FTCircuit.AttributeDisplay display = null;
                                if (attribute2 != null)
                                {
                                    foreach (FTCircuit.AttributeDisplay candidate in this.FindCircuitAutoAttributeDisplay(prj))
                                    {
                                        if ((candidate.attrib_name == attribute2.id) && !candidate.is_user_attrib)
                                        {
                                            display = candidate;
                                            break;
                                        }
                                    }
                                }
                                {
                                    FTComponent parent = null;
                                    if (component != null)
                                    {
                                        parent = component._f3891_;
                                    }
                                    else if (line != null)
                                    {
                                        parent = line.connector.component._f3891_;
                                    }
                                    FTComponent component2 = new FTComponent(FTObject.ObjectType.Text, parent, false);
                                    FTComponent.ComponentGraphics._f354f_ halign = FTComponent.ComponentGraphics._f354f_.Center;
                                    FTComponent.ComponentGraphics._f3550_ valign = FTComponent.ComponentGraphics._f3550_.Top;
                                    if (line != null)
                                    {
                                        FTComponent.ComponentGraphics._f354f_ lineAlign;
                                        double num;
                                        component2.GraphProps.origin = line._f346f_(out lineAlign, out num, position, 10.0);
                                        component2.GraphProps.rotation = num;
                                    }
                                    else if (component != null)
                                    {
                                        if (display != null)
                                        {
                                            if (display.pos == DesignationPos.Default)
                                            {
                                                halign = FTComponent.ComponentGraphics._f354f_.Center;
                                                valign = FTComponent.ComponentGraphics._f3550_.Top;
                                                component2.GraphProps.origin = component._f382d_();
                                                double y = component2.GraphProps.origin.Y;
                                                RectangleD ed = component.GraphProps._f357b_();
                                                if (y < ed.Top)
                                                {
                                                    valign = FTComponent.ComponentGraphics._f3550_.Bottom;
                                                }
                                            }
                                            else
                                            {
                                                component2.GraphProps.origin = component._f346f_(display.pos, out halign, out valign);
                                            }
                                        }
                                        else
                                        {
                                            component2.GraphProps.origin = component._f346f_();
                                        }
                                    }
                                    // Placement, layer, text, frame and extent follow the same
                                    // rules as in ApplyUserAttributes. The only differences are
                                    // the id-or-name variable line and that display_in_parts_lists
                                    // is left as constructed.
                                    component2.GraphProps.layer = this.DrawingLayers._f2da1_ ? layer : this.DrawingLayers.new_object_layer;
                                    component2.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { ((((id != null) && (id.Length > 0)) ? (designation + "." + id) : (designation + "." + str))) }, FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_, 0.0, Color.Black, halign, valign, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                                    component2.GraphProps.text_box.attributeIds = new long[] { attribute2.ID };
                                    if (!string.IsNullOrEmpty(attribute2.value))
                                    {
                                        component2.GraphProps.text_box.lines[0] = attribute2.value;
                                    }
                                    if (display != null)
                                    {
                                        if (display._f2d28_ != FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default)
                                        {
                                            component2.GraphProps.text_box.FrameStyle = display._f2d28_;
                                        }
                                    }
                                    else
                                    {
                                        component2.GraphProps.extent.Width = 10.0;
                                        component2.GraphProps.extent.Height = 10.0;
                                    }
                                    this.Components.Add(component2);
                                    attribute2.text_component = component2;
                                    component2.parent_object = obj;
                                    component2.GraphProps.GetTextBounds();
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // The cleanup runs in its own try, so a failure here leaves the value updates
                // above in place.
                try
                {
                    // The constructor copies _f3913_'s ids into a new list, and a null _f3913_
                    // makes it throw, which skips the whole cleanup.
                    List<string> list4 = new List<string>(dki._f3913_);
                    if (dki._f3914_ != null)
                    {
                        foreach (FTComponent.ComponentAttribute attribute3 in dki._f3914_)
                        {
                            // Each attribute in _f3914_ that no row claimed has its id queued for
                            // _f3917_, and its label is taken out of Components.
                            if (!list.Contains(attribute3.id))
                            {
                                list4.Add(attribute3.id);
                                if (attribute3.text_component != null)
                                {
                                    this.Components.Remove(attribute3.text_component);
                                }
                            }
                        }
                    }
                    // Loops over the separate copy, so this loop never enumerates _f3913_ or
                    // _f3914_ directly while passing each queued id to _f3917_.
                    foreach (string str4 in list4)
                    {
                        dki._f3917_(str4);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the distinct "name" values from _f3406_ of every component whose _f3501_ is
        /// true, in the order they are first met. The scan is bracketed by SetHighlighted(false)
        /// and ClearHighlighted.
        /// </summary>
        public List<string> CollectComponentNames()
        {
            FTCircuit circuit = this;
            List<string> list = new List<string>();
            try
            {
                if (circuit != null)
                {
                    // Called before the scan. If it throws, the outer catch skips both the scan
                    // and ClearHighlighted, and the empty list is returned.
                    circuit.SetHighlighted(false);
                    try
                    {
                        foreach (FTComponent component in circuit.Components)
                        {
                            if (component._f3501_)
                            {
                                string item = component._f3406_.GetStringValue("name");
                                // List.Contains keeps each name once, at the position of its first
                                // occurrence, at the cost of a linear search per component.
                                if (!list.Contains(item))
                                {
                                    list.Add(item);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    circuit.ClearHighlighted();
                }
            }
            catch
            {
            }
            // The list is returned in every case, possibly empty, and the method never throws to
            // its caller.
            return list;
        }
    }
}
