#!/usr/bin/env bash
# Runs a command (as root) inside a private mount namespace in which stubs/hosts stands over
# /etc/hosts, so the game's server names reach this machine; the machine's own /etc/hosts is
# never changed.
set -e
here=$(cd "$(dirname "$0")" && pwd)
if [ -z "${ARTIFACT_ISOLATED:-}" ]; then
  exec unshare -m env ARTIFACT_ISOLATED=1 bash "$here/isolated.sh" "$@"
fi
mount --make-rprivate / 2>/dev/null || true
mount --bind "$here/hosts" /etc/hosts
exec "$@"
