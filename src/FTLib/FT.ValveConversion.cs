/*
 * Rebuilds a directional valve component in place as a configurable valve symbol, using a template
 * component as the source of positions and bodies. _f3e40_ reads the pin count from the icon layer
 * name's suffix. It then moves the pneumatic and hydraulic connectors numbered "C…" to line up
 * with the template's CONn layer, dragging collocated components and connected lines along, and
 * replaces those layers' drawings with one body rectangle. Next it wraps the template layers as
 * bodies via SetupTemplateComps, picks spool and actuator bodies from the component's attributes,
 * rebinds connectors into new actuator layers through the _f3e59_ overloads, and calls
 * ComposeGraphics. The connector map built during alignment feeds every _f3e59_ call, so alignment
 * has to run first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
    public partial class FT
    {
        // Converts a directional valve into the configurable valve symbol: aligns its pneumatic/hydraulic connectors
        // with the template, adds the valve body and sets up the actuator graphics from the component's attributes.
        private static void _f3e40_(FTComponent comp, FTComponent templateWV, FTCircuit.ComponentList<FTComponent> circ_comps)
        {
            try
            {
                // Pin count taken from the suffix of the icon layer name, e.g. a name ending
                // "FourPins" gives 4; it stays 0 when no suffix matches, which selects template
                // layer "CON0" and no body map.
                int iconTypeIdx = 0;
                string iconLayerName = comp._f3406_.MoName;
                bool flag = iconLayerName.EndsWith("TwoPins");
                if (flag) iconTypeIdx = 2;
                else
                {
                    flag = iconLayerName.EndsWith("ThreePins");
                    if (flag) iconTypeIdx = 3;
                    else
                    {
                        flag = iconLayerName.EndsWith("FourPins");
                        if (flag) iconTypeIdx = 4;
                        else
                        {
                            flag = iconLayerName.EndsWith("FivePins");
                            if (flag) iconTypeIdx = 5;
                            else
                            {
                                flag = iconLayerName.EndsWith("SixPins");
                                if (flag) iconTypeIdx = 6;
                                else
                                {
                                    flag = iconLayerName.EndsWith("SevenPins");
                                    if (flag) iconTypeIdx = 7;
                                    else
                                    {
                                        flag = iconLayerName.EndsWith("EightPins");
                                        if (flag) iconTypeIdx = 8;
                                        else
                                        {
                                            flag = iconLayerName.EndsWith("NinePins");
                                            if (flag) iconTypeIdx = 9;
                                            else
                                            {
                                                flag = iconLayerName.EndsWith("TenPins");
                                                if (flag) iconTypeIdx = 10;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                int bodiesToMake = 0;
                int spoolsToMake = 0;
                // For this one component name, VALUECLASS is overwritten with a fixed two-entry
                // value before it is read.
                if (comp.Name != null && comp.Name == "PVWM_DXF")
                {
                    comp._f394e_("VALUECLASS", "(1\tC3P-S) (2\tC3C-S)");
                }

                string valueClass = comp._f394d_("VALUECLASS");

                if (valueClass != null)
                {
                    // Splitting on '(', ' ' and ')' with empty entries dropped turns "(1\tC3P-S)
                    // (2\tC3C-S)" into "1\tC3P-S" and "2\tC3C-S", so bodiesToMake is 2; the tab is
                    // not a separator and survives for the later split.
                    string[] vcs = valueClass.Split("( )".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (vcs != null && vcs.Length > 0)
                        bodiesToMake = vcs.Length;
                }

                // The second character of POS_RESET is parsed as the spool count, e.g. "(3…" gives
                // 3; a value shorter than two characters makes Substring throw, which the catch
                // below rewraps.
                string pr = comp._f394d_("POS_RESET");
                if (pr != null)
                    int.TryParse(pr.Substring(1, 1), out spoolsToMake);

                // Map connector numbers to connector objects.
                System.Collections.Generic.Dictionary<string, FTConnector> cons = new System.Collections.Generic.Dictionary<string, FTConnector>();
                System.Collections.Generic.Dictionary<FTConnector, PointD> conCenters = new System.Collections.Generic.Dictionary<FTConnector, PointD>();
                // Sentinel for the smallest X; if the template has no CONn layer with a pneumatic
                // or hydraulic connector, it stays 1000000 and that value enters the shift below.
                double ppOffset = 1000000;
                // find the leftmost pp-connector position in the template's CON layer
                foreach (FTComponent.ComponentGraphics.GraphicsLayer l in templateWV.GraphProps.Layers)
                {
                    if (l.name == "CON" + iconTypeIdx.ToString() && l._f36d1_ != null)
                    {
                        foreach (FTConnector con in l._f36d1_)
                        {
                            if (con.domain == FTObject.Domain.Pneumatic || con.domain == FTObject.Domain.Hydraulic)
                            {
                                if (con.GraphProps._f3997_.X < ppOffset)
                                {
                                    ppOffset = con.GraphProps._f3997_.X;
                                }
                            }
                        }
                        // Only the first template layer with the matching CONn name is scanned.
                        break;
                    }
                }

                // Align the component's pp-connectors with the template
                foreach (FTComponent.ComponentGraphics.GraphicsLayer l in comp.GraphProps.Layers)
                {
                    // Each component layer is handled on its own: leftConnectors and minX restart
                    // per layer, while cons and conCenters collect across all layers.
                    if (l._f36d1_ != null)
                    {
                        List<FTConnector> leftConnectors = new List<FTConnector>();

                        double minX = 1000000;

                        foreach (FTConnector con in l._f36d1_)
                        {                   
                            // Connectors without a number are neither recorded nor kept in the
                            // layer.
                            if (!string.IsNullOrEmpty(con._f2d74_))
                            {
                                if (con.GraphProps.visible)
                                {
                                    // Dictionary.Add throws on a duplicate connector number. The
                                    // catch at the end then abandons the rest of the conversion
                                    // and reports it to the caller.
                                    cons.Add(con._f2d74_, con);
                                }
                                
                                if (con.domain == FTObject.Domain.Pneumatic || con.domain == FTObject.Domain.Hydraulic)
                                {
                                    // Centers are stored before anything moves, so the later dx/dy
                                    // measure how far each connector was displaced. A connector
                                    // object seen twice makes Add throw.
                                    conCenters.Add(con, con.Center);

                                    // Only pneumatic or hydraulic connectors numbered with a
                                    // leading "C" stay in the layer, and any layer holding one is
                                    // renamed to the template's CONn name.
                                    if (con._f2d74_.StartsWith("C"))
                                    {
                                        l.name = "CON" + iconTypeIdx.ToString();
                                        leftConnectors.Add(con);

                                        if (con.GraphProps._f3997_.X < minX)
                                        {
                                            minX = con.GraphProps._f3997_.X;
                                        }
                                    }
                                }
                            }
                        }

                        // Sort out the left pp-connectors according to the valve type
                        if (leftConnectors.Count > 0)
                        {
                            // First check for connectors with associated collocated components (attrs, tanks)
                            System.Collections.Generic.Dictionary<FTConnector, FTComponent> colcomps = new System.Collections.Generic.Dictionary<FTConnector, FTComponent>();
                            foreach (FTConnector conn in leftConnectors)
                            {
                                // Any non-null result of _f39bd_ against the circuit's components
                                // is remembered, so that component can be moved along with its
                                // connector.
                                FTComponent fco = conn._f39bd_(circ_comps);
                                if (fco != null)
                                {
                                    colcomps.Add(conn, fco);
                                }
                            }

                            // The first left connector's center is captured before the shift so
                            // the origin can be corrected by how far it moved.
                            PointD tlConnectorCenter = leftConnectors[0].Center;

                            double prevX = tlConnectorCenter.X;
                            double prevY = tlConnectorCenter.Y;

                            // The extent matches the 36 by 48 body rectangle added at the end of
                            // this block.
                            comp.GraphProps.extent.Width = 36;
                            comp.GraphProps.extent.Height = 48;

                            foreach (FTConnector con in leftConnectors)
                            {
                                // X is shifted so the layer's leftmost connector lands on the
                                // template's leftmost pp position, e.g. minX −10 with ppOffset −18
                                // moves every X by −8; Y is scaled by about 4/3, so Y 12 becomes
                                // about 16.
                                con.GraphProps._f3997_.X += ppOffset - minX;
                                con.GraphProps._f3997_.Y *= 1.3333333730697632;
                            }

                            // The origin moves by the difference between the first connector's old
                            // and new center, taken after the shift.
                            comp.GraphProps.origin.X += -leftConnectors[0].Center.X + prevX;
                            comp.GraphProps.origin.Y += -leftConnectors[0].Center.Y + prevY;

                            // also get the body in the right place
                            if (FTCompare.IsEqual(comp.GraphProps.rotation, 90))
                            {
                                // A further 6-unit nudge along one axis depends on rotation, with
                                // direction taken from the sign of the scale; any rotation other
                                // than 90, 180 or 270, including 0, takes the last branch, and a
                                // zero scale gives no nudge.
                                comp.GraphProps.origin.X -= 6 * Math.Sign(comp.GraphProps.scale_y);
                            }
                            else if (FTCompare.IsEqual(comp.GraphProps.rotation, 180))
                            {
                                comp.GraphProps.origin.Y += 6 * Math.Sign(comp.GraphProps.scale_x);
                            }
                            else if (FTCompare.IsEqual(comp.GraphProps.rotation, 270))
                            {
                                comp.GraphProps.origin.X += 6 * Math.Sign(comp.GraphProps.scale_y);
                            }
                            else
                            {
                                comp.GraphProps.origin.Y -= 6 * Math.Sign(comp.GraphProps.scale_x);
                            }

                            foreach (FTConnector conn in leftConnectors)
                            {
                                // dx/dy are old center minus new center, so offsetting by −dx, −dy
                                // moves attached items by exactly the connector's displacement.
                                double dx = conCenters[conn].X - conn.Center.X;
                                double dy = conCenters[conn].Y - conn.Center.Y;
                                if (colcomps.ContainsKey(conn))
                                {
                                    FTComponent fco = colcomps[conn];
                                    // The collocated component found earlier follows its
                                    // connector.
                                    fco.GraphProps.origin.Offset(-dx, -dy);
                                }

                                if (conn.connection != null)
                                {
                                    if (conn.line != null)
                                    {
                                        // Attached lines are moved only when the connector has
                                        // both a connection and a line.
                                        conn._f39e3_(conn, -dx, -dy);
                                    }
                                }
                            }
                            
                            // The layer now holds only the "C" connectors; the others are gone
                            // from this layer but stay in cons, if visible, for _f3e59_ to rebind
                            // later.
                            l._f36d1_ = leftConnectors.ToArray();

                            // add the valve body rectangle to the layer
                            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive clayer = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();

                            // Both counts are forced to 1 here, so the rectangle is always x = −18
                            // + 6 = −12, y = −24, width 36, height 48, whatever VALUECLASS and
                            // POS_RESET gave.
                            spoolsToMake = bodiesToMake = 1;
                            clayer._f3606_(new RectangleD(-18f * spoolsToMake + 6f, -24, 36f * bodiesToMake, 48), 0, Color.Black, Color.Transparent, LineStyle.STY_STDLINE);
                            // The rectangle replaces every primitive the layer had.
                            l.SetPrimitives(new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] { clayer });
                        }
                        else
                        {
                            // A layer without "C" pp-connectors loses all its connectors; the
                            // visible numbered ones remain reachable through cons.
                            l._f36d1_ = null;
                        }
                    }
                }

                // Setup graphics
                System.Collections.Generic.Dictionary<string, FTComponent> bodies = SetupTemplateComps(templateWV);

                // The string checks below are exact and case-sensitive: the pilot, EXT and
                // DOMINANT tests match "T" or specific numbers, the pneumatic spring tests need
                // "TRUE", and any other value leaves the flag false.
                bool pilotL = false;
                bool pilotR = false;
                bool pneuSpringL = false;
                bool pneuSpringR = false;
                bool extL = false;
                bool extR = false;
                bool domP = false;
                bool domA = false;
                bool domH = false;
                bool springL = false;
                bool springR = false;

                FTComponent actM1L = null;
                FTComponent actM1R = null;

                FTComponent actE1P2 = null;
                FTComponent actE1P2R = null;

                FTComponent actS2 = null;
                FTComponent actS2R = null;

                FTComponent spoolBody1 = null;
                FTComponent spoolBody2 = null;
                FTComponent spoolBody3 = null;
                FTComponent spoolBody4 = null;
                
                bool reset1 = false;
                bool reset2 = false;
                bool reset3 = false;
                bool reset4 = false;

                if (comp._f394d_("PILOT_L") == "T")
                    pilotL = true;

                if (comp._f394d_("PILOT_R") == "T")
                    pilotR = true;

                if (comp._f394d_("PNEU_SPRING_L") == "TRUE")
                    pneuSpringL = true;

                if (comp._f394d_("PNEU_SPRING_R") == "TRUE")
                    pneuSpringR = true;

                if (comp._f394d_("EXT_L") == "T")
                {
                    extL = true;
                    // An external supply layer is added only when the flag is set, and the
                    // connector numbered "SEL" is bound into it on the matching port of the body
                    // "EXTSUPL", if both exist.
                    FTComponent.ComponentGraphics.GraphicsLayer l = comp.GraphProps.AddLayer("EXTSUPL");
                    _f3e59_("SEL", "EXTSUPL", cons, bodies, l);
                }

                if (comp._f394d_("EXT_R") == "T")
                {
                    extR = true;
                    FTComponent.ComponentGraphics.GraphicsLayer l = comp.GraphProps.AddLayer("EXTSUPR");
                    _f3e59_("SER", "EXTSUPR", cons, bodies, l);
                }

                string dom = comp._f394d_("DOMINANT");

                // DOMINANT maps as: "1" sets nothing, "2" sets domP and domA, "0.5" sets domP and
                // domH, any other non-empty value sets domP alone.
                if (!string.IsNullOrEmpty(dom))
                {
                    if (dom != "1")
                        domP = true;

                    if (dom == "2")
                        domA = true;

                    if (dom == "0.5")
                        domH = true;
                }

                // The two spring flags come from the icon's own boolean values, not from component
                // attributes.
                if (comp._f3406_.GetBoolValue("springL"))
                    springL = true;

                if (comp._f3406_.GetBoolValue("springR"))
                    springR = true;

                if (valueClass != null)
                {
                    // Only pin counts 2, 3, 4, 5, 6 and 8 have a body map; for 0, 7, 9 and 10 no
                    // spool body is chosen.
                    Dictionary<string, string> bodyMap = null;

                    // bring this in line with the valueClass verification
                    if (iconTypeIdx == 2)
                        bodyMap = v2bodies;

                    if (iconTypeIdx == 3)
                        bodyMap = v3bodies;

                    if (iconTypeIdx == 4)
                        bodyMap = v4bodies;

                    if (iconTypeIdx == 5)
                        bodyMap = v5bodies;

                    if (iconTypeIdx == 6)
                        bodyMap = v6bodies;

                    if (iconTypeIdx == 8)
                        bodyMap = v8bodies;

                    if (bodyMap != null)
                    {
                        string[] vcs = valueClass.Split("( )".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (vcs != null && vcs.Length > 0)
                        {
                            foreach(string vc in vcs)
                            {
                                // The tab split yields the token after the number, e.g. "1\tC3P-S"
                                // gives "C3P-S"; an entry without a tab has one part and is
                                // skipped.
                                string[] sps = vc.Split(new char[] { '\t' });

                                if (sps != null && sps.Length > 1 && bodyMap.ContainsKey(sps[1]))
                                {
                                    string body = bodyMap[sps[1]];
                                    if (bodies.ContainsKey(body))
                                    {
                                        // Matched bodies fill the four spool slots in VALUECLASS
                                        // order; a fifth match is dropped.
                                        if (spoolBody1 == null)
                                        {
                                            spoolBody1 = bodies[body];
                                        }
                                        else if (spoolBody2 == null)
                                        {
                                            spoolBody2 = bodies[body];
                                        }
                                        else if (spoolBody3 == null)
                                        {
                                            spoolBody3 = bodies[body];
                                        }
                                        else if (spoolBody4 == null)
                                        {
                                            spoolBody4 = bodies[body];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                string mla = comp._f394d_("ACTUATION_L_MA");
                if (!string.IsNullOrEmpty(mla))
                {
                    // An attribute value outside the table is used unchanged as the body name, so
                    // it still matches a template layer of that exact name.
                    string body = mla;

                    if (mla == "AL_MA1")
                        body = "AMANL1";
                    else if (mla == "AL_MA2F")
                        body = "AMANL2";
                    else if (mla == "AL_MA3")
                        body = "AMANL3";
                    else if (mla == "AL_MA4F")
                        body = "AMANL4";
                    else if (mla == "AL_MA5")
                        body = "AMANL5";
                    else if (mla == "AL_MA6F")
                        body = "AMANL6";
                    else if (mla == "AL_MA7")
                        body = "AMANL7";
                    else if (mla == "AL_MA8F")
                        body = "AMANL8";

                    // Manual actuators only select a body; unlike the other actuator kinds they
                    // get no layer and no connector binding.
                    if (body != null && bodies.ContainsKey(body))
                    {
                        actM1L = bodies[body];
                    }
                }

                string mlar = comp._f394d_("ACTUATION_R_MA");
                if (!string.IsNullOrEmpty(mlar))
                {
                    string body = mlar;
                    if (mlar == "AR_MA1")
                        body = "AMANR1";
                    else if (mlar == "AR_MA2F")
                        body = "AMANR2";
                    else if (mlar == "AR_MA3")
                        body = "AMANR3";
                    else if (mlar == "AR_MA4F")
                        body = "AMANR4";
                    else if (mlar == "AR_MA5")
                        body = "AMANR5";
                    else if (mlar == "AR_MA6F")
                        body = "AMANR6";
                    else if (mlar == "AR_MA7")
                        body = "AMANR7";
                    else if (mlar == "AR_MA8F")
                        body = "AMANR8";

                    if (body != null && bodies.ContainsKey(body))
                    {
                        actM1R = bodies[body];
                    }
                }

                string mel = comp._f394d_("ACTUATION_L_ME");
                if (!string.IsNullOrEmpty(mel))
                {
                    string body = mel;
                    if (mel == "AL_ME1")
                        body = "AMECHL1";
                    else if (mel == "AL_ME2")
                        body = "AMECHL2";
                    else if (mel == "AL_ME3")
                        body = "AMECHL3a";
                    else if (mel == "AL_ME3B")
                        body = "AMECHL3b";
                    else if (mel == "AL_ME4")
                        body = "AMECHL4";
                    else if (mel == "AL_ME5")
                        body = "AMECHL5";

                    if (body != null && bodies.ContainsKey(body))
                    {
                        actS2 = bodies[body];
                        // A layer named after the chosen body is added and the connector "ML" is
                        // bound to the body's port of the same domain.
                        FTComponent.ComponentGraphics.GraphicsLayer l = comp.GraphProps.AddLayer(body);
                        _f3e59_("ML", body, cons, bodies, l);
                    }
                }

                string mer = comp._f394d_("ACTUATION_R_ME");
                if (!string.IsNullOrEmpty(mer))
                {
                    string body = mer;
                    if (mer == "AR_ME1")
                        body = "AMECHR1";
                    else if (mer == "AR_ME2")
                        body = "AMECHR2";
                    else if (mer == "AR_ME3")
                        body = "AMECHR3a";
                    else if (mer == "AR_ME3B")
                        body = "AMECHR3b";
                    else if (mer == "AR_ME4")
                        body = "AMECHR4";
                    else if (mer == "AR_ME5")
                        body = "AMECHR5";

                    if (body != null && bodies.ContainsKey(body))
                    {
                        actS2R = bodies[body];
                        // Mirror of the left mechanical case, binding connector "MR".
                        FTComponent.ComponentGraphics.GraphicsLayer l = comp.GraphProps.AddLayer(body);
                        _f3e59_("MR", body, cons, bodies, l);
                    }
                }

                string pela = comp._f394d_("ACTUATION_L_EL_PN");
                if (!string.IsNullOrEmpty(pela))
                {
                    string body = pela;
                    if (pela == "AL_PE1")
                        body = "AEML";
                    else if (pela == "AL_PE2")
                        body = "APNEUL";
                    else if (pela == "AL_PE12")
                        body = "APNEUEML";
                    else if (pela == "AL_PE2H")
                        body = "AHYDL";
                    else if (pela == "AL_PE12H")
                        body = "AHYDEML";

                    if (body != null && bodies.ContainsKey(body))
                    {
                        actE1P2 = bodies[body];
                        FTComponent.ComponentGraphics.GraphicsLayer l = comp.GraphProps.AddLayer(body);
                        // Both connectors share the new layer: "PL" goes to the body's port of its
                        // domain, "EL" to the body's port "Y1", falling back to a domain port when
                        // there is none.
                        _f3e59_("PL", body, cons, bodies, l);
                        _f3e59_("EL", "Y1", body, cons, bodies, l);
                    }
                }

                string pera = comp._f394d_("ACTUATION_R_EL_PN");
                if (!string.IsNullOrEmpty(pera))
                {
                    string body = pera;
                    if (pera == "AR_PE1")
                        body = "AEMR";
                    else if (pera == "AR_PE2")
                        body = "APNEUR";
                    else if (pera == "AR_PE12")
                        body = "APNEUEMR";
                    else if (pera == "AR_PE2H")
                        body = "AHYDR";
                    else if (pera == "AR_PE12H")
                        body = "AHYDEMR";

                    if (body != null && bodies.ContainsKey(body))
                    {
                        actE1P2R = bodies[body];
                        FTComponent.ComponentGraphics.GraphicsLayer l = comp.GraphProps.AddLayer(body);
                        // Mirror of the left case, with "PR" and "ER" bound to port "Y2".
                        _f3e59_("PR", body, cons, bodies, l);
                        _f3e59_("ER", "Y2", body, cons, bodies, l);
                    }
                }

                string posRes = comp._f394d_("POS_RESET");
                if (posRes != null)
                {
                    // The prefix picks one flag: "(2" reset1, "(3" reset2, "(4" reset3, and
                    // anything else, e.g. "(1…", reset4; ComposeGraphics takes them in the order
                    // reset4, reset1, reset2, reset3.
                    if (posRes.StartsWith("(2"))
                        reset1 = true;
                    else if (posRes.StartsWith("(3"))
                        reset2 = true;
                    else if (posRes.StartsWith("(4"))
                        reset3 = true;
                    else
                        reset4 = true;
                }

                comp.ComposeGraphics(circ_comps, iconTypeIdx, true, pilotL, pilotR, pneuSpringL, pneuSpringR, extL, extR, domP, domA, domH, springL, springR, false, false, false, false, reset4, reset1, reset2, reset3, actM1L, actM1R, actE1P2, actE1P2R, actS2, actS2R, spoolBody1, spoolBody2, spoolBody3, spoolBody4);

                // The symbol name and MO class are set only after ComposeGraphics returned, so a
                // failure above leaves them unchanged.
                comp.DKI.sym_name = "CONFDV";

                if (comp._f394c_ == null)
                {
                    // A missing relationship object is created so the class can be assigned.
                    comp._f394c_ = new FTComponent.MORelationship();
                }

                comp._f394c_.mo_class = "directional-valve";
            }
            catch (Exception ex)
            {
                // Changes already made to comp, its connectors and collocated components are not
                // undone; the caller receives the original exception as the inner exception.
                throw new InvalidOperationException("Directional valve conversion failed.", ex);
            }
        }

        // Value class token of a valve (the part after the tab in VALUECLASS, e.g. "C3P-S") -> template body name, one map
        // per pin count (2, 3, 4, 5, 6, 8). This is product data of the valve templates and not in the first commit, so
        // the maps are empty: _f3e40_ then finds no spool body and composes the valve without one.
        private static readonly Dictionary<string, string> v2bodies = new Dictionary<string, string>();
        /// <summary>
        /// Each map is looked up only by the pin count it is named for; 7, 9 and 10 have no map.
        /// </summary>
        private static readonly Dictionary<string, string> v3bodies = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> v4bodies = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> v5bodies = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> v6bodies = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> v8bodies = new Dictionary<string, string>();

        /// <summary>
        /// The bodies of the valve template by name: each layer of the template wrapped in a one-layer component at
        /// reference point 0,0 with the layer's own extent (as ComposeGraphics wraps the reference layers). The first
        /// layer of a name wins.
        /// </summary>
        private static Dictionary<string, FTComponent> SetupTemplateComps(FTComponent template)
        {
            Dictionary<string, FTComponent> bodies = new Dictionary<string, FTComponent>();
            // With no template, or no layers, the result is empty, so every later body lookup in
            // _f3e40_ fails and no spool or actuator body is chosen.
            if (template == null || template.GraphProps.Layers == null)
                return bodies;
            foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in template.GraphProps.Layers)
            {
                // Unnamed layers are skipped, and a name already present keeps its first layer, so
                // Add never meets a duplicate key.
                if (layer == null || string.IsNullOrEmpty(layer.name) || bodies.ContainsKey(layer.name))
                    continue;
                FTComponent body = new FTComponent(FTObject.ObjectType.Component);
                FTComponent.ComponentGraphics.GraphicsLayer body_layer = layer.Clone(true, true);
                // The reference point is reset so the body is placed at 0,0 regardless of where
                // the layer sat in the template.
                body_layer.reference_x = body_layer.reference_y = 0;
                body.GraphProps.Layers = new FTComponent.ComponentGraphics.GraphicsLayer[] { body_layer };
                // The body's extent comes from the cloned layer's real extent, i.e. only its width
                // and height.
                RectangleD extent = body_layer.GetRealExtent();
                body.GraphProps.extent = new SizeD(extent.Width, extent.Height);
                bodies.Add(layer.name, body);
            }
            return bodies;
        }

        /// <summary>
        /// Binds the valve's connector con_ident (one the conversion took out of the old layers) into the layer made for
        /// the body body_name, placed on the body's port of the connector's domain. Does nothing when the connector or
        /// the body is missing.
        /// </summary>
        private static void _f3e59_(string con_ident, string body_name, Dictionary<string, FTConnector> cons,
            Dictionary<string, FTComponent> bodies, FTComponent.ComponentGraphics.GraphicsLayer layer)
        {
            // A null port ident makes the full overload fall straight back to the domain port.
            _f3e59_(con_ident, null, body_name, cons, bodies, layer);
        }

        /// <summary>
        /// As above, placed on the body's port named port_ident (e.g. the solenoid port "Y1" of an actuator body), or on
        /// its port of the connector's domain when port_ident is null or not found.
        /// </summary>
        private static void _f3e59_(string con_ident, string port_ident, string body_name, Dictionary<string, FTConnector> cons,
            Dictionary<string, FTComponent> bodies, FTComponent.ComponentGraphics.GraphicsLayer layer)
        {
            FTConnector con;
            FTComponent body;
            // A connector absent from cons, e.g. an invisible or unnumbered one, a missing body or
            // a null layer leaves everything unchanged.
            if (layer == null || !cons.TryGetValue(con_ident, out con) || !bodies.TryGetValue(body_name, out body))
                return;

            // Each body from SetupTemplateComps has exactly one layer, so index 0 is that layer.
            FTComponent.ComponentGraphics.GraphicsLayer body_layer = body.GraphProps.Layers[0];
            FTConnector port = null;
            if (port_ident != null && body_layer._f36d1_ != null)
                foreach (FTConnector c in body_layer._f36d1_)
                    if (c._f2d74_ == port_ident) { port = c; break; }
            // The domain port is used when no ident was given or no port carries it.
            if (port == null)
                port = body_layer.FindConnector(con.domain);
            if (port != null)
                con.GraphProps._f3997_ = port.GraphProps._f3997_;

            // The array is rebuilt as a list so a second binding into the same layer, as with "PL"
            // then "EL", adds to it rather than replacing it; a connector already present is not
            // added twice.
            List<FTConnector> layer_cons = layer._f36d1_ != null ? new List<FTConnector>(layer._f36d1_) : new List<FTConnector>();
            if (!layer_cons.Contains(con))
                layer_cons.Add(con);
            layer._f36d1_ = layer_cons.ToArray();
            // The connector's back-reference is pointed at the new layer to match its membership.
            con.layer = layer;
        }
    }
}
