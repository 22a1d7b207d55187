#!/usr/bin/env bash
# Starts the launcher under its host (examples/LauncherHost): builds the host, NewMath.dll with
# SmtDB.dll and the content package stand-in, starts the web stand-in (stubs/www served by
# python3 -m http.server on a free port, WEB_STANDIN exported), lays out the run folder run/ as
# the installed launcher's drive C: and runs the host there under Mono. The host's commands come
# from standard input (key NAME, touch X Y, sensor LINE, keypad LINE, screen, wait SECONDS, begin,
# quit); see examples/LauncherHost/Program.cs. OFFLINE=1 ./start.sh runs without the web stand-in.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
cd "$ROOT"

dotnet build examples/LauncherHost -nologo -v q >&2
dotnet build LorraLor -nologo -v q >&2
dotnet build stubs/ContentPackage -nologo -v q >&2

# The package server's zips: the content package stand-in named after each listed package.
PACK="$(mktemp -d)"
for name in ZEROING TARGETRUSH; do
    cp stubs/ContentPackage/bin/Debug/net48/ContentPackage.exe "$PACK/$name.exe"
    (cd "$PACK" && python3 -m zipfile -c "$ROOT/stubs/www/package/$name.zip" "$name.exe")
done
rm -r "$PACK"
# NewMath.dll and SmtDB.dll on the download path NewMathDllSearch asks; a fresh run folder's
# Output/Sensor_dll is empty, so the launcher downloads them.
mkdir -p stubs/www/smt/newmath_dll
cp LorraLor/bin/Debug/net48/NewMath.dll LorraLor/bin/Debug/net48/SmtDB.dll stubs/www/smt/newmath_dll/

mkdir -p run/C:/FentaDor/Fentador/Launcher/Output/Sensor_dll
# The launcher's fixed paths spell the install folders in more than one case, which the installed
# launcher's drive does not tell apart: the other spellings are links to the same folders.
[ -e "run/C:/Fentador" ] || ln -s FentaDor "run/C:/Fentador"
[ -e "run/C:/FentaDor/FentaDor" ] || ln -s Fentador "run/C:/FentaDor/FentaDor"

if [ "$OFFLINE" = 1 ]; then
    unset WEB_STANDIN
else
    PORT="$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
    python3 -m http.server --bind 127.0.0.1 "$PORT" --directory stubs/www >run/www.log 2>&1 &
    SERVER=$!
    trap 'kill "$SERVER"' EXIT
    until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.1; done
    export WEB_STANDIN="http://127.0.0.1:$PORT"
fi

cd run
mono "$ROOT/examples/LauncherHost/bin/Debug/net48/LauncherHost.exe" \
    "$ROOT/stubs/UnityEngine/Launcher.scene" "$ROOT/Launcher/Resources"
