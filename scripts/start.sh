#!/usr/bin/env bash
# Builds and starts the Card On File Processor (under Xvfb where no display is set).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/setup.sh >/dev/null
. scripts/services.sh
dotnet build 002_CardOnFileProcessor/CardOnFileProcessor.csproj -v q -nologo
start_display
start_gateway
mono 002_CardOnFileProcessor/bin/Debug/net48/CardOnFileProcessor.exe
