#!/bin/bash
# Starts DIHOFA under Mono: ./dihofa.sh [CONFIG]. Mono reads userSettings only from the per-user
# user.config, so CONFIG (default: DIHOFA.exe.config) is copied there; the runtime runs under the
# name DIHOFA so that Main's check for a previous sending sees a run that is still going.
set -e
dir=$(cd "$(dirname "$0")/src/DIHOFA/bin/Debug/net48" && pwd)
exe=$dir/DIHOFA.exe
settings=${XDG_DATA_HOME:-$HOME/.local/share}/DIHOFA/DIHOFA.exe_Url_$(printf 'file://%s' "$exe" | sha1sum | cut -c1-40)
mkdir -p "$settings"
cp "${1:-$exe.config}" "$settings/user.config"
[ -x "$dir/DIHOFA" ] || cp "$(readlink -f "$(command -v mono)")" "$dir/DIHOFA"
export MONO_EVENTLOG_TYPE=${MONO_EVENTLOG_TYPE:-local}
exec "$dir/DIHOFA" "$exe"
