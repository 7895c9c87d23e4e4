#!/bin/bash
# Builds the example, lays out a viewer install in a temporary folder (version.ini under the local
# application data folder; the viewer, ivapiimpl.dll with what it loads and the import tools in the
# version's folder), starts the web server stand-in, runs the example and stops the stand-in.
set -e
cd "$(dirname "$0")/.."
dotnet build example -nologo -v q > /dev/null
root=$(mktemp -d)
version="$root/programs/Selvatia.3/Miv/3.1"
mkdir -p "$version" "$root/data/Selvatia.3/Miv"
ln -s Miv "$root/programs/Selvatia.3/MIV"
make -s -C stubs OUT="$version"
cp ivapiimpl/bin/Debug/net48/ivapiimpl*.dll "$version"
printf '[SERVER 127.0.0.1:8090]\r\nMIV=3.1\r\n' > "$root/data/Selvatia.3/Miv/version.ini"
mono stubs/viewerserver/bin/Debug/net48/viewerserver.exe 8090 &
server=$!
trap 'kill $server; rm -rf "$root"' EXIT
sleep 2
# Mono takes the folder of an assembly loaded by a path with backslashes to be the one above it,
# so what ivapiimpl.dll loads from the version's folder is found through MONO_PATH and LD_LIBRARY_PATH.
MONO_IOMAP=all MONO_PATH="$version" LD_LIBRARY_PATH="$version" xvfb-run -a env XDG_DATA_HOME="$root/data" "ProgramFiles(x86)=$root/programs" mono example/bin/Debug/net48/example.exe 127.0.0.1:8090
