#!/bin/sh
# Builds the program and starts it on the X display in DISPLAY.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all PATH="$PWD/stubs/bin:$PATH"
dotnet build src
exec mono src/bin/Debug/net48/PSTConverterWizard.exe
