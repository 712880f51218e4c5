#!/usr/bin/env bash
# Installs what the site needs and is missing (Debian's packages), then builds the site and the
# stand-ins under stubs/.
set -euo pipefail
cd "$(dirname "$0")/.."

need=""
command -v curl >/dev/null || need="$need curl"
command -v mcs >/dev/null || need="$need mono-complete"
command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
command -v nginx >/dev/null || [ -x /usr/sbin/nginx ] || need="$need nginx-light"
if [ -n "$need" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $need
fi

for project in src/PellaRio.csproj stubs/LicenseServer/LicenseServer.csproj; do
    dotnet build "$project" -nologo -v q
done
