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

# The payment gateway stand-in: a CA that Mono trusts, a certificate for the dev gateway hosts, and the
# dev host of the shipped key (environment 3) pointed at this machine.
certs=/var/lib/backend-gateway
if [ ! -f "$certs/server.pem" ]; then
    mkdir -p "$certs"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Payments Dev Test CA" \
        -keyout "$certs/ca.key" -out "$certs/ca.pem" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=*.payments-dev.example" \
        -keyout "$certs/server.key" -out "$certs/server.csr" 2>/dev/null
    printf 'subjectAltName=DNS:*.payments-dev.example\nbasicConstraints=CA:FALSE\nextendedKeyUsage=serverAuth\n' > "$certs/server.ext"
    openssl x509 -req -in "$certs/server.csr" -CA "$certs/ca.pem" -CAkey "$certs/ca.key" -CAcreateserial \
        -days 825 -extfile "$certs/server.ext" -out "$certs/server.pem" 2>/dev/null
fi
cert-sync --quiet --user "$certs/ca.pem"
grep -q "gateway3.payments-dev.example" /etc/hosts || echo "127.0.0.1 gateway3.payments-dev.example" >> /etc/hosts
