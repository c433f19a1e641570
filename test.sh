#!/bin/sh
# Builds the view, the stand-ins, the example and the tests, then runs the tests under Mono and Xvfb.
# Installs the Debian packages it needs when they are missing (as root, or through sudo).
set -e
cd "$(dirname "$0")"
missing=""
for p in mono-complete xvfb xauth libgdiplus; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    sudo=""; [ "$(id -u)" -eq 0 ] || sudo=sudo
    $sudo apt-get update
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y $missing
fi
dotnet build example/Example.csproj
dotnet build tests/Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/tests.dll -parallel none -noshadow "$@"
