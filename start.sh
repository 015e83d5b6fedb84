#!/usr/bin/env bash
# Builds everything, starts the stand-in web service (stubs/ApiServer) on 127.0.0.1:5121 in the background,
# runs the app on the stand-in phone (Valbeno.MobileApp.ConsoleHost) against it, and stops the service when the app ends.
set -euo pipefail
cd "$(dirname "$0")"
build=$(dotnet build Valbeno.sln -nologo) || { echo "$build" >&2; exit 1; }
url=http://127.0.0.1:5121
dotnet stubs/ApiServer/bin/Debug/net10.0/Valbeno.ApiServer.dll --urls "$url" < /dev/null &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 1 100); do
  (exec 3<>/dev/tcp/127.0.0.1/5121) 2>/dev/null && break
  sleep 0.1
done
VALBENO_API_URL="$url" dotnet Valbeno.MobileApp.ConsoleHost/bin/Debug/net10.0/Valbeno.MobileApp.ConsoleHost.dll
