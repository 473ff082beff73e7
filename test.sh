#!/usr/bin/env bash
# Builds the whole solution and runs its tests against a local PostgreSQL server,
# which it installs (Debian's packages) when absent, starts and sets up first.
set -euo pipefail
cd "$(dirname "$0")"
SUDO=""; [ "$(id -u)" -eq 0 ] || SUDO="sudo"

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  $SUDO apt-get update
  $SUDO apt-get install -y postgresql
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
pg_lsclusters -h | grep -q "^$version main" || $SUDO pg_createcluster "$version" main
pg_lsclusters -h | grep -q "^$version main .* online" || $SUDO pg_ctlcluster "$version" main start
# The core connects as postgres with its default password when the registry holds none (always, off Windows).
$SUDO runuser -u postgres -- psql -q -c "ALTER USER postgres PASSWORD '<db-password>'"

dotnet build BrisaRio.sln
dotnet test BrisaRio.sln --no-build
