#!/bin/sh
# Builds the program and starts it under Mono.
set -eu
cd "$(dirname "$0")"
dotnet build src/Zalvibex/Zalvibex.csproj
cd src/Zalvibex/bin/Debug/net48
exec mono Zalvibex.exe
