#!/usr/bin/env bash
# Kodi test host: stops what start.sh started from this home (Kodi, Xvfb, PulseAudio), by the PIDs it recorded.
set -uo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
H=${KODI_HOST_HOME:-$(cd "$HERE/../.." && pwd)/.kodi-host}
cmd() { tr '\0' ' ' 2>/dev/null < "/proc/$pid/cmdline"; }  # empty once the process is gone (or a zombie)
for name in kodi xvfb pulse; do
  f="$H/$name.pid"
  [ -s "$f" ] || continue
  pid=$(cat "$f")
  # Only a live process that is still the program started (not a reused PID) is ended.
  case "$(cmd)" in
    *kodi.bin*|*Xvfb*|*pulseaudio*)
      kill "$pid" 2>/dev/null
      for _ in $(seq 50); do [ -n "$(cmd)" ] || break; sleep 0.2; done
      [ -z "$(cmd)" ] || kill -9 "$pid" 2>/dev/null ;;
  esac
  rm -f "$f"
done
exit 0
