#!/bin/sh
# Builds the simcore stand-in (simcore.c) with gcc for this machine's own architecture, as
# bin/libsimcore64.so and bin/libsimcore32.so: the names under which Mono finds "simcore64.dll"
# and "simcore32.dll" (CppInterface loads the one that matches the process, 64 or 32 bits).
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -Wno-unused-parameter -o bin/libsimcore64.so simcore.c
cp bin/libsimcore64.so bin/libsimcore32.so
