/*
 * Provides static helpers in three groups: wrappers that bind native friction and cylinder-mass
 * routines on first use, per-quantity unit tables that parse, name and convert measurement units,
 * and a few text re-encoding and escaping routines. Each native wrapper looks up its entry point
 * by name through getMoFnHandle in simcore64.dll or simcore32.dll, chosen by process bitness. It
 * turns the pointer into a Cdecl delegate and caches it in a static field, switching the process
 * working directory to SharedResources.BinPath only for the lookup. Every unit family has the same
 * shape: a list of display names, a membership test, a trimming parser with a fallback unit, a
 * formatter, and two scaling functions. Value2Value chains those two functions so that a value
 * passes through the family's base unit. The string overloads of Value2Value parse the destination
 * name first, so an unknown name converts into the fallback unit instead of failing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using __FTUnitAngle = FTLib.FTUnitAngle;
using __FTUnitApparentPower = FTLib.FTUnitApparentPower;
using __FTUnitArea = FTLib.FTUnitArea;
using __FTUnitCapacitance = FTLib.FTUnitCapacitance;
using __FTUnitCompressibility = FTLib.FTUnitCompressibility;
using __FTUnitCurrent = FTLib.FTUnitCurrent;
using __FTUnitDensity = FTLib.FTUnitDensity;
using __FTUnitDragCoefficient = FTLib.FTUnitDragCoefficient;
using __FTUnitDynamic = FTLib.FTUnitDynamic;
using __FTUnitDynamicViscosity = FTLib.FTUnitDynamicViscosity;
using __FTUnitEfficiency = FTLib.FTUnitEfficiency;
using __FTUnitForce = FTLib.FTUnitForce;
using __FTUnitFrequency = FTLib.FTUnitFrequency;
using __FTUnitGravityAcceleration = FTLib.FTUnitGravityAcceleration;
using __FTUnitInductance = FTLib.FTUnitInductance;
using __FTUnitInertia = FTLib.FTUnitInertia;
using __FTUnitKinematicViscosity = FTLib.FTUnitKinematicViscosity;
using __FTUnitPower = FTLib.FTUnitPower;
using __FTUnitPressure = FTLib.FTUnitPressure;
using __FTUnitReactivePower = FTLib.FTUnitReactivePower;
using __FTUnitResistivity = FTLib.FTUnitResistivity;
using __FTUnitSpecificHeat = FTLib.FTUnitSpecificHeat;
using __FTUnitSpeed = FTLib.FTUnitSpeed;
using __FTUnitTemperature = FTLib.FTUnitTemperature;
using __FTUnitTorque = FTLib.FTUnitTorque;
using __FTUnitValveLeakageCoefficient = FTLib.FTUnitValveLeakageCoefficient;
using __FTUnitVoltage = FTLib.FTUnitVoltage;
namespace FTLib
{
	public static class FTConvert
	{
		/// <summary>
		/// Decodes the stored profile tokens (XMLInOut.Preview). The encoding is the program's own hidden one and
		/// is not in the first commit: nothing is decoded, so no profile key is ever known.
		/// </summary>
		public static string _f406d_(string encoded)
		{
			// The encoded argument is never read, so null and every other input give string.Empty.
			return string.Empty;
		}


		#region 全局变量

		/// <summary>
		/// Lower bound that LimitVelocity clamps to when its limit flag is set; any velocity at or
		/// below it comes back as exactly -0.999.
		/// </summary>
		public const double MinVelocity = -0.999;
		/// <summary>
		/// Cached delegate for the native Stribeck routine. It stays null until the first call that
		/// resolves the entry point, and is then kept for the life of the process, so later calls
		/// skip both the working-directory switch and the lookup. A failed lookup leaves it null,
		/// and the next call tries again.
		/// </summary>
		private static StribeckFrictionFn StribeckFriction = null;
		/// <summary>
		/// Cached delegate for the variant whose native signature takes a force first; it is bound
		/// and retried exactly like StribeckFriction.
		/// </summary>
		private static StribeckFrictionF_V StribeckFrictionFV = null;
		/// <summary>
		/// F_BMV_heurFn is a one-double-in, one-double-out signature. This field and six others
		/// below share it, each bound to a different native entry point by name, so all seven
		/// caches fill independently.
		/// </summary>
		private static F_BMV_heurFn F_B_heur = null;
		private static F_BMV_heurFn F_M_heur = null;
		private static F_BMV_heurFn F_V_heur = null;
		/// <summary>
		/// mass_cyl_hyd and mass_cyl_pneu share the mass_cylFn signature but bind to separate entry
		/// points, so one can be bound while the other is still null.
		/// </summary>
		private static mass_cylFn mass_cyl_hyd = null;
		/// <summary>
		/// Six-argument pneumatic friction delegate, filled by FrictionPneu on its first successful
		/// lookup.
		/// </summary>
		private static F_Friction_pneuFn F_Friction_pneu = null;
		/// <summary>
		/// The four pneumatic single-argument caches carry an Fn suffix because a field with the
		/// same name as the public wrapper method would clash with it; C# forbids a field and a
		/// method of one name in the same class.
		/// </summary>
		private static F_BMV_heurFn F_Friction_pneu_dp_refFn = null;
		private static F_BMV_heurFn F_Friction_pneu_F_statFn = null;
		private static F_BMV_heurFn F_Friction_pneu_v_refFn = null;
		private static F_BMV_heurFn F_Friction_pneu_F_refFn = null;
		/// <summary>
		/// Cache for the pneumatic cylinder mass routine; it is only ever assigned inside
		/// MassCylPneu.
		/// </summary>
		private static mass_cylFn mass_cyl_pneu = null;

		#endregion

		#region 读取计算内核方法

		/// <summary>
		/// 64-bit import of the native name lookup. The name is marshalled as a null-terminated
		/// ANSI string, and the result is a raw function pointer that callers treat as missing when
		/// it is IntPtr.Zero.
		/// </summary>
		[DllImport("simcore64.dll", EntryPoint = "getMoFnHandle", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr GetMoFnHandle_64([MarshalAs(UnmanagedType.LPStr)]string moFnName);

		/// <summary>
		/// Same export from the 32-bit library. P/Invoke resolves a DLL only when its import is
		/// first called, and only the import matching the process bitness is ever called, so the
		/// other library file need not be present.
		/// </summary>
		[DllImport("simcore32.dll", EntryPoint = "getMoFnHandle", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr GetMoFnHandle_32([MarshalAs(UnmanagedType.LPStr)]string moFnName);

		/// <summary>
		/// Single entry point for every wrapper below. A missing DLL or export surfaces here as
		/// DllNotFoundException or EntryPointNotFoundException, and each caller swallows it in its
		/// own catch block.
		/// </summary>
		private static IntPtr GetMoFnHandle(string moFnName)
		{
			IntPtr ptrFn;
			// Is64BitProcess reflects the running process rather than the operating system, so a
			// 32-bit process on 64-bit Windows takes the simcore32.dll path.
			if (Environment.Is64BitProcess) {
				ptrFn = GetMoFnHandle_64(moFnName);
			}
			else {
				ptrFn = GetMoFnHandle_32(moFnName);
			}

			return ptrFn;
		}

		#endregion

		#region 计算核
		//Friction
		//Hydraulic
		public static double StribeckFriction_hyd(double v, double F_B, double F_M, double F_V, double v_M)
		{
			// Fast path once the delegate is cached: no directory change and no native lookup.
			if (StribeckFriction != null) {
				return StribeckFriction(v, F_B, F_M, F_V, v_M);
			}
			// Reached while the delegate is still null, on the first call or on any later call
			// after every earlier bind attempt failed.
			if (StribeckFriction == null) {
				// The working directory is process-wide, so it is saved here and put back after
				// the lookup, whatever the outcome.
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					// The lookup, and the first load of the native DLL that it triggers, run with
					// SharedResources.BinPath as the current directory, which the Windows loader
					// includes in its search order.
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					// The routine is resolved by a fully qualified name through getMoFnHandle
					// instead of a direct DllImport, so the string must match what the native
					// lookup recognises exactly.
					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.StribeckFriction");
					// A zero handle leaves the field null, so binding is attempted again on the
					// next call instead of being remembered as failed.
					if (ptrFn != IntPtr.Zero) {
						// Wraps the pointer in a managed delegate. The delegate's Cdecl attribute
						// and its parameter list must match the native function exactly, because
						// arguments are passed by position.
						StribeckFriction = (StribeckFrictionFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(StribeckFrictionFn));
					}
				}
				catch {
				}

				// The restore sits after the try, so it runs whether or not the lookup threw; an
				// exception from this call itself is not caught.
				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			// Checked again because the bind above may have left the field null.
			if (StribeckFriction != null) {
				return StribeckFriction(v, F_B, F_M, F_V, v_M);
			}
			else {
				// An unbound routine yields 0.0, which callers cannot tell apart from a genuine
				// zero result.
				return 0.0d;
			}
		}

		/// <summary>
		/// Same bind-once pattern as StribeckFriction_hyd, but it uses its own cache, so either
		/// routine can be bound while the other is not. Arguments reach native code in the order F,
		/// v, F_B, F_M, v_M, which differs from StribeckFriction_hyd's v-first order.
		/// </summary>
		public static double StribeckFrictionV(double F, double v, double F_B, double F_M, double v_M)
		{
			if (StribeckFrictionFV != null) {
				return StribeckFrictionFV(F, v, F_B, F_M, v_M);
			}
			if (StribeckFrictionFV == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.StribeckFrictionF_V");
					if (ptrFn != IntPtr.Zero) {
						StribeckFrictionFV = (StribeckFrictionF_V)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(StribeckFrictionF_V));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (StribeckFrictionFV != null) {
				return StribeckFrictionFV(F, v, F_B, F_M, v_M);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Single-argument wrapper. As with every wrapper in this region, it binds on the first
		/// call, caches the delegate, and returns 0.0 for as long as binding keeps failing.
		/// </summary>
		public static double F_B_heur_hyd(double d)
		{
			if (F_B_heur != null) {
				return F_B_heur(d);
			}
			if (F_B_heur == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_B_heur");
					if (ptrFn != IntPtr.Zero) {
						F_B_heur = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (F_B_heur != null) {
				return F_B_heur(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Same pattern for the F_M entry point. Its cache is separate from F_B_heur's even though
		/// both use F_BMV_heurFn, so each performs its own directory switch on first use.
		/// </summary>
		public static double F_M_heur_hyd(double d)
		{
			if (F_M_heur != null) {
				return F_M_heur(d);
			}
			if (F_M_heur == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_M_heur");
					if (ptrFn != IntPtr.Zero) {
						F_M_heur = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}
			if (F_M_heur != null) {
				return F_M_heur(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Same pattern for the F_V entry point, with its own cache and its own first-call
		/// directory switch.
		/// </summary>
		public static double F_V_heur_hyd(double d)
		{
			if (F_V_heur != null) {
				return F_V_heur(d);
			}
			if (F_V_heur == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_V_heur");
					if (ptrFn != IntPtr.Zero) {
						F_V_heur = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (F_V_heur != null) {
				return F_V_heur(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Passes CylinderKind as an int and Attached and Foot as bools. Under default delegate
		/// marshalling each bool crosses as a four-byte Win32 BOOL, so the native side must read
		/// that width. An unbound routine yields a mass of 0.0.
		/// </summary>
		public static double MassCylHyd(double d_piston, double d_rod, int CylinderKind, bool Attached, bool Foot, double len)
		{
			if (mass_cyl_hyd != null) {
				return mass_cyl_hyd(d_piston, d_rod, CylinderKind, Attached, Foot, len);
			}
			if (mass_cyl_hyd == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.mass_cyl_hyd");
					if (ptrFn != IntPtr.Zero) {
						mass_cyl_hyd = (mass_cylFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(mass_cylFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (mass_cyl_hyd != null) {
				return mass_cyl_hyd(d_piston, d_rod, CylinderKind, Attached, Foot, len);
			}
			else {
				return 0.0d;
			}
		}

		//Pneumatic
		public static double FrictionPneu(double v, double v_ref, double v_crit, double dp_ref, double F_ref, double F_stat)
		{
			// Six-argument pneumatic friction call. The arguments v, v_ref, v_crit, dp_ref, F_ref,
			// F_stat are passed through unchanged and in that order.
			if (F_Friction_pneu != null) {
				return F_Friction_pneu(v, v_ref, v_crit, dp_ref, F_ref, F_stat);
			}
			if (F_Friction_pneu == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_Friction_pneu");
					if (ptrFn != IntPtr.Zero) {
						F_Friction_pneu = (F_Friction_pneuFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_Friction_pneuFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}
			if (F_Friction_pneu != null) {
				return F_Friction_pneu(v, v_ref, v_crit, dp_ref, F_ref, F_stat);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Single-argument pneumatic helper bound from its own entry point. It shares the
		/// F_BMV_heurFn type with the hydraulic helpers but has a separate cache field.
		/// </summary>
		public static double F_Friction_pneu_dp_ref(double d)
		{
			if (F_Friction_pneu_dp_refFn != null) {
				return F_Friction_pneu_dp_refFn(d);
			}
			if (F_Friction_pneu_dp_refFn == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_Friction_pneu_dp_ref");
					if (ptrFn != IntPtr.Zero) {
						F_Friction_pneu_dp_refFn = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (F_Friction_pneu_dp_refFn != null) {
				return F_Friction_pneu_dp_refFn(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Same bind-once pattern; the static-force helper caches into F_Friction_pneu_F_statFn.
		/// </summary>
		public static double F_Friction_pneu_F_stat(double d)
		{
			if (F_Friction_pneu_F_statFn != null) {
				return F_Friction_pneu_F_statFn(d);
			}
			if (F_Friction_pneu_F_statFn == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_Friction_pneu_F_stat");
					if (ptrFn != IntPtr.Zero) {
						F_Friction_pneu_F_statFn = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (F_Friction_pneu_F_statFn != null) {
				return F_Friction_pneu_F_statFn(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Same bind-once pattern for the reference-velocity helper, cached in
		/// F_Friction_pneu_v_refFn.
		/// </summary>
		public static double F_Friction_pneu_v_ref(double d)
		{
			if (F_Friction_pneu_v_refFn != null) {
				return F_Friction_pneu_v_refFn(d);
			}
			if (F_Friction_pneu_v_refFn == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_Friction_pneu_v_ref");
					if (ptrFn != IntPtr.Zero) {
						F_Friction_pneu_v_refFn = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (F_Friction_pneu_v_refFn != null) {
				return F_Friction_pneu_v_refFn(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Same bind-once pattern for the reference-force helper, cached in
		/// F_Friction_pneu_F_refFn.
		/// </summary>
		public static double F_Friction_pneu_F_ref(double d)
		{
			if (F_Friction_pneu_F_refFn != null) {
				return F_Friction_pneu_F_refFn(d);
			}
			if (F_Friction_pneu_F_refFn == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.F_Friction_pneu_F_ref");
					if (ptrFn != IntPtr.Zero) {
						F_Friction_pneu_F_refFn = (F_BMV_heurFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(F_BMV_heurFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (F_Friction_pneu_F_refFn != null) {
				return F_Friction_pneu_F_refFn(d);
			}
			else {
				return 0.0d;
			}
		}

		/// <summary>
		/// Same signature and argument order as MassCylHyd, but it binds a different entry point
		/// into a separate cache, so the hydraulic and pneumatic masses come from different native
		/// routines.
		/// </summary>
		public static double MassCylPneu(double d_piston, double d_rod, int CylinderKind, bool Attached, bool Foot, double len)
		{
			if (mass_cyl_pneu != null) {
				return mass_cyl_pneu(d_piston, d_rod, CylinderKind, Attached, Foot, len);
			}
			if (mass_cyl_pneu == null) {
				string tmpPath = System.IO.Directory.GetCurrentDirectory();
				try {
					System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);

					IntPtr ptrFn = GetMoFnHandle("ASLIB.Functions.mass_cyl_pneu");
					if (ptrFn != IntPtr.Zero) {
						mass_cyl_pneu = (mass_cylFn)Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(mass_cylFn));
					}
				}
				catch {
				}

				System.IO.Directory.SetCurrentDirectory(tmpPath);
			}

			if (mass_cyl_pneu != null) {
				return mass_cyl_pneu(d_piston, d_rod, CylinderKind, Attached, Foot, len);
			}
			else {
				return 0.0d;
			}
		}
		#endregion

		#region 计算核类型定义
		//Friction
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate double StribeckFrictionFn(double v, double F_B, double F_M, double F_V, double v_M);

		/// <summary>
		/// Five doubles in the order F, v, F_B, F_M, v_M; used only for the StribeckFrictionFV
		/// cache.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate double StribeckFrictionF_V(double F, double v, double F_B, double F_M, double v_M);

		/// <summary>
		/// One double in and one double out, shared by all seven single-argument wrappers,
		/// hydraulic and pneumatic.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate double F_BMV_heurFn(double d);

		/// <summary>
		/// Six doubles for the pneumatic friction entry point; the order must match FrictionPneu's
		/// argument list.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate double F_Friction_pneuFn(double v, double v_ref, double v_crit, double dp_ref, double F_ref, double F_stat);

		//cylinder use

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate double mass_cylFn(double d_piston, double d_rod, int CylinderKind, bool Attached, bool Foot, double len);
		#endregion

		#region 方法

		/// <summary>
		/// With limit set, values below MinVelocity are raised to it: -2 becomes -0.999 and 0.5
		/// stays 0.5. A NaN fails the comparison and also comes back as -0.999. Without limit the
		/// value is only shifted down by one: 0.5 becomes -0.5, and no clamp applies.
		/// </summary>
		public static double LimitVelocity(double v, bool limit)
		{
			if (limit) {
				v = v > MinVelocity ? v : MinVelocity;
			}
			else {
				v--;
			}
			return v;
		}

		/// <summary>
		/// The language code must match exactly and case-sensitively, so "pl", "zh-CN" or null keep
		/// Default. PL and RU select code pages 1250 and 1251; the Chinese and Korean codes look
		/// their encodings up by name. Each test is independent, but the codes are distinct, so at
		/// most one applies. An encoding the runtime cannot supply makes GetEncoding throw, and
		/// this method does not catch it.
		/// </summary>
		public static System.Text.Encoding GetEncodingFromLang(string lang, System.Text.Encoding Default)
		{
			System.Text.Encoding encoding =  Default;
			if (lang == "PL"){
				encoding = System.Text.Encoding.GetEncoding(1250);
			}

			if (lang == "ZHCN") {
				encoding = System.Text.Encoding.GetEncoding("GB2312");
			}
			if (lang == "ZHTW") {
				encoding = System.Text.Encoding.GetEncoding("Big5");
			}
			if (lang == "RU") {
				encoding = System.Text.Encoding.GetEncoding(1251);
			}
			if (lang == "KO") {
				encoding = System.Text.Encoding.GetEncoding("euc-kr");
			}
			return encoding;
		}

		/// <summary>
		/// Snaps a point size to what a whole number of pixels at 96 per inch can show.
		/// </summary>
		public static float GetDeviceFontSize(int size)
		{
			// Points become pixels (size / 72 * 96), the pixel count is rounded, then converted
			// back to points and rounded to two decimals. Size 10 gives 13.33 px, then 13, then
			// 9.75; size 11 gives 14.67 px, then 15, then 11.25; size 12 maps exactly to 16 px and
			// back to 12.
			float fSize = (float)(Math.Round((Math.Round(((double)size) / 72.0 * 96) * 72 / 96),2));
			return fSize;
		}

		/// <summary>
		/// Math.Round uses round-half-to-even by default, so 10.5 becomes 10 and 11.5 becomes 12;
		/// 10.4 becomes 10.
		/// </summary>
		public static int GetUserFontSize(float size)
		{
			int iSize = (int)(Math.Round((double)(size)));
			return iSize;
		}

		/// <summary>
		/// When rot is zero or IsEqual treats it as equal to zero, the point is returned
		/// unchanged. Otherwise it is rotated by -rot about center. Any exception leaves x and y at
		/// whatever was last assigned.
		/// </summary>
		public static void RotatePointTest(double px, double py, double rot, PointD center, out double x, out double y)
		{
			// Outputs start as the input point, so the zero-rotation path and the exception path
			// both leave defined values.
			x = px; y = py;
			try {

				if (! FTCompare.IsEqual( rot,  0)) {
					double cx = center.X;
					double cy = center.Y;
					// Shifts the point into a frame centred on center; the rotation is done there
					// and the centre is added back afterwards.
					x = x - cx;
					y = y - cy;

					double rx = FTObject.RotateCoordinate(1, -rot, x, y) + cx;
					double ry = FTObject.RotateCoordinate(0, -rot, x, y) + cy;

					// Both RotateCoordinate calls must read the same shifted x and y, so the
					// results go to rx and ry first. Writing x before computing ry would feed the
					// rotated x into the second call.
					x = rx;
					y = ry;
				}
			} catch {
			}
		}

		/// <summary>
		/// 获取长度单位字符数列
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitLengthList()
		{
			// Short three-unit pick list. ContainsInUnitLength checks against the six-unit list
			// below instead, and neither list includes the "M" token that GetFTUnitLength accepts.
			return new string[] { "mm", "cm", "in" };
		}

		/// <summary>
		/// Six recognised length names. Unit_Modul is absent, so ContainsInUnitLength("M") returns
		/// false.
		/// </summary>
		public static string[] GetUnitLengthListAll()
		{
			return new string[] { "mm", "cm", "dm", "m", "in", "ft" };
		}

		/// <summary>
		/// Exact, case-sensitive match, so "MM" or " mm" return false even though GetFTUnitLength
		/// accepts both. A null unit returns false.
		/// </summary>
		public static bool ContainsInUnitLength(string unit)
		{
			List<string> list = new List<string>(GetUnitLengthListAll());
			return list.Contains(unit);
		}

		/// <summary>
		/// Exact, case-sensitive comparison: "point", null and any other string all map to
		/// LineStyle.Line.
		/// </summary>
		public static LineStyle CArStypeToLineStyle(string CArStype)
		{
			LineStyle result = LineStyle.Line;
			if (CArStype == "Point") {
				result = LineStyle.Point;
			} else if (CArStype == "Cross") {
				result = LineStyle.Cross;
			} else {
				result = LineStyle.Line;
			}
			return result;
		}

		/// <summary>
		/// 获取FTUnitLength，如果没有单位，默认输出mm
		/// </summary>
		/// <param name="unit_str"></param>
		/// <returns></returns>
		public static FTUnitLength GetFTUnitLength(string unit_str)
		{
			// Null skips straight to the millimetre fallback.
			if (unit_str != null) {
				unit_str = unit_str.Trim();
				// Checked before lowercasing because "M" (Unit_Modul) and "m" (metres) differ only
				// by case. After the trim, " M " also reaches Unit_Modul, but "m" never does.
				if (unit_str == "M")
				{
					return FTUnitLength.Unit_Modul;
				}
				// From here on matching ignores case, so "MM", "Cm" and "IN" all resolve.
				unit_str = unit_str.ToLowerInvariant();
				if (unit_str == "mm") {
					return FTUnitLength.Unit_mm;
				}
				if (unit_str == "cm") {
					return FTUnitLength.Unit_cm;
				}
				if (unit_str == "dm") {
					return FTUnitLength.Unit_dm;
				}
				if (unit_str == "m") {
					return FTUnitLength.Unit_m;
				}
				if (unit_str == "in") {
					return FTUnitLength.Unit_in;
				}
				if (unit_str == "ft") {
					return FTUnitLength.Unit_ft;
				}
			}
			// Any unrecognised name, such as "km", also lands here as millimetres.
			return FTUnitLength.Unit_mm;
		}

		/// <summary>
		/// Formats the seven members GetFTUnitLength can return; each string parses back to the
		/// same member. Any other enum value falls back to "mm".
		/// </summary>
		public static string GetUnitLengthStr(FTUnitLength unit)
		{
			if (unit == FTUnitLength.Unit_mm) {
				return "mm";
			}
			if (unit == FTUnitLength.Unit_cm) {
				return "cm";
			}
			if (unit == FTUnitLength.Unit_dm) {
				return "dm";
			}
			if (unit == FTUnitLength.Unit_m) {
				return "m";
			}
			if (unit == FTUnitLength.Unit_in) {
				return "in";
			}
			if (unit == FTUnitLength.Unit_ft) {
				return "ft";
			}
			else if (unit == FTUnitLength.Unit_Modul)
			{
				// Unit_Modul formats as capital "M", the only spelling GetFTUnitLength maps back
				// to it.
				return "M";
			}
			return "mm";
		}

		//基准长度 mm
		public static double LengthValue2mm(double value, FTUnitLength unit)
		{
			// Scales a length in the given unit to millimetres: 2 in becomes 50.8 and 1 ft becomes
			// 304.8. Unit_Modul and any unlisted unit pass through unchanged.
			if (unit == FTUnitLength.Unit_mm) {
				return value;
			}
			if (unit == FTUnitLength.Unit_cm) {
				return value * 10.0d;
			}
			if (unit == FTUnitLength.Unit_dm) {
				return value * 100.0d;
			}
			if (unit == FTUnitLength.Unit_m) {
				return value * 1000.0d;
			}
			if (unit == FTUnitLength.Unit_in) {
				return value * 25.4d;
			}
			if (unit == FTUnitLength.Unit_ft) {
				return value * 25.4d * 12.0d;
			}

			return value;
		}

		public static double mm2Length(double value, FTUnitLength unit)
		{
			// Inverse scaling, from millimetres to the given unit: 50.8 mm to in gives 2, and
			// 304.8 mm to ft gives 1. Unit_Modul again returns the value as is.
			if (unit == FTUnitLength.Unit_mm) {
				return value;
			}
			if (unit == FTUnitLength.Unit_cm) {
				return value / 10.0d;
			}
			if (unit == FTUnitLength.Unit_dm) {
				return value / 100.0d;
			}
			if (unit == FTUnitLength.Unit_m) {
				return value / 1000.0d;
			}
			if (unit == FTUnitLength.Unit_in) {
				return value / 25.4d;
			}
			if (unit == FTUnitLength.Unit_ft) {
				return value / 25.4d / 12.0d;
			}

			return value;
		}

		//基准长度 in
		public static double LengthValue2inch(double value, FTUnitLength unit)
		{
			// Separate inch-based path that Value2Value does not use. It scales a length in the
			// given unit to inches: 1 m becomes about 39.37, 1 ft becomes 12 and 2.54 cm becomes
			// 1. Unit_Modul passes through.
			if (unit == FTUnitLength.Unit_in) {
				return value;
			}
			if (unit == FTUnitLength.Unit_ft) {
				return value * 12.0d;
			}
			if (unit == FTUnitLength.Unit_m) {
				return value / 0.0254d;
			}
			if (unit == FTUnitLength.Unit_dm) {
				return value / 0.254d;
			}
			if (unit == FTUnitLength.Unit_cm) {
				return value / 2.54d;
			}
			if (unit == FTUnitLength.Unit_mm) {
				return value / 25.4d;
			}

			return value;
		}

		public static double inch2Length(double value, FTUnitLength unit)
		{
			// Inches to the given unit: 2 in becomes 50.8 mm, and 24 in becomes 2 ft.
			if (unit == FTUnitLength.Unit_mm) {
				return value * 25.4d;
			}
			if (unit == FTUnitLength.Unit_cm) {
				return value * 2.54d;
			}
			if (unit == FTUnitLength.Unit_dm) {
				return value * 0.254d;
			}
			if (unit == FTUnitLength.Unit_m) {
				return value * 0.0254d;
			}
			if (unit == FTUnitLength.Unit_in) {
				return value;
			}
			if (unit == FTUnitLength.Unit_ft) {
				return value / 12.0d;
			}

			return value;
		}

		/// <summary>
		/// Converts a length to drawing pixels at a fixed 4 px per millimetre: 2 cm gives 80 and 1
		/// in gives 101.6. PictPara is read only for Unit_Modul. Unlisted units return the value
		/// unconverted.
		/// </summary>
		public static double Value2PX(double value, FTUnitLength unit, double PictPara)
		{
			if (unit == FTUnitLength.Unit_mm) {
				return value * 4.0d;
			}
			else if (unit == FTUnitLength.Unit_cm) {
				return value * 40.0d;
			}
			else if (unit == FTUnitLength.Unit_dm) {
				return value * 400.0d;
			}
			else if (unit == FTUnitLength.Unit_m) {
				return value * 4000.0d;
			}
			else if (unit == FTUnitLength.Unit_in) {
				return value * 4.0d * 25.4d;
			}
			else if (unit == FTUnitLength.Unit_ft) {
				return value * 4.0d * 25.4d * 12.0d;
			}
			else if (unit == FTUnitLength.Unit_Modul) {
				// A Modul length is scaled by PictPara * 1.5 * 4, so with PictPara 2 a value of 3
				// becomes 36 px.
				return value * PictPara * 1.5d * 4.0d;
			}

			return value;
		}

		public static double Value2PX(double value, FTUnitLength unit)
		{
			// Fixes PictPara at 1, so a Modul length of 1 becomes 6 px.
			return Value2PX(value,unit,1.0d);
		}

		public static double Value2Value(double val, FTUnitLength org_unit, FTUnitLength dest_unit)
		{
			// The same-unit shortcut returns the value untouched, avoiding the rounding a
			// multiply-then-divide round trip such as in→mm→in could introduce.
			if (org_unit == dest_unit) {
				return val;
			}

			// Millimetres are the pivot: 3 cm to in is 3 * 10 = 30 mm, then 30 / 25.4 ≈ 1.181 in.
			return mm2Length(LengthValue2mm(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitLength org_unit, string dest_unit_str)
		{
			// The destination name is parsed by GetFTUnitLength, so an unknown name converts into
			// millimetres.
			return Value2Value(val, org_unit, GetFTUnitLength(dest_unit_str));
		}

		/// <summary>
		/// 获取时间单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitTimeList()
		{
			// Four time names. ContainsInUnitTime normalises a superscript two before matching,
			// which changes none of them.
			return new string[] { "s", "ms", "min","h" };
		}

		public static bool ContainsInUnitTime(string unit)
		{
			List<string> list = new List<string>(GetUnitTimeList());
			// A null unit throws from Replace before the lookup. Matching is case-sensitive, so
			// "MS" is rejected.
			return list.Contains(unit.Replace('²', '2'));
		}

		public static FTUnitTime GetFTUnitTime(string unit_str)
		{
			// Trimmed and lowercased, so "MS" or " Min " resolve; null and unknown names give
			// seconds.
			if (unit_str != null) {
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "s") {
					return FTUnitTime.Unit_s;
				}
				if (unit_str == "ms") {
					return FTUnitTime.Unit_ms;
				}
				if (unit_str == "min") {
					return FTUnitTime.Unit_min;
				}
				if (unit_str == "h") {
					return FTUnitTime.Unit_h;
				}
			}
			return FTUnitTime.Unit_s;
		}

		/// <summary>
		/// Inverse of GetFTUnitTime for its four members; anything else formats as "s".
		/// </summary>
		public static string GetUnitTimeStr(FTUnitTime unit)
		{
			if (unit == FTUnitTime.Unit_s) {
				return "s";
			}
			if (unit == FTUnitTime.Unit_ms) {
				return "ms";
			}
			if (unit == FTUnitTime.Unit_min) {
				return "min";
			}
			if (unit == FTUnitTime.Unit_h) {
				return "h";
			}
			return "s";
		}

		//基准长度 s
		public static double TimeValue2s(double value, FTUnitTime unit)
		{
			// Takes a value in seconds and expresses it in the given unit: 2 s becomes 2000 ms,
			// 120 s becomes 2 min and 7200 s becomes 2 h. Value2Value calls it second.
			if (unit == FTUnitTime.Unit_s) {
				return value;
			}
			if (unit == FTUnitTime.Unit_ms) {
				return value * 1000.0d;
			}
			if (unit == FTUnitTime.Unit_min) {
				return value / 60.0d;
			}
			if (unit == FTUnitTime.Unit_h) {
				return value / 3600.0d;
			}

			return value;
		}

		public static double TimeValue2min(double value, FTUnitTime unit)
		{
			// The opposite direction to TimeValue2s: it turns a value in the given unit into
			// seconds, for example 2000 ms to 2, 2 min to 120 and 1 h to 3600. Value2Value calls
			// it first.
			if (unit == FTUnitTime.Unit_s) {
				return value;
			}
			if (unit == FTUnitTime.Unit_ms) {
				return value / 1000.0d;
				
			}
			if (unit == FTUnitTime.Unit_min) {
				return value * 60.0d;
			}
			if (unit == FTUnitTime.Unit_h) {
				return value * 3600.0d;
			}

			return value;
		}

		public static double Value2Value(double val, FTUnitTime org_unit, FTUnitTime dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Seconds are the pivot: 90 min to h gives 90 * 60 = 5400 s, then 5400 / 3600 = 1.5 h.
			return TimeValue2s(TimeValue2min(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitTime org_unit, string dest_unit_str)
		{
			// An unknown destination name parses as seconds, so the result is the value in
			// seconds.
			return Value2Value(val, org_unit, GetFTUnitTime(dest_unit_str));
		}

		/// <summary>
		/// 获取面积单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitAreaList()
		{
			// Three area names, all spelled with a plain 2 rather than a superscript.
			return new string[] { "mm2", "cm2", "in2" };
		}

		public static bool ContainsInUnitArea(string unit)
		{
			List<string> list = new List<string>(GetUnitAreaList());
			// A superscript two is normalised first, so "mm²" matches "mm2". Matching stays
			// case-sensitive, so "MM2" fails, and a null unit throws from Replace.
			return list.Contains( unit.Replace('²','2'));
		}

		public static __FTUnitArea GetFTUnitArea(string unit_str)
		{
			// Both the superscript and the plain spelling are accepted after lowercasing; null and
			// unknown names fall back to mm².
			if (unit_str != null) {
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "mm²" || unit_str == "mm2") {
					return __FTUnitArea.Unit_mm2;
				}
				if (unit_str == "cm²" || unit_str == "cm2") {
					return __FTUnitArea.Unit_cm2;
				}
				if (unit_str == "in²" || unit_str == "in2") {
					return __FTUnitArea.Unit_in2;
				}
			}
			return __FTUnitArea.Unit_mm2;
		}

		/// <summary>
		/// Always formats with a plain 2, which ContainsInUnitArea and GetFTUnitArea both accept.
		/// </summary>
		public static string GetUnitAreaStr(__FTUnitArea unit)
		{
			if (unit == __FTUnitArea.Unit_mm2) {
				return "mm2";
			}
			if (unit == __FTUnitArea.Unit_cm2) {
				return "cm2";
			}
			if (unit == __FTUnitArea.Unit_in2) {
				return "in2";
			}
			return "mm2";
		}

		//基准长度 mm2
		public static double AreaValue2mm2(double value, __FTUnitArea unit)
		{
			// Area in the given unit to mm², using squared length factors: 3 cm² becomes 300 mm²,
			// and 1 in² becomes 645.16 mm².
			if (unit == __FTUnitArea.Unit_mm2) {
				return value;
			}
			if (unit == __FTUnitArea.Unit_cm2) {
				return value * 10.0d * 10.0d;
			}
			if (unit == __FTUnitArea.Unit_in2) {
				return value * 25.4d * 25.4d;
			}

			return value;
		}

		public static double mm22Area(double value, __FTUnitArea unit)
		{
			// Inverse of AreaValue2mm2: 645.16 mm² becomes 1 in², and 300 mm² becomes 3 cm².
			if (unit == __FTUnitArea.Unit_mm2) {
				return value;
			}
			if (unit == __FTUnitArea.Unit_cm2) {
				return value / 10.0d / 10.0d;
			}
			if (unit == __FTUnitArea.Unit_in2) {
				return value / 25.4d / 25.4d;
			}

			return value;
		}

		public static double Value2Value(double val, __FTUnitArea org_unit, __FTUnitArea dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}


			// mm² is the pivot: 2 in² becomes 1290.32 mm², then 12.9032 cm².
			return mm22Area(AreaValue2mm2(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitArea org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitArea(dest_unit_str));
		}

		/// <summary>
		/// 获取体积单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitVolumeList()
		{
			// Seven volume names, two of them containing a space. Membership is exact and
			// case-sensitive, so "us gal" fails ContainsInUnitVolume even though GetFTUnitVolume
			// accepts it.
			return new string[] { "l", "cm3", "dm3", "US gal", "UK gal" ,"in3","ft3"};
		}

		public static bool ContainsInUnitVolume(string unit)
		{
			List<string> list = new List<string>(GetUnitVolumeList());
			return list.Contains(unit);
		}

		public static FTUnitVolume GetFTUnitVolume(string unit_str)
		{
			if (unit_str != null) {
				// After lowercasing, the gallon names are compared with their single inner space
				// intact, so "US  gal" with two spaces is not recognised. cm and dm also accept a
				// superscript three. Null and unknown names give litres.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "l") {
					return FTUnitVolume.Unit_l;
				}
				if (unit_str == "cm3" || unit_str =="cm³") {
					return FTUnitVolume.Unit_cm3;
				}
				if (unit_str == "dm3" || unit_str == "dm³") {
					return FTUnitVolume.Unit_dm3;
				}
				if (unit_str == "us gal") {
					return FTUnitVolume.Unit_US_gal;
				}
				if (unit_str == "uk gal") {
					return FTUnitVolume.Unit_UK_gal;
				}
				if (unit_str == "in3") {
					return FTUnitVolume.Unit_in3;
				}
				if (unit_str == "ft3") {
					return FTUnitVolume.Unit_ft3;
				}
			}
			return FTUnitVolume.Unit_l;
		}

		public static string GetUnitVolumeStr(FTUnitVolume unit)
		{
			if (unit == FTUnitVolume.Unit_l) {
				return "l";
			}
			if (unit == FTUnitVolume.Unit_cm3) {
				return "cm3";
			}
			if (unit == FTUnitVolume.Unit_dm3) {
				return "dm3";
			}
			if (unit == FTUnitVolume.Unit_US_gal) {
				return "US gal";
			}
			if (unit == FTUnitVolume.Unit_UK_gal) {
				return "UK gal";
			}
			if (unit == FTUnitVolume.Unit_in3) {
				return "in3";
			}
			if (unit == FTUnitVolume.Unit_ft3) {
				return "ft3";
			}

			return "l";
		}

		//基准长度 l
		public static double VolumeValue2l(double value, FTUnitVolume unit)
		{
			// Takes a value in litres and expresses it in the given unit: 2 l becomes 2000 cm³,
			// about 0.528 US gal or about 122.05 in³. dm³ equals litres. Value2Value calls this
			// second.
			if (unit == FTUnitVolume.Unit_l) {
				return value;
			}
			if (unit == FTUnitVolume.Unit_cm3) {
				return value * 1000.0d;
			}
			if (unit == FTUnitVolume.Unit_dm3) {
				return value * 1.0d;
			}
			if (unit == FTUnitVolume.Unit_US_gal) {
				return value * 0.2641720523581484d;
			}
			if (unit == FTUnitVolume.Unit_UK_gal) {
				return value * 0.219969d;
			}
			if (unit == FTUnitVolume.Unit_in3) {
				return value * 61.02374409473229d;
			}
			if (unit == FTUnitVolume.Unit_ft3) {
				return value * 0.03531466672148859d;
			}
			return value;
		}

		public static double l2Volume(double value, FTUnitVolume unit)
		{
			// The reverse direction, from the given unit to litres: 500 cm³ becomes 0.5 l, and 1
			// US gal becomes 1 / 0.2641720523581484 ≈ 3.785 l. Value2Value calls this first.
			if (unit == FTUnitVolume.Unit_l) {
				return value;
			}
			if (unit == FTUnitVolume.Unit_cm3) {
				return value / 1000.0d;
			}
			if (unit == FTUnitVolume.Unit_dm3) {
				return value * 1.0d;
			}
			if (unit == FTUnitVolume.Unit_US_gal) {
				return value / 0.2641720523581484d;
			}
			if (unit == FTUnitVolume.Unit_UK_gal) {
				return value / 0.219969d;
			}
			if (unit == FTUnitVolume.Unit_in3) {
				return value / 61.02374409473229d;
			}
			if (unit == FTUnitVolume.Unit_ft3) {
				return value / 0.03531466672148859d;
			}
			return value;
		}

		public static double Value2Value(double val, FTUnitVolume org_unit, FTUnitVolume dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Litres are the pivot: 1 ft³ becomes 1 / 0.03531466672148859 ≈ 28.317 l, then about
			// 28317 cm³.
			return VolumeValue2l(l2Volume(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitVolume org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitVolume(dest_unit_str));
		}


		/// <summary>
		/// 获取角度单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitAngleList()
		{
			// Two angle names. The degree sign is not in the list, although GetFTUnitAngle accepts
			// it.
			return new string[] { "deg", "rad" };
		}

		public static bool ContainsInUnitAngle(string unit)
		{
			List<string> list = new List<string>(GetUnitAngleList());
			// Exact match, so "°" and "DEG" are rejected here; a null unit returns false.
			return list.Contains(unit);
		}

		public static __FTUnitAngle GetFTUnitAngle(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing leaves "°" unchanged, so either the degree sign or "deg" gives
				// degrees. Null and unknown names also give degrees.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "°" || unit_str =="deg") {
					return __FTUnitAngle.Unit_deg;
				}
				if (unit_str == "rad") {
					return __FTUnitAngle.Unit_rad;
				}
			}
			return __FTUnitAngle.Unit_deg;
		}

		public static string GetUnitAngleStr(__FTUnitAngle unit)
		{
			if (unit == __FTUnitAngle.Unit_deg) {
				return "deg";
			}
			if (unit == __FTUnitAngle.Unit_rad) {
				return "rad";
			}
			return "deg";
		}

		//基准长度 deg
		public static double AngleValue2deg(double value, __FTUnitAngle unit)
		{
			// Turns the given unit into degrees: π rad becomes 180.
			if (unit == __FTUnitAngle.Unit_deg) {
				return value;
			}
			if (unit == __FTUnitAngle.Unit_rad) {
				return value * 180.0d / Math.PI;
			}

			return value;
		}

		public static double deg2Angle(double value, __FTUnitAngle unit)
		{
			// Degrees into the given unit: 180 becomes π rad.
			if (unit == __FTUnitAngle.Unit_deg) {
				return value;
			}

			if (unit == __FTUnitAngle.Unit_rad) {
				return value * Math.PI / 180.0d;
			}

			return value;
		}

		public static double Value2Value(double val, __FTUnitAngle org_unit, __FTUnitAngle dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}


			// Degrees are the pivot: 90 deg to rad stays 90 in degrees, then 90 * π / 180 ≈
			// 1.5708.
			return deg2Angle(AngleValue2deg(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitAngle org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitAngle(dest_unit_str));
		}

		/// <summary>
		/// 获取速度单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitSpeedList()
		{
			// Five speed names. Membership is exact and case-sensitive, so "M/S" fails.
			return new string[] { "m/s", "km/h", "in/s", "ft/s","mph" };
		}

		public static bool ContainsInUnitSpeed(string unit)
		{
			List<string> list = new List<string>(GetUnitSpeedList());
			return list.Contains(unit);
		}

		public static __FTUnitSpeed GetFTUnitSpeed(string unit_str)
		{
			if (unit_str != null)
			{
				// Lowercased and trimmed before matching; null and unknown names fall back to m/s.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "m/s")
				{
					return __FTUnitSpeed.Unit_m_s;
				}
				if (unit_str == "km/h")
				{
					return __FTUnitSpeed.Unit_km_h;
				}
				if (unit_str == "in/s")
				{
					return __FTUnitSpeed.Unit_in_s;
				}
				if (unit_str == "ft/s")
				{
					return __FTUnitSpeed.Unit_ft_s;
				}
				if (unit_str == "mph")
				{
					return __FTUnitSpeed.Unit_mph;
				}
			}
			return __FTUnitSpeed.Unit_m_s;
		}

		public static string GetUnitSpeedStr(__FTUnitSpeed unit)
		{
			if (unit == __FTUnitSpeed.Unit_m_s)
			{
				return "m/s";
			}
			if (unit == __FTUnitSpeed.Unit_km_h)
			{
				return "km/h";
			}
			if (unit == __FTUnitSpeed.Unit_in_s)
			{
				return "in/s";
			}
			if (unit == __FTUnitSpeed.Unit_ft_s)
			{
				return "ft/s";
			}
			if (unit == __FTUnitSpeed.Unit_mph)
			{
				return "mph";
			}

			return "m/s";
		}

		//基准长度 m/s
		public static double mphValue2mphh(double value, __FTUnitSpeed unit)
		{
			// Takes metres per second and expresses them in the given unit: 10 m/s becomes 36
			// km/h, about 393.7 in/s, 32.81 ft/s or 22.37 mph. Value2Value calls it second.
			if (unit == __FTUnitSpeed.Unit_m_s)
			{
				return value;
			}
			if (unit == __FTUnitSpeed.Unit_km_h)
			{
				return value * 60.0d * 60.0d / 1000.0d;

			}
			if (unit == __FTUnitSpeed.Unit_in_s)
			{
				return value * 39.37007874d;
			}
			if (unit == __FTUnitSpeed.Unit_ft_s)
			{
				return value * 3.280839895d;
			}
			if (unit == __FTUnitSpeed.Unit_mph)
			{
				return value * 2.23694;
			}
			return value;
		}

		public static double mph2Value(double value, __FTUnitSpeed unit)
		{
			// The opposite direction, from the given unit to m/s: 36 km/h becomes 10, and 22.3694
			// mph becomes 10. Value2Value calls it first.
			if (unit == __FTUnitSpeed.Unit_m_s)
			{
				return value;
			}
			if (unit == __FTUnitSpeed.Unit_km_h)
			{
				return value * 1000.0d / 60.0d / 60.0d;
			}
			if (unit == __FTUnitSpeed.Unit_in_s)
			{
				return value / 39.37007874d;
			}
			if (unit == __FTUnitSpeed.Unit_ft_s)
			{
				return value / 3.280839895d;
			}
			if (unit == __FTUnitSpeed.Unit_mph)
			{
				return value / 2.23694;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitSpeed org_unit, __FTUnitSpeed dest_unit)
		{
			if (org_unit == dest_unit)
			{
				return val;
			}


			// m/s is the pivot: 72 km/h becomes 20 m/s, then about 44.74 mph.
			return mphValue2mphh(mph2Value(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitSpeed org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitSpeed(dest_unit_str));
		}

		/// <summary>
		/// 获取等效加速度性单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitDynamicm_ss()
		{
			// Three acceleration names, spelled with a plain 2.
			return new string[] { "m/s2", "in/s2", "ft/s2" };
		}

		public static bool ContainsInUnitDynamic(string unit)
		{
			List<string> list = new List<string>(GetUnitDynamicm_ss());
			// The superscript two is normalised first, so "m/s²" matches; a null unit throws from
			// Replace.
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitDynamic GetFTUnitDynamic(string unit_str)
		{
			if (unit_str != null) {
				// Both the superscript and the plain spelling are accepted after lowercasing; the
				// fallback is m/s².
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "m/s2" || unit_str =="m/s²") {
					return __FTUnitDynamic.Unit_m_ss;
				}
				if (unit_str == "in/s2" || unit_str == "in/s²") {
					return __FTUnitDynamic.Unit_in_ss;
				}
				if (unit_str == "ft/s2" || unit_str == "ft/s²") {
					return __FTUnitDynamic.Unit_ft_ss;
				}
			}
			return __FTUnitDynamic.Unit_m_ss;
		}

		public static string GetUnitDynamicStr(__FTUnitDynamic unit)
		{
			if (unit == __FTUnitDynamic.Unit_m_ss) {
				return "m/s2";
			}
			if (unit == __FTUnitDynamic.Unit_in_ss) {
				return "in/s2";
			}
			if (unit == __FTUnitDynamic.Unit_ft_ss) {
				return "ft/s2";
			}
			return "m/s2";
		}

		//基准长度 m/ss
		public static double DynamicValue2m_ss(double value, __FTUnitDynamic unit)
		{
			// m/s² into the given unit: 9.81 m/s² becomes about 386.22 in/s² or 32.19 ft/s².
			if (unit == __FTUnitDynamic.Unit_m_ss) {
				return value;
			}
			if (unit == __FTUnitDynamic.Unit_in_ss) {
				return value * 39.37007874d;
			}
			if (unit == __FTUnitDynamic.Unit_ft_ss) {
				return value * 3.280839895d;
			}

			return value;
		}

		public static double m_ss2Dynamic(double value, __FTUnitDynamic unit)
		{
			// The given unit to m/s²: 100 in/s² becomes 2.54 m/s².
			if (unit == __FTUnitDynamic.Unit_m_ss) {
				return value;
			}
			if (unit == __FTUnitDynamic.Unit_in_ss) {
				return value / 39.37007874d;
			}
			if (unit == __FTUnitDynamic.Unit_ft_ss) {
				return value / 3.280839895d;
			}

			return value;
		}

		public static double Value2Value(double val, __FTUnitDynamic org_unit, __FTUnitDynamic dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// m/s² is the pivot: 100 in/s² becomes 2.54 m/s², then about 8.333 ft/s².
			return DynamicValue2m_ss(m_ss2Dynamic(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitDynamic org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitDynamic(dest_unit_str));
		}

		/// <summary>
		/// 获取力的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitForceList()
		{
			// Three force names; "kN" must keep its capital N to pass ContainsInUnitForce.
			return new string[] { "N", "lbf","kN" };
		}

		public static bool ContainsInUnitForce(string unit)
		{
			List<string> list = new List<string>(GetUnitForceList());
			// Case-sensitive, so "kn" or "n" are rejected here although GetFTUnitForce accepts
			// them.
			return list.Contains(unit);
		}

		public static __FTUnitForce GetFTUnitForce(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing turns "N" into "n" and "kN" into "kn"; null and unknown names give
				// newtons.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "n") {
					return __FTUnitForce.Unit_N;
				}
				if (unit_str == "lbf") {
					return __FTUnitForce.Unit_lbf;
				}

				if (unit_str == "kn") {
					return __FTUnitForce.Unit_kN;
				}
			}
			return __FTUnitForce.Unit_N;
		}

		public static string GetUnitForceStr(__FTUnitForce unit)
		{
			if (unit == __FTUnitForce.Unit_N) {
				return "N";
			}
			if (unit == __FTUnitForce.Unit_lbf) {
				return "lbf";
			}
			if (unit == __FTUnitForce.Unit_kN) {
				return "kN";
			}
			return "N";
		}

		//基准长度 N
		public static double ForceValue2N(double value, __FTUnitForce unit)
		{
			// Newtons into the given unit: 2000 N becomes 2 kN, and 4.448222 N becomes 1 lbf.
			// Value2Value calls it second.
			if (unit == __FTUnitForce.Unit_N) {
				return value;
			}
			if (unit == __FTUnitForce.Unit_kN) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitForce.Unit_lbf) {
				return value / 4.448222d;
			}

			return value;
		}

		public static double N2Force(double value, __FTUnitForce unit)
		{
			// The given unit into newtons: 2 kN becomes 2000 N, and 1 lbf becomes 4.448222 N.
			// Value2Value calls it first.
			if (unit == __FTUnitForce.Unit_N) {
				return value;
			}
			if (unit == __FTUnitForce.Unit_kN) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitForce.Unit_lbf) {
				return value * 4.448222d;
			}


			return value;
		}

		public static double Value2Value(double val, __FTUnitForce org_unit, __FTUnitForce dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Newtons are the pivot: 5 kN becomes 5000 N, then about 1124.04 lbf.
			return ForceValue2N(N2Force(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitForce org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitForce(dest_unit_str));
		}

		/// <summary>
		/// 获取质量单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitMassList()
		{
			// Three mass names; "lbs" is the only pound spelling recognised anywhere in this
			// family.
			return new string[] { "kg", "g", "lbs" };
		}

		public static bool ContainsInUnitMass(string unit)
		{
			List<string> list = new List<string>(GetUnitMassList());
			return list.Contains(unit);
		}

		public static FTUnitMass GetFTUnitMass(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased before matching, so "KG" or "LBS" resolve; null and unknown names
				// give kilograms.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "kg") {
					return FTUnitMass.Unit_kg;
				}
				if (unit_str == "g") {
					return FTUnitMass.Unit_g;
				}
				if (unit_str == "lbs") {
					return FTUnitMass.Unit_lbs;
				}
			}
			return FTUnitMass.Unit_kg;
		}

		public static string GetUnitMassStr(FTUnitMass unit)
		{
			if (unit == FTUnitMass.Unit_kg) {
				return "kg";
			}
			if (unit == FTUnitMass.Unit_g) {
				return "g";
			}
			if (unit == FTUnitMass.Unit_lbs) {
				return "lbs";
			}
			return "kg";
		}

		//基准长度 kg
		public static double MassValue2kg(double value, FTUnitMass unit)
		{
			// Kilograms into the given unit: 2 kg becomes 2000 g or about 4.409 lbs.
			if (unit == FTUnitMass.Unit_kg) {
				return value;
			}
			if (unit == FTUnitMass.Unit_g) {
				return value * 1000.0d;
			}
			if (unit == FTUnitMass.Unit_lbs) {
				return value * 2.204622622d;
			}

			return value;
		}

		public static double kg2Mass(double value, FTUnitMass unit)
		{
			// The given unit into kilograms: 500 g becomes 0.5 kg, and 2.204622622 lbs becomes 1
			// kg.
			if (unit == FTUnitMass.Unit_kg) {
				return value;
			}
			if (unit == FTUnitMass.Unit_g) {
				return value / 1000.0d;
			}
			if (unit == FTUnitMass.Unit_lbs) {
				return value / 2.204622622d;
			}

			return value;
		}

		public static double Value2Value(double val, FTUnitMass org_unit, FTUnitMass dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Kilograms are the pivot: 10 lbs becomes about 4.536 kg, then about 4535.9 g.
			return MassValue2kg(kg2Mass(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitMass org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitMass(dest_unit_str));
		}

		/// <summary>
		/// 获取压力的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitPressureList()
		{
			// Seven pressure names in mixed case. Membership is exact, so "HPA" or "mpa" fail
			// ContainsInUnitPressure.
			return new string[] { "bar", "hPa", "kPa", "MPa", "psi" ,"inHg", "mmHg" };
		}

		public static bool ContainsInUnitPressure(string unit)
		{
			List<string> list = new List<string>(GetUnitPressureList());
			// A null unit returns false rather than throwing, since there is no Replace call here.
			return list.Contains(unit);
		}

		public static __FTUnitPressure GetFTUnitPressure(string unit_str)
		{
			if (unit_str != null) {
				// Null and unknown names fall back to bar, not to the MPa used as the conversion
				// pivot.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "bar") {
					return __FTUnitPressure.Unit_bar;
				}
				if (unit_str == "hpa") {
					return __FTUnitPressure.Unit_hPa;
				}
				if (unit_str == "kpa") {
					return __FTUnitPressure.Unit_kPa;
				}
				if (unit_str == "mpa") {
					return __FTUnitPressure.Unit_MPa;
				}
				if (unit_str == "psi") {
					return __FTUnitPressure.Unit_psi;
				}
				if (unit_str == "inhg") {
					return __FTUnitPressure.Unit_inHg;
				}
				if (unit_str == "mmhg") {
					return __FTUnitPressure.Unit_mmHg;
				}
			}
			return __FTUnitPressure.Unit_bar;
		}

		public static string GetUnitPressureStr(__FTUnitPressure unit)
		{
			if (unit == __FTUnitPressure.Unit_bar) {
				return "bar";
			}
			if (unit == __FTUnitPressure.Unit_hPa) {
				return "hPa";
			}
			if (unit == __FTUnitPressure.Unit_kPa) {
				return "kPa";
			}
			if (unit == __FTUnitPressure.Unit_MPa) {
				return "MPa";
			}
			if (unit == __FTUnitPressure.Unit_psi) {
				return "psi";
			}
			if (unit == __FTUnitPressure.Unit_inHg) {
				return "inHg";
			}
			if (unit == __FTUnitPressure.Unit_mmHg) {
				return "mmHg";
			}
			return "bar";
		}

		//基准长度 MPa
		public static double PressureValue2MPa(double value, __FTUnitPressure unit)
		{
			// MPa into the given unit: 1 MPa becomes 10 bar, 1000 kPa, 10000 hPa or about 145.04
			// psi. Value2Value calls it second.
			if (unit == __FTUnitPressure.Unit_MPa) {
				return value;
			}
			if (unit == __FTUnitPressure.Unit_hPa) {
				return value * 10000.0d;
			}
			if (unit == __FTUnitPressure.Unit_kPa) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitPressure.Unit_bar) {
				return value * 10.0d;
			}
			if (unit == __FTUnitPressure.Unit_psi) {
				return value * 145.03773773d;
			}
			if (unit == __FTUnitPressure.Unit_inHg) {
				return value * 295.2998307144475d;
			}
			if (unit == __FTUnitPressure.Unit_mmHg) {
				return value * 7500.616827041697d;
			}

			return value;
		}

		public static double MPa2Pressure(double value, __FTUnitPressure unit)
		{
			// The given unit into MPa: 200 bar becomes 20 MPa, and 145.03773773 psi becomes 1 MPa.
			// Value2Value calls it first.
			if (unit == __FTUnitPressure.Unit_MPa) {
				return value;
			}
			if (unit == __FTUnitPressure.Unit_hPa) {
				return value / 10000.0d;
			}
			if (unit == __FTUnitPressure.Unit_kPa) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitPressure.Unit_bar) {
				return value / 10.0d;
			}
			if (unit == __FTUnitPressure.Unit_psi) {
				return value / 145.03773773d;
			}
			if (unit == __FTUnitPressure.Unit_inHg) {
				return value / 295.2998307144475d;
			}
			if (unit == __FTUnitPressure.Unit_mmHg) {
				return value / 7500.616827041697d;
			}

			return value;
		}

		public static double Value2Value(double val, __FTUnitPressure org_unit, __FTUnitPressure dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// MPa is the pivot: 100 psi becomes about 0.6895 MPa, then about 6.895 bar.
			return PressureValue2MPa(MPa2Pressure(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitPressure org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitPressure(dest_unit_str));
		}

		/// <summary>
		/// 获取流量的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitFlowList(bool pneu_units)
		{
			// The pneumatic list swaps cfm for the mass-flow g/s and scfm entries. Both lists
			// start with the same three volume-flow names.
			if (pneu_units) {
				return new string[] { "l/min","US gal/min", "UK gal/min", "g/s","scfm" };
			} else {
				return new string[] { "l/min", "US gal/min", "UK gal/min", "cfm" };
			}
		}

		public static bool ContainsInUnitFlow(string unit)
		{
			// Always checks the pneumatic list, so "cfm" is not a member here, while "g/s" and
			// "scfm" are.
			List<string> list = new List<string>(GetUnitFlowList(true));
			return list.Contains(unit);
		}

		public static FTUnitFlow GetFTUnitFlow(string unit_str)
		{
			if (unit_str != null) {
				// Accepts all six flow units regardless of the pneumatic flag; null and unknown
				// names give l/min.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "l/min") {
					return FTUnitFlow.Unit_l_min;
				}
				if (unit_str == "us gal/min") {
					return FTUnitFlow.Unit_us_gal_min;
				}
				if (unit_str == "uk gal/min") {
					return FTUnitFlow.Unit_uk_gal_min;
				}
				if (unit_str == "cfm") {
					return FTUnitFlow.Unit_cfm;
				}
				if (unit_str == "g/s") {
					return FTUnitFlow.Unit_g_s;
				}
				if (unit_str == "scfm") {
					return FTUnitFlow.Unit_scfm;
				}
			}
			return FTUnitFlow.Unit_l_min;
		}

		public static string GetUnitFlowStr(FTUnitFlow unit)
		{
			if (unit == FTUnitFlow.Unit_l_min) {
				return "l/min";
			}
			if (unit == FTUnitFlow.Unit_us_gal_min) {
				return "US gal/min";
			}
			if (unit == FTUnitFlow.Unit_uk_gal_min) {
				return "UK gal/min";
			}
			if (unit == FTUnitFlow.Unit_cfm) {
				return "cfm";
			}
			if (unit == FTUnitFlow.Unit_g_s) {
				return "g/s";
			}
			if (unit == FTUnitFlow.Unit_scfm) {
				return "scfm";
			}
			return "l/min";
		}

		//基准长度 l/min
		public static double FlowValue2l_min(double value, FTUnitFlow unit)
		{
			// l/min into the given unit: 10 l/min becomes about 2.642 US gal/min or 0.3531 cfm.
			// Value2Value calls it second.
			if (unit == FTUnitFlow.Unit_l_min) {
				return value;
			}
			if (unit == FTUnitFlow.Unit_us_gal_min) {
				return value * 0.2641720523581484d;
			}
			if (unit == FTUnitFlow.Unit_uk_gal_min) {
				return value * 0.219969d;
			}
			if (unit == FTUnitFlow.Unit_cfm) {
				return value * 0.03531466672148859d;
			}
			// g/s and scfm are fixed proportional scalings. scfm is the g/s factor times
			// 1.738744957414918, so 1 l/min gives about 0.02155 g/s or about 0.03747 scfm.
			if (unit == FTUnitFlow.Unit_g_s) {
				return value * 0.02154932191573377;
			}
			if (unit == FTUnitFlow.Unit_scfm) {
				return value * 0.02154932191573377 * 1.738744957414918;
			}

			return value;
		}

		public static double l_min2Flow(double value, FTUnitFlow unit)
		{
			// The given unit into l/min, dividing by the same factors: 2.642 US gal/min becomes
			// about 10 l/min.
			if (unit == FTUnitFlow.Unit_l_min) {
				return value;
			}
			if (unit == FTUnitFlow.Unit_us_gal_min) {
				return value / 0.2641720523581484d;
			}
			if (unit == FTUnitFlow.Unit_uk_gal_min) {
				return value / 0.219969d;
			}
			if (unit == FTUnitFlow.Unit_cfm) {
				return value / 0.03531466672148859d;
			}
			if (unit == FTUnitFlow.Unit_g_s) {
				return value / 0.02154932191573377;
			}
			if (unit == FTUnitFlow.Unit_scfm) {
				return value / 0.02154932191573377 / 1.738744957414918;
			}

			return value;
		}

		public static double Value2Value(double val, FTUnitFlow org_unit, FTUnitFlow dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// l/min is the pivot: 5 US gal/min becomes about 18.93 l/min, then about 4.164 UK
			// gal/min.
			return FlowValue2l_min(l_min2Flow(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitFlow org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitFlow(dest_unit_str));
		}

		/// <summary>
		/// 获取转速的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitRotList()
		{
			// "1/min" and "rpm" are listed separately but convert with the same factor.
			return new string[] { "1/min","rpm", "1/s", "rad/s"};
		}

		public static bool ContainsInUnitRot(string unit)
		{
			List<string> list = new List<string>(GetUnitRotList());
			return list.Contains(unit);
		}

		public static FTUnitRot GetFTUnitRot(string unit_str)
		{
			if (unit_str != null) {
				// "1/min" maps to Unit_Rot, the pivot unit; null and unknown names fall back to it
				// as well.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "1/min") {
					return FTUnitRot.Unit_Rot;
				}
				if (unit_str == "rpm") {
					return FTUnitRot.Unit_rpm;
				}
				if (unit_str == "1/s") {
					return FTUnitRot.Unit_Rot_s;
				}
				if (unit_str == "rad/s") {
					return FTUnitRot.Unit_rad_s;
				}
			}
			return FTUnitRot.Unit_Rot;
		}

		public static string GetUnitRotStr(FTUnitRot unit)
		{
			if (unit == FTUnitRot.Unit_Rot) {
				return "1/min";
			}
			if (unit == FTUnitRot.Unit_rpm) {
				return "rpm";
			}
			if (unit == FTUnitRot.Unit_Rot_s) {
				return "1/s";
			}
			if (unit == FTUnitRot.Unit_rad_s) {
				return "rad/s";
			}
			return "1/min";
		}

		//基准长度 Rot
		public static double RotValue2Rot(double value, FTUnitRot unit)
		{
			// Revolutions per minute into the given unit, where rpm and 1/min are the same scale:
			// 600 1/min becomes 600 rpm, 10 1/s or about 62.83 rad/s.
			if (unit == FTUnitRot.Unit_Rot) {
				return value;
			}
			if (unit == FTUnitRot.Unit_rpm) {
				return value;
			}
			if (unit == FTUnitRot.Unit_Rot_s) {
				return value / 60.0d;
			}
			if (unit == FTUnitRot.Unit_rad_s) {
				return value * 2.0d * Math.PI / 60.0d;
			}

			return value;
		}

		public static double Rot2Rot(double value, FTUnitRot unit)
		{
			// The given unit into 1/min: 10 1/s becomes 600, and 2π rad/s becomes 60.
			if (unit == FTUnitRot.Unit_Rot) {
				return value;
			}
			if (unit == FTUnitRot.Unit_rpm) {
				return value;
			}
			if (unit == FTUnitRot.Unit_Rot_s) {
				return value * 60.0d;
			}
			if (unit == FTUnitRot.Unit_rad_s) {
				return value / 2.0d / Math.PI * 60.0d;
			}

			return value;
		}

		public static double Value2Value(double val, FTUnitRot org_unit, FTUnitRot dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// 1/min is the pivot: 3000 rpm stays 3000, then 50 1/s.
			return RotValue2Rot(Rot2Rot(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitRot org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitRot(dest_unit_str));
		}

		/// <summary>
		/// 获取电流的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitCurrentList()
		{
			// Current names use a plain u for micro.
			return new string[] { "A","mA", "uA" };
		}

		public static bool ContainsInUnitCurrent(string unit)
		{
			List<string> list = new List<string>(GetUnitCurrentList());
			// The micro sign is replaced by u before matching, so "µA" counts as a member; a null
			// unit throws from Replace.
			return list.Contains(unit.Replace('µ','u'));
		}

		public static __FTUnitCurrent GetFTUnitCurrent(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing leaves the micro sign as is, so "µA" becomes "µa" and is matched
				// next to "ua". Null and unknown names give amperes.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "a") {
					return __FTUnitCurrent.Unit_A;
				}
				if (unit_str == "ma") {
					return __FTUnitCurrent.Unit_mA;
				}
				if (unit_str == "ua" || unit_str == "µa") {
					return __FTUnitCurrent.Unit_uA;
				}
			}
			return __FTUnitCurrent.Unit_A;
		}

		public static string GetUnitCurrentStr(__FTUnitCurrent unit)
		{
			if (unit == __FTUnitCurrent.Unit_A) {
				return "A";
			}
			if (unit == __FTUnitCurrent.Unit_mA) {
				return "mA";
			}
			if (unit == __FTUnitCurrent.Unit_uA) {
				return "uA";
			}
			return "A";
		}

		//基准长度 A
		public static double CurrentValue2A(double value, __FTUnitCurrent unit)
		{
			// Amperes into the given unit: 0.5 A becomes 500 mA or 500000 uA.
			if (unit == __FTUnitCurrent.Unit_A) {
				return value;
			}
			if (unit == __FTUnitCurrent.Unit_mA) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitCurrent.Unit_uA) {
				return value * 1000000.0d;
			}

			return value;
		}

		public static double A2Current(double value, __FTUnitCurrent unit)
		{
			// The given unit into amperes: 500 mA becomes 0.5 A.
			if (unit == __FTUnitCurrent.Unit_A) {
				return value;
			}
			if (unit == __FTUnitCurrent.Unit_mA) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitCurrent.Unit_uA) {
				return value / 1000000.0d;
			}

			return value;
		}

		public static double Value2Value(double val, __FTUnitCurrent org_unit, __FTUnitCurrent dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Amperes are the pivot: 2500 uA becomes 0.0025 A, then 2.5 mA.
			return CurrentValue2A(A2Current(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitCurrent org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitCurrent(dest_unit_str));
		}

		/// <summary>
		/// 获取电压的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitVoltageList()
		{
			// Voltage names use a plain u for micro; ContainsInUnitVoltage maps the micro sign to
			// u before matching.
			return new string[] { "V", "mV", "uV" };
		}

		public static bool ContainsInUnitVoltage(string unit)
		{
			List<string> list = new List<string>(GetUnitVoltageList());
			return list.Contains(unit.Replace('µ', 'u'));
		}

		public static __FTUnitVoltage GetFTUnitVoltage(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased before matching, so "mV" and "MV" both become "mv" and resolve to
				// millivolts. Null and unknown names give volts.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "v") {
					return __FTUnitVoltage.Unit_V;
				}
				if (unit_str == "mv") {
					return __FTUnitVoltage.Unit_mV;
				}
				if (unit_str == "uv" || unit_str == "µv") {
					return __FTUnitVoltage.Unit_uV;
				}
			}
			return __FTUnitVoltage.Unit_V;
		}

		public static string GetUnitVoltageStr(__FTUnitVoltage unit)
		{
			if (unit == __FTUnitVoltage.Unit_V) {
				return "V";
			}
			if (unit == __FTUnitVoltage.Unit_mV) {
				return "mV";
			}
			if (unit == __FTUnitVoltage.Unit_uV) {
				return "uV";
			}
			return "V";
		}

		//基准长度 V
		public static double VoltageValue2V(double value, __FTUnitVoltage unit)
		{
			// Volts into the given unit: 0.2 V becomes 200 mV or 200000 uV. The inverse V2Voltage
			// divides by the same factors.
			if (unit == __FTUnitVoltage.Unit_V) {
				return value;
			}
			if (unit == __FTUnitVoltage.Unit_mV) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitVoltage.Unit_uV) {
				return value * 1000000.0d;
			}

			return value;
		}

		public static double V2Voltage(double value, __FTUnitVoltage unit)
		{
			if (unit == __FTUnitVoltage.Unit_V) {
				return value;
			}
			if (unit == __FTUnitVoltage.Unit_mV) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitVoltage.Unit_uV) {
				return value / 1000000.0d;
			}

			return value;
		}

		public static double Value2Value(double val, __FTUnitVoltage org_unit, __FTUnitVoltage dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Volts are the pivot: 1500 mV becomes 1.5 V, then 1500000 uV.
			return VoltageValue2V(V2Voltage(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitVoltage org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitVoltage(dest_unit_str));
		}

		/// <summary>
		/// 获取阻抗的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitResistanceList()
		{
			// Three resistance names; membership is case-sensitive, so "kohm" fails.
			return new string[] { "Ohm", "kOhm", "MOhm" };
		}

		public static bool ContainsInUnitResistance(string unit)
		{
			List<string> list = new List<string>(GetUnitResistanceList());
			return list.Contains(unit);
		}

		public static FTUnitResistance GetFTUnitResistance(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing makes "MOhm" and "mOhm" the same string "mohm", so both resolve to
				// Unit_MOhm.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "ohm") {
					return FTUnitResistance.Unit_Ohm;
				}
				if (unit_str == "kohm") {
					return FTUnitResistance.Unit_kOhm;
				}
				if (unit_str == "mohm") {
					return FTUnitResistance.Unit_MOhm;
				}
			}
			return FTUnitResistance.Unit_Ohm;
		}

		public static string GetUnitResistanceStr(FTUnitResistance unit)
		{
			if (unit == FTUnitResistance.Unit_Ohm) {
				return "Ohm";
			}
			if (unit == FTUnitResistance.Unit_kOhm) {
				return "kOhm";
			}
			if (unit == FTUnitResistance.Unit_MOhm) {
				return "MOhm";
			}
			return "Ohm";
		}

		//基准长度 Ohm
		public static double ResistanceValue2Ohm(double value, FTUnitResistance unit)
		{
			// Ohms into the given unit: 4700 Ohm becomes 4.7 kOhm or 0.0047 MOhm.
			if (unit == FTUnitResistance.Unit_Ohm) {
				return value;
			}
			if (unit == FTUnitResistance.Unit_kOhm) {
				return value / 1000.0d;
			}
			if (unit == FTUnitResistance.Unit_MOhm) {
				return value / 1000000.0d;
			}

			return value;
		}

		public static double Ohm2Resistance(double value, FTUnitResistance unit)
		{
			// The given unit into ohms: 4.7 kOhm becomes 4700 Ohm.
			if (unit == FTUnitResistance.Unit_Ohm) {
				return value;
			}
			if (unit == FTUnitResistance.Unit_kOhm) {
				return value * 1000.0d;
			}
			if (unit == FTUnitResistance.Unit_MOhm) {
				return value * 1000000.0d;
			}

			return value;
		}

		public static double Value2Value(double val, FTUnitResistance org_unit, FTUnitResistance dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Ohms are the pivot: 2.2 MOhm becomes 2200000 Ohm, then 2200 kOhm.
			return ResistanceValue2Ohm(Ohm2Resistance(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitResistance org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitResistance(dest_unit_str));
		}

		/// <summary>
		/// 获取电容的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitCapacitanceList()
		{
			// Four capacitance names with a plain u for micro; ContainsInUnitCapacitance maps the
			// micro sign to u.
			return new string[] { "F","mF", "uF", "nF" };
		}

		public static bool ContainsInUnitCapacitance(string unit)
		{
			List<string> list = new List<string>(GetUnitCapacitanceList());
			return list.Contains(unit.Replace('µ', 'u'));
		}

		public static __FTUnitCapacitance GetFTUnitCapacitance(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing makes "mF" and "MF" both "mf", which resolves to Unit_mF. Null and
				// unknown names give farads.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "f") {
					return __FTUnitCapacitance.Unit_F;
				}
				if (unit_str == "mf") {
					return __FTUnitCapacitance.Unit_mF;
				}
				// After lowercasing, "µF" becomes "µf", which maps to Unit_uF here, as does
				// "uF".
				if (unit_str == "uf" || unit_str == "µf") {
					return __FTUnitCapacitance.Unit_uF;
				}
				if (unit_str == "nf") {
					return __FTUnitCapacitance.Unit_nF;
				}
			}
			return __FTUnitCapacitance.Unit_F;
		}

		public static string GetUnitCapacitanceStr(__FTUnitCapacitance unit)
		{
			if (unit == __FTUnitCapacitance.Unit_F) {
				return "F";
			}
			if (unit == __FTUnitCapacitance.Unit_mF) {
				return "mF";
			}
			if (unit == __FTUnitCapacitance.Unit_uF) {
				return "uF";
			}
			if (unit == __FTUnitCapacitance.Unit_nF) {
				return "nF";
			}
			return "F";
		}

		//基准长度 F
		public static double CapacitanceValue2F(double value, __FTUnitCapacitance unit)
		{
			// Farads into the given unit: 0.001 F becomes 1 mF, 1000 uF or 1000000 nF.
			if (unit == __FTUnitCapacitance.Unit_F) {
				return value;
			}
			if (unit == __FTUnitCapacitance.Unit_mF) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitCapacitance.Unit_uF) {
				return value * 1000000.0d;
			}
			if (unit == __FTUnitCapacitance.Unit_nF) {
				return value * 1000000000.0d;
			}
			return value;
		}

		public static double F2Capacitance(double value, __FTUnitCapacitance unit)
		{
			// The given unit into farads: 1000 uF becomes 0.001 F.
			if (unit == __FTUnitCapacitance.Unit_F) {
				return value;
			}
			if (unit == __FTUnitCapacitance.Unit_mF) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitCapacitance.Unit_uF) {
				return value / 1000000.0d;
			}
			if (unit == __FTUnitCapacitance.Unit_nF) {
				return value / 1000000000.0d;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitCapacitance org_unit, __FTUnitCapacitance dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Farads are the pivot: 470 nF becomes 4.7e-7 F, then 0.47 uF.
			return CapacitanceValue2F(F2Capacitance(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitCapacitance org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitCapacitance(dest_unit_str));
		}

		/// <summary>
		/// 获取电感的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitInductanceList()
		{
			// Inductance names with a plain u for micro; the micro sign is mapped to u in
			// ContainsInUnitInductance.
			return new string[] { "H", "mH", "uH" };
		}

		public static bool ContainsInUnitInductance(string unit)
		{
			List<string> list = new List<string>(GetUnitInductanceList());
			return list.Contains(unit.Replace('µ', 'u'));
		}

		public static __FTUnitInductance GetFTUnitInductance(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased, so "mH" and "MH" both give millihenries; null and unknown names give
				// henries.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "h") {
					return __FTUnitInductance.Unit_H;
				}
				if (unit_str == "mh") {
					return __FTUnitInductance.Unit_mH;
				}
				if (unit_str == "uh" || unit_str == "µh") {
					return __FTUnitInductance.Unit_uH;
				}
			}
			return __FTUnitInductance.Unit_H;
		}

		public static string GetUnitInductanceStr(__FTUnitInductance unit)
		{
			if (unit == __FTUnitInductance.Unit_H) {
				return "H";
			}
			if (unit == __FTUnitInductance.Unit_mH) {
				return "mH";
			}
			if (unit == __FTUnitInductance.Unit_uH) {
				return "uH";
			}
			return "H";
		}

		//基准长度 H
		public static double InductanceValue2H(double value, __FTUnitInductance unit)
		{
			// Henries into the given unit: 0.01 H becomes 10 mH or 10000 uH. H2Inductance divides
			// by the same factors.
			if (unit == __FTUnitInductance.Unit_H) {
				return value;
			}
			if (unit == __FTUnitInductance.Unit_mH) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitInductance.Unit_uH) {
				return value * 1000000.0d;
			}
			return value;
		}

		public static double H2Inductance(double value, __FTUnitInductance unit)
		{
			if (unit == __FTUnitInductance.Unit_H) {
				return value;
			}
			if (unit == __FTUnitInductance.Unit_mH) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitInductance.Unit_uH) {
				return value / 1000000.0d;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitInductance org_unit, __FTUnitInductance dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Henries are the pivot: 250 uH becomes 0.00025 H, then 0.25 mH.
			return InductanceValue2H(H2Inductance(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitInductance org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitInductance(dest_unit_str));
		}

		/// <summary>
		/// 获取频率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitFrequencyList()
		{
			// Two frequency names; membership is case-sensitive, so "hz" fails.
			return new string[] { "Hz", "kHz" };
		}

		public static bool ContainsInUnitFrequency(string unit)
		{
			List<string> list = new List<string>(GetUnitFrequencyList());
			return list.Contains(unit);
		}

		public static __FTUnitFrequency GetFTUnitFrequency(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased, so "HZ" or "KHZ" resolve; null and unknown names give hertz.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "hz") {
					return __FTUnitFrequency.Unit_Hz;
				}
				if (unit_str == "khz") {
					return __FTUnitFrequency.Unit_kHz;
				}
			}
			return __FTUnitFrequency.Unit_Hz;
		}

		public static string GetUnitFrequencyStr(__FTUnitFrequency unit)
		{
			if (unit == __FTUnitFrequency.Unit_Hz) {
				return "Hz";
			}
			if (unit == __FTUnitFrequency.Unit_kHz) {
				return "kHz";
			}
			return "Hz";
		}

		//基准长度 Hz
		public static double FrequencyValue2Hz(double value, __FTUnitFrequency unit)
		{
			// Hertz into the given unit: 2500 Hz becomes 2.5 kHz. Hz2Frequency multiplies back, so
			// 2.5 kHz becomes 2500 Hz.
			if (unit == __FTUnitFrequency.Unit_Hz) {
				return value;
			}
			if (unit == __FTUnitFrequency.Unit_kHz) {
				return value / 1000.0d;
			}
			return value;
		}

		public static double Hz2Frequency(double value, __FTUnitFrequency unit)
		{
			if (unit == __FTUnitFrequency.Unit_Hz) {
				return value;
			}
			if (unit == __FTUnitFrequency.Unit_kHz) {
				return value*1000.0d;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitFrequency org_unit, __FTUnitFrequency dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Hertz are the pivot: 0.05 kHz becomes 50 Hz.
			return FrequencyValue2Hz(Hz2Frequency(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitFrequency org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitFrequency(dest_unit_str));
		}

		/// <summary>
		/// 获取功率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitPowerList()
		{
			// Three power names. The superscript normalisation in ContainsInUnitPower affects none
			// of them.
			return new string[] { "W", "kW","mW" };
		}

		public static bool ContainsInUnitPower(string unit)
		{
			List<string> list = new List<string>(GetUnitPowerList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitPower GetFTUnitPower(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing merges "mW" and "MW" into "mw", which resolves to Unit_mw, the
				// milliwatt member that formats as "mW".
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "w") {
					return __FTUnitPower.Unit_w;
				}
				if (unit_str == "kw") {
					return __FTUnitPower.Unit_kw;
				}
				if (unit_str == "mw") {
					return __FTUnitPower.Unit_mw;
				}
			}
			return __FTUnitPower.Unit_w;
		}

		public static string GetUnitPowerStr(__FTUnitPower unit)
		{
			if (unit == __FTUnitPower.Unit_w) {
				return "W";
			}
			if (unit == __FTUnitPower.Unit_kw) {
				return "kW";
			}
			if (unit == __FTUnitPower.Unit_mw) {
				return "mW";
			}
			return "W";
		}

		//基准长度 W
		public static double PowerValue2W(double value, __FTUnitPower unit)
		{
			// Watts into the given unit: 1500 W becomes 1.5 kW or 1500000 mW.
			if (unit == __FTUnitPower.Unit_w) {
				return value;
			}
			if (unit == __FTUnitPower.Unit_kw) {
				return value / 1000.0d;
			}
			if (unit == __FTUnitPower.Unit_mw) {
				return value * 1000.0d;
			}
			return value;
		}

		public static double W2Power(double value, __FTUnitPower unit)
		{
			if (unit == __FTUnitPower.Unit_w) {
				// The given unit into watts: 1.5 kW becomes 1500 W, and 250 mW becomes 0.25 W.
				return value;
			}
			if (unit == __FTUnitPower.Unit_kw) {
				return value * 1000.0d;
			}
			if (unit == __FTUnitPower.Unit_mw) {
				return value / 1000.0d;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitPower org_unit, __FTUnitPower dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Watts are the pivot: 2 kW becomes 2000 W, then 2000000 mW.
			return PowerValue2W(W2Power(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitPower org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitPower(dest_unit_str));
		}

		/// <summary>
		/// 获取视在功率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitApparentPowerList()
		{
			// Two apparent-power names; membership is case-sensitive, so "kva" fails.
			return new string[] { "VA", "kVA"};
		}

		public static bool ContainsInUnitApparentPower(string unit)
		{
			List<string> list = new List<string>(GetUnitApparentPowerList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitApparentPower GetFTUnitApparentPower(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased, so "KVA" resolves; null and unknown names give VA.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "va") {
					return __FTUnitApparentPower.Unit_va;
				}
				if (unit_str == "kva") {
					return __FTUnitApparentPower.Unit_kva;
				}
			}
			return __FTUnitApparentPower.Unit_va;
		}

		public static string GetUnitApparentPowerStr(__FTUnitApparentPower unit)
		{
			if (unit == __FTUnitApparentPower.Unit_va) {
				return "VA";
			}
			if (unit == __FTUnitApparentPower.Unit_kva) {
				return "kVA";
			}
			return "VA";
		}

		//基准长度 VA
		public static double ApparentPowerValue2VA(double value, __FTUnitApparentPower unit)
		{
			// VA into the given unit: 1200 VA becomes 1.2 kVA. VA2ApparentPower multiplies back.
			if (unit == __FTUnitApparentPower.Unit_va) {
				return value;
			}
			if (unit == __FTUnitApparentPower.Unit_kva) {
				return value / 1000.0d;
			}
			return value;
		}

		public static double VA2ApparentPower(double value, __FTUnitApparentPower unit)
		{
			if (unit == __FTUnitApparentPower.Unit_va) {
				return value;
			}
			if (unit == __FTUnitApparentPower.Unit_kva) {
				return value * 1000.0d;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitApparentPower org_unit, __FTUnitApparentPower dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// VA is the pivot: 3 kVA becomes 3000 VA.
			return ApparentPowerValue2VA(VA2ApparentPower(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitApparentPower org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitApparentPower(dest_unit_str));
		}

		/// <summary>
		/// 获取无功功率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitReactivePowerList()
		{
			// Two reactive-power names, both already lowercase.
			return new string[] { "var", "kvar" };
		}

		public static bool ContainsInUnitReactivePower(string unit)
		{
			List<string> list = new List<string>(GetUnitReactivePowerList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitReactivePower GetFTUnitReactivePower(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased before matching, so "VAR" or "kVAr" resolve.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "var") {
					return __FTUnitReactivePower.Unit_var;
				}
				if (unit_str == "kvar") {
					return __FTUnitReactivePower.Unit_kvar;
				}
			}
			// Null or unknown names fall back to kvar here, while GetUnitReactivePowerStr falls
			// back to "var".
			return __FTUnitReactivePower.Unit_kvar;
		}

		public static string GetUnitReactivePowerStr(__FTUnitReactivePower unit)
		{
			if (unit == __FTUnitReactivePower.Unit_var) {
				return "var";
			}
			if (unit == __FTUnitReactivePower.Unit_kvar) {
				return "kvar";
			}
			return "var";
		}

		//基准长度 var
		public static double ReactivePowerValue2var(double value, __FTUnitReactivePower unit)
		{
			// var into the given unit: 2500 var becomes 2.5 kvar. var2ReactivePower multiplies
			// back.
			if (unit == __FTUnitReactivePower.Unit_var) {
				return value;
			}
			if (unit == __FTUnitReactivePower.Unit_kvar) {
				return value / 1000.0d;
			}
			return value;
		}

		public static double var2ReactivePower(double value, __FTUnitReactivePower unit)
		{
			if (unit == __FTUnitReactivePower.Unit_var) {
				return value;
			}
			if (unit == __FTUnitReactivePower.Unit_kvar) {
				return value * 1000.0d;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitReactivePower org_unit, __FTUnitReactivePower dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// var is the pivot: 0.4 kvar becomes 400 var.
			return ReactivePowerValue2var(var2ReactivePower(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitReactivePower org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitReactivePower(dest_unit_str));
		}

		/// <summary>
		/// 获取转矩的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitTorqueList()
		{
			// Four torque names, dotted between the factors.
			return new string[] { "N.m", "dN.m", "in.lb","ft.lb" };
		}

		public static bool ContainsInUnitTorque(string unit)
		{
			List<string> list = new List<string>(GetUnitTorqueList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitTorque GetFTUnitTorque(string unit_str)
		{
			if (unit_str != null) {
				// Dotted and undotted forms are both accepted, such as "N.m" and "Nm". Other
				// separators, such as a space or a middle dot, fall back to N·m.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "n.m" || unit_str == "nm") {
					return __FTUnitTorque.Unit_N_m;
				}
				if (unit_str == "dn.m" || unit_str == "dnm") {
					return __FTUnitTorque.Unit_dN_m;
				}
				if (unit_str == "in.lb" || unit_str == "inlb") {
					return __FTUnitTorque.Unit_in_lb;
				}
				if (unit_str == "ft.lb" || unit_str == "ftlb") {
					return __FTUnitTorque.Unit_ft_lb;
				}
			}
			return __FTUnitTorque.Unit_N_m;
		}

		public static string GetUnitTorqueStr(__FTUnitTorque unit)
		{
			if (unit == __FTUnitTorque.Unit_N_m) {
				return "N.m";
			}
			if (unit == __FTUnitTorque.Unit_dN_m) {
				return "dN.m";
			}
			if (unit == __FTUnitTorque.Unit_in_lb) {
				return "in.lb";
			}
			if (unit == __FTUnitTorque.Unit_ft_lb) {
				return "ft.lb";
			}
			return "N.m";
		}

		//基准长度 N.m
		public static double TorqueValue2N_m(double value, __FTUnitTorque unit)
		{
			// N·m into the given unit: 1 N·m becomes 10 dN·m, about 8.851 in·lb or about 0.7376
			// ft·lb.
			if (unit == __FTUnitTorque.Unit_N_m) {
				return value;
			}
			if (unit == __FTUnitTorque.Unit_dN_m) {
				return value * 10.0d;
			}
			if (unit == __FTUnitTorque.Unit_in_lb) {
				return value / 0.1129848290276167d;
			}
			if (unit == __FTUnitTorque.Unit_ft_lb) {
				return value / 1.3558179483314003d;
			}
			return value;
		}

		public static double N_m2Torque(double value, __FTUnitTorque unit)
		{
			// The given unit into N·m: 10 dN·m becomes 1, and 1 ft·lb becomes about 1.3558.
			if (unit == __FTUnitTorque.Unit_N_m) {
				return value;
			}
			if (unit == __FTUnitTorque.Unit_dN_m) {
				return value / 10.0d;
			}
			if (unit == __FTUnitTorque.Unit_in_lb) {
				return value * 0.1129848290276167;
			}
			if (unit == __FTUnitTorque.Unit_ft_lb) {
				return value * 1.3558179483314003;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitTorque org_unit, __FTUnitTorque dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// N·m is the pivot: 12 in.lb becomes about 1.3558 N·m, then 1 ft.lb up to rounding.
			return TorqueValue2N_m(N_m2Torque(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitTorque org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitTorque(dest_unit_str));
		}

		/// <summary>
		/// 获取温度的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitTemperatureList()
		{
			// Temperature names carry the degree sign for Fahrenheit and Celsius.
			return new string[] { "K", "°F", "°C" };
		}

		public static bool ContainsInUnitTemperature(string unit)
		{
			List<string> list = new List<string>(GetUnitTemperatureList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitTemperature GetFTUnitTemperature(string unit_str)
		{
			if (unit_str != null) {
				// Lowercasing gives "k", "°f" and "°c". A bare "C" or "F" without the degree sign
				// is not recognised and falls back to kelvin.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "k") {
					return __FTUnitTemperature.Unit_K;
				}
				if (unit_str == "°f") {
					return __FTUnitTemperature.Unit_F;
				}
				if (unit_str == "°c") {
					return __FTUnitTemperature.Unit_C;
				}
			}
			return __FTUnitTemperature.Unit_K;
		}

		public static string GetUnitTemperatureStr(__FTUnitTemperature unit)
		{
			if (unit == __FTUnitTemperature.Unit_K) {
				return "K";
			}
			if (unit == __FTUnitTemperature.Unit_F) {
				return "°F";
			}
			if (unit == __FTUnitTemperature.Unit_C) {
				return "°C";
			}
			return "K";
		}

		//基准长度 K
		public static double TemperatureValue2K(double value, __FTUnitTemperature unit)
		{
			// Kelvin into the given unit, using offsets rather than pure scaling: 373.15 K becomes
			// 100 °C or 212 °F.
			if (unit == __FTUnitTemperature.Unit_K) {
				return value;
			}
			if (unit == __FTUnitTemperature.Unit_C) {
				return value - 273.15;
			}
			if (unit == __FTUnitTemperature.Unit_F) {
				return (value - 273.15) * 1.8 + 32.0;
			}
			return value;
		}

		public static double K2Temperature(double value, __FTUnitTemperature unit)
		{
			// The given unit into kelvin: 25 °C becomes 298.15 K, and 32 °F becomes 273.15 K.
			if (unit == __FTUnitTemperature.Unit_K) {
				return value;
			}
			if (unit == __FTUnitTemperature.Unit_C) {
				return value + 273.15;
			}
			if (unit == __FTUnitTemperature.Unit_F) {
				return (value - 32.0) / 1.8 + 273.15;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitTemperature org_unit, __FTUnitTemperature dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Kelvin is the pivot: 100 °C becomes 373.15 K, then (373.15 - 273.15) * 1.8 + 32 =
			// 212 °F.
			return TemperatureValue2K(K2Temperature(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitTemperature org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitTemperature(dest_unit_str));
		}

		/// <summary>
		/// 获取效率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitEfficiencyList()
		{
			// Only the percent unit exists, so every family method reduces to it.
			return new string[] {"%"};
		}

		public static bool ContainsInUnitEfficiency(string unit)
		{
			List<string> list = new List<string>(GetUnitEfficiencyList());
			return list.Contains(unit);
		}

		public static __FTUnitEfficiency GetFTUnitEfficiency(string unit_str)
		{
			if (unit_str != null) {
				unit_str = unit_str.Trim().ToLowerInvariant();
				// Both branches return the percent member, so every input, null included, gives
				// the same result.
				if (unit_str == "%") {
					return __FTUnitEfficiency.Unit_precent;
				}
			}
			return __FTUnitEfficiency.Unit_precent;
		}

		public static string GetUnitEfficiencyStr(__FTUnitEfficiency unit)
		{
			if (unit == __FTUnitEfficiency.Unit_precent) {
				return "%";
			}
			return "%";
		}

		//基准长度 %
		public static double EfficiencyValue2precent(double value, __FTUnitEfficiency unit)
		{
			// Identity for the only member; an out-of-range enum value also passes through
			// unchanged.
			if (unit == __FTUnitEfficiency.Unit_precent) {
				return value;
			}
			return value;
		}

		public static double precent2Efficiency(double value, __FTUnitEfficiency unit)
		{
			if (unit == __FTUnitEfficiency.Unit_precent) {
				return value;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitEfficiency org_unit, __FTUnitEfficiency dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Both steps are identities, so the value is returned as given.
			return precent2Efficiency(EfficiencyValue2precent(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitEfficiency org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitEfficiency(dest_unit_str));
		}

		/// <summary>
		/// 获取密度的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitDensityList()
		{
			// Two density names with a plain 3.
			return new string[] {"lb/ft3","kg/m3" };
		}

		public static bool ContainsInUnitDensity(string unit)
		{
			List<string> list = new List<string>(GetUnitDensityList());
			// A superscript three is normalised first, so "kg/m³" matches; a null unit throws from
			// Replace.
			return list.Contains(unit.Replace('³','3'));
		}

		public static __FTUnitDensity GetFTUnitDensity(string unit_str)
		{
			if (unit_str != null) {
				// Both the superscript and the plain spelling are accepted; null and unknown names
				// give kg/m³.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "kg/m3" || unit_str == "kg/m³") {
					return __FTUnitDensity.Unit_kg_m3;
				}
				if (unit_str == "lb/ft3" || unit_str == "lb/ft³") {
					return __FTUnitDensity.Unit_lb_ft3;
				}
			}
			return __FTUnitDensity.Unit_kg_m3;
		}

		public static string GetUnitDensityStr(__FTUnitDensity unit)
		{
			if (unit == __FTUnitDensity.Unit_kg_m3) {
				return "kg/m3";
			}
			if (unit == __FTUnitDensity.Unit_lb_ft3) {
				return "lb/ft3";
			}
			return "kg/m3";
		}

		//基准长度 kg/m3
		public static double DensityValue2kg_m3(double value, __FTUnitDensity unit)
		{
			// kg/m³ into the given unit: 16.01846337396 kg/m³ becomes 1 lb/ft³.
			if (unit == __FTUnitDensity.Unit_kg_m3) {
				return value;
			}
			if (unit == __FTUnitDensity.Unit_lb_ft3) {
				return value / (16.01846337396);
			}
			return value;
		}

		public static double kg_m3ToDensity(double value, __FTUnitDensity unit)
		{
			// The given unit into kg/m³: 1 lb/ft³ becomes 16.01846337396.
			if (unit == __FTUnitDensity.Unit_kg_m3) {
				return value;
			}
			if (unit == __FTUnitDensity.Unit_lb_ft3) {
				return value * (16.01846337396);
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitDensity org_unit, __FTUnitDensity dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// kg/m³ is the pivot: 1000 kg/m³ becomes about 62.43 lb/ft³.
			return DensityValue2kg_m3(kg_m3ToDensity(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitDensity org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitDensity(dest_unit_str));
		}

		/// <summary>
		/// 获取运动粘度的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitKinematicViscosityList()
		{
			// Five kinematic-viscosity names; cSt and mm2/s are listed separately but convert
			// identically.
			return new string[] { "cSt","ft2/s", "mm2/s", "m2/s","in2/s" };
		}

		public static bool ContainsInUnitKinematicViscosity(string unit)
		{
			List<string> list = new List<string>(GetUnitKinematicViscosityList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitKinematicViscosity GetFTUnitKinematicViscosity(string unit_str)
		{
			if (unit_str != null) {
				// Plain and superscript spellings are both accepted for the squared units. Null
				// and unknown names give m²/s, not the first listed unit, cSt.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "m2/s" || unit_str == "m²/s") {
					return __FTUnitKinematicViscosity.Unit_m2_s;
				}
				if (unit_str == "mm2/s" || unit_str == "mm²/s") {
					return __FTUnitKinematicViscosity.Unit_mm2_s;
				}
				if (unit_str == "ft2/s" || unit_str == "ft²/s") {
					return __FTUnitKinematicViscosity.Unit_ft2_s;
				}
				if (unit_str == "in2/s" || unit_str == "in²/s") {
					return __FTUnitKinematicViscosity.Unit_in2_s;
				}
				// Lowercasing turns "cSt" into "cst".
				if (unit_str == "cst") {
					return __FTUnitKinematicViscosity.Unit_cSt;
				}
			}
			return __FTUnitKinematicViscosity.Unit_m2_s;
		}

		public static string GetUnitKinematicViscosityStr(__FTUnitKinematicViscosity unit)
		{
			if (unit == __FTUnitKinematicViscosity.Unit_m2_s) {
				return "m2/s";
			}
			if (unit == __FTUnitKinematicViscosity.Unit_mm2_s) {
				return "mm2/s";
			}
			if (unit == __FTUnitKinematicViscosity.Unit_ft2_s) {
				return "ft2/s";
			}
			if (unit == __FTUnitKinematicViscosity.Unit_in2_s) {
				return "in2/s";
			}
			if (unit == __FTUnitKinematicViscosity.Unit_cSt) {
				return "cSt";
			}
			return "m2/s";
		}

		public static double KinematicViscosityValue2m2_s(double value, __FTUnitKinematicViscosity unit)
		{
			// m²/s into the given unit: 1e-6 m²/s becomes 1 mm²/s, which equals 1 cSt. 1 m²/s
			// becomes about 10.764 ft²/s or about 1550 in²/s.
			if (unit == __FTUnitKinematicViscosity.Unit_m2_s) {
				return value;
			}
			if (unit == __FTUnitKinematicViscosity.Unit_mm2_s) {
				return value / (1.0E-06);
			}
			if (unit == __FTUnitKinematicViscosity.Unit_cSt) {
				return value / (1.0E-06);
			}
			if (unit == __FTUnitKinematicViscosity.Unit_ft2_s) {
				return value / (0.09290304);
			}
			if (unit == __FTUnitKinematicViscosity.Unit_in2_s) {
				return value / (0.00064516);
			}
			return value;
		}

		public static double m2_sToKinematicViscosity(double value, __FTUnitKinematicViscosity unit)
		{
			// The given unit into m²/s: 46 cSt becomes 4.6e-5, and 1 ft²/s becomes 0.09290304.
			if (unit == __FTUnitKinematicViscosity.Unit_m2_s) {
				return value;
			}
			if (unit == __FTUnitKinematicViscosity.Unit_mm2_s) {
				return value * (1.0E-06);
			}
			if (unit == __FTUnitKinematicViscosity.Unit_cSt) {
				return value * (1.0E-06);
			}
			if (unit == __FTUnitKinematicViscosity.Unit_ft2_s) {
				return value * (0.09290304);
			}
			if (unit == __FTUnitKinematicViscosity.Unit_in2_s) {
				return value * (0.00064516);
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitKinematicViscosity org_unit, __FTUnitKinematicViscosity dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// m²/s is the pivot: 46 cSt becomes 4.6e-5 m²/s, then 46 mm²/s.
			return KinematicViscosityValue2m2_s(m2_sToKinematicViscosity(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitKinematicViscosity org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitKinematicViscosity(dest_unit_str));
		}

		/// <summary>
		/// 获取比热容的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitSpecificHeatList()
		{
			// Three specific-heat names written with parentheses and dots.
			return new string[] { "kJ/(kg.K)", "btu/(lb.R)", "J/(kg.K)" };
		}

		public static bool ContainsInUnitSpecificHeat(string unit)
		{
			List<string> list = new List<string>(GetUnitSpecificHeatList());
			return list.Contains(unit.Replace('²','2'));
		}

		public static __FTUnitSpecificHeat GetFTUnitSpecificHeat(string unit_str)
		{
			if (unit_str != null) {
				// Parentheses and dots must match exactly after lowercasing, so "J/kgK" is not
				// recognised and falls back to J/(kg.K).
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "j/(kg.k)") {
					return __FTUnitSpecificHeat.Unit_J_kg_K;
				}
				if (unit_str == "kj/(kg.k)") {
					return __FTUnitSpecificHeat.Unit_kJ_kg_K;
				}
				if (unit_str == "btu/(lb.r)") {
					return __FTUnitSpecificHeat.Unit_btu_lb_r;
				}
			}
			return __FTUnitSpecificHeat.Unit_J_kg_K;
		}

		public static string GetUnitSpecificHeatStr(__FTUnitSpecificHeat unit)
		{
			if (unit == __FTUnitSpecificHeat.Unit_J_kg_K) {
				return "J/(kg.K)";
			}
			if (unit == __FTUnitSpecificHeat.Unit_kJ_kg_K) {
				return "kJ/(kg.K)";
			}
			if (unit == __FTUnitSpecificHeat.Unit_btu_lb_r) {
				return "btu/(lb.R)";
			}
			return "J/(kg.K)";
		}

		public static double SpecificHeatValue2J_kg_K(double value, __FTUnitSpecificHeat unit)
		{
			// J/(kg·K) into the given unit: 4186.8 J/(kg·K) becomes 4.1868 kJ/(kg·K) or 1
			// btu/(lb·R).
			if (unit == __FTUnitSpecificHeat.Unit_J_kg_K) {
				return value;
			}
			if (unit == __FTUnitSpecificHeat.Unit_kJ_kg_K) {
				return value / 1000.0;
			}
			if (unit == __FTUnitSpecificHeat.Unit_btu_lb_r) {
				return value / 4186.8;
			}
			return value;
		}

		public static double J_kg_KToSpecificHeat(double value, __FTUnitSpecificHeat unit)
		{
			// The given unit into J/(kg·K): 1 btu/(lb·R) becomes 4186.8.
			if (unit == __FTUnitSpecificHeat.Unit_J_kg_K) {
				return value;
			}
			if (unit == __FTUnitSpecificHeat.Unit_kJ_kg_K) {
				return value*1000.0;
			}
			if (unit == __FTUnitSpecificHeat.Unit_btu_lb_r) {
				return value*4186.8;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitSpecificHeat org_unit, __FTUnitSpecificHeat dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// J/(kg·K) is the pivot: 2 kJ/(kg.K) becomes 2000 J/(kg.K), then about 0.4777
			// btu/(lb.R).
			return SpecificHeatValue2J_kg_K(J_kg_KToSpecificHeat(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitSpecificHeat org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitSpecificHeat(dest_unit_str));
		}

		/// <summary>
		/// 获取压缩率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitCompressibilityList()
		{
			// Four compressibility names; the gallon forms contain a space before "gal2".
			return new string[] { "MPa.min2/l2", "bar.min2/l2", "psi.min2/US gal2", "psi.min2/UK gal2" };
		}

		public static bool ContainsInUnitCompressibility(string unit)
		{
			List<string> list = new List<string>(GetUnitCompressibilityList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitCompressibility GetFTUnitCompressibility(string unit_str)
		{
			if (unit_str != null) {
				// The superscript variant needs superscripts on both the time and the volume term,
				// so a mix such as "mpa.min²/l2" falls back to MPa.min2/l2.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "mpa.min2/l2" || unit_str == "mpa.min²/l²") {
					return __FTUnitCompressibility.Unit_MPa_min2_l2;
				}
				if (unit_str == "bar.min2/l2" || unit_str == "bar.min²/l²") {
					return __FTUnitCompressibility.Unit_bar_min2_l2;
				}
				if (unit_str == "psi.min2/us gal2" || unit_str == "psi.min²/us gal²") {
					return __FTUnitCompressibility.Unit_psi_min2_usgal2;
				}
				if (unit_str == "psi.min2/uk gal2" || unit_str == "psi.min²/uk gal²") {
					return __FTUnitCompressibility.Unit_psi_min2_ukgal2;
				}
			}
			return __FTUnitCompressibility.Unit_MPa_min2_l2;
		}

		public static string GetUnitCompressibilityStr(__FTUnitCompressibility unit)
		{
			if (unit == __FTUnitCompressibility.Unit_MPa_min2_l2) {
				return "MPa.min2/l2";
			}
			if (unit == __FTUnitCompressibility.Unit_bar_min2_l2) {
				return "bar.min2/l2";
			}
			if (unit == __FTUnitCompressibility.Unit_psi_min2_usgal2) {
				return "psi.min2/US gal2";
			}
			if (unit == __FTUnitCompressibility.Unit_psi_min2_ukgal2) {
				return "psi.min2/UK gal2";
			}
			return "MPa.min2/l2";
		}

		public static double CompressibilityValue2MPa_min2_l2(double value, __FTUnitCompressibility unit)
		{
			// MPa·min²/l² into the given unit: 1 becomes 10 bar·min²/l², or 2106.41333475507 and
			// 3038.04619897917 in the US and UK psi forms.
			if (unit == __FTUnitCompressibility.Unit_MPa_min2_l2) {
				return value;
			}
			if (unit == __FTUnitCompressibility.Unit_bar_min2_l2) {
				return value * 10.0;
			}
			if (unit == __FTUnitCompressibility.Unit_psi_min2_usgal2) {
				return value * 2106.41333475507;
			}
			if (unit == __FTUnitCompressibility.Unit_psi_min2_ukgal2) {
				return value * 3038.04619897917;
			}
			return value;
		}

		public static double MPa_min2_l2ToCompressibility(double value, __FTUnitCompressibility unit)
		{
			// The given unit into MPa·min²/l², dividing by the same factors: 10 bar.min2/l2
			// becomes 1.
			if (unit == __FTUnitCompressibility.Unit_MPa_min2_l2) {
				return value;
			}
			if (unit == __FTUnitCompressibility.Unit_bar_min2_l2) {
				return value / 10.0;
			}
			if (unit == __FTUnitCompressibility.Unit_psi_min2_usgal2) {
				return value / 2106.41333475507;
			}
			if (unit == __FTUnitCompressibility.Unit_psi_min2_ukgal2) {
				return value / 3038.04619897917;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitCompressibility org_unit, __FTUnitCompressibility dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// MPa.min2/l2 is the pivot: 20 bar.min2/l2 becomes 2, then about 4212.83 psi.min2/US
			// gal2.
			return CompressibilityValue2MPa_min2_l2(MPa_min2_l2ToCompressibility(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitCompressibility org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitCompressibility(dest_unit_str));
		}

		/// <summary>
		/// 获取减震器泄漏系数的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitDragCoefficientList()
		{
			// Three drag-coefficient names, separated by dots and a slash.
			return new string[] { "N.s/m", "lbf.s/in", "lbf.s/ft" };
		}

		public static bool ContainsInUnitDragCoefficient(string unit)
		{
			List<string> list = new List<string>(GetUnitDragCoefficientList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitDragCoefficient GetFTUnitDragCoefficient(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased, so "LBF.S/IN" resolves; null and unknown names give N.s/m.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "n.s/m") {
					return __FTUnitDragCoefficient.Unit_N_s_m;
				}
				if (unit_str == "lbf.s/in") {
					return __FTUnitDragCoefficient.Unit_lbf_s_in;
				}
				if (unit_str == "lbf.s/ft") {
					return __FTUnitDragCoefficient.Unit_lbf_s_ft;
				}
			}
			return __FTUnitDragCoefficient.Unit_N_s_m;
		}

		public static string GetUnitDragCoefficientStr(__FTUnitDragCoefficient unit)
		{
			if (unit == __FTUnitDragCoefficient.Unit_N_s_m) {
				return "N.s/m";
			}
			if (unit == __FTUnitDragCoefficient.Unit_lbf_s_in) {
				return "lbf.s/in";
			}
			if (unit == __FTUnitDragCoefficient.Unit_lbf_s_ft) {
				return "lbf.s/ft";
			}
			return "N.s/m";
		}

		public static double DragCoefficientValue2N_s_m(double value, __FTUnitDragCoefficient unit)
		{
			// N·s/m into the given unit: 175.1268352464764 N·s/m becomes 1 lbf·s/in, and
			// 14.593902937206364 becomes 1 lbf·s/ft.
			if (unit == __FTUnitDragCoefficient.Unit_N_s_m) {
				return value;
			}
			if (unit == __FTUnitDragCoefficient.Unit_lbf_s_in) {
				return value / 175.1268352464764;
			}
			if (unit == __FTUnitDragCoefficient.Unit_lbf_s_ft) {
				return value / 14.593902937206364;
			}
			return value;
		}

		public static double N_s_mDragCoefficient(double value, __FTUnitDragCoefficient unit)
		{
			// The given unit into N·s/m, multiplying by the same factors.
			if (unit == __FTUnitDragCoefficient.Unit_N_s_m) {
				return value;
			}
			if (unit == __FTUnitDragCoefficient.Unit_lbf_s_in) {
				return value * (175.1268352464764);
			}
			if (unit == __FTUnitDragCoefficient.Unit_lbf_s_ft) {
				return value * (14.593902937206364);
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitDragCoefficient org_unit, __FTUnitDragCoefficient dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// N·s/m is the pivot: 1 lbf.s/in becomes about 175.13 N.s/m, then 12 lbf.s/ft.
			return DragCoefficientValue2N_s_m(N_s_mDragCoefficient(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitDragCoefficient org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitDragCoefficient(dest_unit_str));
		}

		/// <summary>
		/// 获取节流阀泄漏系数的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitValveLeakageCoefficientList()
		{
			// Three valve-leakage names, each with a parenthesised denominator.
			return new string[] { "l/(min.bar)", "US gal/(min.psi)", "UK gal/(min.psi)" };
		}

		public static bool ContainsInUnitValveLeakageCoefficient(string unit)
		{
			List<string> list = new List<string>(GetUnitValveLeakageCoefficientList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitValveLeakageCoefficient GetFTUnitValveLeakageCoefficient(string unit_str)
		{
			if (unit_str != null) {
				// The gallon forms keep their inner space after lowercasing; null and unknown
				// names give l/(min.bar).
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "l/(min.bar)") {
					return __FTUnitValveLeakageCoefficient.Unit_l_min_bar;
				}
				if (unit_str == "us gal/(min.psi)") {
					return __FTUnitValveLeakageCoefficient.Unit_us_gal_min_psi;
				}
				if (unit_str == "uk gal/(min.psi)") {
					return __FTUnitValveLeakageCoefficient.Unit_uk_gal_min_psi;
				}
			}
			return __FTUnitValveLeakageCoefficient.Unit_l_min_bar;
		}

		public static string GetUnitValveLeakageCoefficientStr(__FTUnitValveLeakageCoefficient unit)
		{
			if (unit == __FTUnitValveLeakageCoefficient.Unit_l_min_bar) {
				return "l/(min.bar)";
			}
			if (unit == __FTUnitValveLeakageCoefficient.Unit_us_gal_min_psi) {
				return "US gal/(min.psi)";
			}
			if (unit == __FTUnitValveLeakageCoefficient.Unit_uk_gal_min_psi) {
				return "UK gal/(min.psi)";
			}
			return "l/(min.bar)";
		}

		public static double ValveLeakageCoefficientValue2l_min_bar(double value, __FTUnitValveLeakageCoefficient unit)
		{
			// l/(min·bar) into the given unit, dividing by 54.90275848735496 for US and
			// 65.93546371539998 for UK gallons.
			if (unit == __FTUnitValveLeakageCoefficient.Unit_l_min_bar) {
				return value;
			}
			if (unit == __FTUnitValveLeakageCoefficient.Unit_us_gal_min_psi) {
				return value / 54.90275848735496;
			}
			if (unit == __FTUnitValveLeakageCoefficient.Unit_uk_gal_min_psi) {
				return value / 65.93546371539998;
			}
			return value;
		}

		public static double l_min_barValveLeakageCoefficient(double value, __FTUnitValveLeakageCoefficient unit)
		{
			if (unit == __FTUnitValveLeakageCoefficient.Unit_l_min_bar) {
				return value;
			}
			if (unit == __FTUnitValveLeakageCoefficient.Unit_us_gal_min_psi) {
				// The given unit into l/(min·bar): 1 US gal/(min.psi) becomes 54.90275848735496.
				return value * (54.90275848735496);
			}
			if (unit == __FTUnitValveLeakageCoefficient.Unit_uk_gal_min_psi) {
				return value * (65.93546371539998);
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitValveLeakageCoefficient org_unit, __FTUnitValveLeakageCoefficient dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// l/(min.bar) is the pivot: 1 US gal/(min.psi) becomes about 54.90 l/(min.bar), then
			// about 0.8327 UK gal/(min.psi).
			return ValveLeakageCoefficientValue2l_min_bar(l_min_barValveLeakageCoefficient(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitValveLeakageCoefficient org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitValveLeakageCoefficient(dest_unit_str));
		}

		/// <summary>
		/// 获取流体粘度的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitDynamicViscosityList()
		{
			// Four rotary damping names, each ending in "/rad".
			return new string[] { "N.m.s/rad", "dN.m.s/rad", "in.lb.s/rad", "ft.lb.s/rad" };
		}

		public static bool ContainsInUnitDynamicViscosity(string unit)
		{
			List<string> list = new List<string>(GetUnitDynamicViscosityList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitDynamicViscosity GetFTUnitDynamicViscosity(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased, so "N.M.S/RAD" resolves; null and unknown names give N.m.s/rad.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "n.m.s/rad") {
					return __FTUnitDynamicViscosity.Unit_N_m_s_rad;
				}
				if (unit_str == "dn.m.s/rad") {
					return __FTUnitDynamicViscosity.Unit_dN_m_s_rad;
				}
				if (unit_str == "in.lb.s/rad") {
					return __FTUnitDynamicViscosity.Unit_in_lb_s_rad;
				}
				if (unit_str == "ft.lb.s/rad") {
					return __FTUnitDynamicViscosity.Unit_ft_lb_s_rad;
				}
			}
			return __FTUnitDynamicViscosity.Unit_N_m_s_rad;
		}

		public static string GetUnitDynamicViscosityStr(__FTUnitDynamicViscosity unit)
		{
			if (unit == __FTUnitDynamicViscosity.Unit_N_m_s_rad) {
				return "N.m.s/rad";
			}
			if (unit == __FTUnitDynamicViscosity.Unit_dN_m_s_rad) {
				return "dN.m.s/rad";
			}
			if (unit == __FTUnitDynamicViscosity.Unit_in_lb_s_rad) {
				return "in.lb.s/rad";
			}
			if (unit == __FTUnitDynamicViscosity.Unit_ft_lb_s_rad) {
				return "ft.lb.s/rad";
			}
			return "N.m.s/rad";
		}

		public static double DynamicViscosityValue2N_m_s_rad(double value, __FTUnitDynamicViscosity unit)
		{
			// Uses the same factors as the torque family: 1 N.m.s/rad becomes 10 dN.m.s/rad or
			// about 8.851 in.lb.s/rad. The reverse method multiplies by the same factors.
			if (unit == __FTUnitDynamicViscosity.Unit_N_m_s_rad) {
				return value;
			}
			if (unit == __FTUnitDynamicViscosity.Unit_dN_m_s_rad) {
				return value * 10.0;
			}
			if (unit == __FTUnitDynamicViscosity.Unit_in_lb_s_rad) {
				return value / (0.1129848290276167);
			}
			if (unit == __FTUnitDynamicViscosity.Unit_ft_lb_s_rad) {
				return value / (1.3558179483314003);
			}
			return value;
		}

		public static double N_m_s_radDynamicViscosity(double value, __FTUnitDynamicViscosity unit)
		{
			if (unit == __FTUnitDynamicViscosity.Unit_N_m_s_rad) {
				return value;
			}
			if (unit == __FTUnitDynamicViscosity.Unit_dN_m_s_rad) {
				return value / 10.0;
			}
			if (unit == __FTUnitDynamicViscosity.Unit_in_lb_s_rad) {
				return value * (0.1129848290276167);
			}
			if (unit == __FTUnitDynamicViscosity.Unit_ft_lb_s_rad) {
				return value * (1.3558179483314003);
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitDynamicViscosity org_unit, __FTUnitDynamicViscosity dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// N.m.s/rad is the pivot: 12 in.lb.s/rad becomes about 1.3558, then about 1
			// ft.lb.s/rad.
			return DynamicViscosityValue2N_m_s_rad(N_m_s_radDynamicViscosity(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitDynamicViscosity org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitDynamicViscosity(dest_unit_str));
		}

		/// <summary>
		/// 获取旋转部件惯量的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitInertiaList()
		{
			// Two inertia names with a plain 2.
			return new string[] {"kg.m2", "lb.ft2" };
		}

		public static bool ContainsInUnitInertia(string unit)
		{
			List<string> list = new List<string>(GetUnitInertiaList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitInertia GetFTUnitInertia(string unit_str)
		{
			if (unit_str != null) {
				// The parser does not normalise "²", so "kg.m²" and "lb.ft²" both fall back to
				// kg.m2, even though ContainsInUnitInertia accepts them.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "kg.m2") {
					return __FTUnitInertia.Unit_kg_m2;
				}
				if (unit_str == "lb.ft2") {
					return __FTUnitInertia.Unit_lb_ft2;
				}
			}
			return __FTUnitInertia.Unit_kg_m2;
		}

		public static string GetUnitInertiaStr(__FTUnitInertia unit)
		{
			if (unit == __FTUnitInertia.Unit_kg_m2) {
				return "kg.m2";
			}
			if (unit == __FTUnitInertia.Unit_lb_ft2) {
				return "lb.ft2";
			}
			return "kg.m2";
		}

		public static double InertiaValue2kg_m2(double value, __FTUnitInertia unit)
		{
			if (unit == __FTUnitInertia.Unit_kg_m2) {
				return value;
			}
			// kg·m² into the given unit: 0.0421401100938048 kg·m² becomes 1 lb·ft².
			if (unit == __FTUnitInertia.Unit_lb_ft2) {
				return value / 0.0421401100938048;
			}
			return value;
		}

		public static double kg_m2Inertia(double value, __FTUnitInertia unit)
		{
			if (unit == __FTUnitInertia.Unit_kg_m2) {
				return value;
			}
			if (unit == __FTUnitInertia.Unit_lb_ft2) {
				// The given unit into kg·m²: 1 lb·ft² becomes 0.0421401100938048.
				return value * 0.0421401100938048;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitInertia org_unit, __FTUnitInertia dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// kg.m2 is the pivot: 1 kg.m2 becomes about 23.73 lb.ft2.
			return InertiaValue2kg_m2(kg_m2Inertia(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitInertia org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitInertia(dest_unit_str));
		}

		/// <summary>
		/// 获取重力加速度的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitGravityAccelerationList()
		{
			// A single gravity-acceleration name.
			return new string[] {"ms2"};
		}

		public static bool ContainsInUnitGravityAcceleration(string unit)
		{
			List<string> list = new List<string>(GetUnitGravityAccelerationList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitGravityAcceleration GetFTUnitGravityAcceleration(string unit_str)
		{
			if (unit_str != null) {
				unit_str = unit_str.Trim().ToLowerInvariant();
				// Both branches return the single member, so every input, null included, gives it.
				if (unit_str == "ms2") {
					return __FTUnitGravityAcceleration.Unit_ms2;
				}
			}
			return __FTUnitGravityAcceleration.Unit_ms2;
		}

		public static string GetUnitGravityAccelerationStr(__FTUnitGravityAcceleration unit)
		{
			if (unit == __FTUnitGravityAcceleration.Unit_ms2) {
				return "ms2";
			}
			return "ms2";
		}

		public static double GravityAccelerationValue2ms2(double value, __FTUnitGravityAcceleration unit)
		{
			// Identity for the only member.
			if (unit == __FTUnitGravityAcceleration.Unit_ms2) {
				return value;
			}
			return value;
		}

		public static double ms2GravityAcceleration(double value, __FTUnitGravityAcceleration unit)
		{
			if (unit == __FTUnitGravityAcceleration.Unit_ms2) {
				return value;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitGravityAcceleration org_unit, __FTUnitGravityAcceleration dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Both steps are identities, so the value is returned as given.
			return ms2GravityAcceleration(GravityAccelerationValue2ms2(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitGravityAcceleration org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitGravityAcceleration(dest_unit_str));
		}

		/// <summary>
		/// 获取导线电阻率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitResistivityList()
		{
			// Two resistivity names; "uOhm.m" uses a plain u, and there is no micro-sign
			// normalisation here.
			return new string[] {"Ohm.mm2/m", "uOhm.m" };
		}

		public static bool ContainsInUnitResistivity(string unit)
		{
			List<string> list = new List<string>(GetUnitResistivityList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static __FTUnitResistivity GetFTUnitResistivity(string unit_str)
		{
			if (unit_str != null) {
				// Lowercased, so "UOHM.M" resolves; null and unknown names give Ohm.mm2/m.
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "ohm.mm2/m") {
					return __FTUnitResistivity.Unit_Ohm_mm2_m;
				}
				if (unit_str == "uohm.m") {
					return __FTUnitResistivity.Unit_uOhm_m;
				}
			}
			return __FTUnitResistivity.Unit_Ohm_mm2_m;
		}

		public static string GetUnitResistivityStr(__FTUnitResistivity unit)
		{
			if (unit == __FTUnitResistivity.Unit_Ohm_mm2_m) {
				return "Ohm.mm2/m";
			}
			if (unit == __FTUnitResistivity.Unit_uOhm_m) {
				return "uOhm.m";
			}
			return "Ohm.mm2/m";
		}

		public static double ResistivityValue2Ohm_mm2_m(double value, __FTUnitResistivity unit)
		{
			// Both units use a factor of one, so 0.0175 Ohm.mm2/m converts to 0.0175 uOhm.m and
			// back unchanged.
			if (unit == __FTUnitResistivity.Unit_Ohm_mm2_m) {
				return value;
			}
			if (unit == __FTUnitResistivity.Unit_uOhm_m) {
				return value;
			}
			return value;
		}

		public static double Ohm_mm2_mResistivity(double value, __FTUnitResistivity unit)
		{
			if (unit == __FTUnitResistivity.Unit_Ohm_mm2_m) {
				return value;
			}
			if (unit == __FTUnitResistivity.Unit_uOhm_m) {
				return value;
			}
			return value;
		}

		public static double Value2Value(double val, __FTUnitResistivity org_unit, __FTUnitResistivity dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			// Both steps are identities, so the value is returned as given.
			return Ohm_mm2_mResistivity(ResistivityValue2Ohm_mm2_m(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, __FTUnitResistivity org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitResistivity(dest_unit_str));
		}

		/// <summary>
		/// 获取电压接触率的单位的字符列表
		/// </summary>
		/// <returns></returns>
		public static string[] GetUnitVoltageContactRateList()
		{
			// A single voltage-rate name.
			return new string[] { "V/us" };
		}

		public static bool ContainsInUnitVoltageContactRate(string unit)
		{
			List<string> list = new List<string>(GetUnitVoltageContactRateList());
			return list.Contains(unit.Replace('²', '2'));
		}

		public static FTUnitVoltageContactRate GetFTUnitVoltageContactRate(string unit_str)
		{
			// Every path returns Unit_V_us, the fallback included, so null and any other string
			// give the same member.
			if (unit_str != null) {
				unit_str = unit_str.Trim().ToLowerInvariant();
				if (unit_str == "V/us") {
					return FTUnitVoltageContactRate.Unit_V_us;
				}
			}
			return FTUnitVoltageContactRate.Unit_V_us;
		}

		public static string GetUnitVoltageContactRateStr(FTUnitVoltageContactRate unit)
		{
			if (unit == FTUnitVoltageContactRate.Unit_V_us) {
				return "V/us";
			}
			return "V/us";
		}

		/// <summary>
		/// Identity, as is its reverse; the family has only this one unit.
		/// </summary>
		public static double VoltageContactRateValue2V_us(double value, FTUnitVoltageContactRate unit)
		{
			if (unit == FTUnitVoltageContactRate.Unit_V_us) {
				return value;
			}
			return value;
		}

		public static double V_usVoltageContactRate(double value, FTUnitVoltageContactRate unit)
		{
			if (unit == FTUnitVoltageContactRate.Unit_V_us) {
				return value;
			}
			return value;
		}

		public static double Value2Value(double val, FTUnitVoltageContactRate org_unit, FTUnitVoltageContactRate dest_unit)
		{
			if (org_unit == dest_unit) {
				return val;
			}

			return V_usVoltageContactRate(VoltageContactRateValue2V_us(val, org_unit), dest_unit);
		}

		public static double Value2Value(double val, FTUnitVoltageContactRate org_unit, string dest_unit_str)
		{
			return Value2Value(val, org_unit, GetFTUnitVoltageContactRate(dest_unit_str));
		}

		public static string utol(string str)
		{
			// Encodes the string as UTF-16, converts those bytes into Encoding.Default, then
			// decodes them again with Encoding.Default. Characters the default code page cannot
			// hold are lost or substituted in the Convert step. A null str throws from GetBytes.
			System.Text.Encoding orig_encoding = System.Text.Encoding.Default;
			System.Text.Encoding dest_encoding = System.Text.Encoding.Unicode;
			byte[] org_bytes = dest_encoding.GetBytes(str);
			// Encoding.Convert does the cross-code-page mapping; only the bytes it produces reach
			// the decode below.
			byte[] dest_bytes = System.Text.Encoding.Convert(dest_encoding, orig_encoding, org_bytes);
			string dest_str = System.Text.Encoding.Default.GetString(dest_bytes);

			return dest_str;
		}

		/// <summary>
		/// unicode字符串转colunicode字符串
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string utooem(string str)
		{
			// The target is code page 1251, but the resulting bytes are read back with
			// Encoding.Default, so each byte is interpreted under the platform default rather than
			// code page 1251.
			System.Text.Encoding orig_encoding = System.Text.Encoding.GetEncoding(1251);
			System.Text.Encoding dest_encoding = System.Text.Encoding.Unicode;
			byte[] org_bytes = dest_encoding.GetBytes(str);
			byte[] dest_bytes = System.Text.Encoding.Convert(dest_encoding, orig_encoding, org_bytes);
			string dest_str = System.Text.Encoding.Default.GetString(dest_bytes);

			return dest_str;
		}

		public static string ltou(string str)
		{
			// Same steps as utol: UTF-16 to Encoding.Default bytes, then decoded with
			// Encoding.Default.
			System.Text.Encoding orig_encoding = System.Text.Encoding.Default;
			System.Text.Encoding dest_encoding = System.Text.Encoding.Unicode;
			byte[] org_bytes = dest_encoding.GetBytes(str);
			byte[] dest_bytes = System.Text.Encoding.Convert(dest_encoding, orig_encoding, org_bytes);
			string dest_str_gbk = System.Text.Encoding.Default.GetString(dest_bytes);
			return dest_str_gbk;
		}

		public static string oemtou(string str)
		{
			// Re-encodes into code page 10081 and decodes the bytes with Encoding.Default. An
			// unavailable code page makes GetEncoding throw, and this method does not catch it.
			System.Text.Encoding orig_encoding = System.Text.Encoding.GetEncoding(10081);
			System.Text.Encoding dest_encoding = System.Text.Encoding.Unicode;
			byte[] org_bytes = dest_encoding.GetBytes(str);
			byte[] dest_bytes = System.Text.Encoding.Convert(dest_encoding, orig_encoding, org_bytes);
			string dest_str_gbk = System.Text.Encoding.Default.GetString(dest_bytes);
			return dest_str_gbk;
		}

		public static string gb2312tou(string str)
		{
			// Re-encodes into code page 936 and decodes the bytes with Encoding.Default; a null
			// str throws from GetBytes.
			System.Text.Encoding orig_encoding = System.Text.Encoding.GetEncoding(936);//gbk
			System.Text.Encoding dest_encoding = System.Text.Encoding.Unicode;
			byte[] org_bytes = dest_encoding.GetBytes(str);
			byte[] dest_bytes = System.Text.Encoding.Convert(dest_encoding, orig_encoding, org_bytes);
			string dest_str_gbk = System.Text.Encoding.Default.GetString(dest_bytes);
			return dest_str_gbk;
		}

		/// <summary>
		/// Lookup string indexed by the byte value minus 128 in asciiToUni; its contents are used
		/// as given.
		/// </summary>
		private static string table = "ÇüéâäàåçêëèïîìÄÅÉæÆôöòûùÿÖÜø£Ø×ƒáíóúñÑªº¿®¬½¼¡«»¦¦¦¦¦ÁÂÀ©¦¦++¢¥++--+-+ãÃ++--¦-+¤ðÐÊËÈiÍÎÏ++¦_¦Ì¯ÓßÔÒõÕµþÞÚÛÙýÝ¯´\u00AD±=¾¶§÷¸°¨·¹³²¦";

		/// <summary>
		/// param c: Acsii码值,大于等于128
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static string asciiToUni(byte c)
		{
			// Shifts the byte so that 128 lands on index 0: 128 reads table[0], and 130 reads
			// table[2].
			c -= 128;

			// An index past the end of the table gives "?".
			if (c >= 0 && c < (table.Length))
			{
				return table[c].ToString();
			}
			//超出Acsii值
			return "?";
		}

		/// <summary>
		/// 将Dbf中的数据字符串转换成普通的字符串
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string stringFromDbf(string str)
		{
			// Undoes a %1 to %9 escape scheme: "%1" becomes "%", "%4" becomes "<" and "%9" becomes
			// ",". A null str throws from Replace.
			string newstr = str.Replace("%1", "%");
			newstr = newstr.Replace("%2", "'");
			newstr = newstr.Replace("%3", "\"");
			newstr = newstr.Replace("%4", "<");
			newstr = newstr.Replace("%5", ">");
			newstr = newstr.Replace("%6", "&");
			newstr = newstr.Replace("%7", ";");
			newstr = newstr.Replace("%8", "=");
			newstr = newstr.Replace("%9", ",");
			return newstr;
		}

		/// <summary>
		/// 将Xml中的数据字符串转换成普通的字符串(XML需要再转换回来)
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string stringFromXml(string str)
		{
			// Replaces five hex character references with their characters. Replace is ordinal and
			// case-sensitive, so "&#x3c;" and decimal forms such as "&#60;" are left as they are.
			// A null str throws.
			string newstr = str.Replace("&#x26;", "&");
			newstr = newstr.Replace("&#x22;", "\"");
			newstr = newstr.Replace("&#x27;", "'");
			newstr = newstr.Replace("&#x3C;", "<");
			newstr = newstr.Replace("&#x3E;", ">");
			return newstr;
		}

		/// <summary>
		/// 按数字排序方法
		/// </summary>
		/// <param name="s">待排序字符串</param>
		public static string StrCompare(string s)
		{
			// Builds a sort key in which each digit run becomes an eight-digit, zero-padded number
			// and other text is kept: "a12b" gives "a00000012b" and "x5" gives "x00000005". Plain
			// string ordering of the keys therefore puts x5 before x12.
			try
			{
				// Null or empty input gives an empty key rather than throwing.
				if (string.IsNullOrEmpty(s))
				{
					return string.Empty;
				}
				// Capacity is only an initial size; the builder grows if padding makes the key
				// longer.
				System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length * 8);
				// \d* and \D* each yield an empty match at every position holding the other kind
				// of character, plus one at the end. For "a12b", mcC is "", "12", "", "" and mcW
				// is "a", "", "", "b", "".
				System.Text.RegularExpressions.MatchCollection mcC = System.Text.RegularExpressions.Regex.Matches(s, @"\d*");
				System.Text.RegularExpressions.MatchCollection mcW = System.Text.RegularExpressions.Regex.Matches(s, @"\D*");
				// c and w walk the two match lists. i only caps the number of steps, since each
				// step consumes one whole run.
				for (int i = 0, w = 0, c = 0; i < s.Length; i++)
				{
					if (c < mcC.Count && mcC[c].Length > 0)
					{
						// A digit run is emitted padded to eight digits, and w then skips the
						// empty \D* matches inside the run, one per digit, so "12" moves w past
						// two entries. A run beyond int range makes int.Parse throw; a nine- or
						// ten-digit run within range is emitted unpadded.
						sb.Append(string.Format("{0:D8}", int.Parse(mcC[c].Value)));
						w += mcC[c].Value.Length;
						c += 1;
					}
					else if (w < mcW.Count && mcW[w].Length > 0)
					{
						// A text run is copied as is, and c skips the empty \d* matches inside it,
						// one per character.
						sb.Append(mcW[w].Value);
						c += mcW[w].Value.Length;
						w += 1;
					}
					else
					{
						// Both current matches are empty only at the end of the string.
						break;
					}
				}
				return sb.ToString();
			}
			catch
			{
				// Any parse failure returns the input itself rather than a key.
				return s;
			}
		}

		/// <summary>
		/// 对字符串进行Utf8编码
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string StringToHex(string str)
		{
			// Writes the UTF-8 bytes as two hex digits each: "A" gives "41" and "é" gives "c3a9".
			// A null str makes GetBytes throw, and the catch then returns null.
			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
				foreach (byte b in bytes)
				{
					sb.Append(b.ToString("X2"));
				}
				// X2 produces uppercase digits, which are lowered here, so the output is always
				// lowercase hex.
				return sb.ToString().ToLower();
			}
			catch
			{
				return str;
			}
		}

		/// <summary>
		/// 对utf8编码的字符串数据进行解码
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string HexToString(string value)
		{
			try
			{
				// value itself is reassigned, so on any failure the returned string is the
				// uppercased input: "zz" comes back as "ZZ". A null value throws here, and the
				// catch returns null.
				value = value.ToUpper();
				// Length / 2 bytes are read, so a trailing odd character is ignored: "4142a"
				// decodes to "AB".
				byte[] data = new byte[value.Length / 2];

				for (int i = 0; i < data.Length; i++)
				{
					// Each pair is parsed as base 16; a non-hex pair throws and ends in the catch.
					data[i] = System.Convert.ToByte(value.Substring(i * 2, 2), 16);
				}


				// Bytes that are not valid UTF-8 decode to replacement characters instead of
				// throwing.
				return System.Text.Encoding.UTF8.GetString(data);
			}
			catch
			{
				return value;
			}
		}

		#endregion
	}
}
