#!/bin/sh
# Installs the Debian packages the build and the runs need, when they are missing (as root, or through sudo).
missing=""
for p in mono-complete xvfb xauth libgdiplus; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    sudo=""; [ "$(id -u)" -eq 0 ] || sudo=sudo
    $sudo apt-get update
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y $missing
fi
