#!/usr/bin/env bash
# Builds and runs every test: installs the Debian packages the tests use (libspeex1 for the NSpeex
# stand-in, python3-pyftpdlib for the FTP server), then runs the tests inside the private mount
# namespace where stubs/hosts maps the game's server names to 127.0.0.1.
set -e
cd "$(dirname "$0")"
if ! dpkg -s libspeex1 python3-pyftpdlib >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq libspeex1 python3-pyftpdlib >/dev/null
fi
exec bash stubs/isolated.sh dotnet test tests/Tests.csproj "$@"
