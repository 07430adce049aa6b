#!/usr/bin/env bash
# Starts the score server stand-in on 127.0.0.1:$PORT (5080) and the game's host, whose requests reach it through http_proxy.
set -e
cd "$(dirname "$0")"
port=${PORT:-5080}
dotnet build -v q -nologo stubs/ScoreServer >/dev/null
dotnet build -v q -nologo example >/dev/null
dotnet stubs/ScoreServer/bin/Debug/net10.0/ScoreServer.dll "$port" &
trap 'kill $!' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null; do sleep 0.2; done
http_proxy=http://127.0.0.1:$port dotnet example/bin/Debug/net10.0/Example.dll
