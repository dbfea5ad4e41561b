#!/usr/bin/env bash
# The program's start: builds, starts the game server stand-in on 127.0.0.1:18080 (where
# Resources/Setting/setting.json points) in the background with its replies from DATA (default
# stubs/GameServer/data), waits until it answers, runs the Unity player stand-in for SECONDS (default 20)
# with this script's standard input (the player's commands: tap, type, wait, show), then stops the server.
#   usage: ./start.sh [SECONDS [DATA]]
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/GameServer/GameServer.csproj -v q -nologo
dotnet build stubs/UnityPlayer/UnityPlayer.csproj -v q -nologo
data=$(realpath "${2:-stubs/GameServer/data}")
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --resources "$PWD/Resources" --data "$data" </dev/null &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null || true' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/18080) 2>/dev/null; do
	kill -0 $server 2>/dev/null || { echo "the game server stand-in did not start" >&2; exit 1; }
	sleep 0.2
done
dotnet stubs/UnityPlayer/bin/Debug/net10.0/UnityPlayer.dll --seconds "${1:-20}"
