#!/usr/bin/env bash
# Installs, builds and runs every test; the last line is the summary 'N passed, N failed'.
set -uo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh >/dev/null || exit 1
. scripts/services.sh
start_display

dotnet test tests/BackEnd.Tests 2>&1 | tee /tmp/backend-test.log
status=${PIPESTATUS[0]}
summary=$(grep -E "Failed: +[0-9]+, Passed: +[0-9]+" /tmp/backend-test.log | tail -1)
failed=$(echo "$summary" | sed -E 's/.*Failed: +([0-9]+).*/\1/')
passed=$(echo "$summary" | sed -E 's/.*Passed: +([0-9]+).*/\1/')
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
