#!/bin/sh
# Builds the ftgp game pad stand-in (ftgp.c, no devices) with gcc as
# bin/libftgp64.so and bin/libftgp32.so: the names under which Mono finds "ftgp64.dll" and
# "ftgp32.dll" (Gamepad binds the one that matches the process, 64 or 32 bits).
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -O2 -Wall -Wno-unused-parameter -o bin/libftgp64.so ftgp.c
cp bin/libftgp64.so bin/libftgp32.so
