#!/usr/bin/env bash
# Builds everything; "bash build.sh test" then runs all tests under mono.
set -e
cd "$(dirname "$0")"
dotnet build IntermecLocationServices.slnx
if [ "$1" = test ]; then
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
        tests/IntermecLocationServices.Tests/bin/Debug/net48/IntermecLocationServices.Tests.dll
fi
