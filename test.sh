#!/usr/bin/env bash
# Builds MellaRio with its tests and runs them under mono; starts Xvfb when there is no DISPLAY.
set -e
[ -n "${DISPLAY:-}" ] || exec xvfb-run -a bash "$0"
cd "$(dirname "$0")"
dotnet build tests/MellaRio.Tests -v q -nologo
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
bin=tests/MellaRio.Tests/bin/Debug/net48
cp "$packages"/xunit.runner.console/2.9.3/tools/net48/* "$bin"  # logs go beside the runner, the tests' program
mono "$bin/xunit.console.exe" "$bin/MellaRio.Tests.dll"
