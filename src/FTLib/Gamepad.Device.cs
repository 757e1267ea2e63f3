using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FTLib {
    // The parts of Gamepad that its other file uses and the first commit does not hold: the axis
    // and learning-mode enums, the device record the native ftgp library fills, and the device
    // bookkeeping (setup, polling, buttons, identity).
    public partial class Gamepad {
        /// <summary>The six axes of a controller, in the order the labels compare them; None (-1) is
        /// "no axis", as ControllerAxisSetting's axis2 = -1.</summary>
        public enum Axis {
            None = -1,
            X,
            Y,
            Z,
            XR,
            YR,
            ZR
        }

        /// <summary>What BackgroundTick learns: nothing, an axis, an axis or a button, a button, a
        /// wheel (axis pair); Learned once result holds the label.</summary>
        public enum Mode {
            None,
            Axis,
            AxisOrButton,
            Button,
            Wheel,
            Learned
        }

        public const int MaxButtons = 128;
        public const int IdentifierLength = 40;

        /// <summary>One controller as the native library reports it: valid (-1 never used, 0 empty,
        /// 1 present), the six axes (raw, divided by valueDivider), the buttons (non-zero: pressed)
        /// and the device's instance identifier (UTF-16, zero-terminated).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct ControllerData {
            public int valid;
            public int x;
            public int y;
            public int z;
            public int xr;
            public int yr;
            public int zr;
            public fixed byte buttons[MaxButtons];
            public fixed ushort identifier[IdentifierLength];
        }

        /// <summary>Allocates the per-slot state and keeps the window the native library binds to.</summary>
        private static void init(IntPtr windowHandle) {
            wndHandle = windowHandle;
            if (newData != null) return;
            oldData = new ControllerData[MaxNumControllers];
            newData = new ControllerData[MaxNumControllers];
            id = new int[MaxNumControllers];
            forceLeft = new int[MaxNumControllers];
            forceRight = new int[MaxNumControllers];
            sXa = new double[MaxNumControllers];
            sYa = new double[MaxNumControllers];
            sZa = new double[MaxNumControllers];
            sXr = new double[MaxNumControllers];
            sYr = new double[MaxNumControllers];
            sZr = new double[MaxNumControllers];
            buttonsDown = new Queue<int>();
            for (int i = 0; i < MaxNumControllers; ++i) {
                newData[i].valid = -1;
                id[i] = -1;
            }
        }

        /// <summary>Polls the native library and copies each device into its slot (id[n]); the
        /// previous state goes to oldData. A device seen for the first time gives its axes' rest
        /// values; newly pressed buttons are queued for getControllerInputDown.</summary>
        unsafe private static void updateControllers() {
            if (UpdateControllersData == null || UpdateControllersData() != 0) return;
            for (int n = 0; n < dataCPP_size && n < MaxNumControllers; n++) {
                int m = id[n];
                if (m < 0) continue;
                bool first = newData[m].valid != 1;
                oldData[m] = newData[m];
                newData[m] = dataCPP[n];
                if (first) {
                    oldData[m] = newData[m];
                    sXa[m] = newData[m].x / valueDivider;
                    sYa[m] = newData[m].y / valueDivider;
                    sZa[m] = newData[m].z / valueDivider;
                    sXr[m] = newData[m].xr / valueDivider;
                    sYr[m] = newData[m].yr / valueDivider;
                    sZr[m] = newData[m].zr / valueDivider;
                }
                for (int b = 0; b < MaxButtons; b++) {
                    fixed (ControllerData* now = &newData[m], before = &oldData[m]) {
                        if (now->buttons[b] != 0 && before->buttons[b] == 0) buttonsDown.Enqueue(b);
                    }
                }
            }
        }

        /// <summary>The buttons of a controller that are pressed; null for an unused slot.</summary>
        unsafe private static List<int> getPressedButtons(int controllerNumber) {
            if (controllerNumber < 0 || controllerNumber >= MaxNumControllers || newData[controllerNumber].valid != 1) return null;
            List<int> pressed = new List<int>();
            fixed (ControllerData* data = &newData[controllerNumber]) {
                for (int b = 0; b < MaxButtons; b++) {
                    if (data->buttons[b] != 0) pressed.Add(b);
                }
            }
            return pressed;
        }

        /// <summary>GetVal of a button: 1 pressed, 0 released; false for an unused slot or button.</summary>
        unsafe private static bool getControllerInput_button(int controllerNumber, int buttonNumber, out double val) {
            val = 0;
            if (controllerNumber < 0 || controllerNumber >= MaxNumControllers || buttonNumber < 0 || buttonNumber >= MaxButtons) return false;
            if (newData[controllerNumber].valid != 1) return false;
            fixed (ControllerData* data = &newData[controllerNumber]) {
                val = data->buttons[buttonNumber] != 0 ? 1 : 0;
            }
            return true;
        }

        /// <summary>Same device: a slot that has held a device and the same instance identifier.</summary>
        unsafe private static bool isSameController(ControllerData a, ControllerData b) {
            if (b.valid == -1) return false;
            return ToString(a.identifier, IdentifierLength) == ToString(b.identifier, IdentifierLength);
        }
    }
}
