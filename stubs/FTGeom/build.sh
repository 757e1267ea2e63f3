#!/bin/sh
# Builds the FTGeom geometry stand-in (FTGeom.c) with gcc as
# bin/libFTGeom64.so and bin/libFTGeom32.so: the names under which Mono finds "FTGeom64.dll" and
# "FTGeom32.dll" (CircuitImportGeom binds the one that matches the process, 64 or 32 bits).
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -Wno-unused-parameter -o bin/libFTGeom64.so FTGeom.c -lm
cp bin/libFTGeom64.so bin/libFTGeom32.so
