#!/usr/bin/env bash
# Builds the program and serves it: fastcgi-mono-server4 runs the web root 007_SellaTix on
# 127.0.0.1:9000, nginx passes http://127.0.0.1:8080/ to it.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all DEBIAN_FRONTEND=noninteractive
command -v fastcgi-mono-server4 >/dev/null && command -v nginx >/dev/null || {
  apt-get update -q && apt-get install -y -q mono-complete mono-fastcgi-server4 nginx-light; }
dotnet build 007_SellaTix/SellaTix.csproj
run=$(mktemp -d)
# The host keeps running when a background thread fails (as IIS restarts its worker): the
# auto services' threads end in the program's own error when no database can be reached.
cp /usr/lib/mono/4.5/fastcgi-mono-server4.exe "$run/"
cat > "$run/fastcgi-mono-server4.exe.config" <<'CONFIG'
<configuration>
  <dllmap dll="fpm_helper" target="libfpm_helper.so"/>
  <runtime><legacyUnhandledExceptionPolicy enabled="1"/></runtime>
</configuration>
CONFIG
mono "$run/fastcgi-mono-server4.exe" /applications=/:"$PWD/007_SellaTix/" /socket=tcp:127.0.0.1:9000 /printlog &
trap 'kill $! 2>/dev/null' EXIT
nginx -p "$run/" -c "$PWD/007_SellaTix/nginx.conf"
