#!/usr/bin/env bash
# Builds the program and the database stand-in, starts the stand-in on 127.0.0.1,14330 (the port that
# src/App.config names) with its database in data/, then the program (under Xvfb where there is no display).
set -e
cd "$(dirname "$0")"
dotnet build src/Program.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
mkdir -p data
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 14330 data/program.db src/schema.sql &
trap "kill $!" EXIT
until (echo > /dev/tcp/127.0.0.1/14330) 2> /dev/null; do sleep 0.2; done
if [ -n "${DISPLAY:-}" ]; then mono src/bin/Debug/net48/Program.exe; else xvfb-run -a mono src/bin/Debug/net48/Program.exe; fi
