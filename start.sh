#!/bin/sh
# Builds and starts the example: the I/O view in a pendant-sized window, on the sample controller
# (stubs/controller/Controller.xml unless IO_CONTROLLER_FILE points elsewhere). Without a display,
# run it as: xvfb-run -a ./start.sh
set -e
cd "$(dirname "$0")"
sh tools/install-deps.sh
dotnet build example/Example.csproj
exec mono example/bin/Debug/net48/example.exe
