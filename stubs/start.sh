#!/usr/bin/env bash
# Starts the program on this machine with stand-ins in place of the device and its cable (see
# README.md): a pty pair made by socat, one end linked as /dev/ttyUSB0, with the device stand-in
# (DeviceType 1, 2 or 3; none without an argument) on the other end, and the pty shim preloaded.
# /dev/ttyS0 is this machine's own console: a private mount namespace hides it under /dev/null.
# When the program ends, what was started for it ends too.
# Usage: bash stubs/start.sh [1|2|3]
set -eu
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/ptyshim.so stubs/ptyshim.c -ldl
dotnet build -v q src >/dev/null
dotnet build -v q stubs >/dev/null
exec unshare --mount bash -c '
  set -eu
  [ ! -e /dev/ttyS0 ] || mount --bind /dev/null /dev/ttyS0
  if [ -n "$1" ]; then
    socat pty,raw,echo=0,link=/dev/ttyUSB0 EXEC:"mono stubs/bin/Debug/net48/StandIn.exe $1" &
    trap "kill $!" EXIT
    while [ ! -e /dev/ttyUSB0 ]; do sleep 0.1; done
  fi
  MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/ptyshim.so" mono src/bin/Debug/net48/KC200H_Konfigurasyon.exe
' start "${1:-}"
