#!/usr/bin/env bash
# Builds everything, the ITCLSConsumer.DLL stand-in (stubs/) beside the
# assemblies that load it; "bash build.sh test" then runs all tests under mono.
set -e
cd "$(dirname "$0")"
dotnet build IntermecLocationServices.slnx
for dir in tests/IntermecLocationServices.Tests Intermec.LocationService.Consumer/Example; do
    gcc -shared -fPIC -O2 -Wall -o $dir/bin/Debug/net48/ITCLSConsumer.DLL stubs/ITCLSConsumer/ITCLSConsumer.c -lpthread
done
if [ "$1" = test ]; then
    mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
        tests/IntermecLocationServices.Tests/bin/Debug/net48/IntermecLocationServices.Tests.dll -noshadow
fi
