/*
 * Stand-in for the native game pad library ftgp32.dll / ftgp64.dll (DirectInput/XInput devices)
 * that src/FTLib/Gamepad.cs binds (checkGamepadDll, getControllersData, updateControllersData,
 * setVibration, deleteDirectInput; cdecl). Built by build.sh as libftgp64.so and libftgp32.so, the
 * names under which Mono finds "ftgp64.dll" and "ftgp32.dll".
 *
 * A plain stand-in with no devices: the library check answers 1 (loaded), enumeration succeeds (0)
 * and reports zero controllers, updates succeed with nothing to read, and vibration is refused
 * (-1) because there is no controller to drive.
 */
#include <stddef.h>

static char no_controllers[1];

int checkGamepadDll(void)
{
    return 1;
}

int getControllersData(void **controllersData, int *controllersDataSize, void *windowHandle, int controllerDataSize)
{
    if (controllersData != NULL) *controllersData = no_controllers;
    if (controllersDataSize != NULL) *controllersDataSize = 0;
    return 0;
}

int updateControllersData(void)
{
    return 0;
}

int setVibration(int controllerIndex, int forceLeft, int forceRight)
{
    return -1;
}

void deleteDirectInput(void)
{
}
