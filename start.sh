#!/usr/bin/env bash
# Starts Talon under Mono with the radar array stand-in (stubs/RadarArray) on loopback (see README.md).
# The receivers' serial numbers can be chosen with TALON_ARRAY_SERIALS (default 300,301,302), each
# with its antenna ID after a colon (300,301:80,302; 160 when not given).
set -euo pipefail
cd "$(dirname "$0")"

# Mono, libgdiplus (System.Drawing) and Xvfb (no display) come from Debian's packages, as in test.sh.
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgdiplus xvfb xauth
fi

TALON=Talon/bin/Debug/net48/Talon.exe
ARRAY=stubs/RadarArray/bin/Debug/net48/RadarArray.exe

# Built when missing or older than a source or project file.
if [ ! -f "$TALON" ] || [ ! -f "$ARRAY" ] || \
   [ -n "$(find QuadaLor.Core RaptorData ReceiverManager CommonControls Talon stubs \( -name '*.cs' -o -name '*.csproj' -o -name '*.resx' \) -not -path '*/obj/*' -not -path '*/bin/*' -newer "$TALON" -print -quit)" ]; then
    dotnet build Talon.sln -c Debug -nologo -v q
fi

# The addresses the code names (the PC at 10.10.255.252, receivers at 10.10.x.y) are pointed at
# loopback, where the stand-in's receivers listen (ReceiverManager.NetworkAddressSettings).
export TALON_LOCAL_IP=127.0.0.1
export TALON_RECEIVER_IP_PREFIX=127.10
export TALON_BROADCAST_IP=127.255.255.255

LOG="${TMPDIR:-/tmp}/radararray.log"
mono "$ARRAY" --serials "${TALON_ARRAY_SERIALS:-300,301,302}" --bind-prefix "$TALON_RECEIVER_IP_PREFIX" \
    --broadcast "$TALON_BROADCAST_IP" > "$LOG" 2>&1 &
ARRAY_PID=$!
# The stand-in is stopped when Talon exits (or this script is interrupted).
trap 'kill "$ARRAY_PID" 2>/dev/null; wait "$ARRAY_PID" 2>/dev/null || true' EXIT
echo "radar array stand-in (pid $ARRAY_PID) logs to $LOG"

if [ -n "${DISPLAY:-}" ]; then
    mono "$TALON" "$@"
else
    xvfb-run -a -s "-screen 0 1600x1000x24" mono "$TALON" "$@"
fi
