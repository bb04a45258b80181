#!/usr/bin/env bash
# Starts TalroRen on the stand-in device, with the FTP server (Debian's python3-pyftpdlib) and the
# company server stand-in on this machine; both stop when the device ends.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -nologo -v q TalroRen.sln >&2
export DEVICE_DIR="${DEVICE_DIR:-$PWD/device}"
api_port="${TALROREN_PORT:-5080}"
read -r ftp_port ftp_user ftp_password < <(/usr/bin/python3 -c 'import json; f = json.load(open("stubs/Server/data.json"))["ftp"]; print(f["port"], f["user"], f["password"])')
ftp_dir="$DEVICE_DIR/ftp"
mkdir -p "$ftp_dir"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$ftp_port" -w -d "$ftp_dir" -u "$ftp_user" -P "$ftp_password" 2>"$DEVICE_DIR/ftp.log" &
ftp_pid=$!
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$api_port" &
server_pid=$!
trap 'kill $ftp_pid $server_pid 2>/dev/null || true' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$api_port") 2>/dev/null; do sleep 0.2; done
export TALROREN_API_URL="http://127.0.0.1:$api_port/"
export TALROREN_STORE_URL="http://127.0.0.1:$api_port/store/apps/details?id="
dotnet stubs/Device/bin/Debug/net10.0/Device.dll
