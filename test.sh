#!/usr/bin/env bash
# Builds Talon.sln and runs the xunit tests under Mono (see README.md).
set -euo pipefail
cd "$(dirname "$0")"

# Mono, libgdiplus (System.Drawing) and Xvfb (forms without a display) come from Debian's packages.
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
    while pgrep -x apt-get >/dev/null || pgrep -x dpkg >/dev/null; do sleep 5; done
    if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgdiplus xvfb xauth
    fi
fi

dotnet build Talon.sln -c Debug -nologo -v q

RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
TESTS=tests/Talon.Tests/bin/Debug/net48/Talon.Tests.dll

# The runner prints a summary line per assembly ("Total: N, Errors: N, Failed: N, Skipped: N, Time: ...")
# and exits non-zero when a test fails.
LOG=$(mktemp)
set +e
xvfb-run -a mono "$RUNNER" "$TESTS" -noshadow -noappdomain -parallel none 2>&1 | tee "$LOG"
status=${PIPESTATUS[0]}
set -e

summary=$(grep -E "^=== TEST EXECUTION SUMMARY ===" -A 3 "$LOG" | grep -E "Total: [0-9]+" | tail -1 || true)
total=$(sed -nE 's/.*Total: ([0-9]+).*/\1/p' <<<"$summary")
failed=$(sed -nE 's/.*Failed: ([0-9]+).*/\1/p' <<<"$summary")
errors=$(sed -nE 's/.*Errors: ([0-9]+).*/\1/p' <<<"$summary")
skipped=$(sed -nE 's/.*Skipped: ([0-9]+).*/\1/p' <<<"$summary")
rm -f "$LOG"
if [ -z "$total" ]; then
    echo "no test summary from the runner (exit $status)"
    exit 1
fi
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
if [ "$status" -ne 0 ] || [ "$failed" -ne 0 ] || [ "$total" -eq 0 ]; then
    exit 1
fi
