#!/usr/bin/env bash
# bash run.sh test: builds, starts the field-service stand-in and runs the tests.
# bash run.sh site: starts the stand-in and the site at http://127.0.0.1:8080 until Ctrl+C.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src
dotnet build stubs
dotnet run --no-build --project stubs -- --urls http://127.0.0.1:5080 --Logging:LogLevel:Default=Warning &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
timeout 120 bash -c 'until curl -s -o /dev/null http://127.0.0.1:5080; do sleep 1; done'
if [ "${1:-}" = test ]; then
  dotnet test tests
else
  fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
  nginx -p "$PWD" -c nginx.conf
fi
