#!/usr/bin/env bash
# Builds every project, then runs the xunit tests under Mono inside Xvfb.
# The last line it prints is "N passed, N failed"; it exits non-zero when a test fails or none ran.
set -u
cd "$(dirname "$0")/.."
dotnet build All.slnx -c Release -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe) || exit 1
xml=tests/bin/results.xml
rm -f "$xml"
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Release/net48/Tests.dll -parallel none -noshadow -xml "$xml" "$@"
passed=$(grep -o '<assembly [^>]*' "$xml" 2>/dev/null | grep -o ' passed="[0-9]*"' | grep -o '[0-9]*' || echo 0)
failed=$(grep -o '<assembly [^>]*' "$xml" 2>/dev/null | grep -o ' failed="[0-9]*"' | grep -o '[0-9]*' || echo 0)
errors=$(grep -o '<assembly [^>]*' "$xml" 2>/dev/null | grep -o ' errors="[0-9]*"' | grep -o '[0-9]*' || echo 1)
echo "${passed:-0} passed, $((${failed:-0} + ${errors:-0})) failed"
[ "${passed:-0}" -gt 0 ] && [ "${failed:-0}" = 0 ] && [ "${errors:-0}" = 0 ]
