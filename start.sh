#!/usr/bin/env bash
# Builds and starts the SQL Server and licence server stand-ins and the API, all on 127.0.0.1:
# API http://127.0.0.1:5000, SQL Server stand-in 14333, licence server stand-in 18080 (reached as
# the HTTP proxy of the licence client). The ERP's picture files are the blank placeholders of
# stubs/SqlServer/Resimler. Ctrl+C stops all three.
set -e
cd "$(dirname "$0")"
dotnet build NordaVio.slnx -v q -nologo
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14333 stubs/SqlServer/db &
dotnet stubs/LicenseServer/bin/Debug/net10.0/LicenseServer.dll 18080 &
export Ayarlar__ResimDosyaYolu="$PWD/stubs/SqlServer/Resimler"
cd src/NordaVio
http_proxy=http://127.0.0.1:18080 no_proxy=localhost,127.0.0.1 dotnet bin/Debug/net10.0/NordaVio.dll --urls http://127.0.0.1:5000
