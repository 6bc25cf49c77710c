#!/usr/bin/env bash
# Builds and starts the Card On File Processor (under Xvfb where no display is set), with the payment
# gateway stand-in; with the argument 'example', runs the shared library's example on the SQL Server
# stand-in instead.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh >/dev/null
. scripts/services.sh
if [ "${1:-}" = example ]; then
    start_sql_server
    mariadb backend < 001_MelvetixWebApiShared/example/example.sql
    dotnet build 001_MelvetixWebApiShared/example -v q -nologo >/dev/null
    mono 001_MelvetixWebApiShared/example/bin/Debug/net48/Melvetix.WebApi.Shared.Example.exe
    exit
fi
dotnet build 002_CardOnFileProcessor/CardOnFileProcessor.csproj -v q -nologo
start_display
start_gateway
mono 002_CardOnFileProcessor/bin/Debug/net48/CardOnFileProcessor.exe
