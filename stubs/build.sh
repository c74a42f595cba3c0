#!/bin/sh
# Builds the native stand-ins into the folder given (the program's folder): libplatform.so
# (platform.c) and libptyioctl.so (ptyioctl.c, for LD_PRELOAD).
set -eu
src="$(dirname "$0")"
mkdir -p "$1"
gcc -shared -fPIC -O2 -Wall -o "$1/libplatform.so" "$src/platform.c" -lX11 -lXtst
gcc -shared -fPIC -O2 -Wall -o "$1/libptyioctl.so" "$src/ptyioctl.c" -ldl
