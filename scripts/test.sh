#!/usr/bin/env bash
# Installs, builds and runs every test; the last line is the summary 'N passed, N failed'.
set -uo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh >/dev/null || exit 1
. scripts/services.sh
start_display
start_gateway
start_sql_server
dotnet build tests/BackEnd.Tests -v q -nologo || exit 1

# Once System.Web's HttpRuntime has started in a process, Mono's WinForms no longer shows a hidden
# window again, so the window tests run in a test process of their own.
log=$(mktemp)
status=0
for filter in "FullyQualifiedName!~CardOnFileTests" "FullyQualifiedName~CardOnFileTests"; do
    dotnet test tests/BackEnd.Tests --no-build --filter "$filter" 2>&1 | tee -a "$log"
    [ "${PIPESTATUS[0]}" -eq 0 ] || status=1
done
passed=$(grep -oE "Passed: +[0-9]+" "$log" | awk '{s += $2} END {print s + 0}')
failed=$(grep -oE "Failed: +[0-9]+" "$log" | awk '{s += $2} END {print s + 0}')
echo "$passed passed, $failed failed"
exit $status
