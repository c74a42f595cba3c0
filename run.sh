#!/bin/sh
# Builds the program and the device stand-ins of stubs/ and starts the program under Mono with
# them; the module simulator runs in the program's folder until the program ends.
set -eu
cd "$(dirname "$0")"
dotnet build src/Zalvibex/Zalvibex.csproj
sh stubs/build.sh src/Zalvibex/bin/Debug/net48
cd src/Zalvibex/bin/Debug/net48
python3 ../../../../../stubs/modules.py &
simulator=$!
trap 'kill $simulator 2>/dev/null' EXIT
while [ ! -e COM3 ] && kill -0 $simulator; do sleep 0.1; done
LD_PRELOAD="$PWD/libptyioctl.so" mono Zalvibex.exe
