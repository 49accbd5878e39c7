#!/usr/bin/env bash
# Builds the stand-in (stubs/) and the program, then runs the tests ("test") or the program
# ("start") with the stand-in libraries and the sample monitors, under its own Xvfb when no
# display is set.
set -eu
cd "$(dirname "$0")"
make -s -C stubs
export LD_LIBRARY_PATH="$PWD/stubs${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export GALMEREX_MONITORS="${GALMEREX_MONITORS:-$PWD/stubs/monitors.txt}"
export PATH="$PWD/stubs:$PATH"
if [ -z "${DISPLAY:-}" ]; then
  n=57; while [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
  export DISPLAY=:$n
  Xvfb "$DISPLAY" -screen 0 1920x1080x24 -nolisten tcp & xvfb=$!
  trap 'kill $xvfb' EXIT
  for i in $(seq 50); do [ -e /tmp/.X11-unix/X$n ] && break; sleep 0.2; done
  echo "Xvfb display $DISPLAY"
fi
case "${1:-}" in
  test) dotnet test tests/GALMEREX.NET.Tests ;;
  start) dotnet build -nologo -v q src && mono src/bin/Debug/net48/GALMEREX.NET.exe ;;
  *) echo "usage: $0 test|start" >&2; exit 2 ;;
esac
