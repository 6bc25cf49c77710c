#!/usr/bin/env bash
# Installs on a Debian machine what the build, the tests and the programs need. Idempotent; run as root.
set -euo pipefail

packages=(mono-devel libgdiplus xvfb libmono-system-web-mvc3.0-cil ca-certificates-mono openssl mariadb-server)
missing=()
for p in "${packages[@]}"; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q "install ok installed" || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${missing[@]}"
fi

# DateTimeExtensions asks for the Windows zone id; Mono looks it up as a file of the zone database.
ln -sfn America/Phoenix "/usr/share/zoneinfo/US Mountain Standard Time"
