#!/bin/bash
# Builds everything and runs all tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -shared -fPIC -o stubs/native/libAdvapi32.so stubs/native/advapi32.c
gcc -shared -fPIC -o stubs/native/libwintrust.so stubs/native/wintrust.c
dotnet build LicenseManager.slnx -c Release -nologo -v q
runner=$(ls -d "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"xunit.runner.console/2.9.3/tools/net4*/ | tail -1)
results=$(mktemp)
cd tests/LicenseManager.Tests/bin/Release/net48
status=0
# The tests get a registry of their own: Mono keeps machine keys under MONO_REGISTRY_PATH, user keys under $HOME.
registry=$(mktemp -d)
MONO_REGISTRY_PATH="$registry/machine" HOME="$registry" MONO_IOMAP=all xvfb-run -a mono "$runner/xunit.console.exe" LicenseManager.Tests.dll -parallel none -noshadow -xml "$results" || status=$?
total=$(grep -o 'total="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | tr -dc 0-9)
echo "$((total - failed)) passed, $failed failed"
exit $status
