#!/usr/bin/env bash
# Panel stand-in start: writes the panel's version text to <folder>/opt/config/version_history and
# links a virtual serial port (a pty made by socat) to the panel stand-in, which answers the
# panel's line protocol from the files in <folder>. Runs until stopped (Ctrl-C).
# Usage: stubs/panel.sh <folder> <version> [port, default /dev/ttyUSB0]
set -e
[ $# -ge 2 ] || { echo "usage: $0 <folder> <version> [port]" >&2; exit 2; }
folder=$(realpath -m "$1")
port=${3:-/dev/ttyUSB0}
exe="$(cd "$(dirname "$0")" && pwd)/Panel/bin/Debug/net48/Panel.exe"
mkdir -p "$folder/opt/config"
printf '%s' "$2" > "$folder/opt/config/version_history"
exec socat PTY,link="$port",raw,echo=0 EXEC:"mono $exe $folder"
