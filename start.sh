#!/usr/bin/env bash
# Starts the game: the server stand-in on this machine, then the player with the game's host names pointed at it.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.slnx -v q -nologo
port=${STUB_SERVER_PORT:-12000}
STUB_SERVER_PORT=$port dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll &
server=$!
trap 'kill $server' EXIT
sleep 1
at=127.0.0.1:$port
STUB_HOSTS="game-live.example=$at;underworld-cdn.example=$at;ip-api.com=$at" dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"
