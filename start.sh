#!/usr/bin/env bash
# Builds MellaRio and starts it against the jig stand-in (stubs/jig), whose port is /tmp/mellario-jig.
set -e
cd "$(dirname "$0")"
dotnet build src/MellaRio -v q -nologo
gcc -shared -fPIC -o stubs/jig/modemlines.so stubs/jig/modemlines.c -ldl
python3 stubs/jig/jig.py /tmp/mellario-jig &
trap "kill $!" EXIT
sleep 1
echo "Log in, enter /tmp/mellario-jig as the port and press Connect."
LD_PRELOAD=$PWD/stubs/jig/modemlines.so mono src/MellaRio/bin/Debug/net48/MellaRio.exe
