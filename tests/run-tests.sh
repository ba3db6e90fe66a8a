#!/bin/bash
# Builds the program and runs its tests under Mono and Xvfb, with stubs/user32 standing in for
# Windows' user32.dll. Run from the project's root.
set -euo pipefail
root=$(pwd)
out="$root/stubs/user32/bin"
mkdir -p "$out"
gcc -shared -fPIC -o "$out/libuser32.so" stubs/user32/user32.c
sed "s#</configuration>#<dllmap dll=\"user32.dll\" target=\"$out/libuser32.so\" os=\"!windows\"/></configuration>#" /etc/mono/config > "$out/mono-config"
export MONO_CONFIG="$out/mono-config"
xvfb-run -a dotnet test tests/BlackScreenDesktopWPF.Tests/BlackScreenDesktopWPF.Tests.csproj
