#!/usr/bin/env bash
# Builds every project and runs the tests; prints "N passed, N failed" at the end.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build WolfKill.sln -nologo -v q || exit 1
out=$(mktemp)
dotnet test tests/WolfKill.Tests.csproj --no-build -nologo --logger "console;verbosity=normal" 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
passed=$(grep -oE "Passed: +[0-9]+" "$out" | tail -1 | grep -oE "[0-9]+" || echo 0)
failed=$(grep -oE "Failed: +[0-9]+" "$out" | tail -1 | grep -oE "[0-9]+" || echo 0)
echo "tests: ${passed:-0} passed, ${failed:-0} failed"
rm -f "$out"
[ "$rc" -eq 0 ] && [ "${passed:-0}" -gt 0 ]
