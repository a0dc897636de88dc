#!/bin/bash
# Starts the back end MPC.BLL with this control-board stand-in on COM3, in the back end's build
# output folder: socat links COM3 to "board", the stand-in serves "board", MPC.BLL runs in front
# under libfaketime (package faketime).
# usage: stubs/ControlBoardSim/start-backend.sh [--gas]   (CONFIGURATION=Release for a release build)
root=$(cd "$(dirname "$0")/../.." && pwd)
config=${CONFIGURATION:-Debug}
cd "$root/014_IXVOTRABLLNngService/bin/$config/net10.0" || exit 1
mkdir -p pipe
rm -f COM3 board
socat pty,raw,echo=0,link=COM3 pty,raw,echo=0,link=board &
socat=$!
dotnet "$root/stubs/ControlBoardSim/bin/$config/net10.0/ControlBoardSim.dll" board "$@" &
sim=$!
trap 'kill $sim $socat 2>/dev/null' EXIT
# MPC.BLL alone runs under libfaketime: setting the date or time writes the offset (seconds) into "clock",
# which outlives a restart as a panel's clock does.
# The monotonic clocks stay this machine's, as a set date leaves them on a panel (libfaketime's monotonic
# fix off: with it, sleeps under that option return at once).
[ -f clock ] || echo +0 > clock
arch=$(dpkg-architecture -qDEB_HOST_MULTIARCH 2>/dev/null || gcc -print-multiarch)
LD_PRELOAD=/usr/lib/$arch/faketime/libfaketime.so.1 FAKETIME_TIMESTAMP_FILE="$PWD/clock" FAKETIME_NO_CACHE=1 \
  FAKETIME_DONT_FAKE_MONOTONIC=1 FAKETIME_FORCE_MONOTONIC_FIX=0 ./MPC.BLL
