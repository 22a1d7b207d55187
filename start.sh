#!/usr/bin/env bash
# Starts the launcher under its host (examples/LauncherHost): builds the host, lays out the run
# folder run/ as the installed launcher's drive C: and runs the host there under Mono. The host's
# commands come from standard input (key NAME, touch X Y, sensor LINE, keypad LINE, screen,
# wait SECONDS, quit); see examples/LauncherHost/Program.cs.
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
cd "$ROOT"

# Web stand-in: started here (and WEB_STANDIN exported) once it exists.

dotnet build examples/LauncherHost -nologo -v q >&2

# NewMath.dll and SmtDB.dll where an installed launcher finds them (NewMathDllSearch).
mkdir -p run
DLL_DIR="run/C:/FentaDor/Fentador/Launcher/Output/Sensor_dll"
mkdir -p "$DLL_DIR"
cp 002_LorraLor/bin/Debug/net48/NewMath.dll 002_LorraLor/bin/Debug/net48/SmtDB.dll "$DLL_DIR/"
# The drive the fixed paths name is case-insensitive (MHLogManager writes C:\Fentador\Fentador\...,
# the serial number is read from C:\FentaDor\FentaDor\...): the same folders under those spellings.
[ -e "run/C:/Fentador" ] || ln -s FentaDor "run/C:/Fentador"
[ -e "run/C:/FentaDor/FentaDor" ] || ln -s Fentador "run/C:/FentaDor/FentaDor"

cd run
MONO_IOMAP=all exec mono "$ROOT/examples/LauncherHost/bin/Debug/net48/LauncherHost.exe" \
    "$ROOT/stubs/UnityEngine/Launcher.scene" "$ROOT/001_part/Resources"
