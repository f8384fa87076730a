#!/usr/bin/env bash
# Builds the whole solution and runs every test under Mono (and Xvfb where there is no display).
# Its last line reads "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The tests write CyraRel's settings (Mono's registry): they get a registry of their own.
export MONO_REGISTRY_PATH=$(mktemp -d)
dotnet build RalsaZo.sln -nologo -v q -clp:NoSummary || { echo "0 passed, 1 failed"; exit 1; }
dotnet build tests/RalsaZo.Tests/RalsaZo.Tests.csproj -nologo -v q -clp:NoSummary || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
dll=tests/RalsaZo.Tests/bin/Debug/net48/RalsaZo.Tests.dll
log=$(mktemp)
run() { if [ -n "${DISPLAY:-}" ]; then timeout 1200 "$@"; else timeout 1200 xvfb-run -a -s "-screen 0 1280x1024x24" "$@"; fi; }
# Under Mono the WinForms workers' completions go to the first thread that ran WinForms, so the started
# program (MainForm hosting the service, whose jobs drive CyraRel's fiscal dialogs) runs in processes of its
# own. HttpUtility swaps the configuration system of the test AppDomain under Mono (the order of the classes
# changes from build to build), so the tests that read the config run apart from those that call it.
C=RalsaZo.Tests.CyraRel
F=$C.FiscalHostTests.GenerateContingencyNfceTakesTheNextOfflineNumberAndItsCancelIsGenerated # calls HttpUtility
groups=("-class $C.MessageHostTests -class $C.DeviceHostTests -class $C.FiscalHostTests -nomethod $F" "-method $F"
  "-class $C.SatHostTests -class $C.SatTests -class RalsaZo.Tests.Business.FiscalSyncTests" "-class $C.BarTabHostTests")
run mono "$runner" "$dll" -noshadow -parallel none $(for g in "${groups[@]}"; do g=${g//-class/-noclass}; echo "${g//-method/-nomethod}"; done) 2>&1 | tee -a "$log"
# A group whose Mono process dies before its summary (a native crash of Mono's WinForms under Xvfb, seen
# rarely) is run once more, and says so.
for g in "${groups[@]}"; do
  out=$(run mono "$runner" "$dll" -noshadow -parallel none $g 2>&1)
  grep -q 'Total: ' <<<"$out" || { echo "$out"; echo "(no summary: running this group again)"; out=$(run mono "$runner" "$dll" -noshadow -parallel none $g 2>&1); }
  echo "$out" | tee -a "$log"
done
sum() { grep -oE "$1: [0-9]+" "$log" | grep -oE '[0-9]+' | awk '{s+=$1} END {print s+0}'; }
total=$(sum Total); failed=$(( $(sum Failed) + $(sum Errors) )); skipped=$(sum Skipped)
runs=$(grep -c 'Total: ' "$log")
[ "$runs" -eq $((${#groups[@]} + 1)) ] || failed=$((failed + 1))
rm -rf "$log" "$MONO_REGISTRY_PATH"
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
