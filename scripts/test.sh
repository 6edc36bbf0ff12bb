#!/usr/bin/env bash
# Runs the built tests (dotnet build obedar.slnx first) under Mono with xunit's console runner
# and ends with the line "N passed, N failed"; exits non-zero when a test or the runner fails.
set -uo pipefail
cd "$(dirname "$0")/.."
dll=tests/Obedar.Tests/bin/Debug/net48/Obedar.Tests.dll
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner=$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
out=$(mktemp)
MONO_IOMAP=all mono "$runner" "$dll" "$@" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
# xunit's summary line per assembly: "Name  Total: 9, Errors: 0, Failed: 0, Skipped: 0, Time: ..."
read -r passed failed < <(awk '/Total: [0-9]+, Errors:/ && !/GRAND TOTAL/ {
  gsub(/,/, ""); for (i = 1; i < NF; i++) v[$i] = $(i + 1)
  p += v["Total:"] - v["Failed:"] - v["Skipped:"]; f += v["Failed:"] + v["Errors:"]; n++ }
  END { if (n) print p, f }' "$out")
rm -f "$out"
[ -n "${passed:-}" ] || { echo "xunit printed no summary (exit code $rc)"; exit 1; }
echo "$passed passed, $failed failed"
[ "$rc" = 0 ] && [ "$failed" = 0 ]
