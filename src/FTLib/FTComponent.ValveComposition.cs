/*
 * Rebuilds this valve component's graphic layers from a shared set of reference body layers,
 * choosing pieces according to the boolean flags and the actuator and body components passed in.
 * It first sets rotation and scale to neutral and records every connector's position. Next it
 * clones each reference layer into a single-layer FTComponent, lays out the left side, the body
 * sections and the right side into a new layer list, and puts that list into GraphProps. Old
 * connectors are carried over by layer name. Connectors whose layer disappeared are either moved
 * onto connectors of the new actuator layers or removed from circ_comps along with what is
 * attached to them. Finally the layers are scaled and recentred, the origin is adjusted, and the
 * saved rotation and scale are restored after the try.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows.Forms;
using static FTLib.FTObject;
namespace FTLib
{
    /// <summary>
    /// Define a complete component, composed by one or more components group.
    /// </summary>
    public partial class FTComponent : FTObject, IEnumerable
    {
        /// <summary>Rebuild the graphic layers of this component from the reference valve bodies.</summary>
        /// <param name="pins">Quantity of connectors.</param>
        public void ComposeGraphics(FTCircuit.ComponentList<FTComponent> circ_comps, int pins, bool remove_lost_connector_obects,
            bool contact1, bool contact2,
            bool contact3, bool contact4,
            bool supplyL, bool supplyR, bool dome, bool domeL, bool domeR, bool leftSide, bool rightSide,
            bool exhaustL, bool exhaustR, bool exhaust2L, bool exhaust2R, bool conBody1, bool conBody2, bool conBody3, bool conBody4,
            FTComponent symLeftManualAct_selected_comp, FTComponent symRightManualAct_selected_comp, 
            FTComponent symLeftElPneuAct_selected_comp, FTComponent symRightElPneuAct_selected_comp,
            FTComponent symLeftMechAct_selected_comp, FTComponent symRightMechAct_selected_comp,
            FTComponent symBody1_selected_comp, FTComponent symBody2_selected_comp, FTComponent symBody3_selected_comp, FTComponent symBody4_selected_comp)
        {
            // god_mode chooses between two layout paths. When it is false, each side is built by
            // ComposeSide using the layouts from GetSideLayout. When it is true, the inline code
            // below places the actuators, extensions and bodies itself, and picks among the FT, BT
            // and ST body layer variants.
            bool god_mode = SharedResources.GodMode;

            // useAlternateBodies picks which shared reference component supplies the layer
            // templates. Every name lookup below reads from this component: the CON extent, the
            // cloned pieces and the connector piece _pCon.
            var ref_comp_bodies = useAlternateBodies ? SharedResources.DefaultComponent4 : SharedResources.DefaultComponent3;

            // Rotation and both scale factors are saved here, then set to 0 and 1 below so that
            // composition works in unrotated, unscaled layer coordinates. They are written back
            // after the try/catch. dFactor is also used later to scale the connector offset when
            // the origin is re-aligned.
            double rotation = GraphProps.rotation;
            double dFactor = GraphProps.scale_x;
            double rule = GraphProps.scale_y;
            // Stays 1 unless this component has a matching CON layer. It later becomes the ratio
            // of this component's CON layer height to the reference's, and is passed to
            // ScaleGraphics.
            double factor = 1;

            GraphProps.rotation = 0;
            GraphProps.scale_x = GraphProps.scale_y = 1;
            try
            {
                // Maps each existing connector to its position before composition. After
                // ScaleGraphics, the positions of surviving connectors are written back from this
                // map, so scaling does not move them.
                Dictionary<FTConnector, PointD> cloned_cons_pos = new Dictionary<FTConnector, PointD>();
                foreach (FTConnector c in GetAllConnectors())
                {
                    // For connectors flagged _f39aa_, _f39a4_ is called and the flag is then set
                    // to true again. This keeps the flag set no matter what _f39a4_ does, so the
                    // final loop finds these connectors, clears the flag and calls _f39a2_ on the
                    // visible ones.
                    if (c._f39aa_)
                    {
                        c._f39a4_();
                        c._f39aa_ = true;
                    }
                    cloned_cons_pos.Add(c, c.GraphProps._f3997_);
                }

                {
                    RectangleD ref_extent = new RectangleD();
                    // The CON layer is matched by connector count; for example, pins = 3 looks for
                    // "CON3". If the reference has no such layer, ref_extent keeps its default
                    // value.
                    foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in ref_comp_bodies.GraphProps.Layers) if (layer.name.Equals("CON" + pins)) { ref_extent = layer.GetRealExtent(); break; }

                    foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        if (layer.name.Equals("CON" + pins))
                        {
                            var extent = layer.GetRealExtent();
                            // Example: this component's CON layer is 36 high and the reference one
                            // is 24, so factor = 1.5. Later, ScaleGraphics applies that factor to
                            // the newly composed layers.
                            factor = extent.Height / ref_extent.Height;
                            break;
                        }

                    // Both units are 24. Horizontal shifts below use _15h * 3 / 4 = 18, and
                    // vertical shifts use _6h / 2 = 12.
                    double _15h = 24;
                    double _6h = 24;

                    // Slots for the cloned reference pieces, filled by layer name in the next
                    // loop. A slot stays null when the reference has no such layer or when the
                    // flag that gates it is false.
                    FTComponent lbodyFT = null;
                    FTComponent lbodyBT = null;
                    FTComponent lbodyST = null;
                    FTComponent rbodyFT = null;
                    FTComponent rbodyBT = null;
                    FTComponent rbodyST = null;

                    FTComponent comFL = null;
                    FTComponent comMFL = null;
                    FTComponent comMFR = null;
                    FTComponent comPFL = null;
                    FTComponent comPFR = null;
                    FTComponent comELT1 = null;
                    FTComponent comELT2 = null;
                    FTComponent comELT3 = null ;
                    FTComponent comERT1 = null;
                    FTComponent comERT2 = null;
                    FTComponent comERT3 = null;

                    FTComponent comPilotL = null;
                    FTComponent comPilotR = null;

                    FTComponent comMainMechL = null;
                    FTComponent comMainMechR = null;
                    FTComponent comMainPilotL = null;

                    FTComponent comDomL = null;
                    FTComponent comDomR = null;

                    FTComponent _pCon = null;

                    // Each reference layer becomes a standalone FTComponent holding a deep clone
                    // of that layer. The reference point is reset to 0,0 and the extent is set to
                    // the layer's own size, so the piece can be placed like any selected actuator
                    // or body.
                    foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in ref_comp_bodies.GraphProps.Layers)
                    {
                        FTComponent fd = new FTComponent(FTObject.ObjectType.Component);
                        fd.GraphProps.Layers = new ComponentGraphics.GraphicsLayer[1];
                        ComponentGraphics.GraphicsLayer layer1 = layer.Clone(true, true);
                        fd.GraphProps.Layers[0] = layer1;
                        layer1.reference_x = layer1.reference_y = 0;
                        var extent = layer1.GetRealExtent();
                        fd.GraphProps.extent = new SizeD(extent.Width, extent.Height);
                        // This is a separate if, outside the else-if chain, so the CON piece is
                        // recorded even though the chain tests other names. It is the piece
                        // inserted before a body section whose conBody flag is set.
                        if (layer.name.Equals("CON" + pins)) _pCon = fd;

                        // Only the first matching branch applies to a layer. PLT and PPLT write to
                        // the same pilot slot, so when both are enabled, whichever comes later in
                        // the reference order wins. For the dome, DOML1 is used when domeL is set
                        // and DOML2 otherwise, both only when dome is set; the right side works
                        // the same way.
                        if (layer.name.Equals("SPLB")) lbodyFT = fd;
                        else if (layer.name.Equals("SPRB")) rbodyFT = fd;
                        else if (layer.name.Equals("SPLT")) lbodyBT = fd;
                        else if (layer.name.Equals("SPRT")) rbodyBT = fd;
                        else if (layer.name.Equals("SPLS")) lbodyST = fd;
                        else if (layer.name.Equals("SPRS")) rbodyST = fd;
                        else if (layer.name.Equals("PLTL") && contact1) comPilotL = fd;
                        else if (layer.name.Equals("PLTR") && contact2) comPilotR = fd;
                        else if (layer.name.Equals("PPLTL") && contact3) comPilotL = fd;
                        else if (layer.name.Equals("PPLTR") && contact4) comPilotR = fd;
                        else if (layer.name.Equals("EXTL1")) comFL = fd;
                        else if (layer.name.Equals("EXTL2")) comMFL = fd;
                        else if (layer.name.Equals("EXTL3")) comMainMechL = fd;
                        else if (layer.name.Equals("EXTR1")) comMFR = fd;
                        else if (layer.name.Equals("EXTR2")) comPFL = fd;
                        else if (layer.name.Equals("EXTR3")) comMainMechR = fd;
                        else if (layer.name.Equals("EXTV1")) comPFR = fd;
                        else if (layer.name.Equals("EXTV2")) comMainPilotL = fd;
                        else if (layer.name.Equals("EXTSUPL") && supplyL) comELT1 = fd;
                        else if (layer.name.Equals("EXTSUPR") && supplyR) comERT1 = fd;
                        else if (layer.name.Equals("PLAIREXL") && exhaustL) comELT2 = fd;
                        else if (layer.name.Equals("PLAIREXR") && exhaustR) comERT2 = fd;
                        else if (layer.name.Equals("PLAIREX2L") && exhaust2L) comELT3 = fd;
                        else if (layer.name.Equals("PLAIREX2R") && exhaust2R) comERT3 = fd;
                        else if (layer.name.Equals("DOML1") && dome && domeL) comDomL = fd;
                        else if (layer.name.Equals("DOML2") && dome && !domeL) comDomL = fd;
                        else if (layer.name.Equals("DOMR1") && dome && domeR) comDomR = fd;
                        else if (layer.name.Equals("DOMR2") && dome && !domeR) comDomR = fd;
                    }

                    // GetSideLayout is called once per side. Its seven layout values and two
                    // offsets are used only by ComposeSide on the non-god_mode path.
                    int layoutL1, layoutL2, layoutL3, layoutL4, layoutL5, layoutL6, layoutL7;
                    double offsetL1, offsetL2;
                    GetSideLayout(leftSide, comPilotL, symLeftManualAct_selected_comp, symLeftElPneuAct_selected_comp, symLeftMechAct_selected_comp,
                        out layoutL1, out layoutL2, out layoutL3, out layoutL4, out layoutL5, out layoutL6, out layoutL7, out offsetL1, out offsetL2);

                    int layoutR1, layoutR2, layoutR3, layoutR4, layoutR5, layoutR6, layoutR7;
                    double offsetR1, offsetR2;
                    GetSideLayout(rightSide, comPilotR, symRightManualAct_selected_comp, symRightElPneuAct_selected_comp, symRightMechAct_selected_comp,
                        out layoutR1, out layoutR2, out layoutR3, out layoutR4, out layoutR5, out layoutR6, out layoutR7, out offsetR1, out offsetR2);

                    // A body is only chosen for an enabled side. The default is the FT variant. In
                    // god_mode, BT is used for an electro-pneumatic actuator or pilot, and ST
                    // overrides it for a manual or mechanical actuator or a dome, because that
                    // check runs second. Example: a pilot plus a manual actuator gives ST.
                    FTComponent bodyL = null;
                    FTComponent bodyR = null;

                    if (leftSide)
                    {
                        bodyL = lbodyFT;
                        if (god_mode)
                        {
                            if (symLeftElPneuAct_selected_comp != null || comPilotL != null) bodyL = lbodyBT;
                            if (symLeftManualAct_selected_comp != null || symLeftMechAct_selected_comp != null || comDomL != null) bodyL = lbodyST;
                        }
                    }
                    if (rightSide)
                    {
                        bodyR = rbodyFT;
                        if (god_mode)
                        {
                            if (symRightElPneuAct_selected_comp != null || comPilotR != null) bodyR = rbodyBT;
                            if (symRightManualAct_selected_comp != null || symRightMechAct_selected_comp != null || comDomR != null) bodyR = rbodyST;
                        }
                    }

                    // Pilot count: contact1 gives 1, otherwise contact3 gives 3, and supply adds
                    // 1. Example: contact3 with supplyL gives 4. FTAssert.Verify checks that
                    // SetParameterValue returned non-null.
                    int totalL = 0;
                    if (contact1) totalL = 1; else if (contact3) totalL = 3;
                    if (supplyL) totalL++;

                    FTAssert.Verify(_f3406_.SetParameterValue("pilotL", totalL) != null);

                    int totalR = 0;
                    if (contact2) totalR = 1; else if (contact4) totalR = 3;
                    if (supplyR) totalR++;

                    FTAssert.Verify(_f3406_.SetParameterValue("pilotR", totalR) != null);

                    // A spring is set only when that side has a body and neither side's manual
                    // actuator has a detent. Both manual actuators are checked for each spring, so
                    // one detent anywhere turns off both springs.
                    FTAssert.Verify(_f3406_.SetParameterValue("springL", !(bodyL == null || HasDetent(symLeftManualAct_selected_comp) || HasDetent(symRightManualAct_selected_comp))) != null);
                    FTAssert.Verify(_f3406_.SetParameterValue("springR", !(bodyR == null || HasDetent(symLeftManualAct_selected_comp) || HasDetent(symRightManualAct_selected_comp))) != null);

                    // These results are not passed to Verify. aFL is 5 only when dome and domeR
                    // are both set, and aFR is 5 only when dome and domeL are both set; otherwise
                    // both are 10.
                    _f3406_.SetParameterValue("dirL", GroupSpoolSideIndex(symLeftMechAct_selected_comp));
                    _f3406_.SetParameterValue("dirR", GroupSpoolSideIndex(symRightMechAct_selected_comp));
                    _f3406_.SetParameterValue("aFL", dome && domeR ? 5 : 10);
                    _f3406_.SetParameterValue("aFR", dome && domeL ? 5 : 10);

                    // layers collects the new layers in left-to-right order. x_aligned is the
                    // running horizontal position, passed by ref to AppendBody and ComposeSide.
                    // The eight connector references hold the mechanical, electric, pneumatic and
                    // hydraulic connectors found on the new actuator layers; lost old connectors
                    // are later moved onto them.
                    List<FTComponent.ComponentGraphics.GraphicsLayer> layers = new List<ComponentGraphics.GraphicsLayer>();
                    double x_aligned = 0;
                    FTConnector mILx = null, pILx = null, eILx = null, hILx = null;
                    FTConnector mIRx = null, pIRx = null, eIRx = null, hIRx = null;

                    #region Body
                    // Non-god_mode: ComposeSide is called with direction -1 to build the left side
                    // from the layout values.
                    if (!god_mode)
                        ComposeSide(-1, _15h, _6h, comPilotL, comMainMechL, comPFR, comMainPilotL, comELT1, comELT2, comELT3, comDomL,
                            symLeftManualAct_selected_comp, symLeftElPneuAct_selected_comp, symLeftMechAct_selected_comp,
                            layoutL1, layoutL2, layoutL3, layoutL4, layoutL5, layoutL6, layoutL7, offsetL1, offsetL2,
                            bodyL, layers, ref x_aligned, ref mILx, ref pILx, ref eILx, ref hILx);
                    else
                    {
                        // These flags record how far a left actuator reaches past x = 0. Past 0
                        // selects extension comFL (EXTL1), and past -_15h selects comMFL (EXTL2)
                        // instead.
                        bool alignComponentP1L = false, alignComponentP1R = false;

                        if (symLeftMechAct_selected_comp != null)
                        {
                            // The mechanical actuator is added directly, without AppendAligned.
                            // Worked case, starting at reference_x 0 with manual,
                            // electro-pneumatic and pilot all present: _f380b_ is called with 0.7,
                            // y moves up 12, x moves -18 for the manual/electro-pneumatic pair and
                            // -18 for the pilot, giving -36. That is below -24, so both align
                            // flags are set.
                            var clone_L = symLeftMechAct_selected_comp.GraphProps.Layers[0].Clone(true, true);
                            layers.Add(clone_L);
                            mILx = clone_L.FindConnector(FTObject.Domain.MechanicalLabel);
                            if (symLeftManualAct_selected_comp != null || symLeftElPneuAct_selected_comp != null)
                            {
                                _f380b_(.7, clone_L);  //scale
                                clone_L.reference_y -= _6h / 2;

                                if (bodyL != null && comPilotL == null) clone_L.reference_x -= (_15h * 3 / 4);
                            }
                            if (symLeftManualAct_selected_comp != null && symLeftElPneuAct_selected_comp != null)
                                clone_L.reference_x -= (_15h * 3 / 4);
                            if (comPilotL != null)
                                clone_L.reference_x -= (_15h * 3 / 4);

                            // Thresholds: any negative x sets P1L. x below -24 (-_15h) also sets
                            // P1R, which takes priority when the extension is chosen.
                            if (clone_L.reference_x < 0) alignComponentP1L = true;
                            if (clone_L.reference_x < -_15h) alignComponentP1R = true;
                        }

                        // The manual actuator follows the same shift rules as the mechanical one,
                        // but without the extra shift for having both actuator kinds.
                        if (symLeftManualAct_selected_comp != null)
                        {
                            var clone_L = symLeftManualAct_selected_comp.GraphProps.Layers[0].Clone(true, true);
                            layers.Add(clone_L);
                            if (symLeftElPneuAct_selected_comp != null)
                            {
                                _f380b_(.7, clone_L);  //scale
                                clone_L.reference_y -= _6h / 2;

                                if (bodyL != null && comPilotL == null) clone_L.reference_x -= (_15h * 3 / 4);
                            }
                            if (comPilotL != null)
                                clone_L.reference_x -= (_15h * 3 / 4);

                            if (clone_L.reference_x < 0) alignComponentP1L = true;
                            if (clone_L.reference_x < -_15h) alignComponentP1R = true;
                        }

                        // Only one extension layer is added; the longer EXTL2 piece is preferred
                        // over EXTL1.
                        if (alignComponentP1R) layers.Add(comMFL.GraphProps.Layers[0].Clone(true, true));
                        else if (alignComponentP1L) layers.Add(comFL.GraphProps.Layers[0].Clone(true, true));

                        // The electro-pneumatic actuator supplies the electric, pneumatic and
                        // hydraulic connector targets for the left side. It is shifted only when a
                        // pilot is present.
                        if (symLeftElPneuAct_selected_comp != null)
                        {
                            var clone_L = symLeftElPneuAct_selected_comp.GraphProps.Layers[0].Clone(true, true);
                            layers.Add(clone_L);
                            pILx = clone_L.FindConnector(FTObject.Domain.ElectricLabel);
                            eILx = clone_L.FindConnector(FTObject.Domain.Pneumatic);
                            hILx = clone_L.FindConnector(FTObject.Domain.Hydraulic);
                            if (comPilotL != null)
                                clone_L.reference_x -= (_15h * 3 / 4);
                        }
                        // Outward to inward, after the actuators: pilot, supply extension, then
                        // body. None of these go through AppendAligned, so x_aligned is unchanged
                        // until the dome or the body sections.
                        if (comPilotL != null) layers.Add(comPilotL.GraphProps.Layers[0].Clone(true, true));
                        if (comELT1 != null) layers.Add(comELT1.GraphProps.Layers[0].Clone(true, true));
                        if (bodyL != null) layers.Add(bodyL.GraphProps.Layers[0].Clone(true, true));

                        // With a dome, the left mechanical extension (EXTL3) comes first when a
                        // body exists. The dome is then appended with its own index counter
                        // starting at 0.
                        if (comDomL != null)
                        {
                            if (bodyL != null) layers.Add(comMainMechL.GraphProps.Layers[0].Clone(true, true));

                            int characteIndex = 0;
                            AppendBody(comDomL, layers, ref x_aligned, ref characteIndex);
                        }
                    }

                    {
                        // One characteIndex is shared by the four body sections, so it keeps
                        // counting across them. The dome calls use separate counters.
                        int characteIndex = 0;
                        if (symBody1_selected_comp != null)
                        {
                            // When a section's conBody flag is set, the CON piece is placed at the
                            // current x_aligned before that section is appended.
                            if (conBody1) AppendAligned(layers, _pCon, x_aligned);
                            AppendBody(symBody1_selected_comp, layers, ref x_aligned, ref characteIndex);
                        }
                        if (symBody2_selected_comp != null)
                        {
                            if (conBody2) AppendAligned(layers, _pCon, x_aligned);
                            AppendBody(symBody2_selected_comp, layers, ref x_aligned, ref characteIndex);
                        }
                        if (symBody3_selected_comp != null)
                        {
                            if (conBody3) AppendAligned(layers, _pCon, x_aligned);
                            AppendBody(symBody3_selected_comp, layers, ref x_aligned, ref characteIndex);
                        }
                        if (symBody4_selected_comp != null)
                        {
                            if (conBody4) AppendAligned(layers, _pCon, x_aligned);
                            AppendBody(symBody4_selected_comp, layers, ref x_aligned, ref characteIndex);
                        }

                        // The right side mirrors the left, with direction 1 for ComposeSide.
                        if (!god_mode)
                            ComposeSide(1, _15h, _6h, comPilotR, comMainMechR, comPFR, comMainPilotL, comERT1, comERT2, comERT3, comDomR,
                                symRightManualAct_selected_comp, symRightElPneuAct_selected_comp, symRightMechAct_selected_comp,
                                layoutR1, layoutR2, layoutR3, layoutR4, layoutR5, layoutR6, layoutR7, offsetR1, offsetR2,
                                bodyR, layers, ref x_aligned, ref mIRx, ref pIRx, ref eIRx, ref hIRx);
                        else
                        {
                            // In god_mode the right side is built inward to outward, the reverse
                            // of the left: dome, actuators, extension, electro-pneumatic actuator,
                            // pilot, supply, body. Each piece goes through AppendAligned at
                            // x_aligned. Shifts are added rather than subtracted, and the
                            // thresholds are measured relative to x_aligned. Example: x_aligned
                            // 100 and a clone at 130 give 30 > 24, so comPFL is chosen.
                            bool alignFBodyEx = false, alignTBodyEx = false;
                            if (comDomR != null)
                            {
                                if (bodyR != null) AppendAligned(layers, comMainMechR, x_aligned);
                                int domIndex = 0;
                                AppendBody(comDomR, layers, ref x_aligned, ref domIndex);
                            }
                            if (symRightMechAct_selected_comp != null)
                            {
                                var clone_R = AppendAligned(layers, symRightMechAct_selected_comp, x_aligned);
                                mIRx = clone_R.FindConnector(FTObject.Domain.MechanicalLabel);
                                if (symRightManualAct_selected_comp != null || symRightElPneuAct_selected_comp != null)
                                {
                                    _f380b_(.7, clone_R);  //scale
                                    clone_R.reference_y -= _6h / 2;

                                    if (bodyR != null && comPilotR == null) clone_R.reference_x += (_15h * 3 / 4);
                                }
                                if (symRightManualAct_selected_comp != null && symRightElPneuAct_selected_comp != null)
                                    clone_R.reference_x += (_15h * 3 / 4);
                                if (comPilotR != null)
                                    clone_R.reference_x += (_15h * 3 / 4);

                                if (clone_R.reference_x - x_aligned > 0) alignFBodyEx = true;
                                if (clone_R.reference_x - x_aligned > _15h) alignTBodyEx = true;
                            }
                            if (symRightManualAct_selected_comp != null)
                            {
                                var clone_R = AppendAligned(layers, symRightManualAct_selected_comp, x_aligned);
                                if (symRightElPneuAct_selected_comp != null)
                                {
                                    _f380b_(.7, clone_R);  //scale
                                    clone_R.reference_y -= _6h / 2;

                                    if (bodyR != null && comPilotR == null) clone_R.reference_x += (_15h * 3 / 4);
                                }
                                if (comPilotR != null)
                                    clone_R.reference_x += (_15h * 3 / 4);

                                if (clone_R.reference_x - x_aligned > 0) alignFBodyEx = true;
                                if (clone_R.reference_x - x_aligned > _15h) alignTBodyEx = true;
                            }
                            // The longer extension (comPFL, from EXTR2) takes priority over comMFR
                            // (from EXTR1).
                            if (alignTBodyEx) AppendAligned(layers, comPFL, x_aligned);
                            else if (alignFBodyEx) AppendAligned(layers, comMFR, x_aligned);

                            if (symRightElPneuAct_selected_comp != null)
                            {
                                var clone_R = AppendAligned(layers, symRightElPneuAct_selected_comp, x_aligned);
                                pIRx = clone_R.FindConnector(FTObject.Domain.ElectricLabel);
                                eIRx = clone_R.FindConnector(FTObject.Domain.Pneumatic);
                                hIRx = clone_R.FindConnector(FTObject.Domain.Hydraulic);
                                if (comPilotR != null)
                                    clone_R.reference_x += (_15h * 3 / 4);
                            }
                            if (comPilotR != null) AppendAligned(layers, comPilotR, x_aligned);
                            if (comERT1 != null) AppendAligned(layers, comERT1, x_aligned);
                            if (bodyR != null) AppendAligned(layers, bodyR, x_aligned);
                        }
                    }
                    #endregion
                    // If nothing was composed, the old layers are kept and all the reassignment
                    // and realignment below is skipped.
                    if (layers.Count > 0)
                    {
                        // gDelta holds the old layers that have connectors, keyed by name.
                        // gPosConsDelta holds the old connector origins, keyed by ID. real_ox is
                        // the origin of the first connector on an old CON layer; if there are
                        // several, the last one wins.
                        Dictionary<string, ComponentGraphics.GraphicsLayer> gDelta = new Dictionary<string, ComponentGraphics.GraphicsLayer>();
                        Dictionary<long, PointD> gPosConsDelta = new Dictionary<long, PointD>();
                        PointD real_ox = new PointD();

                        foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        {
                            if (layer._f36d1_ != null && layer._f36d1_.Length > 0)
                            {
                                // Dictionary.Add throws when two old layers with connectors share
                                // a name. The outer catch then ends composition before
                                // GraphProps.Layers is replaced. Duplicate connector IDs at the
                                // next Add behave the same way.
                                gDelta.Add(layer.name, layer);

                                if (layer.name.StartsWith("CON")) real_ox = layer._f36d1_[0].Origin;

                                foreach (FTConnector c in layer._f36d1_)
                                    gPosConsDelta.Add(c.ID, c.Origin);
                            }
                        }

                        int indx = 0;
                        // The layer array is replaced with the composed list, in the same order.
                        GraphProps.Layers = new ComponentGraphics.GraphicsLayer[layers.Count];
                        foreach (ComponentGraphics.GraphicsLayer l in layers)
                        {
                            GraphProps.Layers[indx++] = l;
                            // When a new layer has the same name as an old one, the old connector
                            // objects, _f36d3_ and reference_y_before_move are reused, so existing
                            // wires and labels stay attached; the new layer's cloned connectors
                            // are dropped. Removing the name from gDelta leaves only old layers
                            // with no successor.
                            if (gDelta.ContainsKey(l.name))
                            {
                                ComponentGraphics.GraphicsLayer old_layer = gDelta[l.name];
                                l._f36d3_ = old_layer._f36d3_;
                                l.reference_y_before_move = old_layer.reference_y_before_move;
                                try
                                {
                                    // For a supply extension with exactly one connector on both
                                    // the old and new layer, the saved position of the old
                                    // connector becomes the new layer's connector position. The
                                    // restore step then places the reused connector where the new
                                    // layout puts it. Failures in this block are ignored by the
                                    // empty catch.
                                    if ((l.name == "EXTSUPL" || l.name == "EXTSUPR") &&
                                        l._f36d1_ != null && l._f36d1_.Length == 1 &&
                                        old_layer._f36d1_ != null && old_layer._f36d1_.Length == 1)
                                    {
                                        if (cloned_cons_pos.ContainsKey(old_layer._f36d1_[0]))
                                            cloned_cons_pos[old_layer._f36d1_[0]] = l._f36d1_[0].GraphProps._f3997_;
                                    }
                                }
                                catch { }
                                l._f36d1_ = old_layer._f36d1_;
                                gDelta.Remove(l.name);
                            }
                            else
                            {
                                //Connectors from wrapped component.
                                if (l._f36d1_ != null) foreach (FTConnector c in l._f36d1_) c.component = this;
                            }
                        }

                        // Lost connectors are only handled when remove_lost_connector_obects is
                        // set. Otherwise their layers are simply dropped.
                        if (remove_lost_connector_obects && gDelta.Count > 0)
                        {
                            foreach (ComponentGraphics.GraphicsLayer l in gDelta.Values)
                                foreach (FTConnector c in l._f36d1_)
                                {
                                    //connector missing!
                                    if (c.domain == FTObject.Domain.Pneumatic || c.domain == FTObject.Domain.Hydraulic)
                                    {
                                        // The side is chosen by the old layer name: a name ending
                                        // in R (case-insensitive, e.g. "PLAIREXR") uses the
                                        // right-side targets. A pneumatic or hydraulic connector
                                        // is moved only if the target of the same domain exists
                                        // and has the same _f39ab_ value.
                                        FTConnector to_label_pneumatic = l.name.ToUpper().EndsWith("R") ? eIRx : eILx;
                                        FTConnector to_label_hydraulic = l.name.ToUpper().EndsWith("R") ? hIRx : hILx;
                                        FTConnector my_label = c.domain == FTObject.Domain.Pneumatic ? to_label_pneumatic : to_label_hydraulic;
                                        if (my_label != null && my_label._f39ab_ == c._f39ab_)
                                        {
                                            my_label.designation = c.designation;

                                            if (c.connection != null)
                                            {
                                                my_label.connection = c.connection;
                                                // The back-pointer of the connected connector is
                                                // updated to the new label connector before the old
                                                // one is cleared, so both ends refer to each other.
                                                // _f39e3_ is then given the position difference;
                                                // example: new at (120,40), old at (100,40) gives
                                                // (20,0).
                                                my_label.connection.connection = my_label;
                                                c.connection = null;

                                                if (c.line != null)
                                                {
                                                    my_label.line = c.line;
                                                    my_label.line.connector = my_label;
                                                    c.line = null;

                                                    my_label._f39e3_(my_label, my_label.GraphProps._f3997_.X - c.GraphProps._f3997_.X,
                                                        my_label.GraphProps._f3997_.Y - c.GraphProps._f3997_.Y);
                                                }
                                                else my_label.connection._f39e3_(my_label, my_label.GraphProps._f3997_.X - c.GraphProps._f3997_.X, my_label.GraphProps._f3997_.Y - c.GraphProps._f3997_.Y);
                                            }

                                            // The attached label component is moved to the new
                                            // connector and its parent_object updated, so it is
                                            // not deleted with the old connector.
                                            if (c.label_component != null)
                                            {
                                                my_label.label_component = c.label_component;
                                                my_label.label_component.parent_object = my_label;
                                                c.label_component = null;
                                            }
                                        }
                                        else
                                        {
                                            // With no matching target, the old connector is
                                            // cleaned up. _f39d1_ is called if it is connected,
                                            // its label is removed from the group's _f388a_ list
                                            // and from circ_comps, and the component returned by
                                            // _f39bd_ is removed the same way.
                                            if (c.connection != null) c._f39d1_();

                                            if (c.label_component != null)
                                            {
                                                if (c.label_component.GroupParent != null && c.label_component.GroupParent._f388a_.Contains(c.label_component))
                                                    c.label_component.GroupParent._f388a_.Remove(c.label_component);

                                                FTCircuit._f2ea2_(circ_comps, c.label_component);
                                            }

                                            FTComponent c_component = c._f39bd_(circ_comps);
                                            if (c_component != null)
                                            {
                                                if (c.component.GroupParent != null && c.component.GroupParent._f388a_.Contains(c_component))
                                                    c.component.GroupParent._f388a_.Remove(c_component);

                                                FTCircuit._f2ea2_(circ_comps, c_component);
                                            }
                                        }
                                    }
                                    else if (c.domain == FTObject.Domain.MechanicalLabel || c.domain == FTObject.Domain.ElectricLabel)
                                    {
                                        // Mechanical targets are chosen by a name containing
                                        // "MECHR", and electric targets by a name ending in R.
                                        // Unlike pneumatic and hydraulic, there is no _f39ab_
                                        // check and the connection is not moved; only the
                                        // designation and the label are.
                                        FTConnector to_label_mechanic = l.name.ToUpper().Contains("MECHR") ? mIRx : mILx;
                                        FTConnector to_label_electric = l.name.ToUpper().EndsWith("R") ? pIRx : pILx;

                                        FTConnector my_label = c.domain == FTObject.Domain.MechanicalLabel ? to_label_mechanic : to_label_electric;
                                        if (my_label != null)
                                        {
                                            my_label.designation = c.designation;
                                            if (c.label_component != null)
                                            {
                                                my_label.label_component = c.label_component;
                                                my_label.label_component.parent_object = my_label;

                                                c.label_component = null;
                                            }
                                        }
                                    }
                                }
                        }

                        // A group with fewer than two members in _f388a_ is removed from
                        // circ_comps, and this component's links to it are cleared.
                        if (GroupParent != null && GroupParent._f388a_.Count < 2)
                        {
                            FTCircuit._f2ea2_(circ_comps, GroupParent);
                            GroupParent = null;
                            GraphProps.parent_graphics = null;
                        }

                        // Origin, extent and their before-move values are saved around
                        // ScaleGraphics and written back, so only layer geometry changes.
                        PointD ref_origin = GraphProps.origin;
                        SizeD saved_extent = GraphProps.extent;

                        PointD ref_orign_before = GraphProps.originBeforeMove;
                        SizeD ref_extent_before = GraphProps.extentBeforeMove;

                        GraphProps.ScaleGraphics(factor, true, false); //Clear and reset rotation

                        GraphProps.origin = ref_origin;
                        GraphProps.extent = saved_extent;
                        GraphProps.originBeforeMove = ref_orign_before;
                        GraphProps.extentBeforeMove = ref_extent_before;

                        // Scaling moved the connectors, so each connector recorded at the start
                        // gets its saved position back, including the supply-connector update made
                        // earlier.
                        foreach (FTConnector c in GetAllConnectors())
                            if (cloned_cons_pos.ContainsKey(c))
                                c.GraphProps._f3997_ = cloned_cons_pos[c];

                        // The bounding box starts at 0 on all four edges, so it always contains
                        // the point 0,0. Example: layers spanning x from -30 to 50 give left =
                        // -30, right = 50, and a later shiftX of 10.
                        double left = 0, right = 0, top = 0, bottom = 0;
                        double con_offset = 0;
                        foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        {
                            RectangleD r = layer.GetRealExtent();

                            if (r.X < left) left = r.X;
                            if (r.X + r.Width > right) right = r.X + r.Width;
                            if (r.Y < top) top = r.Y;
                            if (r.Y + r.Height > bottom) bottom = r.Y + r.Height;
                        }


                        // X/Y shift to realign component origin with connector offset.
                        double shiftX = (left + right) / 2, shiftY = (top + bottom) / 2;

                        // Every layer is shifted so the box centre moves to 0,0. After the shift,
                        // con_offset is the X distance between the first connector of a CON layer
                        // and real_ox, its old position.
                        foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
                        {
                            layer.reference_x -= shiftX;
                            layer.reference_y -= shiftY;
                            if (layer.name.StartsWith("CON"))
                                if (layer._f36d1_ != null && layer._f36d1_.Length > 0)
                                {
                                    var oCon = layer._f36d1_[0].Origin;
                                    con_offset = oCon.X - real_ox.X;
                                }
                        }

                        // When con_offset is zero, the origin moves so the new extent keeps the
                        // old centre. Example: old width 100, new width 80, so origin.X increases
                        // by 10.
                        RectangleD real_extent = GraphProps.GetRealExtent();

                        //Re-align position
                        if (FTCompare.IsZero(con_offset))
                            GraphProps.origin = new PointD(GraphProps.origin.X + GraphProps.extent.Width / 2 - real_extent.Width / 2,
                                GraphProps.origin.Y + GraphProps.extent.Height / 2 - real_extent.Height / 2);
                        else
                        {
                            // Otherwise, the vector (con_offset * dFactor, 0) is passed to
                            // RotateCoordinate at the saved rotation, with 1 and 0 as first
                            // argument. The two results are subtracted from X and Y on top of the
                            // centring. dFactor is used because the scale was reset to 1 during
                            // composition.
                            var offsetX = FTObject.RotateCoordinate(1, rotation, con_offset * dFactor, 0);
                            var offsetY = FTObject.RotateCoordinate(0, rotation, con_offset * dFactor, 0);   //somente x importa (rotaciona na vertical)

                            GraphProps.origin = new PointD(GraphProps.origin.X - offsetX + GraphProps.extent.Width / 2 - real_extent.Width / 2,
                                GraphProps.origin.Y - offsetY + GraphProps.extent.Height / 2 - real_extent.Height / 2);
                        }
                        // The extent takes the composed layers' real size, after the origin was
                        // computed from the old extent.
                        GraphProps.extent = new SizeD(real_extent.Width, real_extent.Height);

                        // Each label is moved by the same amount its connector moved, measured
                        // from the origin recorded before composition.
                        if (remove_lost_connector_obects)
                            foreach (FTConnector c in GetAllConnectors())
                                if (c.label_component != null && gPosConsDelta.ContainsKey(c.ID))
                                    c.label_component.GraphProps.origin.Offset(c.Origin.X - gPosConsDelta[c.ID].X, c.Origin.Y - gPosConsDelta[c.ID].Y);

                        // This finishes the connectors flagged at the start: the flag is cleared,
                        // and _f39a2_ is called with circ_comps._fea7_ for visible ones only.
                        foreach (FTConnector c in GetAllConnectors())
                            if (c._f39aa_)
                            {
                                c._f39aa_ = false;
                                if (c.GraphProps.visible)
                                    c._f39a2_(circ_comps._fea7_, false);
                            }
                    }
                }
            }
            catch { }

            // These assignments follow the try/catch, so the saved rotation and scale are written
            // back on both paths.
            GraphProps.rotation = rotation;
            GraphProps.scale_x = dFactor;
            GraphProps.scale_y = rule;
        }
    }
}
