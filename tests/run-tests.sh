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
start_xvfb() {
    Xvfb -displayfd 3 "$@" 3>"$out/display" >"$out/xvfb.log" 2>&1 &
    xvfb=$!
    for _ in $(seq 150); do
        [ -s "$out/display" ] && return 0
        kill -0 $xvfb 2>/dev/null || break
        sleep 0.2
    done
    kill $xvfb 2>/dev/null || true
    tail -n 5 "$out/xvfb.log" >&2
    return 1
}
# Xvfb runs without xauth and writes its display number to fd 3 once it takes connections; where
# it can't make its socket in /tmp/.X11-unix, it listens on the loopback instead.
if start_xvfb -nolisten tcp; then export DISPLAY=":$(cat "$out/display")"
elif start_xvfb -listen tcp -nolisten unix -nolisten local; then export DISPLAY="localhost:$(cat "$out/display")"
else echo "Xvfb did not start" >&2; exit 1; fi
trap 'kill $xvfb 2>/dev/null || true' EXIT
dotnet test tests/BlackScreenDesktopWPF.Tests/BlackScreenDesktopWPF.Tests.csproj || { tail -n 20 "$out/xvfb.log" >&2; exit 1; }
