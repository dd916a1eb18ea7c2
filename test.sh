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
# and exits non-zero when a test fails. The tests that show the main window (namespace Talon.Tests.App) share
# the program's static state (Program.ServiceProvider, the project singleton, open forms): each of their classes
# runs in a process of its own, the other tests in one process.
RUNS=("-nonamespace Talon.Tests.App")
for class in $(grep -rlE "^namespace Talon\.Tests\.App|^namespace Talon\.Tests\.App;" tests/Talon.Tests --include=*.cs \
        | xargs sed -nE 's/^ *public (sealed )?class ([A-Za-z0-9_]+).*/\2/p' | sort -u); do
    RUNS+=("-class Talon.Tests.App.$class")
done
LOG=$(mktemp)
total=0; failed=0; skipped=0; status=0
for run in "${RUNS[@]}"; do
    : > "$LOG"
    set +e
    # shellcheck disable=SC2086
    xvfb-run -a mono "$RUNNER" "$TESTS" -noshadow -noappdomain -parallel none $run 2>&1 | tee "$LOG"
    code=${PIPESTATUS[0]}
    set -e
    summary=$(grep -E "^=== TEST EXECUTION SUMMARY ===" -A 3 "$LOG" | grep -E "Total: [0-9]+" | tail -1 || true)
    if [ -z "$summary" ]; then
        echo "no test summary from the runner for '$run' (exit $code)"
        status=1
        continue
    fi
    # Its summary counts every test of the run; an exit code other than 0 after it with nothing failed is
    # Mono's shutdown (a thread aborted while the process ends, e.g. in its timer scheduler), not a test.
    [ "$code" -eq 0 ] || echo "the runner exited with $code after its summary for '$run'"
    total=$((total + $(sed -nE 's/.*Total: ([0-9]+).*/\1/p' <<<"$summary")))
    failed=$((failed + $(sed -nE 's/.*Failed: ([0-9]+).*/\1/p' <<<"$summary") + $(sed -nE 's/.*Errors: ([0-9]+).*/\1/p' <<<"$summary")))
    skipped=$((skipped + $(sed -nE 's/.*Skipped: ([0-9]+).*/\1/p' <<<"$summary")))
done
rm -f "$LOG"
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
if [ "$status" -ne 0 ] || [ "$failed" -ne 0 ] || [ "$total" -eq 0 ]; then
    exit 1
fi
