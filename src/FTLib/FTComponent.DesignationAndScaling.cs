/*
 * Classifies a component from the prefixes and substrings of its MoName, works out which
 * designation it shows, and carries out moves, rotations and rescales for groups and for the
 * labels and text objects attached to a component. Most tests read only the component itself. The
 * designation and group helpers climb the GroupParent chain, and the transform and domain helpers
 * walk down through the members in _f388a_. A drag recomputes each object from its
 * originBeforeMove, rotationBeforeMove, scaleXBeforeMove, scaleYBeforeMove and extentBeforeMove
 * values. Those values must describe the state before the move, and _f38bf_ turns the accumulated
 * scale into the group's extent once the move is done. Highlight state spreads from a component to
 * its group members, its table and its _f388c_ objects, and connector proximity checks compare
 * connector origins.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;

using System.Security.Cryptography;

using System.Xml.Serialization;

using System.Runtime;

using System.IO.Compression;
using System.Diagnostics;

namespace FTLib
{
    public partial class FTComponent : FTObject, IEnumerable
    {
        /// <summary>
        /// Each of these tests returns false when MoName is null instead of throwing, but _f3406_
        /// itself must be set. This one matches any of four leading prefixes.
        /// </summary>
        public bool _f3893_ { get { bool result = _f3406_.MoName != null && (_f3406_.MoName.StartsWith("Pneu") || _f3406_.MoName.StartsWith("Hyd") || _f3406_.MoName.StartsWith("ET") || _f3406_.MoName.StartsWith("Digital")); return result; } }
        /// <summary>
        /// Uses Contains, so the text may appear anywhere in MoName and not only at the start.
        /// </summary>
        public bool _f3894_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.Contains("FluidicMuscle"); return result; } }
        public bool _f3895_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.Contains("SemiRotaryMotor"); return result; } }
        /// <summary>
        /// True for either of the two substring tests just above.
        /// </summary>
        public bool _f3896_ { get { bool result = _f3895_ || _f3894_; return result; } }
        public bool _f3897_ { get { bool result = _f3406_.MoName != null && (_f3406_.MoName.StartsWith("Pneu.Actuator.CYL_CONF") || _f3406_.MoName.StartsWith("Pneu.Actuator.Cylinder")); return result; } }
        /// <summary>
        /// Widens _f3897_ by the MultiPositionCylinder prefix, which _f3899_ tests on its own.
        /// </summary>
        public bool _f3898_ { get { bool result = _f3897_ || (_f3406_.MoName != null && _f3406_.MoName.StartsWith("Pneu.Actuator.MultiPositionCylinder")); return result; } }
        public bool _f3899_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.StartsWith("Pneu.Actuator.MultiPositionCylinder"); return result; } }
        public bool _f389a_ { get { bool result = _f3406_.MoName != null && (_f3406_.MoName.StartsWith("Hyd.Actuator.CYL_CONF") || _f3406_.MoName.StartsWith("Hyd.Actuator.Cylinder")); return result; } }
        public bool _f389b_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.StartsWith("Hyd.Actuator.DualFunctionCylinder"); return result; } }
        /// <summary>
        /// Loading units are matched by exact equality, unlike the prefix tests around it, so a
        /// name with any suffix after "_1" or "_2" does not qualify.
        /// </summary>
        public bool _f389c_ { get { bool result = _f389a_ || (_f3406_.MoName != null && (_f3406_.MoName == "Hyd.Actuator.LoadingUnit_1" || _f3406_.MoName == "Hyd.Actuator.LoadingUnit_2")); return result; } }
        public bool _f389d_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.StartsWith("Pneu.DirectionalValve"); return result; } }
        public bool _f389e_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.StartsWith("Hyd.DirectionalValve"); return result; } }
        public bool _f389f_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.StartsWith("Mech.FS3.DistanceRule"); return result; } }
        /// <summary>
        /// MoName only has to be non-null. The actual test is an exact match on _f394c_.mo_class.
        /// </summary>
        public bool _f38a0_ { get { bool result = _f3406_.MoName != null && _f394c_ != null && _f394c_.mo_class == "position-sensor-target"; return result; } }
        public bool _f38a1_ { get { bool result = _f3406_.MoName != null && (_f3406_.MoName.StartsWith("ET.Source.WaveformGenerator")); return result; } }
        /// <summary>
        /// Requires all five conditions, and FindVirtualConnector runs only if the cheaper tests
        /// pass. Any exception, for example a null mo_class, is caught and yields false.
        /// </summary>
        public bool _f38a2_ { get { bool result = false; try { result = _f3878_ && _f394c_ != null && !_f394c_.has_kb_relationships && (_f394c_.mo_class.Contains("pressure")) && FindVirtualConnector() != null; } catch { } return result; } }
        public bool _f38a3_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.Contains("ET.Switch.") && _f3406_.MoName.Contains("SwitchManual"); return result; } }
        public bool _f38a4_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.Contains("ET.Switch.") && _f3406_.MoName.Contains("ProximitySwitch"); return result; } }
        /// <summary>
        /// The same as _f38a3_ with the further requirement that MoName contains "NoDetent".
        /// </summary>
        public bool _f38a5_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.Contains("ET.Switch.") && _f3406_.MoName.Contains("SwitchManual") && _f3406_.MoName.Contains("NoDetent"); return result; } }
        public bool _f150f_ { get { bool result = _f3406_.MoName != null && _f3406_.MoName.Contains("Automotive.Switch.SwitchConfigurable"); return result; } }

        /// <summary>
        /// True when a member collection exists (it may be empty) and _f38a6_ is not set.
        /// </summary>
        public bool _f38a8_ { get { bool result = _f388a_ != null && !_f38a6_; return result; } }
        public bool _f38ab_ { get { bool result = GraphProps.text_box != null && GraphProps.text_box.text_type == ComponentGraphics.FTTextBox.TextType.Normal; return result; } }
        public bool _f38ac_ { get { bool result = GraphProps.text_box != null && GraphProps.text_box._f35af_ != null; return result; } }
        public bool _f35b6_ { get { bool result = GraphProps.text_box != null && GraphProps.text_box.text_type == ComponentGraphics.FTTextBox.TextType._e186_; return result; } }
        /// <summary>
        /// The union of _f38ab_ and _f35b6_. A missing text box gives false.
        /// </summary>
        public bool _f38ad_ { get { bool result = GraphProps.text_box != null && (GraphProps.text_box.text_type == ComponentGraphics.FTTextBox.TextType.Normal || GraphProps.text_box.text_type == ComponentGraphics.FTTextBox.TextType._e186_); return result; } }
        /// <summary>
        /// Looks only at direct members, not nested ones, and stops at the first member of type
        /// _e162_.
        /// </summary>
        public bool _f38ae_ { get { bool result = false; if (_f388a_ != null) foreach (FTComponent comp in _f388a_) if (comp.ObjType == FTObject.ObjectType._e162_) { result = true; break; } return result; } }
        /// <summary>
        /// Chooses among three sources: a connlink's display label with id 0, the
        /// PotentialDesignation attribute of a circuit terminal with id left as this ID, or the
        /// designation of the component that _f38b1_ resolves, whose ID is reported. Adding ""
        /// turns a null value into an empty string.
        /// </summary>
        public string _f38af_(out long id)
        {
            // Assigned before the try so that an exception still leaves id at this component's ID,
            // unless the connlink branch already set it to 0.
            id = ID;
            try
            {
                if (ObjType == ObjectType.connlink && connlink != null)
                {
                    id = 0;
                    return connlink.display_label + "";
                }
                else if (is_circuit_terminal)
                {
                    return GetAttributeValue(FTConst.PotentialDesignation) + "";
                }
                else
                {
                    FTComponent comp = _f38b1_();
                    id = comp.ID;
                    return comp.designation + "";
                }
            }
            catch { }
            // Reached only when one of the branches above throws, for example if
            // connlink.display_label or GetAttributeValue fails.
            return "";
        }
        /// <summary>
        /// Convenience overload that discards the id.
        /// </summary>
        public string _f38af_()
        {
            long id;
            return _f38af_(out id);
        }
        /// <summary>
        /// Recurses up GroupParent until it reaches an object with no parent. An ungrouped
        /// component returns itself.
        /// </summary>
        public FTComponent GetGroupRoot()
        {
            if (GroupParent == null) return this;
            else return GroupParent.GetGroupRoot();
        }
        /// <summary>
        /// Carries comp upward and replaces it with each ancestor whose _f38a6_ is set, so the
        /// result is the outermost such ancestor, or the start object if there is none. Example: A
        /// inside B inside C, where only C has _f38a6_, resolves to C.
        /// </summary>
        private FTComponent _f38b1_(FTComponent comp)
        {
            if (GroupParent == null) return comp;
            else
            {
                if (GroupParent._f38a6_) comp = GroupParent;
                return GroupParent._f38b1_(comp);
            }
        }
        /// <summary>
        /// Starts the upward search with this component as the default answer.
        /// </summary>
        public FTComponent _f38b1_() { return _f38b1_(this); }
        /// <summary>
        /// True if the group reaches at least one leaf member on a usable layer. A component with
        /// no members, or with _f38a6_ set, counts as true at once. A nested group that reports
        /// false does not stop the scan of later members.
        /// </summary>
        public bool _f38b2_(FTCircuit.DrawingLayer[] layers)
        {
            if (_f388a_ != null && _f388a_.Count > 0 && !_f38a6_)
            {
                bool found = false;
                foreach (FTComponent child in _f388a_)
                {
                    if (child._f388a_ != null && child._f388a_.Count > 0)
                    {
                        // A nested member with its own members is judged recursively, and a true
                        // result ends the whole search.
                        if (child._f38b2_(layers))
                            return true;
                    }
                    else
                    {
                        int layerindex;
                        layerindex = child.GraphProps.layer;
                        // Indices outside 0..255 are skipped before indexing, so layers must have
                        // at least 256 slots. A null slot counts as usable, and only a non-null
                        // layer with editable false excludes the member.
                        if (layerindex < 0 || layerindex > 255 || (layers[layerindex] != null && layers[layerindex].editable == false))
                            continue;
                        found = true;
                        break;
                    }
                }
                return found;
            }
            else return true;
        }

        /// <summary>
        /// Lazy depth-first pre-order walk of every descendant, each member before its own
        /// descendants. Example: members A (containing A1) and B yield A, A1, B. It yields nothing
        /// when _f388a_ is null.
        /// </summary>
        public IEnumerable<FTComponent> _f38b4_
        {
            get
            {

                List<FTComponent> comps = new List<FTComponent>();
                if (_f388a_ == null) yield break;
                var comps_enum = _f388a_.GetEnumerator();
                while (comps_enum.MoveNext())
                {
                    var comp = comps_enum.Current;
                    yield return comp;
                    // Runs only after comp has been yielded, so _f38bb_ is called for a member
                    // only if the caller keeps enumerating past it.
                    _f38bb_(comp, comps);
                    foreach (var item in comp._f38b4_) yield return item;
                }
            }
        }

        /// <summary>
        /// True when any ancestor in the GroupParent chain has _f38a6_ set. This component's own
        /// flag is not consulted, and an ungrouped component gives false.
        /// </summary>
        public bool _f38b5_
        {
            get
            {
                if (GroupParent == null)
                    return false;
                if (GroupParent._f38a6_)
                    return true;
                return GroupParent._f38b5_;
            }
        }

        /// <summary>
        /// Turns child c about this component's center by the negated rotation, adds _ff89_ to its
        /// angle, then recurses into every member of c with this component as the reference.
        /// </summary>
        void _f38b6_(FTComponent c, double _ff89_)
        {
            // The pivot is this component's current center, not the originBeforeMove center used
            // by _f38b9_.
            double center_x = GraphProps.origin.X + GraphProps.extent.Width / 2;
            double center_y = GraphProps.origin.Y + GraphProps.extent.Height / 2;
            double child_center_x = c.GraphProps.origin.X + c.GraphProps.extent.Width / 2;
            // The offset points from the child's center toward the pivot, so it is subtracted at
            // the end to place the child on the far side.
            double dx = center_x - child_center_x;
            double child_center_y = c.GraphProps.origin.Y + c.GraphProps.extent.Height / 2;
            double dy = center_y - child_center_y;

            // RotateCoordinate is called with 1 for the X result and 0 for the Y result, here and
            // throughout the file.
            double dx2 = RotateCoordinate(1, -GraphProps.rotation, dx, dy);
            double dy2 = RotateCoordinate(0, -GraphProps.rotation, dx, dy);

            c.GraphProps.rotation = c.GraphProps.rotation + _ff89_;
            // The child keeps its extent, and only its origin shifts so that its center lands at
            // the rotated offset from the pivot.
            c.GraphProps.origin.X = center_x - dx2 - c.GraphProps.extent.Width / 2;
            c.GraphProps.origin.Y = center_y - dy2 - c.GraphProps.extent.Height / 2;

            if (c._f388a_ != null)
                foreach (FTComponent child in c._f388a_){
                    _f38b6_(child, _ff89_);

                }

        }

        /// <summary>
        /// Repositions this object after comp has been scaled by _ff82_/_ff83_ and rotated by
        /// _ff89_ about (_ff84_, _ff85_). It works from the saved originBeforeMove and rotationBeforeMove values, so
        /// repeated calls during one drag do not build on each other.
        /// </summary>
        public void _f38b9_(FTComponent comp, double _ff82_, double _ff83_, double _ff89_, double _ff84_, double _ff85_, bool scale_object, bool rotate_object)
        {
            // Offsets are measured from the saved origin, so the result does not depend on how far
            // earlier calls in the same drag have already moved the object.
            double center_x = GraphProps.originBeforeMove.X + GraphProps.extent.Width / 2;
            // The vector points from this object's old center to the reference point (_ff84_,
            // _ff85_).
            double dx = _ff84_ - center_x;
            double center_y = GraphProps.originBeforeMove.Y + GraphProps.extent.Height / 2;
            double dy = _ff85_ - center_y;

            // Undoes comp's old rotation so that the scale change is applied along comp's own
            // axes.
            double dx2 = RotateCoordinate(1, -comp.GraphProps.rotationBeforeMove, dx, dy);
            double dy2 = RotateCoordinate(0, -comp.GraphProps.rotationBeforeMove, dx, dy);

            // Offset from the reference center is divided by the old scale and multiplied by the
            // new one. For example, with scaleXBeforeMove 2 and _f247_ 3, an offset of 10 becomes 15.
            double sin_rotation = dx2 / comp.GraphProps.scaleXBeforeMove;
            // comp's scaleXBeforeMove and scaleYBeforeMove must be nonzero, because they are used
            // as divisors.
            double cos_rotation = dy2 / comp.GraphProps.scaleYBeforeMove;

            double dxx = sin_rotation * comp.GraphProps.scale_x;
            double dyy = cos_rotation * comp.GraphProps.scale_y;

            // Reapplies comp's current rotation to bring the rescaled offset back into drawing
            // coordinates.
            dx2 = RotateCoordinate(1, comp.GraphProps.rotation, dxx, dyy);
            dy2 = RotateCoordinate(0, comp.GraphProps.rotation, dxx, dyy);


            // With scale_object set, this object's own factors become the snapshot times _ff82_
            // and _ff83_. Otherwise only its position follows: _f3820_ maps the derived top-left
            // corner, and dx2 and dy2 are rebuilt as the offset from the mapped center back to the
            // reference.
            if (scale_object)
            {
                GraphProps.scale_x = GraphProps.scaleXBeforeMove * _ff82_;
                GraphProps.scale_y = GraphProps.scaleYBeforeMove * _ff83_;
            }
            else
            {
                PointD scaled_pos = _f3820_(-dx2 + _ff84_ - GraphProps.extent.Width / 2, -dy2 + _ff85_ - GraphProps.extent.Height / 2, _ff82_, _ff83_);
                dx2 = -scaled_pos.X + _ff84_ - GraphProps.extent.Width / 2;
                dy2 = -scaled_pos.Y + _ff85_ - GraphProps.extent.Height / 2;
            }

            // A transformed object adds _ff89_ directly. Otherwise the summed angle passes through
            // _f3823_, so attached labels can end up with a rotation different from their owner's.
            if (rotate_object)
                GraphProps.rotation = GraphProps.rotationBeforeMove + _ff89_;
            else
                GraphProps.rotation = _f3823_(GraphProps.rotationBeforeMove + _ff89_);

            // The new center lies at the reference point minus the final offset, and the extent is
            // left unchanged.
            GraphProps.origin.X = _ff84_ - dx2 - GraphProps.extent.Width / 2;
            GraphProps.origin.Y = _ff85_ - dy2 - GraphProps.extent.Height / 2;

            if (_f388a_ != null)
                foreach (FTComponent c in _f388a_)
                {
                    // Members use comp's current center as their reference, not this object's
                    // center.
                    double comp_center_x = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2;
                    double comp_center_y = comp.GraphProps.origin.Y + comp.GraphProps.extent.Height / 2;
                    // Children anchored through parent_object, and all children of a cross-reference
                    // object, are moved but neither scaled nor rotated.
                    bool transform_child = c.parent_object == null && !is_cross_reference_object;
                    c._f38b9_(comp, _ff82_, _ff83_, _ff89_, comp_center_x, comp_center_y, transform_child, transform_child);
                }
        }
        /// <summary>
        /// Rebuilds the bounds of an _e15b_ object that has members after a rescale. Rotation is
        /// undone, the extent is taken from the members, connector offsets are rescaled, and
        /// rotation is restored. Objects of other types, or without members, are left untouched.
        /// </summary>
        public void _f38bf_()
        {
            if (ObjType == FTObject.ObjectType._e15b_ && _f388a_ != null && _f388a_.Count > 0)
            {
                double center_x = GraphProps.origin.X + GraphProps.extent.Width / 2;
                double center_y = GraphProps.origin.Y + GraphProps.extent.Height / 2;
                double rotation = GraphProps.rotation;
                // Unrotating first means GetRealExtent measures the box in the group's own frame.
                // Both rotations use the center saved before the extent is replaced, not the
                // center of the new rectangle.
                if (!FTCompare.IsEqual(rotation, 0))
                    _f3824_(-rotation, center_x, center_y, true);
                // Every DrawOptions flag is enabled, so nothing is excluded from the measured
                // extent.
                ComponentGraphics.GraphicsLayer.DrawOptions mask = new ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
                RectangleD components_rect = GraphProps.GetRealExtent(mask);
                GraphProps.origin = new PointD(components_rect.X, components_rect.Y);
                GraphProps.extent = new SizeD(components_rect.Width, components_rect.Height);
                try
                {
                    if (GraphProps.Layers != null && GraphProps.Layers.Length > 0)
                    {
                        SizeD old_extent = GraphProps.extentBeforeMove;
                        // A zero old width or height skips the connector rescale, which would
                        // otherwise divide by zero.
                        if ((!FTCompare.IsZero(old_extent.Width)) && (!FTCompare.IsZero(old_extent.Height)))
                        {
                            // Connector offsets are rescaled only when the group's size changed or
                            // either scale factor flipped sign relative to scaleXBeforeMove/scaleYBeforeMove; an
                            // unchanged group keeps its connectors as they are.
                            bool rescale_connectors = GraphProps.Layers[0]._f36d1_ != null && (!FTCompare.IsEqual(GraphProps.extentBeforeMove, GraphProps.extent) || Math.Sign(GraphProps.scale_x) != Math.Sign(GraphProps.scaleXBeforeMove) || !(Math.Sign(GraphProps.scale_y) == Math.Sign(GraphProps.scaleYBeforeMove)));
                            if (rescale_connectors)
                                foreach (FTConnector c2 in GraphProps.Layers[0]._f36d1_)
                                {
                                    // Offsets scale by new width over old width; a sign flip
                                    // mirrors the offset. For example, a width going from 20 to 40
                                    // with both signs positive doubles X, and a positive _f247_
                                    // with a negative scaleXBeforeMove negates it.
                                    c2.GraphProps._f3997_.X *= (components_rect.Width / old_extent.Width) * Math.Sign(GraphProps.scale_x) * Math.Sign(GraphProps.scaleXBeforeMove);
                                    c2.GraphProps._f3997_.Y *= (components_rect.Height / old_extent.Height) * Math.Sign(GraphProps.scale_y) * Math.Sign(GraphProps.scaleYBeforeMove);
                                }
                        }
                    }
                }
                catch { }
                // Applies the same angle back about the same saved center, undoing the earlier
                // unrotation.
                if (!FTCompare.IsEqual(rotation, 0))
                    _f3824_(rotation, center_x, center_y, true);
                // orig_scale accumulates multiplicatively. Example: an orig_scale_x of 2 and a
                // scale_x of 1.5 give 3 before scale_x resets to 1.
                if (_f38a6_)
                {
                    GraphProps.orig_scale_x *= GraphProps.scale_x;
                    GraphProps.orig_scale_y *= GraphProps.scale_y;
                }

                // The scale is folded into the new extent, so the factors reset to 1 and extentBeforeMove
                // becomes the baseline for the next rescale.
                GraphProps.scale_x = GraphProps.scale_y = 1;
                GraphProps.extentBeforeMove = GraphProps.extent;
            }
        }

        public void _f38c1_(ComponentGraphics.HighlightState state, FTCircuit.ObjectTypes sel_types,bool selection_active_layer_only, int new_object_layer,bool select_objects_of_anchored = false)
        {
            // An object with the Static bit in z_order is skipped completely, together with its
            // members, table and _f388c_ objects.
            if ((GraphProps.z_order & ComponentGraphics._f3551_.Static) == 0)
            {

                // When the FluidDrawV6 feature is on, a request to select or to set _f12ab_
                // returns without any change if FTCircuit._f2d34_ rejects this object for
                // sel_types.
                if ( SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6) && (state == ComponentGraphics.HighlightState.Selected ||state == ComponentGraphics.HighlightState._f12ab_) && !FTCircuit._f2d34_(this, sel_types, false,0)) return;

                GraphProps.state = state;

                // Only the Normal and _f12ac_ states are also copied to connectors. For other
                // states the connectors keep their current state.
                if (state == ComponentGraphics.HighlightState.Normal)
                    foreach (FTConnector c in GetAllConnectors())
                        c.GraphProps.state = FTConnector.ConnectorGraphics.State.Normal;

                if (state == ComponentGraphics.HighlightState._f12ac_)
                    foreach (FTConnector c in GetAllConnectors())
                        c.GraphProps.state = FTConnector.ConnectorGraphics.State._f12ac_;
                _f346e_(state, sel_types, selection_active_layer_only, new_object_layer,select_objects_of_anchored);

                // Group members get the state recursively, and a Table passes it to _f388b_. These
                // recursive calls omit select_objects_of_anchored, so they use its default of
                // false.
                if (ObjType == ObjectType._e15b_ && _f388a_ != null)
                    foreach (FTComponent c in _f388a_)
                        c._f38c1_(state, sel_types, selection_active_layer_only, new_object_layer);
                else if (ObjType == ObjectType.Table)
                {
                    if (_f388b_ != null)
                        _f388b_._f38c1_(state, sel_types,selection_active_layer_only,new_object_layer);
                }

                // Every _f388c_ object receives the state, whatever its type.
                if (_f388c_ != null)
                    foreach (FTComponent c in _f388c_)
                        c._f38c1_(state, sel_types, selection_active_layer_only, new_object_layer);
            }

        }
       
        /// <summary>
        /// Sets state without the Static check or the feature filter, recursing with this same
        /// method into group members and the table's _f388b_.
        /// </summary>
        public void _f38c2_(ComponentGraphics.HighlightState state)
        {
            GraphProps.state = state;
            if (ObjType == ObjectType._e15b_ && _f388a_ != null)
                foreach (FTComponent c in _f388a_)
                    c._f38c2_(state);
            else if (ObjType == ObjectType.Table)
            {
                if (_f388b_ != null)
                    _f388b_._f38c2_(state);
            }
            // _f388c_ objects are updated only for states other than Normal. They go through
            // _f38c1_ with all object types, so the Static check and the feature filter do apply
            // to them.
            if (_f388c_ != null)
                if (state != ComponentGraphics.HighlightState.Normal)
                foreach (FTComponent c in _f388c_)
                    c._f38c1_(state, FTCircuit.ObjectTypes.All, false,0);
        }

        /// <summary>
        /// Carries along the objects tied to this component: the label_component object, components on its
        /// connectors that hold a text box, attribute components, and text objects in _f388c_. Each
        /// failing block is swallowed so that the remaining blocks still run.
        /// </summary>
        public void _f38c3_(double _ff82_, double _ff83_, double _ff89_, double _ff84_, double _ff85_, FTCircuit.ComponentList<FTComponent> comps)
        {
            // With both flags false, the label keeps its own scale, its position follows this
            // component's scaling through _f3820_, and its angle passes through _f3823_.
            if (label_component != null)
                label_component._f38b9_(this, _ff82_, _ff83_, _ff89_, _ff84_, _ff85_, false, false);
            try
            {
                // Only connector labels whose text box is Normal or _e186_ (_f38ad_) are moved.
                foreach (FTConnector c in GetAllConnectors())
                    if (c.label_component != null)
                    {
                        FTComponent cn = c.label_component;
                        if (cn._f38ad_)
                            cn._f38b9_(this, _ff82_, _ff83_, _ff89_, _ff84_, _ff85_, false, false);
                    }
            }
            catch { }

            try
            {
                foreach (ComponentAttribute a in _f344f_)
                {
                    if (a.text_component != null)
                    {
                        FTComponent c = a.text_component;
                        c._f38b9_(this, _ff82_, _ff83_, _ff89_, _ff84_, _ff85_, false, false);
                    }
                }
            }
            catch { }
            try
            {
                // Only _f388c_ objects of type Text are carried along, and other types stay where
                // they are.
                if (_f388c_ != null)
                    foreach (FTComponent c in _f388c_)
                        if (c.ObjType == ObjectType.Text)
                            c._f38b9_(this, _ff82_, _ff83_, _ff89_, _ff84_, _ff85_, false, false);
            }
            catch { }
        }

        /// <summary>
        /// Resets _f388b_'s rotation and every descendant's rotation, origin and extent to their
        /// snapshots, then rotates _f388b_ by _ff89_ about (_ff84_, _ff85_) when the angle is
        /// nonzero. Because it restores first, repeated calls during one drag do not add up.
        /// _f388b_ itself gets only its rotation restored.
        /// </summary>
        public void _f38c4_(double _ff89_, double _ff84_, double _ff85_)
        {
            if (_f388b_ == null) return;
            _f388b_.GraphProps.rotation = _f388b_.GraphProps.rotationBeforeMove;
            foreach (FTComponent c in _f388b_._f38b4_)
            {
                c.GraphProps.rotation = c.GraphProps.rotationBeforeMove;
                c.GraphProps.origin = c.GraphProps.originBeforeMove;
                c.GraphProps.extent = c.GraphProps.extentBeforeMove;
            }
            if (!FTCompare.IsZero(_ff89_)) _f388b_._f3824_(_ff89_, _ff84_, _ff85_, false);
        }

        /// <summary>
        /// Applies absolute factors to every descendant of _f388b_ and keeps the sign of each
        /// snapshot factor. Descendants already at both factors are skipped, and _f388b_'s bounds
        /// are rebuilt afterwards.
        /// </summary>
        public void _f38c5_(double _f356f_, double _f3570_)
        {
           
            if (_f388b_ == null) return;
            double rotation = GraphProps.rotation;
            foreach (FTComponent c in _f388b_._f38b4_)
            {
                if (!FTCompare.IsEqual(_f356f_, c.GraphProps.scale_x) || !FTCompare.IsEqual(_f3570_, c.GraphProps.scale_y))
                {
                    c.GraphProps.scale_x = Math.Sign(c.GraphProps.scaleXBeforeMove) * _f356f_;
                    c.GraphProps.scale_y = Math.Sign(c.GraphProps.scaleYBeforeMove) * _f3570_;
                    // Offsets are taken from this component's current center and unrotated with
                    // the angle read once before the loop.
                    double dx = c.GraphProps.center.X - GraphProps.center.X;
                    double dy = c.GraphProps.center.Y - GraphProps.center.Y;
                    // The offset is multiplied by the new factor itself, not by a ratio to the old
                    // one. Example: an unrotated offset of 10 with a factor of 2 becomes 20.
                    double ndx = RotateCoordinate(1, -rotation, dx, dy) * _f356f_;
                    double ndy = RotateCoordinate(0, -rotation, dx, dy) * _f3570_;

                    c.GraphProps.origin.X = GraphProps.center.X + RotateCoordinate(1, rotation, ndx, ndy) - c.GraphProps.extent.Width / 2;
                    c.GraphProps.origin.Y = GraphProps.center.Y + RotateCoordinate(0, rotation, ndx, ndy) - c.GraphProps.extent.Height / 2;
                    
                    // Runs only for descendants whose scale was actually changed.
                    c._f2dae_();
                }
            }
            // Folds the new member layout into _f388b_'s extent and resets its factors to 1.
            _f388b_._f38bf_();

        }
        /// <summary>
        /// Shifts the attached labels and attribute texts by a fixed amount. Unlike _f38c3_,
        /// connector labels are not filtered by text box type, _f388c_ objects are not moved, and
        /// everything sits in one try, so the first failure stops the remaining shifts.
        /// </summary>
        public void _f38c6_(double _f3928_, double _f3929_)
        {

            try
            {
                foreach (FTConnector c in GetAllConnectors())
                {
                    if (c.label_component != null)
                    {
                        FTComponent cn = c.label_component;
                        cn.GraphProps.Offset(_f3928_, _f3929_);
                    }
                }
                foreach (ComponentAttribute a in _f344f_)
                {
                    if (a.text_component != null)
                    {
                        FTComponent c = a.text_component;
                        c.GraphProps.Offset(_f3928_, _f3929_);
                    }
                }
                if (label_component != null)
                {
                    label_component.GraphProps.Offset(_f3928_, _f3929_);
                }
            }
            catch { }
        }
        /// <summary>
        /// Moves this component and its attachments, then recurses into each member that has no
        /// parent_object, or is anchored to a component with no ancestor that has _f38a6_ set, or
        /// is anchored to a connector whose component is ungrouped. Other members are not moved by
        /// this call.
        /// </summary>
        public void _f38c7_(double _fdcd_, double _fdce_)
        {
            GraphProps.origin.X += _fdcd_;
            GraphProps.origin.Y += _fdce_;
            _f38c6_(_fdcd_, _fdce_);
            if (_f388a_ != null)
                foreach (FTComponent fc in _f388a_)
                    if (fc.parent_object == null || (fc.parent_object is FTComponent && !((FTComponent)fc.parent_object)._f38b5_) || (fc.parent_object is FTConnector && ((FTConnector)fc.parent_object).component.GroupParent == null))
                        fc._f38c7_(_fdcd_, _fdce_);
        }
        /// <summary>
        /// Transforms every member about this component's snapshot center and moves each member's
        /// attachments too. This component's own attachments follow only when _f38a6_ is set.
        /// _f388a_ must be set before the call.
        /// </summary>
        public void _f38b6_(double _ff82_, double _ff83_, double _ff89_, FTCircuit.ComponentList<FTComponent> comps)
        {
            double center_x = GraphProps.originBeforeMove.X + GraphProps.extent.Width / 2;
            double center_y = GraphProps.originBeforeMove.Y + GraphProps.extent.Height / 2;
            if (_f38a6_) _f38c3_(_ff82_, _ff83_, _ff89_, center_x, center_y, comps);
            foreach (FTComponent c in _f388a_)
            {
                // Members anchored through parent_object are repositioned but neither scaled nor
                // rotated.
                bool transform_child = c.parent_object == null;
                c._f38b9_(this, _ff82_, _ff83_, _ff89_, center_x, center_y, transform_child, transform_child);
                c._f38c3_(_ff82_, _ff83_, _ff89_, center_x, center_y, comps);
            }
        }

        /// <summary>
        /// True when both components share the same _f3891_ value and a visible connector of this
        /// one lies less than one unit from a visible connector of comp. A differing _f3891_
        /// returns false without comparing any connectors.
        /// </summary>
        public bool _f38c9_(FTComponent comp, List<FTConnector> _fed0_)
        {
            if (_f3891_ == comp._f3891_)
                foreach (FTConnector c in GetAllConnectors(_fed0_))
                    if (c.GraphProps.visible)
                        foreach (FTConnector c2 in comp.GetAllConnectors())
                            if (c2.GraphProps.visible && FTCompare.Distance(c.Origin, c2.Origin) < 1) return true;
            return false;
        }


        /// <summary>
        /// Gathers the _f39b8_ results of all visible connectors, skipping null results. Duplicates
        /// across connectors are kept.
        /// </summary>
        public FTConnector[] _f38ca_(List<FTComponent> comps)
        {
            List<FTConnector> conns_pairs = new List<FTConnector>();
            foreach (FTConnector c in GetAllConnectors())
                if (c.GraphProps.visible)
                {
                    var cl = c._f39b8_(comps);
                    if (cl != null)
                        conns_pairs.AddRange(cl);
                }
            return conns_pairs.ToArray();
        }

        /// <summary>
        /// Finds visible connectors that share a rounded integer point. The first connector at a
        /// point is stored, and each later one adds itself and that first one. Example: three
        /// connectors at (5,5) give all three in the set.
        /// </summary>
        public static HashSet<FTConnector> _f38ca_(FTCircuit.ComponentList<FTComponent> comps)
        {

            var result = new HashSet<FTConnector>();

            try
            {

                if (comps != null && comps.Count > 0)
                {
                    List<FTConnector> list = new List<FTConnector>();
                    Dictionary<FTConnector, Point> dictionary = new Dictionary<FTConnector, Point>(comps.Count * 4);
                    Dictionary<Point, FTConnector> dictionary2 = new Dictionary<Point, FTConnector>(comps.Count * 4);
                    foreach (FTComponent obj in comps)
                    {
                        // Components of type _e159_ contribute no connectors.
                        if (obj.ObjType != FTObject.ObjectType._e159_)
                            foreach (FTConnector obj2 in obj.GetAllConnectors(list))
                            {
                                if (obj2.GraphProps.visible)
                                {
                                    Point point = obj2.Origin.ToPoint();
                                    dictionary[obj2] = point;
                                    if (dictionary2.ContainsKey(point))
                                    {
                                        result.Add(dictionary2[point]);
                                        result.Add(obj2);
                                    }
                                    else
                                        dictionary2[point] = obj2;
                                }
                            }
                    }

                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// True when at most one non-fitting member has fewer matches than its _f3967_(Pneumatic)
        /// count. Because the inner loop stops at the first match, the count is at most 1, so a
        /// member whose count is 2 or more always counts as unconnected. No members, or an
        /// exception, gives false.
        /// </summary>
        public bool _f38cb_ {
            get {
                try
                {
                    List<FTConnector> list = new List<FTConnector>();
                    if (_f388a_ != null && _f388a_.Count > 0)
                    {
                        // When SharedResources.Fitting is null this is null, and members whose own
                        // sym_name is null are then treated as fittings and skipped.
                        string fitting_sym_name = SharedResources.Fitting?.DKI.sym_name;
                        int unconnected_count = 0;
                        foreach (FTComponent obj in _f388a_)
                        {
                            if (obj.DKI?.sym_name != fitting_sym_name)
                            {
                                int connected_count = 0;
                                foreach (FTComponent obj2 in _f388a_)
                                {
                                    if (!(obj == obj2) && obj._f38c9_(obj2, list))
                                    {
                                        connected_count++;
                                        break;
                                    }
                                }
                                if (connected_count < obj._f3967_(Domain.Pneumatic))
                                    unconnected_count++;

                                if (unconnected_count > 1)
                                    return false;
                            }
                        }
                        return true;
                    }
                }
                catch { }
                return false;
            }
        }
        /// <summary>
        /// A non-group object checks its own connectors, and a group asks its members recursively.
        /// A group's own connectors are never checked, and a non-group with no connectors gives
        /// false. The four properties below follow the same pattern for other domains.
        /// </summary>
        public bool _f38cd_
        {
            get
            {
                if (ObjType != FTObject.ObjectType._e15b_ && ConnectorCount > 0)
                {
                    foreach (FTConnector c in GetAllConnectors())
                        if (c.domain == Domain.ElectricLabel || c.domain == Domain.PropElectricLabel)
                            return true;
                }
                else if (ObjType == FTObject.ObjectType._e15b_ && _f388a_ != null)
                    foreach (FTComponent c in _f388a_)
                        if (c._f38cd_)
                            return true;
                return false;
            }
        }

        public bool _f38ce_
        {
            get
            {
                if (ObjType != FTObject.ObjectType._e15b_ && ConnectorCount > 0)
                {
                    foreach (FTConnector c in GetAllConnectors())
                        if (c.domain == Domain.RotationalLabel)
                            return true;
                }
                else if (ObjType == FTObject.ObjectType._e15b_ && _f388a_ != null)
                    foreach (FTComponent c in _f388a_)
                        if (c._f38ce_)
                            return true;
                return false;
            }
        }

        public bool _f38cf_
        {
            get
            {
                if (ObjType != FTObject.ObjectType._e15b_ && ConnectorCount > 0)
                {
                    foreach (FTConnector c in GetAllConnectors())
                        if (c.domain == Domain.Hydraulic)
                            return true;
                }
                else if (ObjType == FTObject.ObjectType._e15b_ && _f388a_ != null)
                    foreach (FTComponent c in _f388a_)
                        if (c._f38cf_)
                            return true;
                return false;
            }
        }

        public bool _f38d0_
        {
            get
            {
                if (ObjType != FTObject.ObjectType._e15b_ && ConnectorCount > 0)
                {
                    foreach (FTConnector c in GetAllConnectors())
                        if (c.domain == Domain.Pneumatic)
                            return true;
                }
                else if (ObjType == FTObject.ObjectType._e15b_ && _f388a_ != null)
                    foreach (FTComponent c in _f388a_)
                        if (c._f38d0_)
                            return true;
                return false;
            }
        }

        /// <summary>
        /// True for either the Pneumatic or the Hydraulic domain, combining the two tests just
        /// above.
        /// </summary>
        public bool _f38d1_
        {
            get
            {
                if (ObjType != FTObject.ObjectType._e15b_ && ConnectorCount > 0)
                {
                    foreach (FTConnector c in GetAllConnectors())
                        if (c.domain == Domain.Pneumatic || c.domain == Domain.Hydraulic)
                            return true;
                }
                else if (ObjType == FTObject.ObjectType._e15b_ && _f388a_ != null)
                    foreach (FTComponent c in _f388a_)
                        if (c._f38d1_)
                            return true;
                return false;
            }
        }
    }
}
