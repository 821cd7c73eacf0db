#!/usr/bin/env bash
# Kodi test host: starts a real Kodi (Debian's kodi.bin under Xvfb, sound through a private PulseAudio
# null sink) in a fresh home with a generated test library, and waits until its libraries are filled.
# Needs: kodi xvfb ffmpeg pulseaudio sqlite3 kodi-pvr-iptvsimple curl. Stop it with stop.sh.
set -euo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
REPO=$(cd "$HERE/../.." && pwd)
H=$(mkdir -p "${KODI_HOST_HOME:-$REPO/.kodi-host}" && cd "${KODI_HOST_HOME:-$REPO/.kodi-host}" && pwd)
KODI_HOST=${KODI_HOST:-127.0.0.1} KODI_HTTP_PORT=${KODI_HTTP_PORT:-8080} KODI_TCP_PORT=${KODI_TCP_PORT:-9090}
KODI_ES_PORT=${KODI_ES_PORT:-9777} KODI_USER=${KODI_USER:-kodi} KODI_PASS=${KODI_PASS:-kodi}
TIMEOUT=${KODI_START_TIMEOUT:-90}
KODI_BIN=$(ls /usr/lib/*/kodi/kodi.bin | head -1)
URL="http://$KODI_HOST:$KODI_HTTP_PORT/jsonrpc"
M="$H/media" U="$H/.kodi/userdata"

# An earlier Kodi from this home goes first; the home is wiped only if it is empty or one of ours.
KODI_HOST_HOME="$H" "$HERE/stop.sh"
[ -z "$(ls -A "$H")" ] || [ -e "$H/.kodi-host-home" ] || { echo "start.sh: $H is not a Kodi test home" >&2; exit 1; }
if curl -s -o /dev/null "http://$KODI_HOST:$KODI_HTTP_PORT/"; then echo "start.sh: port $KODI_HTTP_PORT is in use" >&2; exit 1; fi
find "$H" -mindepth 1 -delete
touch "$H/.kodi-host-home"
mkdir -p "$M"/{movies/Extras,tv/"Maple Street/Season 1",music/Empty,pictures/Holiday,live,clips} "$U"/{Database,playlists/music,addon_data/pvr.iptvsimple} "$H/.kodi/addons"

# ---- Settings, add-ons, sources, favourites, playlist, live TV ----
cat > "$U/guisettings.xml" <<EOF
<settings version="2">
  <setting id="services.webserver">true</setting>
  <setting id="services.webserverport">$KODI_HTTP_PORT</setting>
  <setting id="services.webserverauthentication">true</setting>
  <setting id="services.webserverusername">$KODI_USER</setting>
  <setting id="services.webserverpassword">$KODI_PASS</setting>
  <setting id="services.esenabled">true</setting>
  <setting id="services.esallinterfaces">false</setting>
  <setting id="services.esport">$KODI_ES_PORT</setting>
  <setting id="services.wsdiscovery">false</setting>
  <setting id="services.zeroconf">false</setting>
  <setting id="general.addonupdates">2</setting>
  <setting id="general.addonnotifications">false</setting>
  <setting id="screensaver.mode"></setting>
  <setting id="musiclibrary.downloadinfo">false</setting>
</settings>
EOF
echo "<advancedsettings><jsonrpc><tcpport>$KODI_TCP_PORT</tcpport></jsonrpc></advancedsettings>" > "$U/advancedsettings.xml"

for a in "$HERE/plugin.video.testclips" "$REPO/stubs/plugin.audio.spotify" "$HERE/plugin.video.exodus"; do cp -r "$a" "$H/.kodi/addons/"; done
# Kodi 20's add-on database, made before the first start so that these add-ons start enabled (else Kodi
# asks "enable?" in a dialog that takes the GUI's input; the PVR client asks for its inputstream too).
sqlite3 "$U/Database/Addons33.db" <<EOF
CREATE TABLE version (idVersion integer, iCompressCount integer);
INSERT INTO version VALUES (33, 0);
CREATE TABLE addons (id INTEGER PRIMARY KEY,metadata BLOB,addonID TEXT NOT NULL,version TEXT NOT NULL,name TEXT NOT NULL,summary TEXT NOT NULL,news TEXT NOT NULL,description TEXT NOT NULL);
CREATE TABLE repo (id integer primary key, addonID text,checksum text, lastcheck text, version text, nextcheck TEXT);
CREATE TABLE addonlinkrepo (idRepo integer, idAddon integer);
CREATE TABLE update_rules (id integer primary key, addonID TEXT, updateRule INTEGER);
CREATE TABLE package (id integer primary key, addonID text, filename text, hash text);
CREATE TABLE installed (id INTEGER PRIMARY KEY, addonID TEXT UNIQUE, enabled BOOLEAN, installDate TEXT, lastUpdated TEXT, lastUsed TEXT, origin TEXT NOT NULL DEFAULT '', disabledReason INTEGER NOT NULL DEFAULT 0);
CREATE INDEX idxAddons ON addons(addonID);
CREATE UNIQUE INDEX ix_addonlinkrepo_1 ON addonlinkrepo ( idAddon, idRepo );
CREATE UNIQUE INDEX ix_addonlinkrepo_2 ON addonlinkrepo ( idRepo, idAddon );
CREATE UNIQUE INDEX idxUpdate_rules ON update_rules(addonID, updateRule);
CREATE UNIQUE INDEX idxPackage ON package(filename);
INSERT INTO installed (addonID, enabled, installDate) VALUES
  ('pvr.iptvsimple', 1, datetime()), ('inputstream.ffmpegdirect', 1, datetime()), ('inputstream.rtmp', 1, datetime()),
  ('plugin.video.testclips', 1, datetime()), ('plugin.audio.spotify', 1, datetime()),
  ('plugin.video.exodus', 1, datetime());
INSERT INTO installed (addonID, enabled, installDate, disabledReason) VALUES ('visualization.spectrum', 0, datetime(), 1);
EOF

src() { echo "    <source><name>$1</name><path pathversion=\"1\">$2</path><allowsharing>true</allowsharing></source>"; }
cat > "$U/sources.xml" <<EOF
<sources>
  <video>
$(src Movies "$M/movies/")
$(src "TV Shows" "$M/tv/")
  </video>
  <music>
$(src Music "$M/music/")
  </music>
  <pictures>
$(src Pictures "$M/pictures/")
  </pictures>
</sources>
EOF
cat > "$U/favourites.xml" <<EOF
<favourites>
  <favourite name="Night Train" thumb="">PlayMedia(&quot;$M/movies/Night Train (2001).mp4&quot;)</favourite>
  <favourite name="Movies" thumb="">ActivateWindow(10025,&quot;videodb://movies/titles/&quot;,return)</favourite>
</favourites>
EOF
cat > "$U/playlists/music/Road Trip.m3u" <<EOF
#EXTM3U
$M/music/Aurora Lane/First Light/01 Morning Road.mp3
$M/music/Copper Kettle/Steam/01 Pressure.mp3
$M/music/Aurora Lane/Evening Tide/01 Blue Hour.mp3
EOF
cat > "$M/live/channels.m3u" <<EOF
#EXTM3U
#EXTINF:-1 tvg-id="news1" tvg-chno="1" group-title="News",News One
$M/live/news1.mp4
#EXTINF:-1 tvg-id="news2" tvg-chno="2" group-title="News",News Two
$M/live/news2.mp4
#EXTINF:-1 tvg-id="cinema1" tvg-chno="3" group-title="Entertainment",Cinema One
$M/live/cinema1.mp4
EOF
cat > "$U/addon_data/pvr.iptvsimple/settings.xml" <<EOF
<settings version="2">
  <setting id="m3uPathType">0</setting>
  <setting id="m3uPath">$M/live/channels.m3u</setting>
</settings>
EOF

# ---- Media: one tiny clip copied under every video name, tagged MP3s, pictures, .nfo files ----
ff() { ffmpeg -v error -y "$@"; }
ff -f lavfi -i testsrc=size=160x90:rate=5:duration=10 -f lavfi -i sine=frequency=440:duration=10 \
   -c:v libx264 -preset ultrafast -pix_fmt yuv420p -c:a aac -b:a 24k -ac 1 -shortest "$H/clip.mp4"
for f in "movies/Night Train (2001)" "movies/Blue Harbour (2005)" "movies/Silent Forest (2012)" \
         "tv/Maple Street/Season 1/Maple Street S01E01" "tv/Maple Street/Season 1/Maple Street S01E02" \
         live/news1 live/news2 live/cinema1 clips/river clips/meadow clips/street clips/bridge; do
  cp "$H/clip.mp4" "$M/$f.mp4"
done
movie() {  # file title year rating votes genre plot
  printf '<movie><title>%s</title><year>%s</year><rating>%s</rating><votes>%s</votes><genre>%s</genre><plot>%s</plot></movie>\n' \
    "$2" "$3" "$4" "$5" "$6" "$7" > "$M/movies/$1.nfo"
}
movie "Night Train (2001)" "Night Train" 2001 7.4 120 Thriller "A courier rides the last train north."
movie "Blue Harbour (2005)" "Blue Harbour" 2005 6.8 85 Drama "Two sisters reopen their father's boat yard."
movie "Silent Forest (2012)" "Silent Forest" 2012 8.1 240 Documentary "A year in an old forest, without a word."
T="$M/tv/Maple Street"
echo '<tvshow><title>Maple Street</title><year>2019</year><premiered>2019-01-10</premiered><genre>Comedy</genre><plot>Neighbours on one street.</plot></tvshow>' > "$T/tvshow.nfo"
episode() {  # number title aired
  printf '<episodedetails><title>%s</title><season>1</season><episode>%s</episode><aired>%s</aired><plot>Episode %s.</plot></episodedetails>\n' \
    "$2" "$1" "$3" "$1" > "$T/Season 1/Maple Street S01E0$1.nfo"
}
episode 1 "Pilot" 2019-01-10
episode 2 "New Neighbours" 2019-01-17
song() {  # artist album year genre track title
  mkdir -p "$M/music/$1/$2"
  ff -f lavfi -i "sine=frequency=$((300 + 60 * $5)):duration=10" -ac 1 -b:a 32k -metadata artist="$1" -metadata album_artist="$1" \
     -metadata album="$2" -metadata date="$3" -metadata genre="$4" -metadata track="$5" -metadata title="$6" "$M/music/$1/$2/0$5 $6.mp3"
}
song "Aurora Lane" "First Light" 2010 Rock 1 "Morning Road"
song "Aurora Lane" "First Light" 2010 Rock 2 "Open Sky"
song "Aurora Lane" "Evening Tide" 2012 Jazz 1 "Blue Hour"
song "Aurora Lane" "Evening Tide" 2012 Jazz 2 "Slow Current"
song "Copper Kettle" "Steam" 2015 Rock 1 "Pressure"
song "Copper Kettle" "Steam" 2015 Rock 2 "Whistle"
song "Copper Kettle" "Steam" 2015 Rock 3 "Boiling Point"
for p in garden:green Holiday/beach:yellow Holiday/hill:blue; do
  ff -f lavfi -i "color=c=${p#*:}:size=160x120" -frames:v 1 "$M/pictures/${p%:*}.jpg"
done

# ---- PulseAudio (private socket, null sink), Xvfb, Kodi ----
mkdir -p "$H/run" && chmod 700 "$H/run"
HOME="$H" XDG_RUNTIME_DIR="$H/run" pulseaudio -n --daemonize=no --exit-idle-time=-1 --use-pid-file=no \
  -L module-null-sink -L "module-native-protocol-unix socket=$H/pulse.sock auth-anonymous=1" \
  --log-target="file:$H/pulse.log" </dev/null >/dev/null 2>&1 &
echo $! > "$H/pulse.pid"
Xvfb -displayfd 3 -screen 0 640x360x24 -nolisten tcp 3>"$H/display" </dev/null >"$H/xvfb.log" 2>&1 &
echo $! > "$H/xvfb.pid"
deadline=$((SECONDS + TIMEOUT))
fail() {
  echo "start.sh: $1; tail of $H/.kodi/temp/kodi.log:" >&2
  tail -n 40 "$H/.kodi/temp/kodi.log" >&2 2>/dev/null || true
  KODI_HOST_HOME="$H" "$HERE/stop.sh"; exit 1
}
until [ -s "$H/display" ] && [ -S "$H/pulse.sock" ]; do
  [ $SECONDS -lt $deadline ] || fail "Xvfb or PulseAudio did not start"; sleep 0.2
done
(
  unset LANG LANGUAGE $(env | sed -n 's/^\(LC_[A-Z_]*\)=.*/\1/p')
  export HOME="$H" DISPLAY=":$(cat "$H/display")" DBUS_SESSION_BUS_ADDRESS="unix:path=$H/no-bus" \
         KODI_AE_SINK=PULSE PULSE_SERVER="unix:$H/pulse.sock"
  exec "$KODI_BIN" --standalone </dev/null >"$H/kodi.out" 2>&1
) &
echo $! > "$H/kodi.pid"

