#!/usr/bin/env bash
# Starts SchoolApp: builds it, starts the stand-in server on 127.0.0.1 (port SCHOOLAPP_PORT, 5080
# by default), points the app at it (SCHOOLAPP_SERVER) and runs SchoolApp.exe from its install
# folder (SCHOOLAPP_INSTALL, ~/.schoolapp/SchoolApp by default) with the player console on
# standard input. The server stops when the app ends.
set -e
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
  apt-get update -qq && apt-get install -y -qq mono-runtime mono-devel >/dev/null
fi
dotnet build SchoolApp.sln -nologo -v q > /tmp/schoolapp-build.log 2>&1 || { cat /tmp/schoolapp-build.log; exit 1; }

port=${SCHOOLAPP_PORT:-5080}
install=${SCHOOLAPP_INSTALL:-$HOME/.schoolapp/SchoolApp}
server=${SCHOOLAPP_SERVER_DIR:-$HOME/.schoolapp/server}
mkdir -p "$install" "$server"
cp -r example/bin/Debug/net48/. "$install/"
# The server's www/ is copied once, so a version published there (www/SchoolApp/Data/version.txt) stays.
find stubs/Server/bin/Debug/net48 -maxdepth 1 -type f -exec cp {} "$server/" \;
cp -rn stubs/Server/bin/Debug/net48/www "$server/"
# The update archive serves the app this checkout builds, beside its readme.
cp -r example/bin/Debug/net48/. "$server/www/update/SchoolApp-Data/"

mono "$server/SchoolAppServer.exe" "$port" >&2 &
server_pid=$!
trap 'kill $server_pid 2>/dev/null' EXIT
for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break; sleep 0.2; done

export SCHOOLAPP_SERVER="http://127.0.0.1:$port/"
MONO_IOMAP=all mono "$install/SchoolApp.exe"
