/*
 * Holds the nested types of FTComponent and two lazy iterators over its contents.
 * MeasuringMappings keeps five static dictionaries keyed by a MeasuringKind or its short code;
 * each of the 25 kinds appears once in each table, so adding a kind means adding an entry to every
 * table. GetEnumerator walks the graphics layers and yields their connectors, counting them in
 * EnumeratedConnectorCount as it goes. AllSubComponents walks the _f395a_ tree depth-first and
 * yields each component after all of its descendants.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FTLib
{
	public partial class FTComponent : FTObject, IEnumerable
	{
		#region Misc. enum/struct definitions
		/// <summary>
		/// whether the component has an electric / fluidic / custom designating system
		/// </summary>
		public enum DesignatingSystem { None, Standard, Electric, UserDefined }

		/// <summary>
		/// Carries a number, a label, two doubles and an FTUnitAngle; it differs from the two
		/// length structs only in its unit type.
		/// </summary>
		public struct ScaleBand
		{
			public int number;
			public string label;
			public double left;
			public double right;
			public FTUnitAngle unit;
		}

		/// <summary>
		/// Same fields as ScaleBand, but with an FTUnitLength unit.
		/// </summary>
		public struct LengthScaleBand
		{
			public int number;
			public string label;
			public double left;
			public double right;
			public FTUnitLength unit;
		}

		/// <summary>
		/// Identical in layout to LengthScaleBand, yet a separate type, so a value of one cannot be
		/// passed where the other is expected.
		/// </summary>
		public struct SecondLengthScaleBand
		{
			public int number;
			public string label;
			public double left;
			public double right;
			public FTUnitLength unit;
		}
		#endregion

		/// <summary>
		/// This attribute access method path is only used for objects (e.g. FTComponents) that do not have an
		/// own attribute member (e.g. FTComponent), but instead are used a "wrappers" for FTElectric, FTFluidic
		/// or FTUserDefinedComponent members (e.g. Resolution, InternalInstantaneousRate, ...)
		/// </summary>
		/// <param name="name_str">attribute name</param>
		/// <returns>object (e.g. FTComponent) just being used as a carrier for the real component attribute, or null on error</returns>
		public delegate FTComponent GetAttributeDisplayObjectDelegate(string name_str);

		#region Classes

		#region Mappings for MeasuringType
		/// <summary>
		/// Static lookup tables that translate between a measuring kind, its short code, its
		/// descriptive text, its unit strings and its connector count; the class itself holds no
		/// instance state.
		/// </summary>
		public class MeasuringMappings
		{
			/// <summary>
			/// Declaration order sets the underlying int values, with None as 0, so reordering
			/// members changes any stored numeric value; the lines-prefixed kinds are the
			/// three-connector counterparts of the power kinds.
			/// </summary>
			public enum MeasuringKind
			{
				None, CurrentVoltage, RMSVoltageWithDC, RMSVoltageWithoutDC, AverageVoltage,
				CurrentCurrent, RMSCurrentWithDC, RMSCurrentWithoutDC, AverageCurrent,
				EffectivePower, ApparentPower, ReactivePower, PowerFactor, AbsolutePressure,
				RelativePressure, PressureDifference, HydraulicFlow, HydraulicVolume, PneumaticMassFlow, PneumaticMass,
				linesEffectivePower, linesApparentPower, linesReactivePower, linesPowerFactor, Resistance
			}

			/// <summary>
			/// Number of connectors each kind uses: None uses 0, current kinds and single-point
			/// fluidic kinds use 1, voltage, power and difference kinds use 2, and the
			/// lines-prefixed power kinds use 3. For example, PressureDifference needs 2 while
			/// AbsolutePressure needs 1.
			/// </summary>
			public static Dictionary<MeasuringKind, int> usedConnectorsMapping =
				new Dictionary<MeasuringKind, int>(){
																 {MeasuringKind.None, 0},
																 {MeasuringKind.CurrentVoltage, 2},
																 {MeasuringKind.RMSVoltageWithDC, 2},
																 {MeasuringKind.RMSVoltageWithoutDC, 2},
																 {MeasuringKind.AverageVoltage, 2},
																 {MeasuringKind.CurrentCurrent, 1},
																 {MeasuringKind.RMSCurrentWithDC, 1},
																 {MeasuringKind.RMSCurrentWithoutDC, 1},
																 {MeasuringKind.AverageCurrent, 1},
																 {MeasuringKind.EffectivePower, 2},
																 {MeasuringKind.ApparentPower, 2},
																 {MeasuringKind.ReactivePower, 2},
																 {MeasuringKind.PowerFactor, 2},
																 {MeasuringKind.AbsolutePressure, 1},
																 {MeasuringKind.RelativePressure, 1},
																 {MeasuringKind.PressureDifference, 2},
																 {MeasuringKind.HydraulicFlow, 1},
																 {MeasuringKind.HydraulicVolume, 1},
																 {MeasuringKind.PneumaticMassFlow, 1},
																 {MeasuringKind.PneumaticMass, 1},
																 {MeasuringKind.linesEffectivePower, 3},
																 {MeasuringKind.linesApparentPower, 3},
																 {MeasuringKind.linesReactivePower, 3},
																 {MeasuringKind.linesPowerFactor, 3},
																 { MeasuringKind.Resistance, 2 }
															};

			/// <summary>
			/// Parses a short code into a kind. The default comparer is ordinal and case-sensitive,
			/// so "p:A" (AbsolutePressure) and "P:2" (EffectivePower) are unrelated keys, and the
			/// ":2" or ":3" suffix separates the two- and three-connector power kinds. The empty
			/// string maps to None. The indexer throws KeyNotFoundException for an unknown code,
			/// and TryGetValue avoids that.
			/// </summary>
			public static Dictionary<String, MeasuringKind> MeasuringTypeMapping =
				new Dictionary<String, MeasuringKind>(){
																 {"", MeasuringKind.None},
																 {"U", MeasuringKind.CurrentVoltage},
																 {"U_rms2", MeasuringKind.RMSVoltageWithDC},
																 {"U_rms", MeasuringKind.RMSVoltageWithoutDC},
																 {"U_mean", MeasuringKind.AverageVoltage},
																 {"I", MeasuringKind.CurrentCurrent},
																 {"I_rms2", MeasuringKind.RMSCurrentWithDC},
																 {"I_rms", MeasuringKind.RMSCurrentWithoutDC},
																 {"I_mean", MeasuringKind.AverageCurrent},
																 {"P:2", MeasuringKind.EffectivePower},
																 {"S:2", MeasuringKind.ApparentPower},
																 {"Q:2", MeasuringKind.ReactivePower},
																 {"cos_phi:2", MeasuringKind.PowerFactor},
																 {"p:A", MeasuringKind.AbsolutePressure},
																 {"p:R", MeasuringKind.RelativePressure},
																 {"dp", MeasuringKind.PressureDifference},
																 {"q:H", MeasuringKind.HydraulicFlow},
																 {"V:H", MeasuringKind.HydraulicVolume},
																 {"q:P", MeasuringKind.PneumaticMassFlow},
																 {"V:P", MeasuringKind.PneumaticMass},
																 {"P:3", MeasuringKind.linesEffectivePower},
																 {"S:3", MeasuringKind.linesApparentPower},
																 {"Q:3", MeasuringKind.linesReactivePower},
																 {"cos_phi:3", MeasuringKind.linesPowerFactor },
																 { "R", MeasuringKind.Resistance }
															};
			/// <summary>
			/// Exact inverse of MeasuringTypeMapping, so a kind round-trips through its code:
			/// linesPowerFactor gives "cos_phi:3", which maps back to linesPowerFactor. An entry
			/// added to only one of the two tables breaks that round trip.
			/// </summary>
			public static Dictionary<MeasuringKind, String> MeasuringStringMapping =
				new Dictionary<MeasuringKind, String>(){
																 {MeasuringKind.None, ""},
																 {MeasuringKind.CurrentVoltage, "U"},
																 {MeasuringKind.RMSVoltageWithDC, "U_rms2"},
																 {MeasuringKind.RMSVoltageWithoutDC, "U_rms"},
																 {MeasuringKind.AverageVoltage, "U_mean"},
																 {MeasuringKind.CurrentCurrent, "I"},
																 {MeasuringKind.RMSCurrentWithDC, "I_rms2"},
																 {MeasuringKind.RMSCurrentWithoutDC, "I_rms"},
																 {MeasuringKind.AverageCurrent, "I_mean"},
																 {MeasuringKind.EffectivePower, "P:2"},
																 {MeasuringKind.ApparentPower, "S:2"},
																 {MeasuringKind.ReactivePower, "Q:2"},
																 {MeasuringKind.PowerFactor, "cos_phi:2"},
																 {MeasuringKind.AbsolutePressure, "p:A"},
																 {MeasuringKind.RelativePressure, "p:R"},
																 {MeasuringKind.PressureDifference, "dp"},
																 {MeasuringKind.HydraulicFlow, "q:H"},
																 {MeasuringKind.HydraulicVolume, "V:H"},
																 {MeasuringKind.PneumaticMassFlow, "q:P"},
																 {MeasuringKind.PneumaticMass, "V:P"},
																 {MeasuringKind.linesEffectivePower, "P:3"},
																 {MeasuringKind.linesApparentPower, "S:3"},
																 {MeasuringKind.linesReactivePower, "Q:3"},
																 {MeasuringKind.linesPowerFactor, "cos_phi:3"},
																 { MeasuringKind.Resistance, "R"  } 
															};
			/// <summary>
			/// Descriptive text per kind. Several kinds share the same text, for example
			/// AbsolutePressure and RelativePressure both give "~PhysicalPressure", and
			/// HydraulicFlow and PneumaticMassFlow both give "~FluidicFlowRate". The text therefore
			/// cannot be turned back into a kind with a dictionary.
			/// </summary>
			public static Dictionary<MeasuringKind, String> MeasuringTypeString =
				new Dictionary<MeasuringKind, String>(){
																 {MeasuringKind.None, ""},
																 {MeasuringKind.CurrentVoltage, "~ElectricVoltage (~OptionInstantaneousValue)"},
																 {MeasuringKind.RMSVoltageWithDC, "~OptionRMS_voltage"},
																 {MeasuringKind.RMSVoltageWithoutDC, "~OptionRMS_voltage_without_DC"},
																 {MeasuringKind.AverageVoltage, "~ElectricVoltage (~MeanValue)"},
																 {MeasuringKind.CurrentCurrent, "~ElectricCurrent (~OptionInstantaneousValue)"},
																 {MeasuringKind.RMSCurrentWithDC, "~OptionRMS_current"},
																 {MeasuringKind.RMSCurrentWithoutDC, "~OptionRMS_current_without_DC"},
																 {MeasuringKind.AverageCurrent, "~ElectricCurrent (~MeanValue)"},
																 {MeasuringKind.EffectivePower, "~PhysicalEffectivePower"},
																 {MeasuringKind.ApparentPower, "~PhysicalApparentPower"},
																 {MeasuringKind.ReactivePower, "~PhysicalReactivePower"},
																 {MeasuringKind.PowerFactor, "~PhysicalPowerFactor cos φ"},
																 {MeasuringKind.AbsolutePressure, "~PhysicalPressure"},
																 {MeasuringKind.RelativePressure, "~PhysicalPressure"},
																 {MeasuringKind.PressureDifference, "~PhysicalDifferentialPressure"},
																 {MeasuringKind.HydraulicFlow, "~FluidicFlowRate"},
																 {MeasuringKind.HydraulicVolume, "~PhysicalCumulativeFlow"},
																 {MeasuringKind.PneumaticMassFlow, "~FluidicFlowRate"},
																 {MeasuringKind.PneumaticMass, "~PhysicalCumulativeFlow"},
																 {MeasuringKind.linesEffectivePower, "~PhysicalEffectivePower (~ElectricThreePhases)"},
																 {MeasuringKind.linesApparentPower, "~PhysicalApparentPower (~ElectricThreePhases)"},
																 {MeasuringKind.linesReactivePower, "~PhysicalReactivePower (~ElectricThreePhases)"},
																 {MeasuringKind.linesPowerFactor, "~PhysicalPowerFactor cos φ (~ElectricThreePhases)"},
																 { MeasuringKind.Resistance, "~ElectricResistance"  }
															};
			/// <summary>
			/// Unit string per kind. PowerFactor and linesPowerFactor have an empty unit because
			/// cos φ is a ratio, and the pneumatic kinds are given in mass units (g/s and g).
			/// </summary>
			public static Dictionary<MeasuringKind, String> MeasuringMoUnitMapping =
				new Dictionary<MeasuringKind, String>(){
																 {MeasuringKind.None, ""},
																 {MeasuringKind.CurrentVoltage, "V"},
																 {MeasuringKind.RMSVoltageWithDC, "V"},
																 {MeasuringKind.RMSVoltageWithoutDC, "V"},
																 {MeasuringKind.AverageVoltage, "V"},
																 {MeasuringKind.CurrentCurrent, "A"},
																 {MeasuringKind.RMSCurrentWithDC, "A"},
																 {MeasuringKind.RMSCurrentWithoutDC, "A"},
																 {MeasuringKind.AverageCurrent, "A"},
																 {MeasuringKind.EffectivePower, "W"},
																 {MeasuringKind.ApparentPower, "VA"},
																 {MeasuringKind.ReactivePower, "var"},
																 {MeasuringKind.PowerFactor, ""},
																 {MeasuringKind.AbsolutePressure, "bar"},
																 {MeasuringKind.RelativePressure, "bar"},
																 {MeasuringKind.PressureDifference, "bar"},
																 {MeasuringKind.HydraulicFlow, "l/min"},
																 {MeasuringKind.HydraulicVolume, "l"},
																 {MeasuringKind.PneumaticMassFlow, "g/s"},
																 {MeasuringKind.PneumaticMass, "g"},
																 {MeasuringKind.linesEffectivePower, "W"},
																 {MeasuringKind.linesApparentPower, "VA"},
																 {MeasuringKind.linesReactivePower, "var"},
																 {MeasuringKind.linesPowerFactor, ""},
																 { MeasuringKind.Resistance, "Ohm"  }
															};

			/// <summary>
			/// Matches MeasuringMoUnitMapping except for the two pneumatic kinds, which are shown
			/// in volume units (l/min and l) instead of g/s and g. Code that moves a value between
			/// the two tables must take that difference into account for those kinds.
			/// </summary>
			public static Dictionary<MeasuringKind, String> MeasuringDisplayUnitMapping =
				new Dictionary<MeasuringKind, String>(){
																 {MeasuringKind.None, ""},
																 {MeasuringKind.CurrentVoltage, "V"},
																 {MeasuringKind.RMSVoltageWithDC, "V"},
																 {MeasuringKind.RMSVoltageWithoutDC, "V"},
																 {MeasuringKind.AverageVoltage, "V"},
																 {MeasuringKind.CurrentCurrent, "A"},
																 {MeasuringKind.RMSCurrentWithDC, "A"},
																 {MeasuringKind.RMSCurrentWithoutDC, "A"},
																 {MeasuringKind.AverageCurrent, "A"},
																 {MeasuringKind.EffectivePower, "W"},
																 {MeasuringKind.ApparentPower, "VA"},
																 {MeasuringKind.ReactivePower, "var"},
																 {MeasuringKind.PowerFactor, ""},
																 {MeasuringKind.AbsolutePressure, "bar"},
																 {MeasuringKind.RelativePressure, "bar"},
																 {MeasuringKind.PressureDifference, "bar"},
																 {MeasuringKind.HydraulicFlow, "l/min"},
																 {MeasuringKind.HydraulicVolume, "l"},
																 {MeasuringKind.PneumaticMassFlow, "l/min"}, /* yes, l/min (litres per minute, standard litres per minute) */
																 {MeasuringKind.PneumaticMass, "l"},
																 {MeasuringKind.linesEffectivePower, "W"},
																 {MeasuringKind.linesApparentPower, "VA"},
																 {MeasuringKind.linesReactivePower, "var"},
																 {MeasuringKind.linesPowerFactor, ""},
																 { MeasuringKind.Resistance, "Ohm" }
															};
		}
		#endregion

		#endregion

		#region Enumerating connectors
		/// <summary>
		/// Enables foreach loops over all connectors
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Being an iterator, nothing here runs until the caller first advances. A null Layers
			// ends the enumeration without yielding anything.
			if (GraphProps.Layers != null)
			{
				// Connectors come out layer by layer, in the order of Layers and then the order
				// inside each layer's _f36d1_.
				foreach (ComponentGraphics.GraphicsLayer dl in GraphProps.Layers)
				{
					// A layer whose _f36d1_ is null contributes nothing, but the following layers
					// are still visited.
					if (dl._f36d1_ != null)
					{
						foreach (FTConnector c in dl._f36d1_)
						{
							// The counter is bumped just before each yield, so it counts only the
							// connectors actually handed out: a foreach that breaks after three
							// connectors adds 3. It is never reset here, so repeated enumerations
							// keep adding to it.
							++EnumeratedConnectorCount;

							yield return c;
						}
					}
				}
			}
		}
		#endregion

		#region Enumerating sub components
		/// <summary>
		/// All nested sub components, each one after its own sub components
		/// </summary>
		public IEnumerable<FTComponent> AllSubComponents
		{
			// Lazily evaluated like GetEnumerator; each call to the getter starts a fresh walk.
			get
			{
				// A component whose _f395a_ is null yields nothing at all.
				if (_f395a_ != null)
				{
					foreach (FTComponent sub in _f395a_)
					{
						// Recursion happens only for subs that have their own _f395a_, so a leaf
						// is yielded directly without creating a nested iterator. Each level of
						// nesting wraps another iterator, so handing out a deep item passes
						// through one iterator per level.
						if (sub._f395a_ != null)
						{
							// A sub's descendants come before the sub itself. For A with children
							// B and D, where B has child C, the order is C, B, D.
							foreach (FTComponent nested in sub.AllSubComponents)
							{
								yield return nested;
							}
						}
						// Yielding the sub after its subtree gives post-order, so every component
						// appears after all of its descendants and the direct children of this
						// component come last within their own branch.
						yield return sub;
					}
				}
			}
		}
		#endregion
	}
}
