using Microsoft.Win32.SafeHandles;
using System.IO.MemoryMappedFiles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text;  
using System.Diagnostics;
using imx;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using FTLib;
using InputBinding = FTLib.ControllerAxisSetting;

namespace FTLib {
    public partial class Gamepad {
        [DllImport("ftgp32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "checkGamepadDll")]
        private static extern int CheckGamepadDll_32();
        [DllImport("ftgp64.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "checkGamepadDll")]
        private static extern int CheckGamepadDll_64();

        unsafe public delegate int GetControllersDataDelegate(out ControllerData* GPDatas, ref int GPDatasSize, IntPtr wndHnd, int cDataSize);
        public static GetControllersDataDelegate GetControllersData;

        [DllImport("ftgp32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "getControllersData")]
        unsafe private static extern int GetControllersData_32(out ControllerData* GPDatas, ref int GPDatasSize, IntPtr wndHnd, int cDataSize);
        [DllImport("ftgp64.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "getControllersData")]
        unsafe private static extern int GetControllersData_64(out ControllerData* GPDatas, ref int GPDatasSize, IntPtr wndHnd, int cDataSize);

        public delegate int UpdateControllersDataDelegate();
        public static UpdateControllersDataDelegate UpdateControllersData;

        [DllImport("ftgp32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "updateControllersData")]
        private static extern int UpdateControllersData_32();
        [DllImport("ftgp64.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "updateControllersData")]
        private static extern int UpdateControllersData_64();

        public delegate int SetVibrationDelegate(int controllerIndex, int forceLeft, int forceRight);
        public static SetVibrationDelegate SetVibration;

        [DllImport("ftgp32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "setVibration")]
        private static extern int SetVibration_32(int controllerIndex, int forceLeft, int forceRight);
        [DllImport("ftgp64.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "setVibration")]
        private static extern int SetVibration_64(int controllerIndex, int forceLeft, int forceRight);

        public delegate void DeleteDirectInputDelegate();
        public static DeleteDirectInputDelegate DeleteDirectInput;

        [DllImport("ftgp32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "deleteDirectInput")]
        private static extern void DeleteDirectInput_32();
        [DllImport("ftgp64.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "deleteDirectInput")]
        private static extern void DeleteDirectInput_64();

        private static int MaxNumControllers = 12;

        private static ControllerData[] oldData;
        private static ControllerData[] newData;
        private static int[] id;
        private static int[] forceLeft;
        private static int[] forceRight;
        private static int dataCPP_size;
        unsafe private static ControllerData* dataCPP;

        private static IntPtr wndHandle;
        private static Dictionary<string, InputBinding> labelDic = new Dictionary<string, InputBinding>();
        private static Regex labelRegex = new Regex(@"(?<controllerNumber>\d{1,2})\.((?<buttonNumber>\d{1,3})|(?<axis>XR|YR|ZR|X|Y|Z)|Wheel\.(?<axis1>XR|YR|ZR|X|Y|Z)\.(?<axis2>XR|YR|ZR|X|Y|Z))");

        private static double valueDivider = 10000;
        private static double wheelPrecision = 0.3;
        private static double axisThreshold = 0.3;

        private static BackgroundWorker gamepadThread = new BackgroundWorker();
        private static int ticksPerSecond = 20;
        private static bool learnStart = true;

        private static double[] sXa;
        private static double[] sYa;
        private static double[] sZa;
        private static double[] sXr;
        private static double[] sYr;
        private static double[] sZr;

        private static Queue<int> buttonsDown;
        private static Mode guiMode;
        private static List<string> continousWheels = new List<string>();


        /// <summary>
        /// Native entry points are bound once per process according to its bitness. The working
        /// directory is switched to the application folder so that the matching ftgp32.dll or
        /// ftgp64.dll is found there, and the finally block always restores it. If the library
        /// check does not return 1, or a load throws, every delegate stays null.
        /// </summary>
        unsafe static Gamepad() {
            string currentDirectory = System.IO.Directory.GetCurrentDirectory();
            try {
                System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);
                bool is64bit = Environment.Is64BitProcess;
                if (is64bit) {
                    if (CheckGamepadDll_64() != 1) return;
                    GetControllersData = GetControllersData_64;
                    UpdateControllersData = UpdateControllersData_64;
                    SetVibration = SetVibration_64;
                    DeleteDirectInput = DeleteDirectInput_64;
                }
                else {
                    if (CheckGamepadDll_32() != 1) return;
                    GetControllersData = GetControllersData_32;
                    UpdateControllersData = UpdateControllersData_32;
                    SetVibration = SetVibration_32;
                    DeleteDirectInput = DeleteDirectInput_32;
                }
            }
            catch { }
            finally {
                System.IO.Directory.SetCurrentDirectory(currentDirectory);
            }
        }
        private static bool initialized = false;
        /// <summary>
        /// One-time setup. The background worker handlers are attached and initialized is set only
        /// when the first enumeration reports success (0). Any other result leaves the class
        /// uninitialized, so the next call tries again. The working directory is switched here as
        /// well so the native library is found.
        /// </summary>
        private static void init() {
            if (!initialized) {
                string currentDirectory = System.IO.Directory.GetCurrentDirectory();
                System.IO.Directory.SetCurrentDirectory(SharedResources.BinPath);
                init(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                if (getControllersData()) {
                    gamepadThread.DoWork += new DoWorkEventHandler(BackgroundTick);
                    gamepadThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundDone);
                    gamepadThread.WorkerSupportsCancellation = true;
                    initialized = true;
                }

                System.IO.Directory.SetCurrentDirectory(currentDirectory);
            }
        }
        /// <summary>
        /// Enumerates devices through the native library and maps each native index n to a stable
        /// slot m, with id[n] = m. A device already held in a slot keeps that slot. A new device
        /// first takes a never-used slot (valid == -1), then a slot left empty by an unplugged
        /// device (valid == 0). Devices beyond the free slots get no slot and keep id -1.
        /// </summary>
        unsafe private static bool getControllersData() {

            // oldData is marked never-valid before enumeration. It is the baseline that the delta
            // reader subtracts.
            for (int i = 0; i < MaxNumControllers; ++i) oldData[i].valid = -1;
            try {
                for (int i = 0; i < MaxNumControllers; ++i) id[i] = -1;
                // On input this holds the capacity (MaxNumControllers). On output it holds the
                // number of devices the library actually wrote into dataCPP.
                dataCPP_size = MaxNumControllers;
                int hr = GetControllersData(out dataCPP, ref dataCPP_size, wndHandle, Marshal.SizeOf(typeof(ControllerData)));
                List<int> inputs = new List<int>();
                for (int o = 0; o < MaxNumControllers; ++o) {
                    id[o] = -1;
                    // Every slot that has been used is marked empty (0) before matching. A slot
                    // that no current device claims therefore stays 0 and can be reused below.
                    if (newData[o].valid != -1) newData[o].valid = 0;
                }
                for (int n = 0; n < dataCPP_size; n++) {
                    bool found = false;
                    for (int m = 0; m < MaxNumControllers; m++) {
                        if (isSameController(dataCPP[n], newData[m])) {
                            id[n] = m;
                            newData[m] = dataCPP[n];
                            found = true;
                            break;
                        }
                    }
                    if (!found) inputs.Add(n);
                }

                foreach (int input in inputs) {
                    bool found = false;
                    for (int m = 0; m < MaxNumControllers; m++) {
                        if (newData[m].valid == -1) { // inactive controller
                            id[input] = m;
                            newData[m] = dataCPP[input];
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        for (int m = 0; m < MaxNumControllers; m++) {
                            if (newData[m].valid == 0) { // empty controller
                                id[input] = m;
                                newData[m] = dataCPP[input];
                                found = true;
                                break;
                            }
                        }
                    }
                }
                // Slots are reassigned even when hr is non-zero. Only hr == 0 counts as success
                // for init.
                return hr == 0 ? true : false;
            }
            catch { return false; }
        }

        private static string buttonLabel(int controllerNumber, int buttonNumber) {
            return controllerNumber.ToString() + "." + buttonNumber.ToString();
        }

        private static string wheelLabel(int controllerNumber, Axis axis) {
            return wheelLabel(controllerNumber, axis, Axis.None);
        }
        /// <summary>
        /// Builds the canonical label that labelRegex parses back. A single axis gives "3.X", and
        /// two axes give "3.Wheel.X.Y". Axis.None as the first axis gives "".
        /// </summary>
        private static string wheelLabel(int controllerNumber, Axis axis1, Axis axis2) {
            return axis1 == Axis.None ? "" : (axis2 == Axis.None ? controllerNumber.ToString() + "." + axis1.ToString() : controllerNumber.ToString() + ".Wheel." + axis1.ToString() + "." + axis2.ToString());
        }

        private static Dictionary<string, double> wheelState = new Dictionary<string, double>();
        /// <summary>
        /// Rotation of wheel defined by two axis of input controller.
        /// The direction of the rotation is determined velocity of those axis.
        /// </summary>
        /// <param name="controllerNumber">Input controller index</param>
        /// <param name="axis1">Wheel axis x</param>
        /// <param name="axis2">Wheel axis y</param>
        /// <param name="val"> if x == y == 0 then val = currState else val = newState </param>
        private static bool getInputCondition(int controllerNumber, Axis axis1, Axis axis2, out double val) {
            val = 0;
            try {
                // The wheel is read only for an in-range slot whose device is present (valid ==
                // 1). The wheel state starts at 0 on the first read of a label.
                if (controllerNumber < 0 || controllerNumber >= MaxNumControllers || newData[controllerNumber].valid != 1) return false;
                string label = wheelLabel(controllerNumber, axis1, axis2);
                if (!wheelState.ContainsKey(label)) wheelState.Add(label, 0);

                double currState = wheelState[label];

                if (!getInputCondition(controllerNumber, axis1, out double x) || !getInputCondition(controllerNumber, axis2, out double y)) return false;

                // Inside the dead zone the stored angle is returned unchanged. With a divider of
                // 10000 and a precision of 0.3, both raw axes must lie within ±3000.
                if (-wheelPrecision < x && x < wheelPrecision && -wheelPrecision < y && y < wheelPrecision) {
                    val = currState;
                    return true;
                }

                // Stick direction in degrees within [0, 360). It is measured from atan2 and
                // shifted by 5π/2 so the result stays positive before the modulo. For example, x =
                // 1, y = 0 gives (0 + 450°) % 360 = 90, and x = 0, y = 1 gives (90 + 450) % 360 =
                // 180.
                double new_rotation = (Math.Atan2(y, x) + 5 * Math.PI / 2) * 180 / Math.PI % 360;
                // Signed step from the wrapped current angle to the new angle. The % operator in
                // C# keeps the sign of the dividend, so the step lies in (-360, 360).
                double rotation = ((new_rotation - currState % 360) % 360);
                // A step of 175° to 185° is treated as a direction flip near the centre and is not
                // accumulated.
                if (rotation >= 180d - 5 && rotation <= 180d + 5) { //ignores small inversions of direction (when x and y are close to zero)
                    val = currState;
                    return true;
                }
                // The step is folded into the shortest turn, so the accumulated angle grows
                // without bound across full turns instead of wrapping. For example, with currState
                // = 350 and a new angle of 10, the step is -340, which becomes 20, and currState
                // becomes 370. A step of 200 instead subtracts 160.
                while (rotation < -180) { rotation += 360; }
                if (rotation > 180) currState -= 360 - rotation;
                else currState += rotation;
                wheelState[label] = currState;

                val = currState;
                return true;
            }
            catch { return false; }
        }
        private static bool getInputCondition(int controllerNumber, int axis1, int axis2, out double val) {
            Axis ax1 = (Axis)axis1;
            Axis ax2 = (Axis)axis2;
            return getInputCondition(controllerNumber, ax1, ax2, out val);
        }
        /// <summary>
        /// Change of one axis since the oldData baseline, in units of raw/10000. It returns 0 for
        /// an absent device, a non-axis value or any exception.
        /// </summary>
        private static double getInputCondition(int controllerNumber, Axis axis) {
            try {
                if (newData[controllerNumber].valid != 1) return 0;
                switch (axis) {
                    case Axis.X: return (double)newData[controllerNumber].x / valueDivider - (double)oldData[controllerNumber].x / valueDivider;
                    case Axis.Y: return (double)newData[controllerNumber].y / valueDivider - (double)oldData[controllerNumber].y / valueDivider;
                    case Axis.Z: return (double)newData[controllerNumber].z / valueDivider - (double)oldData[controllerNumber].z / valueDivider;
                    case Axis.XR: return (double)newData[controllerNumber].xr / valueDivider - (double)oldData[controllerNumber].xr / valueDivider;
                    case Axis.YR: return (double)newData[controllerNumber].yr / valueDivider - (double)oldData[controllerNumber].yr / valueDivider;
                    case Axis.ZR: return (double)newData[controllerNumber].zr / valueDivider - (double)oldData[controllerNumber].zr / valueDivider;
                    default: return 0;
                }
            }
            catch { }
            return 0;
        }
        private static bool getInputCondition(int controllerNumber, int axisInt, out double val) {
            return getInputCondition(controllerNumber, (Axis)axisInt, out val);
        }
        /// <summary>
        /// Current axis value scaled by 1/10000. For example, a raw value of 5000 gives 0.5. It
        /// returns false for an absent device or an axis outside X..ZR.
        /// </summary>
        private static bool getInputCondition(int controllerNumber, Axis axis, out double val) {
            val = 0;
            try {
                if (newData[controllerNumber].valid != 1) return false;
                switch (axis) {
                    case Axis.X: val = (double)newData[controllerNumber].x / valueDivider; return true;
                    case Axis.Y: val = (double)newData[controllerNumber].y / valueDivider; return true;
                    case Axis.Z: val = (double)newData[controllerNumber].z / valueDivider; return true;
                    case Axis.XR: val = (double)newData[controllerNumber].xr / valueDivider; return true;
                    case Axis.YR: val = (double)newData[controllerNumber].yr / valueDivider; return true;
                    case Axis.ZR: val = (double)newData[controllerNumber].zr / valueDivider; return true;
                    default: return false;
                }
            } catch { }
            return false;
        }
        private static double getAxisValue(int controllerNumber) {
            return (double)newData[controllerNumber].x / valueDivider;
        }
        private static double getAyisValue(int controllerNumber) {
            return (double)newData[controllerNumber].y / valueDivider;
        }
        private static double getAzisValue(int controllerNumber) {
            return (double)newData[controllerNumber].z / valueDivider;
        }
        private static double getAxrisValue(int controllerNumber) {
            return (double)newData[controllerNumber].xr / valueDivider;
        }
        private static double getAyrisValue(int controllerNumber) {
            return (double)newData[controllerNumber].yr / valueDivider;
        }
        private static double getAzrisValue(int controllerNumber) {
            return (double)newData[controllerNumber].zr / valueDivider;
        }

        /// <summary>
        /// Worker loop. Each pass refreshes devices and runs one learning step for the current
        /// mode, all under thisLock so it does not interleave with the public accessors. The loop
        /// ends on cancellation or when ticksPerSecond is 0 or less. At 20 ticks it sleeps 1000/20
        /// = 50 ms per pass.
        /// </summary>
        private static void BackgroundTick(object sender, DoWorkEventArgs e) {
            while (ticksPerSecond > 0 && !gamepadThread.CancellationPending) {
                lock (thisLock) {
                    updateControllers();
                    switch (mode) {
                        case Mode.Axis:
                            // learnStart marks the first pass of a learning session. The learn
                            // methods set it back to true once they produce a label, so the next
                            // session resets again.
                            if (learnStart) {
                                resetLearning();
                                learnStart = false;
                            }
                            result = learnAxis();
                            if (guid != "") {
                                mode = Mode.Learned;
                                learnStart = true;
                            }
                            break;
                        case Mode.AxisOrButton:
                            if (learnStart) {
                                resetLearning();
                                learnStart = false;
                            }
                            guid = learnAxisOrButton();
                            if (guid != "") {
                                mode = Mode.Learned;
                                learnStart = true;
                            }
                            break;
                        case Mode.Button:
                            result = learnButton();
                            if (guid != "") mode = Mode.Learned;
                            break;
                        case Mode.Wheel:
                            if (learnStart) {
                                resetLearning();
                                learnStart = false;
                            }
                            result = learnWheel();
                            if (guid != "") {
                                mode = Mode.Learned;
                                learnStart = true;
                            }
                            break;
                    }
                }
                System.Threading.Thread.Sleep(1000 / ticksPerSecond);
            }
        }

        private static void BackgroundDone(object sender, RunWorkerCompletedEventArgs e) {
        }

        private static void resetLearning() {
            learnStart = false;
        }

        /// <summary>
        /// Reads the resting value of a tracked axis. Returns false for axes that are not tracked.
        /// </summary>
        private static bool getRestValue(int controllerNumber, Axis axis, out double rest) {
            rest = 0;
            switch (axis) {
                case Axis.X: rest = sXa[controllerNumber]; return true;
                case Axis.Y: rest = sYa[controllerNumber]; return true;
                case Axis.Z: rest = sZa[controllerNumber]; return true;
                case Axis.XR: rest = sXr[controllerNumber]; return true;
                case Axis.YR: rest = sYr[controllerNumber]; return true;
                case Axis.ZR: rest = sZr[controllerNumber]; return true;
                default: return false;
            }
        }

        /// <summary>
        /// Succeeds only when exactly one axis on one controller is more than 0.75 away from its
        /// rest value. Two moving axes on the same or different controllers yield "" so the user
        /// must isolate the motion. The detected value is kept in delta.
        /// </summary>
        private static string learnAxis() {
            try {
                // This sets the shared threshold field, which learnAxisOrButton also reads
                // afterwards.
                axisThreshold = 0.75;
                int controller = -1;
                Axis learnedAxis = Axis.X;
                for (int c = 0; c < MaxNumControllers; c++) {
                    if (newData[c].valid != 1) continue;
                    foreach (Axis axis in Enum.GetValues(typeof(Axis))) {
                        double rest;
                        if (!getRestValue(c, axis, out rest)) continue;
                        double val;
                        getInputCondition(c, axis, out val);
                        if (rest + axisThreshold < val || rest - axisThreshold > val) {
                            if (controller != -1) return "";
                            controller = c;
                            learnedAxis = axis;
                            delta = val;
                        }
                    }
                }
                if (controller == -1) return "";
                learnStart = true;
                return wheelLabel(controller, learnedAxis);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Succeeds only when exactly one button on exactly one controller is held. Two buttons, or
        /// buttons on two controllers, give "".
        /// </summary>
        private static string learnButton() {
            try {
                int controller = -1;
                int button = -1;
                for (int c = 0; c < MaxNumControllers; c++) {
                    ControllerData data = newData[c];
                    if (data.valid != 1) continue;
                    List<int> pressed = getPressedButtons(c);
                    if (pressed == null || pressed.Count == 0) continue;
                    if (pressed.Count > 1 || controller != -1 && button != -1) return "";
                    controller = c;
                    button = pressed[0];
                }
                if (controller != -1) return buttonLabel(controller, button);
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Accepts either a single button or a single deflected axis. Once a controller has been
        /// chosen, any axis beyond threshold returns "". A button and a moving axis together
        /// therefore give nothing. A button result takes priority in the returned label.
        /// </summary>
        private static string learnAxisOrButton() {
            int controller = -1;
            int button = -1;
            Axis learnedAxis = Axis.X;
            delta = 0;
            for (int c = 0; c < MaxNumControllers; c++) {
                ControllerData data = newData[c];
                if (data.valid != 1) continue;
                List<int> pressed = getPressedButtons(c);
                if (pressed != null && pressed.Count != 0) {
                    if (pressed.Count > 1 || controller != -1 && button != -1) return "";
                    controller = c;
                    button = pressed[0];
                }
                foreach (Axis axis in Enum.GetValues(typeof(Axis))) {
                    double rest;
                    if (!getRestValue(c, axis, out rest)) continue;
                    double val;
                    getInputCondition(c, axis, out val);
                    if (rest + axisThreshold < val || rest - axisThreshold > val) {
                        if (controller != -1) return "";
                        controller = c;
                        learnedAxis = axis;
                        delta = val;
                    }
                }
            }
            if (controller == -1) return "";
            learnStart = true;
            return button != -1 ? buttonLabel(controller, button) : wheelLabel(controller, learnedAxis);
        }

        /// <summary>
        /// Needs exactly two axes beyond 0.5 from rest. A third moving axis returns "". The two
        /// axes are ordered by enum value so the same physical pair always produces the same label,
        /// for example "0.Wheel.X.Y" and never "0.Wheel.Y.X". The controller index is taken from
        /// the first axis found.
        /// </summary>
        private static string learnWheel() {
            try {
                bool firstFound = false;
                bool secondFound = false;
                int controller = -1;
                axisThreshold = 0.5;
                Axis firstAxis = Axis.X;
                Axis secondAxis = Axis.X;
                for (int c = 0; c < MaxNumControllers; c++) {
                    if (newData[c].valid != 1) continue;
                    foreach (Axis axis in Enum.GetValues(typeof(Axis))) {
                        double rest;
                        if (getRestValue(c, axis, out rest)) {
                            double val;
                            if (!getInputCondition(c, axis, out val)) continue;
                            if (rest + axisThreshold < val || rest - axisThreshold > val) {
                                if (controller == -1) controller = c;
                                if (!firstFound) {
                                    firstAxis = axis;
                                    firstFound = true;
                                }
                                else if (!secondFound) {
                                    secondAxis = axis;
                                    secondFound = true;
                                }
                                else return "";
                            }
                        }
                        if (firstFound & secondFound) break;
                    }
                }
                if (controller != -1 & firstFound & secondFound) {
                    if (secondAxis < firstAxis) {
                        Axis swap = firstAxis;
                        firstAxis = secondAxis;
                        secondAxis = swap;
                    }
                    learnStart = true;
                    return wheelLabel(controller, firstAxis, secondAxis);
                }
                return "";
            }
            catch { return ""; }
        }


        /// <summary>
        /// Reads a UTF-16 buffer of at most size units and stops at the first NUL. A buffer with no
        /// NUL is read for its full size.
        /// </summary>
        unsafe private static string ToString(ushort* p, int size) {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < size; i++) {
                if (p[i] == 0) break;
                ret.Append((char)p[i]);
            }

            return ret.ToString();
        }

        private static object thisLock = "";

        private static string guid = "";
        private static double delta = 0;
        /// <summary>
        /// Mode, result and delta are shared between the worker and callers. Every access goes
        /// through thisLock.
        /// </summary>
        public static Mode mode {
            get { lock (thisLock) { return guiMode; } }
            set { lock (thisLock) { guiMode = value; } }
        }
        public static string result {
            get { lock (thisLock) { return guid; } }
            private set { lock (thisLock) { guid = value; } }
        }
        public static double deltaValue {
            get { lock (thisLock) { return delta; } }
            private set { lock (thisLock) { delta = value; } }
        }

        public static int getControllerData() {
            return getControllerData(ticksPerSecond);
        }
        /// <summary>
        /// Stores the tick rate and, if the worker is idle, initializes and starts it. It returns
        /// the device count from the last enumeration, which is 0 before any successful one.
        /// </summary>
        public static int getControllerData(int ticksPerSecond) {
            try {
                lock (thisLock) {
                    Gamepad.ticksPerSecond = ticksPerSecond;
                    if (!gamepadThread.IsBusy) {
                        init();
                        gamepadThread.RunWorkerAsync();
                    }
                    return dataCPP_size;
                }
            }
            catch { return 0; }
        }
        /// <summary>
        /// Only requests cancellation. The worker stops at its next loop check, after up to one
        /// sleep interval.
        /// </summary>
        public static void getControllerDataDone() {
            try {
                if (gamepadThread.IsBusy) gamepadThread.CancelAsync();
            }
            catch { }
        }

        /// <summary>
        /// The native DirectInput state is released only if init succeeded.
        /// </summary>
        public static void Dispose() {
            try {
                if (initialized) DeleteDirectInput();
            }
            catch { }
        }

        /// <summary>
        /// Label forms accepted by labelRegex: "0.5" is a button, "1.X" is an axis and
        /// "2.Wheel.X.Y" is a wheel. The first call parses the label and caches an InputBinding.
        /// Later calls use the cache. A wheel label reports 0, or its value from setWheelValue, on its first call and afterwards
        /// returns the accumulated angle from wheelState. Nothing can be read before init has
        /// succeeded.
        /// </summary>
        public static bool getControllerInput(string label, out double val) {
            val = 0;
            if (!initialized) return false;
            lock (thisLock) {
                if (!labelDic.ContainsKey(label)) {
                    Match match = labelRegex.Match(label);
                    if (!match.Success) return false;
                    int cNumber;
                    if (!int.TryParse(match.Groups["controllerNumber"].Value, out cNumber)) return false;
                    if (match.Groups["buttonNumber"].Success) {
                        int b;
                        if (!int.TryParse(match.Groups["buttonNumber"].Value, out b)) return false;
                        labelDic.Add(label, new InputBinding(cNumber, b, getControllerInput_button));
                        return getControllerInput_button(cNumber, b, out val);
                    }
                    if (match.Groups["povButtonNumber"].Success) {
                        int b;
                        if (!int.TryParse(match.Groups["povButtonNumber"].Value, out b)) return false;
                        labelDic.Add(label, new InputBinding(cNumber, b, getControllerInput_button));
                        return getControllerInput_button(cNumber, b, out val);
                    }
                    if (match.Groups["axis"].Success) {
                        try {
                            Axis axis = (Axis)Enum.Parse(typeof(Axis), match.Groups["axis"].Value);
                            labelDic.Add(label, new InputBinding(cNumber, (int)axis, new GetVal(getInputCondition)));
                            return labelDic[label].getVal(cNumber, (int)axis, out val);
                        }
                        catch { return false; }
                    }
                    if (match.Groups["axis1"].Success && match.Groups["axis2"].Success) {
                        Axis axis1 = (Axis)Enum.Parse(typeof(Axis), match.Groups["axis1"].Value);
                        Axis axis2 = (Axis)Enum.Parse(typeof(Axis), match.Groups["axis2"].Value);
                        labelDic.Add(label, new InputBinding(cNumber, (int)axis1, (int)axis2, new GetWheel(getInputCondition)));
                        // The wheel state is added here as well as cached. A label already given a
                        // value through setWheelValue would already be present in wheelState.
                        if (!wheelState.ContainsKey(label)) wheelState.Add(label, 0);
                        continousWheels.Add(label);
                        val = wheelState[label];
                        return true;
                    }
                }
                else {
                    InputBinding inputs = labelDic[label];
                    if (inputs.axis2 == -1) return inputs.getVal(inputs.controllerNumber, inputs.axis, out val);
                    val = wheelState[label];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overrides or pre-seeds the accumulated angle of a wheel, for example to re-centre it to
        /// 0. Only wheel-shaped labels are accepted when the label is not yet known.
        /// </summary>
        public static bool setWheelValue(string label, double value) {
            lock (thisLock) {
                if (wheelState.ContainsKey(label)) {
                    wheelState[label] = value;
                    return true;
                }
                Match match = labelRegex.Match(label);
                if (!match.Success || !(match.Groups["axis1"].Success && match.Groups["axis2"].Success)) return false;
                wheelState.Add(label, value);
                return true;
            }
        }

        /// <summary>
        /// Sets the vibration motors of a register controller.
        /// </summary>
        /// <param name="controllerNumber">The controller number. The first controller plugged is number 0.</param>
        /// <param name="forceLeft">Force applied on left motor. Interval between -10000 a 10000.</param>
        /// <param name="forceRight">Force applied on right motor. Interval between -10000 a 10000.</param>
        /// <returns>True if no error occurs, false otherwise.</returns>
        public static bool setVibration(int controllerNumber, int forceLeft, int forceRight) {
            lock (thisLock) {
                // controllerNumber is a stable slot number, and id translates it to the native
                // index passed to the library.
                if (controllerNumber >= MaxNumControllers || controllerNumber < 0) return false;
                // Both forces are clamped to [-10000, 10000].
                if (forceLeft < -10000) forceLeft = -10000;
                else if (forceLeft > 10000) forceLeft = 10000;
                if (forceRight < -10000) forceRight = -10000;
                else if (forceRight > 10000) forceRight = 10000;
                for (int i = 0; i < MaxNumControllers; i++) {
                    if (id[i] == controllerNumber) {
                        // The native call is skipped when both forces match the last sent values
                        // after integer division by 10. For example, 1234 and 1239 both give 123,
                        // so the motors are not re-driven on every tiny change.
                        if (Gamepad.forceLeft[i] / 10 == forceLeft / 10 && Gamepad.forceRight[i] / 10 == forceRight / 10) return true; // to avoid overheat the motor
                        // The last-sent values are recorded before the call, even if the call then
                        // fails.
                        return SetVibration(i, Gamepad.forceLeft[i] = forceLeft, Gamepad.forceRight[i] = forceRight) == 0 ? true : false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when no button press is queued. Otherwise it returns the oldest press.
        /// </summary>
        public static int getControllerInputDown() {
            lock (thisLock) {
                if (buttonsDown.Count == 0) return -1;
                return buttonsDown.Dequeue();
            }
        }

        /// <summary>
        /// Matches "controller.button" with a single-digit controller number only. For example,
        /// "3.12" is true, while "12.3" and "3.X" are false.
        /// </summary>
        public static bool isButton(string label) {
            try {
                Match m = System.Text.RegularExpressions.Regex.Match(label, @"^\d\.[\d]+$");
                if (m.Groups.Count > 0) {
                    if (m.Groups[0].ToString() == label) return true; ;
                }
            }
            catch { }
            return false;
        }
    }
}
