#!/usr/bin/env bash
# Starts the CRUD stand-in and the example host together; Ctrl+C stops both.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/CrudService/CrudService.csproj
dotnet build example/TELTATRO.UI.Example.csproj
(exec dotnet stubs/CrudService/bin/Debug/net10.0/CrudService.dll) & crud=$!
(cd example && exec dotnet bin/Debug/net10.0/TELTATRO.UI.Example.dll) & host=$!
trap 'kill $crud $host 2>/dev/null || true; wait' INT TERM EXIT
echo "Example host: http://127.0.0.1:5100  (CRUD stand-in: http://127.0.0.1:5180). Ctrl+C stops both."
wait
