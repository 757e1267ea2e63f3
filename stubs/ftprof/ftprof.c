/*
 * Stand-in for the native licence library ftprof32.dll / ftprof64.dll that src/FTLib/FTIdentCode.cs
 * binds (getLicenseInfoQuick, getLicenseInfoAll; cdecl, ANSI server name). Built by build.sh as
 * libftprof64.so and libftprof32.so, the names under which Mono finds "ftprof64.dll" and
 * "ftprof32.dll".
 *
 * It ALWAYS refuses: no licence is found for any product, locally or on any server. Both entry
 * points answer -1 with zero total and used licences, licence state 0 (not found) and serial 0, so
 * every licence check in the program stays in force.
 */
#include <stddef.h>

static int refuse(int *totalLicenses, int *usedLicenses, unsigned int *licenseState, unsigned int *serial)
{
    if (totalLicenses != NULL) *totalLicenses = 0;
    if (usedLicenses != NULL) *usedLicenses = 0;
    if (licenseState != NULL) *licenseState = 0;
    if (serial != NULL) *serial = 0;
    return -1;
}

int getLicenseInfoQuick(int product, int reserved, const char *serverNameOrIp,
                        int *totalLicenses, int *usedLicenses, unsigned int *licenseState, unsigned int *serial)
{
    return refuse(totalLicenses, usedLicenses, licenseState, serial);
}

int getLicenseInfoAll(int product, int reserved, const char *serverNameOrIp,
                      int *totalLicenses, int *usedLicenses, unsigned int *licenseState, unsigned int *serial)
{
    return refuse(totalLicenses, usedLicenses, licenseState, serial);
}
