#!/usr/bin/env bash
# Builds the stand-in application server and the example, starts the stand-in on port 8765, runs
# the example against it with this script's arguments (user and password), and stops the stand-in.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/AppServer/AppServer.csproj -nologo -v q >/dev/null
dotnet build example/Example.csproj -nologo -v q >/dev/null
mono stubs/AppServer/bin/Debug/net48/AppServer.exe 8765 &
server=$!
trap 'kill $server' EXIT
for i in $(seq 50); do
  (exec 3<>/dev/tcp/localhost/8765) 2>/dev/null && break
  sleep 0.2
done
mono example/bin/Debug/net48/Example.exe localhost:8765 "$@"
