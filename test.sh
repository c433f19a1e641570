#!/bin/sh
# Builds the view, the stand-ins, the example and the tests, then runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
sh tools/install-deps.sh
dotnet build example/Example.csproj
dotnet build tests/Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/tests.dll -parallel none -noshadow "$@"