rpc() {  # method [params-json]
  local params=${2:-'{}'}
  curl -s -m 10 -u "$KODI_USER:$KODI_PASS" -H 'Content-Type: application/json' \
       -d "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"$1\",\"params\":$params}" "$URL"
}
wait_for() {  # what, then a command that must succeed
  local what=$1; shift
  until "$@" >/dev/null 2>&1; do
    kill -0 "$(cat "$H/kodi.pid")" 2>/dev/null || fail "Kodi exited while waiting for $what"
    [ $SECONDS -lt $deadline ] || fail "timed out after ${TIMEOUT}s waiting for $what"
    sleep 0.5
  done
}
has() { rpc "$1" "${3:-}" | grep -q "\"total\":$2[,}]"; }
answers() { rpc JSONRPC.Version | grep -q '"version"'; }
wait_for "JSON-RPC" answers

# Kodi has no JSON-RPC to set a folder's content: tell its video database directly, then scan.
DB="$U/Database/MyVideos121.db"
wait_for "the video database" sqlite3 -cmd ".timeout 5000" "$DB" "SELECT count(*) FROM path"
sqlite3 -cmd ".timeout 5000" "$DB" "INSERT INTO path (strPath, strContent, strScraper, scanRecursive, useFolderNames, noUpdate, exclude) VALUES
  ('$M/movies/', 'movies', 'metadata.local', 2147483647, 0, 0, 0), ('$M/tv/', 'tvshows', 'metadata.local', 0, 0, 0, 0)"
rpc VideoLibrary.Scan >/dev/null
rpc AudioLibrary.Scan "{\"directory\":\"$M/music/\"}" >/dev/null
wait_for "3 movies" has VideoLibrary.GetMovies 3
wait_for "2 episodes" has VideoLibrary.GetEpisodes 2
wait_for "7 songs" has AudioLibrary.GetSongs 7
wait_for "3 live TV channels" has PVR.GetChannels 3 '{"channelgroupid":"alltv"}'
echo "Kodi test host up in ${SECONDS}s: $URL ($KODI_USER/$KODI_PASS), TCP $KODI_TCP_PORT, event server UDP $KODI_ES_PORT, home $H"
