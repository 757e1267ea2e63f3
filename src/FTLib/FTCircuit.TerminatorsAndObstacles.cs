/*
 * Builds terminator components for circuits and handles circuit geometry. Each terminator is
 * either cloned from a SharedResources template or drawn from line primitives, and then gets one
 * connector and a MoName for its domain. CreatePneuTerminators and CreateHydTerminators call
 * CreateTerminator on layer 1 and store the results in a dictionary keyed by terminator type. The
 * other members work on components that already exist: _f3233_ resets origin and extent to match
 * the drawn extent, _f3236_ collects rectangles around components and connector line segments, and
 * _f323c_ makes a shallow copy of the circuit with cloned components.
 */
using System.Collections.Generic;

using System;
using System.Drawing;
using System.Xml.Schema;
using FTLib;

namespace FTLib {
	public partial class FTCircuit {
		/// <summary>
		/// Returns a component for the given terminator type and never returns null. Templates in
		/// SharedResources take precedence. If no template matches, or cloning throws, a new
		/// component is built and drawn around a local origin at (0, 0). After that, every result
		/// gets a domain MoName where one applies, is scaled by _fea7_ unless that is 1, and is
		/// kept out of parts lists. A type that matches no drawing branch returns an empty
		/// component with no layer or connector.
		/// </summary>
		public static FTComponent CreateTerminator(int layer, FTConnector.TerminatorType type, FTObject.Domain domain, double _fea7_, bool create_connector_pin) {
			FTComponent component = null;
			// Each check tests a different type, so at most one template is cloned. If Clone
			// throws, the catch leaves component null and the drawn fallback below takes over.
			try {
				if (type == FTConnector.TerminatorType.BlindPlug && SharedResources.DefaultComponent10 != null) {
					component = SharedResources.DefaultComponent10.Clone(true, true, true);
				}

				if (type == FTConnector.TerminatorType._f32f5_ && SharedResources.DefaultComponent9 != null) {
					component = SharedResources.DefaultComponent9.Clone(true, true, true);
				}

				if (type == FTConnector.TerminatorType.Silencer && SharedResources.DefaultComponent7 != null) {
					component = SharedResources.DefaultComponent7.Clone(true, true, true);
				}

				if (type == FTConnector.TerminatorType._e1c5_ && SharedResources.DefaultComponent6 != null) {
					component = SharedResources.DefaultComponent6.Clone(true, true, true);
				}

				if (type == FTConnector.TerminatorType._e1c6_ && SharedResources.DefaultComponent8 != null) {
					component = SharedResources.DefaultComponent8.Clone(true, true, true);
				}

				if (type == FTConnector.TerminatorType.Fitting && SharedResources.Fitting != null) {
					component = SharedResources.Fitting.Clone(true, true, true);
				}
			} catch { }

			// Fallback drawing path. Each branch fills the primitive array c, sets the extent, and
			// places its points relative to (0, 0). In most branches the top edge of the shape
			// sits at y = -extent.Height / 2.
			if (component == null) {
				FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] c = null;
				component = new FTComponent(FTObject.ObjectType.Component);
				component.display_in_parts_lists = false;
				// Draws a vertical stroke from (0, -2.5) to (0, 2.5) with a bar from (-4, 2.5) to
				// (4, 2.5) across its lower end, which fills the 8 x 5 extent.
				if (type == FTConnector.TerminatorType.BlindPlug) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[2];
					component.GraphProps.extent = new SizeD(8, 5);
					double num = 0;
					double num2 = -2.5;
					PointD p = new PointD(num, num2);
					PointD p2 = new PointD(num, num2 + 5);
					PointD p3 = new PointD(num - 4, num2 + 5);
					PointD p4 = new PointD(num + 4, num2 + 5);
					c[0].AddLine(p, p2, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p3, p4, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					// The chained assignment gives both designation and cm_id the value "X".
					component.designation = (component._f340c_.cm_id = "X");
					component._f340c_.blueprint_object = true;
				} else if (type == FTConnector.TerminatorType.Fitting) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[2];
					component.GraphProps.extent = new SizeD(8, 5);
					double num3 = 0;
					double num4 = -3;
					PointD p5 = new PointD(num3, num4);
					PointD p6 = new PointD(num3, num4 + 6);
					PointD p7 = new PointD(0, 0);
					c[0].AddLine(p5, p6, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1]._f3608_(p7, 1, SharedResources.StandardLineWidth, System.Drawing.Color.Black, System.Drawing.Color.Black, LineStyle.STY_STDLINE, true);
					component.designation = (component._f340c_.cm_id = "X");
					component._f340c_.blueprint_object = true;
				} else if (type == FTConnector.TerminatorType._e1c3_) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[3];
					component.GraphProps.extent = new SizeD(10, 8);
					double num5 = 0;
					double num6 = -4;
					PointD p8 = new PointD(num5, num6);
					PointD p9 = new PointD(num5 - 5, num6);
					PointD p10 = new PointD(num5 + 5, num6);
					PointD p11 = new PointD(num5, num6 + 8);
					c[0].AddLine(p9, p10, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p10, p11, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p11, p9, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					component.designation = (component._f340c_.cm_id = "R");
					component._f340c_.blueprint_object = true;
				} else if (type == FTConnector.TerminatorType._e1c4_ && !create_connector_pin) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[3];
					component.GraphProps.extent = new SizeD(10, 8);
					double num7 = 0;
					double num8 = -4;
					PointD p12 = new PointD(num7, num8);
					PointD p13 = new PointD(num7 - 5, num8);
					PointD p14 = new PointD(num7 + 5, num8);
					PointD p15 = new PointD(num7, num8 + 8);
					c[0].AddLine(p13, p14, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p14, p15, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p15, p13, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
				} else if (type == FTConnector.TerminatorType._e1c4_ & create_connector_pin) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[4];
					component.GraphProps.extent = new SizeD(10, 8);
					double num9 = 0;
					double num10 = -4;
					PointD p16 = new PointD(num9, num10);
					PointD p17 = new PointD(num9 - 5, num10);
					PointD p18 = new PointD(num9 + 5, num10);
					PointD p19 = new PointD(num9, num10 + 8);
					PointD p20 = new PointD(num9, num10 - 8);
					c[0].AddLine(p17, p18, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p18, p19, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p19, p17, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[3].AddLine(p16, p20, SharedResources.StandardLineWidth, System.Drawing.Color.Red, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
				} else if (type == FTConnector.TerminatorType._e1c7_) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[3];
					component.GraphProps.extent = new SizeD(10, 11);
					double num11 = 0;
					double num12 = -7;
					PointD p21 = new PointD(num11, num12);
					PointD p22 = new PointD(num11 - 4, num12);
					PointD p23 = new PointD(num11 + 4, num12);
					PointD p24 = new PointD(num11, num12 + 8);
					c[0].AddLine(p22, p23, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p23, p24, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p24, p22, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
				} else if (type == FTConnector.TerminatorType.Silencer) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[9];
					component.GraphProps.extent = new SizeD(6, 14.5);
					double num13 = 0;
					double num14 = -7.25;
					PointD p25 = new PointD(num13, num14);
					PointD p26 = new PointD(num13 - 3, num14);
					PointD p27 = new PointD(num13 + 3, num14);
					PointD p28 = new PointD(num13 - 3, num14 + 12);
					PointD p29 = new PointD(num13 + 3, num14 + 12);
					PointD p30 = new PointD(num13, num14 + 3);
					PointD p31 = new PointD(num13 + 3, num14 + 3);
					PointD p32 = new PointD(num13 - 3, num14 + 6);
					PointD p33 = new PointD(num13, num14 + 6);
					PointD p34 = new PointD(num13, num14 + 9);
					PointD p35 = new PointD(num13 + 3, num14 + 9);
					PointD p36 = new PointD(num13 - 1.5, num14 + 12);
					PointD p37 = new PointD(num13 + 1.5, num14 + 12);
					PointD p38 = new PointD(num13, num14 + 14.5);
					c[0].AddLine(p26, p27, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p26, p28, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p27, p29, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[3].AddLine(p28, p29, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[4].AddLine(p30, p31, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[5].AddLine(p32, p33, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[6].AddLine(p34, p35, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[7].AddLine(p36, p38, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[8].AddLine(p37, p38, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					component.designation = (component._f340c_.cm_id = "R");
					component._f340c_.blueprint_object = true;
				} else if (type == FTConnector.TerminatorType._e1c5_) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[9];
					component.GraphProps.extent = new SizeD(12, 29);
					double num15 = 0;
					double num16 = -14.5;
					PointD p39 = new PointD(num15, num16);
					PointD p40 = new PointD(num15 - 6, num16);
					PointD p41 = new PointD(num15 + 6, num16);
					PointD p42 = new PointD(num15 - 6, num16 + 24);
					PointD p43 = new PointD(num15 + 6, num16 + 24);
					PointD p44 = new PointD(num15, num16 + 6);
					PointD p45 = new PointD(num15 + 6, num16 + 6);
					PointD p46 = new PointD(num15 - 6, num16 + 12);
					PointD p47 = new PointD(num15, num16 + 12);
					PointD p48 = new PointD(num15, num16 + 18);
					PointD p49 = new PointD(num15 + 6, num16 + 18);
					PointD p50 = new PointD(num15 - 3, num16 + 24);
					PointD p51 = new PointD(num15 + 3, num16 + 24);
					PointD p52 = new PointD(num15, num16 + 29);
					c[0].AddLine(p40, p41, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p40, p42, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p41, p43, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[3].AddLine(p42, p43, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[4].AddLine(p44, p45, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[5].AddLine(p46, p47, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[6].AddLine(p48, p49, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[7].AddLine(p50, p52, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[8].AddLine(p51, p52, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					component.designation = (component._f340c_.cm_id = "R");
					component._f340c_.blueprint_object = true;
				} else if (type == FTConnector.TerminatorType._e1c6_) {
					c = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[10];
					component.GraphProps.extent = new SizeD(12, 29);
					double num17 = 0;
					double num18 = -14.5;
					PointD p53 = new PointD(num17, num18);
					PointD p54 = new PointD(num17 - 6, num18);
					PointD p55 = new PointD(num17 + 6, num18);
					PointD p56 = new PointD(num17 - 6, num18 + 24);
					PointD p57 = new PointD(num17 + 6, num18 + 24);
					PointD p58 = new PointD(num17 + 3, num18 + 6);
					PointD p59 = new PointD(num17 + 6, num18 + 6);
					PointD p60 = new PointD(num17 - 6, num18 + 12);
					PointD p61 = new PointD(num17 - 3, num18 + 12);
					PointD p62 = new PointD(num17 + 3, num18 + 18);
					PointD p63 = new PointD(num17 + 6, num18 + 18);
					PointD p64 = new PointD(num17 - 3, num18 + 24);
					PointD p65 = new PointD(num17 + 3, num18 + 24);
					PointD p66 = new PointD(num17, num18 + 29);
					PointD p67 = new PointD(num17, num18);
					PointD p68 = new PointD(num17, num18 + 24);
					c[0].AddLine(p54, p55, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[1].AddLine(p54, p56, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[2].AddLine(p55, p57, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[3].AddLine(p56, p57, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[4].AddLine(p58, p59, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[5].AddLine(p60, p61, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[6].AddLine(p62, p63, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[7].AddLine(p64, p66, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[8].AddLine(p65, p66, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					c[9].AddLine(p67, p68, SharedResources.StandardLineWidth, System.Drawing.Color.Black, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					component.designation = (component._f340c_.cm_id = "R");
					component._f340c_.blueprint_object = true;
				}

				// Runs only when a branch drew something. The primitives go into a new "default"
				// layer at index 0, which is the layer the connector is attached to below.
				if (c != null) {
					component.GraphProps.AddLayer("default");
					component.GraphProps._f36f8_(c, 0);
					component.GraphProps.layer = layer;
					// Domains equal to the enum's zero value get no connector. Otherwise one
					// connector named "A" is placed at the top centre of the extent. For example,
					// a blind plug of height 5 gets its connector at (0, -2.5), which is the upper
					// end of its stroke.
					if (domain != 0) {
						FTConnector fTConnector = new FTConnector(domain);
						// _e1c7_ puts its connector at +Height / 2 instead. With its 10 x 11
						// extent, that is (0, 5.5).
						if (type == FTConnector.TerminatorType._e1c7_) {
							fTConnector.GraphProps._f3997_ = new PointD(0, component.GraphProps.extent.Height / 2);
						} else {
							fTConnector.GraphProps._f3997_ = new PointD(0, -component.GraphProps.extent.Height / 2);
						}

						component.AddConnector(component.GraphProps.Layers[0], fTConnector);
						fTConnector._f2d74_ = "A";
					}
				}
			}

			if (component != null) {
				// Applies to cloned templates as well as drawn ones. Every type except BlindPlug
				// and _f32f5_ gets the Silencer MoName of its domain. Domains other than Pneumatic
				// and Hydraulic leave MoName unchanged.
				if (type != FTConnector.TerminatorType.BlindPlug && !(type == FTConnector.TerminatorType._f32f5_)) {
					if (domain == FTObject.Domain.Pneumatic) {
						component._f3406_.MoName = "Pneu.Supply.Silencer";
					} else if (domain == FTObject.Domain.Hydraulic) {
						component._f3406_.MoName = "Hyd.Supply.Silencer";
					}
				}

				// _f32f5_ gets a MoName only in the pneumatic domain.
				if (type == FTConnector.TerminatorType._f32f5_) {
					if (domain == FTObject.Domain.Pneumatic) {
						component._f3406_.MoName = "Pneu.Supply.AirSupply";
					}
				}

				// The factor is compared with FTCompare.IsEqual instead of ==, so a value within
				// tolerance of 1 skips rescaling.
				if (!FTCompare.IsEqual(_fea7_, 1f)) {
					component.GraphProps.ScaleGraphics(_fea7_, false, true);
				}

				// Set again here because cloned templates skipped the assignment in the drawing
				// path and may carry their own value.
				component.display_in_parts_lists = false;
			}

			return component;
		}

		/// <summary>
		/// Creates one pneumatic terminator of each of the eight types on layer 1. Only _e1c4_ uses
		/// the pin variant. Four of the results then have scale_x and scale_y set to fixed values
		/// (0.3, 0.3, 0.6 and 0.7). The other four keep only the scaling that CreateTerminator
		/// applied.
		/// </summary>
		public static Dictionary<FTConnector.TerminatorType, FTComponent> CreatePneuTerminators(double _fea7_) {
			FTComponent fTComponent = CreateTerminator(1, FTConnector.TerminatorType._e1c7_, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			FTComponent.ComponentGraphics graphProps;
			// The chained assignment sets scale_x and then scale_y to 0.3. graphProps is the same
			// object as fTComponent.GraphProps.
			fTComponent.GraphProps.scale_y = (graphProps = fTComponent.GraphProps).scale_x = 0.3;
			FTComponent fTComponent2 = CreateTerminator(1, FTConnector.TerminatorType.BlindPlug, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			FTComponent.ComponentGraphics graphProps2;
			fTComponent2.GraphProps.scale_y = (graphProps2 = fTComponent2.GraphProps).scale_x = 0.3;
			FTComponent fTComponent3 = CreateTerminator(1, FTConnector.TerminatorType._e1c4_, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: true);
			FTComponent.ComponentGraphics graphProps3;
			fTComponent3.GraphProps.scale_y = (graphProps3 = fTComponent3.GraphProps).scale_x = 0.6;
			FTComponent fTComponent4 = CreateTerminator(1, FTConnector.TerminatorType.Silencer, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			FTComponent.ComponentGraphics graphProps4;
			fTComponent4.GraphProps.scale_y = (graphProps4 = fTComponent4.GraphProps).scale_x = 0.7;
			// These four are stored with no further scale change.
			FTComponent value = CreateTerminator(1, FTConnector.TerminatorType._e1c5_, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			FTComponent value2 = CreateTerminator(1, FTConnector.TerminatorType._e1c6_, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			FTComponent value3 = CreateTerminator(1, FTConnector.TerminatorType.Fitting, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			FTComponent value4 = CreateTerminator(1, FTConnector.TerminatorType._f32f5_, FTObject.Domain.Pneumatic, _fea7_, create_connector_pin: false);
			// Each type appears once as a key, so the collection initializer cannot throw on a
			// duplicate key.
			Dictionary<FTConnector.TerminatorType, FTComponent> dictionary = new Dictionary<FTConnector.TerminatorType, FTComponent> {
				{
					FTConnector.TerminatorType._e1c7_,
					fTComponent
				},
				{
					FTConnector.TerminatorType.BlindPlug,
					fTComponent2
				},
				{
					FTConnector.TerminatorType._e1c4_,
					fTComponent3
				},
				{
					FTConnector.TerminatorType.Silencer,
					fTComponent4
				},
				{
					FTConnector.TerminatorType._e1c5_,
					value
				},
				{
					FTConnector.TerminatorType._e1c6_,
					value2
				},
				{
					FTConnector.TerminatorType.Fitting,
					value3
				},
				{
					FTConnector.TerminatorType._f32f5_,
					value4
				}
			};
			return dictionary;
		}

		/// <summary>
		/// Creates only a hydraulic blind plug on layer 1 and returns it in a single-entry
		/// dictionary.
		/// </summary>
		public static Dictionary<FTConnector.TerminatorType, FTComponent> CreateHydTerminators(double _fea7_) {
			FTComponent fTComponent = CreateTerminator(1, FTConnector.TerminatorType.BlindPlug, FTObject.Domain.Hydraulic, _fea7_, create_connector_pin: false);
			// The chained assignment first sets _f3213_.GraphProps.scale_y to 0.3, then sets the
			// new component's scale_x to the same value.
			fTComponent.GraphProps.scale_x = (_f3213_.GraphProps.scale_y = 0.3);
			Dictionary<FTConnector.TerminatorType, FTComponent> result = new Dictionary<FTConnector.TerminatorType, FTComponent> {
				{
					FTConnector.TerminatorType.BlindPlug,
					fTComponent
				}
			};
			return result;
		}

		/// <summary>
		/// For each component of object type _e15c_ or _e15e_, resets origin and extent to the
		/// extent that GetRealExtent reports. A null list does nothing. Components of other types
		/// are left unchanged.
		/// </summary>
		public static void _f3233_(ComponentList<FTComponent> component_list) {
			if (component_list != null) {
				foreach (FTComponent item in component_list) {
					if (item.ObjType == FTObject.ObjectType._e15c_ || item.ObjType == FTObject.ObjectType._e15e_) {
						// The real extent is read before the primitive is moved, so the origin and
						// extent set below reflect the shape before the move.
						RectangleD realExtent = item.GraphProps.GetRealExtent();
						if (item.ObjType == FTObject.ObjectType._e15e_) {
							// For _e15e_, the first primitive is passed to _f3721_, its start
							// point is shifted, and it is passed back through _f36f8_ in a
							// one-element array.
							FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] lines = item.GraphProps.Layers[0].Primitives;
							item.GraphProps.Layers[0]._f3721_(lines[0]);
							// The offset from the centre of the real extent to the centre of the
							// declared box. For example, origin.X 10 with width 20 gives a centre
							// of 20, and a real left of 12 with width 12 gives 18, so xDelta is 2.
							double xDelta = item.GraphProps.origin.X + item.GraphProps.extent.Width / 2.0 - realExtent.Left - realExtent.Width / 2.0;
							double yDelta = item.GraphProps.origin.Y + item.GraphProps.extent.Height / 2.0 - realExtent.Top - realExtent.Height / 2.0;
							// The offset is rotated by 180 minus the component's rotation, and the
							// two results are subtracted from x1 and y1.
							double num = FTObject.RotateCoordinate(1, 180.0 - item.GraphProps.rotation, xDelta, yDelta);
							double num2 = FTObject.RotateCoordinate(0, 180.0 - item.GraphProps.rotation, xDelta, yDelta);
							lines[0].x1 -= num;
							lines[0].y1 -= num2;
							item.GraphProps.Layers[0]._f36f8_(new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[1] {
								lines[0]
							});
						}

						// At 90 or 270 degrees, width and height are swapped, and origin is chosen
						// so the swapped box keeps the real extent's centre. For example, a real
						// extent (0, 0, 4 x 10) with centre (2, 5) gives origin (2 - 5, 5 - 2) =
						// (-3, 3) and extent 10 x 4, which is still centred on (2, 5).
						if (FTCompare.IsEqual(item.GraphProps.rotation, 90f) || FTCompare.IsEqual(item.GraphProps.rotation, 270f)) {
							item.GraphProps.origin = new PointD(realExtent.Left + realExtent.Width / 2.0 - realExtent.Height / 2.0, realExtent.Top + realExtent.Height / 2.0 - realExtent.Width / 2.0);
							item.GraphProps.extent = new SizeD(realExtent.Height, realExtent.Width);
						} else {
							// Any other angle, including angles that are not multiples of 90,
							// copies the real extent directly.
							item.GraphProps.origin = new PointD(realExtent.Left, realExtent.Top);
							item.GraphProps.extent = new SizeD(realExtent.Width, realExtent.Height);
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects rectangles for components whose group matches _fdba_, skipping _e15b_ and World
		/// objects. Unless include_all_components is set, only the connector's own component and
		/// the component it connects to are kept. Each kept component adds one rectangle per
		/// segment of its other connectors' lines. It also adds its real extent, optionally
		/// enlarged by a box around each of those connectors. connector must not be null, because
		/// its connection is read for every connector.
		/// </summary>
		public List<RectangleD> _f3236_(FTConnector connector, bool include_all_components, bool include_connector_rects, long _fdba_) {
			List<RectangleD> list = new List<RectangleD>(Components.Count);
			List<FTConnector> list2 = new List<FTConnector>();
			List<FTConnector> list3 = new List<FTConnector>();
			foreach (FTComponent component in Components) {
				// A component is kept only when its _f3891_.ID equals _fdba_, or when it has no
				// _f3891_ and _fdba_ is zero or negative. For example, 0 keeps only components
				// without _f3891_, and 7 keeps only those whose _f3891_.ID is 7.
				if ((component._f3891_ != null && component._f3891_.ID != _fdba_) || (component._f3891_ == null && _fdba_ > 0)) {
					continue;
				}

				if (component.ObjType == FTObject.ObjectType._e15b_ || component.ObjType == FTObject.ObjectType.World) {
					continue;
				}

				// In the narrow mode, only the connector's own component and its partner's
				// component pass this check.
				if (!include_all_components && !(connector.component == component) && (connector.connection == null || !(connector.connection.component == component))) {
					continue;
				}

				RectangleD realExtent = component.GraphProps.GetRealExtent();
				bool flag = false;
				foreach (FTConnector allConnector in component.GetAllConnectors(list2)) {
					flag = true;
					// The given connector and its partner add no boxes or line segments. flag is
					// already set by then, so their component's extent is still added.
					if (allConnector == connector || allConnector == connector.connection) {
						continue;
					}

					PointD origin = allConnector.Origin;
					// The connector origin is shifted by +5 and the box then starts 8 before that
					// point, so it spans origin - 3 to origin + 13 on each axis. An origin of
					// (100, 50) gives the box (97, 47, 16 x 16).
					double originX = origin.X + 5d;
					origin = allConnector.Origin;
					double originY = origin.Y + 5d;
					RectangleD rect = new RectangleD(originX - 8d, originY - 8d, 16d, 16d);
					if (include_connector_rects) {
						realExtent.Combine(rect);
					}

					// Needs at least two line points. Each consecutive pair gives a box offset by
					// originX and originY, padded by 2 before the segment and 3 after it. For
					// example, points (0, 0) and (20, 0) with originX 105 and originY 55 give
					// (103, 53, 25 x 5).
					if (allConnector.line != null && allConnector.line.GraphProps.point != null && allConnector.line.GraphProps.point.Count > 1) {
						int count = allConnector.line.GraphProps.point.Count;
						origin = allConnector.line.Point(0);
						double x = origin.X;
						origin = allConnector.line.Point(0);
						double y = origin.Y;
						for (int i = 1; i < count; i++) {
							origin = allConnector.line.Point(i);
							double x2 = origin.X;
							origin = allConnector.line.Point(i);
							double y2 = origin.Y;
							RectangleD item = new RectangleD(originX + Math.Min(x, x2) - 2d, originY + Math.Min(y, y2) - 2d, Math.Abs(x2 - x) + 5d, Math.Abs(y2 - y) + 5d);
							list.Add(item);
							// The end of this segment becomes the start of the next, so a line of
							// n points adds n - 1 rectangles.
							x = x2;
							y = y2;
						}
					}
				}

				// A component with no connectors adds nothing, not even its own extent.
				if (flag) {
					list.Add(realExtent);
				}
			}

			return list;
		}

		/// <summary>
		/// For a label whose text box is a dialog element with exactly one variable line, replaces
		/// attributeIds with a one-element array holding ID. Any exception, for example from a
		/// missing GraphProps, is swallowed and leaves the label unchanged.
		/// </summary>
		private static void _f323b_(FTComponent label_component, long ID) {
			try {
				FTComponent.ComponentGraphics comp_props = label_component.GraphProps;
				if (comp_props.text_box != null && comp_props.text_box.IsDialogElement && comp_props.text_box.VariableLines != null && comp_props.text_box.VariableLines.Length == 1) {
					comp_props.text_box.attributeIds = new long[1] {
						ID
					};
				}
			} catch { }
		}

		/// <summary>
		/// Returns a shallow copy from MemberwiseClone, so every reference field starts out shared
		/// with this circuit. _f2da6_ and Components are then replaced with clones, and the three
		/// flags are passed unchanged to Clone. If either clone throws, the exception is swallowed
		/// and the copy is returned with the fields replaced up to that point.
		/// </summary>
		public FTCircuit _f323c_(bool copy_primitives, bool _f52ee_, bool _f43c0_) {
			FTCircuit fTCircuit = (FTCircuit)MemberwiseClone();
			try {
				if (_f2da6_ != null) {
					fTCircuit._f2da6_ = _f2da6_.Clone();
				}

				fTCircuit.Components = Clone(copy_primitives, _f52ee_, _f43c0_);
			} catch { }

			return fTCircuit;
		}
	}
}
