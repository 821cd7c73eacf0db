#!/usr/bin/env bash
# Builds and runs all tests. Each class of the player tests gets a fresh Kodi test host, since Kodi's screen
# state carries over between them. Kodi 20.1 itself can abort (a deadlock assertion when its home window comes
# back after playback): a class whose Kodi died is run once more on a fresh one, and the log says so.
set -u
cd "$(dirname "$0")/.."
dotnet build KodiMediaPlayer.slnx -m:1 -v q -nologo || exit 1
kodi_up() { curl -s -m 5 -u "${KODI_USER:-kodi}:${KODI_PASS:-kodi}" -H 'Content-Type: application/json' \
  -d '{"jsonrpc":"2.0","id":1,"method":"JSONRPC.Version"}' "http://${KODI_HOST:-127.0.0.1}:${KODI_HTTP_PORT:-8080}/jsonrpc" | grep -q version; }
run_class() {
  bash tests/kodi-host/start.sh > /dev/null || return 1
  dotnet test tests/KodiMediaPlayerNS.Tests --no-build --filter "FullyQualifiedName~KodiMediaPlayerNS.Tests.$1." -nologo
}
failed=()
bash tests/kodi-host/start.sh > /dev/null && dotnet test tests/MideZo.NetworkTools.Tests --no-build -nologo || failed+=(MideZo.NetworkTools.Tests)
for class in $(grep -l '\[Fact\]' tests/KodiMediaPlayerNS.Tests/*.cs | xargs -n1 basename | sed 's/\.cs$//'); do
  run_class "$class" && continue
  if ! kodi_up; then
    echo "Kodi died during $class: running $class once more on a fresh Kodi"
    run_class "$class" && continue
  fi
  failed+=("$class")
done
bash tests/kodi-host/stop.sh
[ ${#failed[@]} -eq 0 ] || { echo "FAILED: ${failed[*]}"; exit 1; }
echo "All test classes passed."
