#!/usr/bin/env bash
# Builds the whole solution and runs every test under Mono (and Xvfb where there is no display).
# Its last line reads "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build RalsaZo.sln -nologo -v q -clp:NoSummary || { echo "0 passed, 1 failed"; exit 1; }
dotnet build tests/RalsaZo.Tests/RalsaZo.Tests.csproj -nologo -v q -clp:NoSummary || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=tests/RalsaZo.Tests/bin/Debug/net48
run() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; fi; }
run mono "$runner" "$out/RalsaZo.Tests.dll" -noshadow -parallel none 2>&1 | tee /tmp/ralsazo-tests.log
total=$(grep -oE 'Total: [0-9]+' /tmp/ralsazo-tests.log | tail -1 | grep -oE '[0-9]+')
failed=$(grep -oE 'Failed: [0-9]+' /tmp/ralsazo-tests.log | tail -1 | grep -oE '[0-9]+')
errors=$(grep -oE 'Errors: [0-9]+' /tmp/ralsazo-tests.log | tail -1 | grep -oE '[0-9]+')
skipped=$(grep -oE 'Skipped: [0-9]+' /tmp/ralsazo-tests.log | tail -1 | grep -oE '[0-9]+')
total=${total:-0}; failed=$(( ${failed:-0} + ${errors:-1} )); skipped=${skipped:-0}
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
