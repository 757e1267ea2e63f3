/*
 * Implements a part of FTCircuit's drawing logic. It checks a password against two derived keys.
 * It decides whether a drawing element passes a set of ObjectTypes selection flags. It prunes
 * empty groups and dangling group members from component lists, swaps the terminator component on
 * a pneumatic or hydraulic connector, and removes mechanical connectors. Designation and attribute
 * labels are built in layers: _f2d3d_ and the name-based _f2d3e_ overloads resolve an attribute
 * and forward to the main _f2d3e_ overload, which hands cable designations to _f2d40_. These
 * methods read and change this.Components. Most of them catch every exception and return false,
 * null or the input list instead.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Text.RegularExpressions;
using ValdeVan;
using System.ComponentModel;

namespace FTLib {
    public partial class FTCircuit {
        /// <summary>
        /// True only when password is non-null and equals SharedResources.DerivedKey1, so a null
        /// password always yields false.
        /// </summary>
        public bool _f2cfe_ {
            get {
                bool result = this.password != null && this.password == SharedResources.DerivedKey1;
                return result;
            }
        }
        /// <summary>
        /// Same test as _f2cfe_, but against SharedResources.DerivedKey2.
        /// </summary>
        public bool _f2cff_ {
            get {
                bool result = this.password != null && this.password == SharedResources.DerivedKey2;
                return result;
            }
        }
        /// <summary>
        /// True when _f2e1f_ equals FTConst.VirtualObjects.
        /// </summary>
        public bool IsVirtualObjects {
            get {
                bool result = this._f2e1f_ == FTConst.VirtualObjects;
                return result;
            }
        }
        /// <summary>
        /// Reads true when _f2273_ is null. Assigning true clears _f2273_, and assigning false does
        /// nothing, so this setter can never make the value read false again.
        /// </summary>
        public bool _f2d24_ {
            get {
                bool result = this._f2273_ == null;
                return result;
            }
            set {
                bool flag = value;
                if (flag) {
                    this._f2273_ = null;
                }
            }
        }
        public void _f2d30_()
        {
        }
        /// <summary>
        /// Passes the label straight to SharedResources.FormatLabel and returns that result
        /// unchanged.
        /// </summary>
        private static string _f2d33_(string label)
        {
            string result = SharedResources.FormatLabel(label);
            return result;
        }
        /// <summary>
        /// True only when every bit of types is also set in flags. For example, flags =
        /// Terminals|Cables with types = Terminals gives true, but types = Terminals|CADLines gives
        /// false because CADLines is missing. A zero types value gives true for any flags.
        /// </summary>
        public static bool HasFlags(FTCircuit.ObjectTypes flags, FTCircuit.ObjectTypes types) {
            bool result = (flags & types) == types;
            return result;
        }
        /// <summary>
        /// Checks whether the selection of elements is visible in the drawing, including whether the selector has been switched on, whether the graphic element is currently hidden and whether the graphic element is on one of the visible layers.
        /// </summary>
        /// <param name="obj">The graphical element.</param>
        /// <param name="type">The selection flags according to which the selection of the element is determined. If multiple properties are set, the element is deemed to be selected if it is selected by either of the selection criteria.</param>
        /// <param name="SelectionActiverLayerOnly">If set to 'true', the check does not return 'true' if the element type is selected by a criterion, rather the element is also located on the current active drawing layer.</param>
        /// <param name="activeLayer">The currently selected drawing layer</param>
        public static bool _f2d34_(FTObject obj, FTCircuit.ObjectTypes type, bool SelectionActiverLayerOnly, int activeLayer) {
            // With the FluidDrawV6 feature off, every element counts as selected and none of the
            // layer, visibility or type tests below run.
            if (!SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6)) {
                return true;
            }
            // Any exception raised while testing the element makes the method return true, so the
            // element is treated as selected.
            try {
                // The All shortcut applies only when type contains every bit of All and the layer
                // restriction is off. With SelectionActiverLayerOnly set, an All request still
                // goes through the layer and per-type tests below.
                bool flag = FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.All) && !SelectionActiverLayerOnly;
                if (flag) {
                    return true;
                }
                // For components, the layer test comes first, then visibility, then a chain of
                // category rules in which the first matching rule returns. The order matters: a
                // component that meets the main-component rule is never tested as a sub-component.
                // A type whose flag is absent returns false at once, with no later rule tried.
                bool flag2 = obj is FTComponent;
                if (flag2) {
                    FTComponent ftcomponent = (FTComponent)obj;
                    bool flag3 = ftcomponent.ObjType == FTObject.ObjectType.Group;
                    // A group is judged through the object returned by GetGroupRoot, so the layer and
                    // visibility tests below read that object and not the group wrapper itself.
                    if (flag3) {
                        ftcomponent = ftcomponent.GetGroupRoot();
                    }
                    // The layer compared with activeLayer is the layer of the object in hand,
                    // which is the group root when the element was a group.
                    bool flag4 = SelectionActiverLayerOnly && (activeLayer != ftcomponent.GraphProps.layer);
                    if (flag4) {
                        return false;
                    }
                    bool flag5 = !ftcomponent.GraphProps.visible;
                    if (flag5) {
                        return false;
                    }
                    // Components, cable tops and display_in_parts_lists elements count as main components only
                    // when they have no owner in parent_object; owned ones fall through to the later
                    // tests.
                    bool flag6 = (ftcomponent.ObjType == FTObject.ObjectType.Component || ftcomponent.ObjType == FTObject.ObjectType.CabTop || ftcomponent.display_in_parts_lists) && ftcomponent._f34d8_ && ftcomponent.parent_object == null;
                    if (flag6) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.MainComponents);
                    }
                    // This group rule is tested against the object left after the group
                    // substitution. It needs no parent_object and _f38a6_ set.
                    bool flag7 = ftcomponent.ObjType == FTObject.ObjectType.Group && ftcomponent.parent_object == null && ftcomponent._f38a6_;
                    if (flag7) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.MainComponents);
                    }
                    // A Component that missed the main-component rule counts as a sub-component
                    // only when _f38aa_ is false and _f34da_ is true. Otherwise it falls through
                    // to the type tests that follow.
                    bool flag8 = ftcomponent.ObjType == FTObject.ObjectType.Component && !ftcomponent._f38aa_ && ftcomponent._f34da_;
                    if (flag8) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.SubComponents);
                    }
                    // Each remaining element type maps to exactly one ObjectTypes flag, so the
                    // result is simply whether that flag is present in type.
                    bool flag9 = ftcomponent.ObjType == FTObject.ObjectType.Terminal;
                    if (flag9) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.Terminals);
                    }
                    bool flag10 = ftcomponent.ObjType == FTObject.ObjectType.CADLine;
                    if (flag10) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.CADLines);
                    }
                    bool flag11 = ftcomponent.ObjType == FTObject.ObjectType.CADRectangle;
                    if (flag11) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.CADRectangles);
                    }
                    bool flag12 = ftcomponent.ObjType == FTObject.ObjectType.CADEllipse;
                    if (flag12) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.CADEllipses);
                    }
                    bool flag13 = ftcomponent.ObjType == FTObject.ObjectType.Bitmap;
                    if (flag13) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.Bitmaps);
                    }
                    bool flag14 = ftcomponent.ObjType == FTObject.ObjectType.CADPolyline;
                    if (flag14) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.CADPolylines);
                    }
                    bool flag15 = ftcomponent.ObjType == FTObject.ObjectType.CADPolygon;
                    if (flag15) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.CADPolygons);
                    }
                    bool flag16 = ftcomponent.ObjType == FTObject.ObjectType.Cable;
                    if (flag16) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.Cables);
                    }
                    // Free-standing text, with no owner in parent_object, is judged as a text box.
                    bool flag17 = ftcomponent.ObjType == FTObject.ObjectType.Text && ftcomponent.parent_object == null;
                    if (flag17) {
                        return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.TextBoxes);
                    }
                    // Owned text is classified only when it is a non-_f38aa_ dialog-element text
                    // box with exactly one non-empty variable line. That line ends with a suffix
                    // such as FTConst.ObjectID, for example a line built as "K1" plus "." plus the
                    // suffix, and the suffix decides the category.
                    bool flag18 = ftcomponent.ObjType == FTObject.ObjectType.Text && !ftcomponent._f38aa_ && ftcomponent.parent_object != null && ftcomponent.GraphProps.text_box != null && ftcomponent.GraphProps.text_box.IsDialogElement && ftcomponent.GraphProps.text_box.variableLines != null && ftcomponent.GraphProps.text_box.variableLines.Length == 1 && !string.IsNullOrEmpty(ftcomponent.GraphProps.text_box.variableLines[0]);
                    if (flag18) {
                        bool flag19 = ftcomponent.parent_object is FTComponent && ftcomponent.GraphProps.text_box.variableLines[0].EndsWith(FTConst.ObjectID);
                        bool flag20 = ftcomponent.parent_object is FTComponent && ftcomponent.GraphProps.text_box.variableLines[0].EndsWith(FTConst.CableBundleDesignation);
                        bool flag21 = ftcomponent.parent_object is FTComponent && ftcomponent.GraphProps.text_box.variableLines[0].EndsWith(FTConst.PotentialDesignation);
                        // Object-ID and potential-designation suffixes both count as component
                        // designations. The cable bundle suffix counts as a cable designation.
                        bool flag22 = flag19 || flag21;
                        if (flag22) {
                            return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.ComponentDesignations);
                        }
                        bool flag23 = flag20;
                        if (flag23) {
                            return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.CableDesignations);
                        }
                        // Connector and line owners are tested only after the suffix tests. Those
                        // suffix tests require an FTComponent owner, so the cases cannot overlap.
                        bool flag24 = ftcomponent.parent_object is FTConnector;
                        if (flag24) {
                            return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.ConnectorDesignations);
                        }
                        bool flag25 = ftcomponent.parent_object is FTLine;
                        if (flag25) {
                            return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.LineDesignations);
                        }
                        // Any other text owned by a component is treated as an attribute link.
                        // Component elements left unclassified fall through to the table and
                        // report test near the end, and otherwise yield false.
                        bool flag26 = ftcomponent.parent_object is FTComponent && !flag19 && !flag20 && !flag21;
                        if (flag26) {
                            return FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.AttributeLinks);
                        }
                    }
                }
                // A connector is rejected when it is hidden or mechanical, when its owning
                // component is off the active layer under the layer restriction, or when its owner
                // is not a Component. Only then does the Connectors flag decide.
                bool flag27 = obj is FTConnector;
                if (flag27) {
                    FTConnector ftconnector = (FTConnector)obj;
                    bool flag28 = !ftconnector.GraphProps.visible;
                    if (flag28) {
                        return false;
                    }
                    bool flag29 = ftconnector.domain == FTObject.Domain.Mechanical;
                    if (flag29) {
                        return false;
                    }
                    // The layer of a connector is read from its owning component, not from the
                    // connector's own GraphProps.
                    bool flag30 = SelectionActiverLayerOnly && (activeLayer != ftconnector.component.GraphProps.layer);
                    if (flag30) {
                        return false;
                    }
                    bool flag31 = !(ftconnector.component.ObjType == FTObject.ObjectType.Component);
                    if (flag31) {
                        return false;
                    }
                    bool flag32 = FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.Connectors);
                    if (flag32) {
                        return true;
                    }
                }
                // Connection lines get only the layer test here and no visibility test before the
                // ConnectionLines flag is checked.
                bool flag33 = obj is FTLine;
                if (flag33) {
                    FTLine ftline = (FTLine)obj;
                    bool flag34 = SelectionActiverLayerOnly && (activeLayer != ftline.GraphProps.layer);
                    if (flag34) {
                        return false;
                    }
                    bool flag35 = FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.ConnectionLines);
                    if (flag35) {
                        return true;
                    }
                }
                // The table and report test reads obj.ObjType directly, so it applies to any
                // element that reached this point without an earlier return.
                bool flag36 = obj.ObjType == FTObject.ObjectType.Table || obj.ObjType == FTObject.ObjectType.Report;
                if (flag36) {
                    bool flag37 = FTCircuit.HasFlags(type, FTCircuit.ObjectTypes.TablesAndReports);
                    if (flag37) {
                        return true;
                    }
                }
            }
            catch {
                return true;
            }
            // Elements that match none of the rules are treated as not selected.
            return false;
        }
        /// <summary>
        /// Removes from comps every group that is not _f38a6_ and has a null or empty _f388a_, and
        /// detaches it from its GroupParent's _f388a_ as well. The list is changed in place and
        /// returned.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> _f2d3a_(FTCircuit.ComponentList<FTComponent> comps)
        {
            try {
                bool removed = true;
                // The scan restarts from the start after each removal because the collection
                // changed inside the foreach. The restart also makes removal cascade. For example,
                // if group A holds only an empty group B, the first pass removes B from comps and
                // from A's _f388a_, and the second pass then finds A empty and removes it.
                while (removed)
                {
                    removed = false;
                    foreach (FTComponent ftcomponent in comps)
                    {
                        bool flag = ftcomponent.ObjType == FTObject.ObjectType.Group && !ftcomponent._f38a6_ && (ftcomponent._f388a_ == null || ftcomponent._f388a_.Count < 1);
                        if (flag)
                        {
                            comps.Remove(ftcomponent);
                            bool flag2 = ftcomponent.GroupParent != null && ftcomponent.GroupParent._f388a_ != null && ftcomponent.GroupParent._f388a_.Contains(ftcomponent);
                            if (flag2)
                            {
                                ftcomponent.GroupParent._f388a_.Remove(ftcomponent);
                            }

                            removed = true;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            // If an exception interrupts the loop, comps is returned with whatever removals were
            // already made.
            return comps;
        }
        /// <summary>
        /// Prunes this.Components through the static overload and reports true when the component
        /// count changed, which means at least one empty group was removed. It returns false on
        /// exceptions.
        /// </summary>
        public bool _f2d3a_() {
            bool result;
            try {
                int count = this.Components.Count;
                this.Components = FTCircuit._f2d3a_(this.Components);
                result = (this.Components.Count != count);
            }
            catch {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Replaces the terminator component of a pneumatic or hydraulic connector with one built
        /// for term_type. The old component's attributes, label and designation carry over, and an
        /// undo point is set up first when handle_undo is requested.
        /// </summary>
        public bool _f2d3c_(FTConnector.TerminatorType term_type, FTProject prj, FTConnector con, bool handle_undo) {
            // result becomes true only inside the handle_undo branch, so a caller that passes
            // false gets false even when the circuit was changed.
            bool result = false;
            try {
                // Only connectors that belong to a Component are handled. A missing or other owner
                // gives false with no change.
                bool flag = con.component == null || con.component.ObjType != FTObject.ObjectType.Component;
                if (flag) {
                    result = false;
                } else {
                    // A connector with no terminal type is left alone unless IsFree is set and
                    // _f38c9_ reports false for the current components.
                    bool flag2 = con.terminator == FTConnector.TerminatorType.None && (!con.IsFree || con._f38c9_(this.Components));
                    if (flag2) {
                        result = false;
                    } else {
                        // Connectors in any other domain return false untouched.
                        bool flag3 = con.domain == FTObject.Domain.Pneumatic || con.domain == FTObject.Domain.Hydraulic;
                        if (flag3) {
                            // A candidate component is built by CreateTerminator and passed to
                            // con._f39b4_. The position p from con._f39c9_ and the existing
                            // component from con._f39bd_ (ftcomponent2) are read afterward for the
                            // comparison and placement below.
                            FTComponent ftcomponent = CreateTerminator(1, term_type, con.domain, this._fea7_, false);
                            con._f39b4_(ftcomponent, this.Components, this._f2f27_(prj), null, null);
                            FTConnector.Pos p = con._f39c9_();
                            FTComponent ftcomponent2 = con._f39bd_(this.Components);
                            // flag4 gates every change. It is cleared when there is nothing to
                            // replace, None is requested and _f39aa_ is false. It is also cleared
                            // when the existing component's graphics equal the candidate's per
                            // FTCompare.ComponentGraphicsEqual, so repeating the same request
                            // leaves the circuit unchanged.
                            bool flag4 = true;
                            bool flag5 = ftcomponent2 == null && term_type == FTConnector.TerminatorType.None && !con._f39aa_;
                            if (flag5) {
                                flag4 = false;
                            }
                            bool flag6 = ftcomponent2 != null && FTCompare.ComponentGraphicsEqual(ftcomponent, ftcomponent2);
                            if (flag6) {
                                flag4 = false;
                            }
                            bool flag7 = flag4;
                            if (flag7) {
                                // The highlight is cleared, the changed flag is set and
                                // BackupForUndo runs before any change, so the undo point holds
                                // the circuit as it was before the replacement.
                                bool flag8 = handle_undo && !result;
                                if (flag8) {
                                    result = true;
                                    this.SetHighlighted(false);
                                    this.SetChangedFlag();
                                    this.BackupForUndo();
                                }
                                // connection is tested again rather than with an else, so the
                                // replacement still goes ahead when _f2f46_ leaves it null.
                                bool flag9 = con.connection != null;
                                if (flag9) {
                                    this._f2f46_(false);
                                }
                                bool flag10 = con.connection == null;
                                if (flag10) {
                                    // _f39a4_ runs when _f39aa_ is set and any type other than
                                    // EmptyPipe is requested.
                                    bool flag11 = con._f39aa_ && term_type != FTConnector.TerminatorType.EmptyPipe;
                                    if (flag11) {
                                        con._f39a4_();
                                    }
                                    // The old component is taken out of the owner's group first.
                                    // If fewer than two members remain, for example when the group
                                    // held only the owner and the old terminator, the group is
                                    // deleted and the owner's GroupParent and parent_graphics are
                                    // cleared.
                                    bool flag12 = ftcomponent2 != null;
                                    if (flag12) {
                                        bool flag13 = con.component.GroupParent != null;
                                        if (flag13) {
                                            bool flag14 = con.component.GroupParent._f388a_.Contains(ftcomponent2);
                                            if (flag14) {
                                                con.component.GroupParent._f388a_.Remove(ftcomponent2);
                                                bool flag15 = con.component.GroupParent._f388a_.Count < 2;
                                                if (flag15) {
                                                    this.Delete(con.component.GroupParent);
                                                    con.component.GroupParent = null;
                                                    con.component.GraphProps.parent_graphics = null;
                                                }
                                            }
                                        }
                                        // After the old component is deleted, its user attributes,
                                        // parts-list flag, label, _f340c_ and designation move to
                                        // the new component, and the label's parent_object is
                                        // repointed. The replacement therefore keeps the same
                                        // identity in lists and labels.
                                        this.Delete(ftcomponent2);
                                        ftcomponent.UserAttributes = ftcomponent2.UserAttributes;
                                        // DKI is copied only when both components have one and the
                                        // candidate's sym_name is empty or equal to the old one.
                                        // The candidate's own sym_name is written back after the
                                        // clone, so an empty sym_name stays empty.
                                        bool flag16 = ftcomponent.DKI != null && ftcomponent2.DKI != null && (string.IsNullOrEmpty(ftcomponent.DKI.sym_name) || ftcomponent.DKI.sym_name == ftcomponent2.DKI.sym_name);
                                        if (flag16) {
                                            string sym_name = ftcomponent.DKI.sym_name;
                                            ftcomponent.DKI = ftcomponent2.DKI.Clone(true);
                                            ftcomponent.DKI.sym_name = sym_name;
                                        }
                                        ftcomponent.display_in_parts_lists = ftcomponent2.display_in_parts_lists;
                                        ftcomponent.label_component = ftcomponent2.label_component;
                                        bool flag17 = ftcomponent.label_component != null;
                                        if (flag17) {
                                            ftcomponent.label_component.parent_object = ftcomponent;
                                        }
                                        ftcomponent._f340c_ = ftcomponent2._f340c_;
                                        ftcomponent.designation = ftcomponent2.designation;
                                    }
                                    // EmptyPipe clears the connector's terminator and calls
                                    // _f39a2_. Any other non-None type runs _f321a_ on Components,
                                    // adjusts p through _f399d_, attaches the new component with
                                    // _f39bf_ and refreshes the owner's group. None just clears
                                    // the terminator.
                                    bool flag18 = term_type == FTConnector.TerminatorType.EmptyPipe;
                                    if (flag18) {
                                        con.terminator = FTConnector.TerminatorType.None;
                                        con._f39a2_(this._fea7_, false);
                                    } else {
                                        bool flag19 = term_type != FTConnector.TerminatorType.None;
                                        if (flag19) {
                                            _f321a_(this.Components, this._fea7_, null);
                                            p = con._f399d_(p);
                                            con._f39bf_(this.Components, ftcomponent, p);
                                            bool flag20 = con.component.GroupParent != null;
                                            if (flag20) {
                                                con.component.GroupParent._f38bf_();
                                            }
                                        } else {
                                            con.terminator = FTConnector.TerminatorType.None;
                                        }
                                    }
                                    // _f399c_ runs only when no previous component existed to be
                                    // replaced.
                                    bool flag21 = ftcomponent2 == null && ftcomponent != null;
                                    if (flag21) {
                                        con._f399c_(ftcomponent, this, prj);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch {                
            }
            // Exceptions are swallowed, so result can be true even when a later step threw after
            // the undo point was taken.
            return result;            
        }
        /// <summary>
        /// Creates the designation label for a component from the first automatic display that
        /// matches the designation suffix and has no is_user_attrib flag. Returns true only when a label
        /// was created or found.
        /// </summary>
        public bool _f2d3d_(FTComponent comp, FTProject prj) {
            try {
                // Displays are read in the order returned by FindCircuitAutoAttributeDisplay. The
                // first one that qualifies returns at once, and any later matches are ignored.
                foreach (FTCircuit.AttributeDisplay display in this.FindCircuitAutoAttributeDisplay(prj)) {
                    bool flag = display.attrib_name == FTConst.ObjectID && !display.is_user_attrib;
                    if (flag) {
                        // These ten arguments resolve to the attribute-based overload, with a null
                        // attribute and show set to true. flag2 is passed as keep_text_pos, so a
                        // non-Component, or a Component whose _f395d_ returns an attribute, keeps
                        // the position of an existing label.
                        bool flag2 = comp.ObjType != FTObject.ObjectType.Component || comp._f395d_() != null;
                        // attrib_comp is passed as null, so the attribute owner is the component
                        // itself.
                        bool result = (this._f2d3e_(comp, null, true, false, false, flag2, false, display._f2d28_, display.pos, null) != null);
                        return result;                        
                    }

                }
            }
            catch {
            }            
            return false;
        }
        /// <summary>
        /// Looks up attribName as a user attribute through _f3420_, or as a DKI attribute through
        /// _f3919_, on attrib_comp when given and otherwise on comp. A missing DKI yields null.
        /// </summary>
        public FTComponent _f2d3e_(FTComponent comp, string attribName, bool userAttribute, bool show, bool show_only_if_not_hidden, bool remove_existing_text, bool keep_text_pos, bool suppress_questionmark, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frameStyle, DesignationPos pos, FTComponent attrib_comp) {
            try {                
                FTComponent.ComponentAttribute attribute;
                if (userAttribute) {
                    attribute = (attrib_comp ?? comp)._f3420_(attribName);
                }
                else {
                    attribute = (attrib_comp ?? comp).DKI?._f3919_(attribName);
                }
                // The call goes on only when the attribute exists or the name is FTConst.ObjectID.
                // For ObjectID with no attribute, a null attribute is forwarded, and the main
                // overload treats that as the designation label.
                bool flag2 = attribute != null || attribName == FTConst.ObjectID;
                if (flag2)
                {
                    return this._f2d3e_(comp, attribute, show, show_only_if_not_hidden, remove_existing_text, keep_text_pos, suppress_questionmark, frameStyle, pos, attrib_comp);
                }
            }
            catch {
            }            
            return null;            
        }
        /// <summary>
        /// Line version of the name lookup. It passes DesignationPos.N and no attrib_comp, and the
        /// line branch of the main overload never reads pos.
        /// </summary>
        public FTComponent _f2d3e_(FTLine line, string attribName, bool userAttribute, bool show, bool show_only_if_not_hidden, bool remove_existing_text, bool keep_text_pos, bool suppress_questionmark, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frameStyle) {
            try
            {                
                FTComponent.ComponentAttribute attribute;
                if (userAttribute)
                {
                    attribute = line._f3420_(attribName);
                }
                else
                {
                    attribute = line.DKI?._f3919_(attribName);
                }
                bool flag2 = attribute != null || attribName == FTConst.ObjectID;
                if (flag2)
                {
                    return this._f2d3e_(line, attribute, show, show_only_if_not_hidden, remove_existing_text, keep_text_pos, suppress_questionmark, frameStyle, DesignationPos.N);
                }
            }
            catch
            {
            }
            return null;            
        }
        /// <summary>
        /// Finds, shows, hides, repositions or creates the text component that displays an
        /// attribute value, or the designation when attrib is null, for a component or line. It
        /// returns that text component, or null when nothing is shown or an exception occurs.
        /// </summary>
        public FTComponent _f2d3e_(FTObject obj, FTComponent.ComponentAttribute attrib, bool show, bool show_only_if_not_hidden, bool remove_existing_text, bool keep_text_pos, bool suppress_questionmark, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle frameStyle, DesignationPos pos, FTComponent attrib_comp = null)
        {
            try
            {
                // name is the attribute's name, or FTConst.ObjectID for a designation label. It
                // later decides placement and forms the variable-line suffix.
                string name = (attrib != null) ? attrib.name : FTConst.ObjectID;
                string text = "";
                FTComponent ftcomponent = null;
                bool flag2 = false;
                // With no attribute, objects that are not _f34d7_ and are not Component, Text or
                // Group, and are not CabTop unless is_circuit_terminal, switch to the attribute
                // from _f395d_. If they have none, the method returns null.
                bool flag = attrib == null;
                if (flag) {
                    FTComponent ftcomponent2 = obj as FTComponent;
                    flag2 = ftcomponent2 != null
                        && !ftcomponent2._f34d7_
                        && ftcomponent2.ObjType != FTObject.ObjectType.Component
                        && (ftcomponent2.ObjType != FTObject.ObjectType.CabTop || ftcomponent2.is_circuit_terminal)
                        && ftcomponent2.ObjType != FTObject.ObjectType.Text
                        && ftcomponent2.ObjType != FTObject.ObjectType.Group;
                }
                bool flag5 = flag2;
                if (flag5)
                {
                    attrib = ((FTComponent)obj)._f395d_();
                    bool flag6 = attrib == null;
                    if (flag6)
                    {
                        return null;
                    }
                }
                bool flag7 = attrib != null;
                if (flag7)
                {
                    FTComponent ftcomponent3 = obj as FTComponent;
                    bool flag8 = ftcomponent3 != null;
                    if (flag8)
                    {
                        // A dialog text whose single variable line already ends with "." plus
                        // attrib.id is not labelled again. For example, attrib.id "X" and the line
                        // "K1.X" return null.
                        bool flag9 = ftcomponent3.ObjType == FTObject.ObjectType.Text && !string.IsNullOrEmpty(attrib.id) && ftcomponent3.GraphProps.text_box != null && ftcomponent3.GraphProps.text_box.IsDialogElement && ftcomponent3.GraphProps.text_box.variableLines.Length == 1;
                        if (flag9)
                        {
                            bool flag10 = ftcomponent3.GraphProps.text_box.variableLines[0].EndsWith("." + attrib.id);
                            if (flag10)
                            {
                                return null;
                            }
                        }
                    }
                    // When the attribute belongs to obj itself, its recorded text_component is the
                    // existing label. Otherwise the label is looked up on obj through _f382a_ with
                    // the attribute's ID.
                    text = attrib.value;
                    bool flag11 = attrib_comp == null || attrib_comp == obj;
                    if (flag11)
                    {
                        ftcomponent = attrib.text_component;
                    }
                    else
                    {
                        FTComponent ftcomponent4 = obj as FTComponent;
                        bool flag12 = ftcomponent4 != null;
                        if (flag12)
                        {
                            ftcomponent = ftcomponent4._f382a_(attrib.ID);
                        }
                    }
                }
                else
                {
                    FTComponent ftcomponent5 = obj as FTComponent;
                    bool flag13 = ftcomponent5 != null;
                    if (flag13)
                    {
                        FTComponent ftcomponent6 = (attrib_comp != null) ? attrib_comp : ftcomponent5;
                        // A designation shows cm_id when _f340c_ is a blueprint object with a
                        // non-empty cm_id, and the plain designation otherwise. Both are read from
                        // attrib_comp when one is given.
                        string text2 = (ftcomponent6._f340c_ != null && ftcomponent6._f340c_.blueprint_object && !string.IsNullOrEmpty(ftcomponent6._f340c_.cm_id)) ? ftcomponent6._f340c_.cm_id : ftcomponent6.designation;
                        text = text2;
                        bool flag14 = attrib_comp == null || attrib_comp == ftcomponent5;
                        if (flag14)
                        {
                            ftcomponent = ftcomponent5.label_component;
                        }
                        else
                        {
                            ftcomponent = ftcomponent5._f382a_(attrib_comp.ID);
                        }
                        
                    }
                    // For a line, the designation text and existing label come from the line
                    // itself.
                    FTLine ftline = obj as FTLine;
                    bool flag15 = ftline != null;
                    if (flag15)
                    {
                        text = ftline.designation;
                        ftcomponent = ftline.label_component;
                    }
                    
                    // An empty text, or one starting with "?" when suppress_questionmark is set,
                    // ends the call only when no label exists yet. An existing label still goes
                    // through the show and hide handling below.
                    bool flag16 = string.IsNullOrEmpty(text) || (suppress_questionmark && text.StartsWith("?"));
                    if (flag16)
                    {
                        bool flag17 = ftcomponent == null;
                        if (flag17)
                        {
                            return null;
                        }
                    }
                }
                FTComponent ftcomponent7 = null;
                // An existing label counts only if FindComponent still finds its ID in the
                // circuit. Otherwise it is treated as absent, and a new text is created when the
                // label is shown.
                bool flag18 = ftcomponent != null && (ftcomponent7 = this.FindComponent(ftcomponent.ID)) != null;
                if (flag18)
                {
                    // show without show_only_if_not_hidden makes the label visible, and !show with
                    // remove_existing_text hides it. The two other combinations leave visibility
                    // unchanged.
                    bool flag19 = show && !show_only_if_not_hidden;
                    if (flag19)
                    {
                        ftcomponent7.GraphProps.visible = true;
                    }
                    else
                    {
                        bool flag20 = !show && remove_existing_text;
                        if (flag20)
                        {
                            ftcomponent7.GraphProps.visible = false;
                        }
                    }
                    bool flag21;
                    // An existing label keeps its position when requested, for lines, and for
                    // components flagged is_circuit_terminal. In all other cases it is repositioned below.
                    if (!keep_text_pos && !(obj is FTLine))
                    {
                        FTComponent ftcomponent8 = obj as FTComponent;
                        flag21 = (ftcomponent8 != null && ftcomponent8.is_circuit_terminal);
                    }
                    else
                    {
                        flag21 = true;
                    }
                    bool flag22 = flag21;
                    if (flag22)
                    {
                        // A kept label gets only the frame style, and not when the attribute is
                        // named "~PotentialDesignation". It is returned without its text being
                        // refreshed, and a Default frameStyle leaves the frame as it was.
                        bool flag23 = frameStyle != FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default;
                        if (flag23)
                        {
                            bool flag24 = attrib == null || attrib.name != "~PotentialDesignation";
                            if (flag24)
                            {
                                ftcomponent7.GraphProps.text_box.FrameStyle = frameStyle;
                            }
                        }
                        return ftcomponent7;
                    }
                }
                // Positioning and text updates happen only when show is set and text is non-empty.
                // Otherwise an existing label that was not kept has its visibility changed and the
                // method returns null.
                bool flag25 = show && !string.IsNullOrEmpty(text);
                if (flag25)
                {
                    FTComponent.ComponentGraphics._f354f_ hAlign = FTComponent.ComponentGraphics._f354f_.Center;
                    FTComponent.ComponentGraphics._f3550_ vAlign = FTComponent.ComponentGraphics._f3550_.Center;
                    FTComponent ftcomponent9 = null;
                    string[] array = new string[1];
                    // These defaults cover an obj that is neither a component nor a line: the
                    // new-object layer, Normal state and the _f65d_ text style.
                    int num = this.DrawingLayers.new_object_layer;
                    FTComponent.ComponentGraphics.HighlightState state = FTComponent.ComponentGraphics.HighlightState.Normal;
                    FTComponent.ComponentGraphics.FTTextBox._f35b5_ textStyle = FTComponent.ComponentGraphics.FTTextBox._f35b5_._f65d_;
                    FTComponent ftcomponent10 = obj as FTComponent;
                    bool flag26 = ftcomponent10 != null;
                    if (flag26)
                    {
                        // The existing label is reused when found. Otherwise a new Text component
                        // is built from the owner's _f3891_.
                        ftcomponent9 = ((ftcomponent7 != null) ? ftcomponent7 : new FTComponent(FTObject.ObjectType.Text, ftcomponent10._f3891_, false));
                        // parent_object is set only when attrib_comp is obj itself. Otherwise,
                        // when obj has _f388a_, the object returned by _f3829_ takes the label
                        // through _f34db_.
                        bool flag27 = attrib_comp == ftcomponent10;
                        if (flag27)
                        {
                            ftcomponent9.parent_object = ftcomponent10;
                        }
                        else
                        {
                            bool flag28 = ftcomponent10._f388a_ != null;
                            if (flag28)
                            {
                                FTComponent ftcomponent11 = ftcomponent10._f3829_();
                                bool flag29 = ftcomponent11 != null;
                                if (flag29)
                                {
                                    ftcomponent11._f34db_(ftcomponent9);
                                }
                            }
                        }
                        // With the Default position, cables are placed by _f2d40_, designation
                        // labels sit at the _f346f_ point shifted by (10, 5), and other attributes
                        // are centred at _f382d_. Those other labels switch to bottom alignment
                        // when that point's Y is smaller than the Top of the bounds from _f357b_,
                        // for example Y 90 against Top 100.
                        bool flag30 = pos == DesignationPos.Default;
                        if (flag30)
                        {
                            hAlign = FTComponent.ComponentGraphics._f354f_.Right;
                            vAlign = FTComponent.ComponentGraphics._f3550_.Center;
                            bool flag31 = ftcomponent10.ObjType == FTObject.ObjectType.Cable;
                            if (flag31)
                            {
                                this._f2d40_(ftcomponent10, ftcomponent9);
                            }
                            else
                            {
                                bool flag32 = name == FTConst.ObjectID;
                                if (flag32)
                                {
                                    string text3 = "?";
                                    ftcomponent9.GraphProps.origin = ftcomponent10._f346f_(this._f12fb_, null, out hAlign, out vAlign, ref text3, true, this._fea7_);
                                    ftcomponent9.GraphProps.origin.Offset(10.0, 5.0);
                                }
                                else
                                {
                                    hAlign = FTComponent.ComponentGraphics._f354f_.Center;
                                    vAlign = FTComponent.ComponentGraphics._f3550_.Top;
                                    ftcomponent9.GraphProps.origin = ftcomponent10._f382d_();
                                    bool flag33 = ftcomponent9.GraphProps.origin.Y < ftcomponent10.GraphProps._f357b_().Top;
                                    if (flag33)
                                    {
                                        vAlign = FTComponent.ComponentGraphics._f3550_.Bottom;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An explicit position lets _f346f_ supply both the origin and the
                            // alignments.
                            ftcomponent9.GraphProps.origin = ftcomponent10._f346f_(pos, out hAlign, out vAlign);
                        }
                        // label_component is recorded only for designation labels where
                        // attrib_comp is obj itself.
                        bool flag34 = attrib == null && attrib_comp == ftcomponent10;
                        if (flag34)
                        {
                            ftcomponent10.label_component = ftcomponent9;
                        }
                        // The variable line is owner designation, a dot, and then the attribute id
                        // or the name, for example "K1.X". This is the same form that the suffix
                        // tests in _f2d34_ and the duplicate check above match against.
                        array[0] = ((attrib_comp != null) ? attrib_comp.designation : ftcomponent10.designation) + "." + ((attrib != null && !string.IsNullOrEmpty(attrib.id)) ? attrib.id : name);
                        // The owner's layer and highlight state are kept for the new label. The
                        // layer is used only if the layer option is set.
                        num = ftcomponent10.GraphProps.layer;
                        state = ftcomponent10.GraphProps.state;
                    }
                    else
                    {
                        FTLine ftline3 = obj as FTLine;
                        bool flag35 = ftline3 != null;
                        if (flag35)
                        {
                            // Line labels use the _e18b_ style, take their origin and rotation
                            // from the line's _f346f_, and are centred above the point. The line's
                            // label_component is set only for a designation.
                            textStyle = FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18b_;
                            ftcomponent9 = ((ftcomponent7 != null) ? ftcomponent7 : new FTComponent(FTObject.ObjectType.Text, ftline3.connector.component._f3891_, false));
                            ftcomponent9.parent_object = ftline3;
                            FTComponent.ComponentGraphics._f354f_ lineAlign;
                            double num2;
                            ftcomponent9.GraphProps.origin = ftline3._f346f_(out lineAlign, out num2, ftline3.GraphProps._f196c_, 1.0);
                            hAlign = FTComponent.ComponentGraphics._f354f_.Center;
                            vAlign = FTComponent.ComponentGraphics._f3550_.Top;
                            ftcomponent9.GraphProps.rotation = num2;
                            bool flag36 = attrib == null;
                            if (flag36)
                            {
                                ftline3.label_component = ftcomponent9;
                            }
                            array[0] = ftline3.designation + "." + name;
                            num = ftline3.GraphProps.layer;
                            // Only the line's Selected state carries over. Any other line state
                            // leaves the label Normal.
                            bool flag37 = ftline3.GraphProps.state == FTLine.LineGraphics.State.Selected;
                            if (flag37)
                            {
                                state = FTComponent.ComponentGraphics.HighlightState.Selected;
                            }
                        }
                    }
                    ftcomponent9.GraphProps.state = state;
                    // A text box is built only for a label that has none, with the style chosen by
                    // attribute name. A reused text box keeps its style and variable lines, and
                    // only its alignment is updated.
                    bool flag38 = ftcomponent9.GraphProps.text_box == null;
                    if (flag38)
                    {
                        bool flag39 = attrib != null;
                        if (flag39)
                        {
                            bool flag40 = attrib.name == FTConst.PotentialDesignation;
                            if (flag40)
                            {
                                textStyle = FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18b_;
                            }
                            else
                            {
                                bool flag41 = attrib.name == FTConst.TerminalStripDesignation;
                                if (flag41)
                                {
                                    textStyle = FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18d_;
                                }
                                else
                                {
                                    textStyle = FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_;
                                }
                            }
                        }
                        ftcomponent9.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(array, textStyle, 0.0, Color.Black, hAlign, vAlign, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                        // A new label uses the owner's layer when the layer option is set, and
                        // otherwise the layer given by new_object_layer.
                        ftcomponent9.GraphProps.layer = (this.DrawingLayers._f2da1_ ? num : this.DrawingLayers.new_object_layer);
                    }
                    else
                    {
                        ftcomponent9.GraphProps.text_box.halign = hAlign;
                        ftcomponent9.GraphProps.text_box.valign = vAlign;
                    }
                    // attributeIds holds the attribute's ID, or else attrib_comp's ID, or else
                    // obj's ID.
                    ftcomponent9.GraphProps.text_box.attributeIds = new long[]
					{
                    ((attrib != null) ? attrib.ID : ((attrib_comp != null) ? attrib_comp.ID : obj.ID))
					};
                    // The displayed line is replaced with the current text on every call, both for
                    // new and for reused labels.
                    ftcomponent9.GraphProps.text_box.lines = new string[]
                    {
                        text
                    };
                    bool flag42 = frameStyle != FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Default;
                    if (flag42)
                    {
                        ftcomponent9.GraphProps.text_box.FrameStyle = frameStyle;
                    }
                    // Only newly built labels are added to Components. Reused ones were found
                    // there by FindComponent.
                    bool flag43 = ftcomponent7 == null;
                    if (flag43)
                    {
                        this.Components.Add(ftcomponent9);
                    }
                    // attrib.text_component is updated only when the attribute belongs to obj,
                    // which matches how the existing label was looked up.
                    bool flag44 = attrib != null && (attrib_comp == null || attrib_comp == obj);
                    if (flag44)
                    {
                        attrib.text_component = ftcomponent9;
                    }
                    // Bounds are computed after the lines and frame are set, so they reflect the
                    // new text.
                    ftcomponent9.GraphProps.GetTextBounds();
                    return ftcomponent9;
                }
            }
            catch
            {
            }
            return null;            
        }
        /// <summary>
        /// Creates a cable bundle designation label for a cable symbol, or updates old_text_comp,
        /// and links it to the cable's CableBundleDesignation attribute.
        /// </summary>
        public FTComponent _f2d40_(FTComponent cable_symbol, FTComponent old_text_comp = null) {
            try {
                FTCircuit ftcircuit = this;
                // If the cable has no such attribute, reading attribute.ID below throws and the
                // method returns null.
                FTComponent.ComponentAttribute attribute = cable_symbol._f3420_(FTConst.CableBundleDesignation);
                FTComponent.ComponentGraphics._f354f_ hAlign = FTComponent.ComponentGraphics._f354f_.Center;
                FTComponent.ComponentGraphics._f3550_ vAlign = FTComponent.ComponentGraphics._f3550_.Center;
                FTComponent ftcomponent = (old_text_comp != null) ? old_text_comp : new FTComponent(FTObject.ObjectType.Text, cable_symbol._f3891_, false);
                string text = "?";
                // _f346f_ supplies the origin and alignments, with "?" passed in as the text
                // argument.
                ftcomponent.GraphProps.origin = cable_symbol._f346f_(ftcircuit._f12fb_, null, out hAlign, out vAlign, ref text, true, ftcircuit._fea7_);
                // The label's extent is fixed at 10 by 10 before the transform below.
                ftcomponent.GraphProps.extent.Width = 10.0;
                ftcomponent.GraphProps.extent.Height = 10.0;
                // The variable line is the cable's designation followed by
                // FTConst.DotCableBundleDesignation.
                string[] array = new string[]
				{
                cable_symbol.designation + FTConst.DotCableBundleDesignation
				};
                bool flag = ftcomponent.GraphProps.text_box == null;
                if (flag) {
                    ftcomponent.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(array, FTComponent.ComponentGraphics.FTTextBox._f35b5_._f65d_, 0.0, Color.Black, hAlign, vAlign, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
                    // The layer follows the cable when the layer option is set, and the new-object
                    // layer otherwise. This is the same rule as in _f2d3e_.
                    ftcomponent.GraphProps.layer = (ftcircuit.DrawingLayers._f2da1_ ? cable_symbol.GraphProps.layer : ftcircuit.DrawingLayers.new_object_layer);
                }
                else {
                    ftcomponent.GraphProps.text_box.halign = hAlign;
                    ftcomponent.GraphProps.text_box.valign = vAlign;
                }
                ftcomponent.GraphProps.text_box.attributeIds = new long[]
				{
                attribute.ID
				};
                // _f3421_ ties the CableBundleDesignation attribute to this text component.
                cable_symbol._f3421_(FTConst.CableBundleDesignation, ftcomponent);
                // Both objects save their pre-move state, and the cable's baseline rotation and
                // scales are then reset to 0 and 1. The label is then transformed through _f38b9_
                // with the cable's current scale and rotation about the cable's centre. For
                // example, origin (20, 40) with extent 60 by 10 gives a centre of (50, 45).
                cable_symbol.GraphProps.SaveBeforeMove();
                ftcomponent.GraphProps.SaveBeforeMove();
                cable_symbol.GraphProps.rotationBeforeMove = 0.0;
                cable_symbol.GraphProps.scaleXBeforeMove = 1.0;
                cable_symbol.GraphProps.scaleYBeforeMove = 1.0;
                double num = cable_symbol.GraphProps.origin.X + cable_symbol.GraphProps.extent.Width / 2.0;
                double num2 = cable_symbol.GraphProps.origin.Y + cable_symbol.GraphProps.extent.Height / 2.0;
                ftcomponent._f38b9_(cable_symbol, cable_symbol.GraphProps.scale_x, cable_symbol.GraphProps.scale_y, cable_symbol.GraphProps.rotation, num, num2, false, false);
                // A label that ends up right of the cable's centre X is left-aligned. Otherwise it
                // keeps the alignment from _f346f_.
                bool flag2 = ftcomponent.GraphProps.origin.X > num;
                if (flag2) {
                    ftcomponent.GraphProps.text_box.halign = FTComponent.ComponentGraphics._f354f_.Left;
                }
                return ftcomponent;
            }
            catch {               
            }
            return null;            
        }
        /// <summary>
        /// Drops from each component's _f388a_ any member whose ID is not in comps, then prunes
        /// groups left empty through _f2d3a_. For example, if group G lists A and B and only A is
        /// in comps, B is removed from G. If G is then empty and not _f38a6_, G itself is removed.
        /// </summary>
        public static FTCircuit.ComponentList<FTComponent> _f2d41_(FTCircuit.ComponentList<FTComponent> comps) {
            try {
                // Membership is tested by ID, not by reference, so a member counts as present
                // whenever any entry in comps has the same ID.
                HashSet<long> hashset = new HashSet<long>();
                foreach (FTComponent ftcomponent in comps) {
                    hashset.Add(ftcomponent.ID);
                }
                {
                    List<FTComponent> list = new List<FTComponent>();
                    foreach (FTComponent ftcomponent2 in comps) {
                        bool flag = ftcomponent2._f388a_ != null;
                        if (flag) {
                            list.Clear();
                            foreach (FTComponent ftcomponent3 in ftcomponent2._f388a_) {
                                bool flag2 = !hashset.Contains(ftcomponent3.ID);
                                if (flag2) {
                                    list.Add(ftcomponent3);
                                }
                            }

                            // Members are removed after the scan of _f388a_ finishes, because
                            // removing them during that foreach would change the collection being
                            // enumerated.
                            foreach (FTComponent ftcomponent4 in list) {
                                ftcomponent2._f388a_.Remove(ftcomponent4);
                            }
                        }
                    }
                }
            }
            catch {                
            }
            // The pruning runs in its own try block, so it still happens when the member cleanup
            // above throws partway.
            try {
                comps = FTCircuit._f2d3a_(comps);
            }
            catch {                
            }
            return comps;
        }
        /// <summary>
        /// Removes every mechanical connector from its component and records its ID in deleted_ids.
        /// </summary>
        public void _f2d43_() {
            // Mechanical connectors of each component are collected first and removed only after
            // the enumeration of GetAllConnectors ends. Each removal goes through the owning
            // component's _f3968_ and adds the connector's ID to Components.deleted_ids.
            try {                
                List<FTConnector> list = new List<FTConnector>();
                foreach (FTComponent ftcomponent in this.Components) {
                    List<FTConnector> list2 = new List<FTConnector>();
                    foreach (FTConnector ftconnector in ftcomponent.GetAllConnectors(list)) {
                        bool flag = ftconnector.domain == FTObject.Domain.Mechanical;
                        if (flag) {
                            list2.Add(ftconnector);
                        }
                    }

                    foreach (FTConnector ftconnector2 in list2) {
                        ftconnector2.component._f3968_(ftconnector2);
                        this.Components.deleted_ids.Add(ftconnector2.ID);
                    }
                }
            }
            catch {            
            }
        }
        private static FTComponent _f3213_;
        private static FTComponent _f3214_;
        private static FTComponent _f3215_;
        private static FTComponent _f3216_;
        private static FTComponent _f3217_;
        private static FTComponent _f3218_;
        private static FTComponent _f3219_;
        public FTCircuit.LabelParts binding_list;
        public FTCircuit.RowTable _f2e2b_;
        public const int _f2e1d_ = 1000;
        public const int _f2e44_ = 16;
        private static bool _f2cfc_;
    }
}
