#!/bin/sh
# Builds the ftprof licence-library stand-in (ftprof.c, always refuses) with gcc as
# bin/libftprof64.so and bin/libftprof32.so: the names under which Mono finds "ftprof64.dll" and
# "ftprof32.dll" (FTIdentCode binds the one that matches the process, 64 or 32 bits).
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -Wno-unused-parameter -o bin/libftprof64.so ftprof.c
cp bin/libftprof64.so bin/libftprof32.so
