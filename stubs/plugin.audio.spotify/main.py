# Stand-in for the Spotify music add-on (plugin.audio.spotify), for the Kodi test host only: the real
# add-on needs Spotify's sign-in service. It answers the paths the project's menus use
# (action=browse_main, search, search_artists/_playlists/_albums/_tracks, browse_artist/_album/
# _playlist/_playlists/_savedtracks) from a small fixed catalogue whose songs are the test host's
# generated MP3s in ~/media/music. Search asks for its text with Kodi's keyboard.
import os
import sys
from urllib.parse import parse_qsl, urlencode

import xbmcgui
import xbmcplugin

BASE, HANDLE, ARGS = sys.argv[0], int(sys.argv[1]), dict(parse_qsl(sys.argv[2][1:]))
MUSIC = os.path.join(os.path.expanduser('~'), 'media', 'music')
ARTISTS = {'ar1': 'Aurora Lane', 'ar2': 'Copper Kettle'}
ALBUMS = {'al1': ('First Light', 'ar1'), 'al2': ('Evening Tide', 'ar1'), 'al3': ('Steam', 'ar2')}
TRACKS = {  # id: (title, album, track number)
    'tr1': ('Morning Road', 'al1', 1), 'tr2': ('Open Sky', 'al1', 2),
    'tr3': ('Blue Hour', 'al2', 1), 'tr4': ('Slow Current', 'al2', 2),
    'tr5': ('Pressure', 'al3', 1), 'tr6': ('Whistle', 'al3', 2), 'tr7': ('Boiling Point', 'al3', 3),
}
PLAYLISTS = {'pl1': ('Morning Mix', ['tr1', 'tr5', 'tr2']), 'pl2': ('Late Jazz', ['tr3', 'tr4'])}
LAST_SEARCH = 'spotify_standin_last_search'


def url(**query):
    return BASE + '?' + urlencode(query)


def folder(label, **query):
    xbmcplugin.addDirectoryItem(HANDLE, url(**query), xbmcgui.ListItem(label), True)


def tracks(ids):
    xbmcplugin.setContent(HANDLE, 'songs')
    for tid in ids:
        title, aid, number = TRACKS[tid]
        album, rid = ALBUMS[aid]
        item = xbmcgui.ListItem(title)
        tag = item.getMusicInfoTag()
        tag.setTitle(title)
        tag.setArtist(ARTISTS[rid])
        tag.setAlbum(album)
        tag.setTrack(number)
        path = os.path.join(MUSIC, ARTISTS[rid], album, '%02d %s.mp3' % (number, title))
        xbmcplugin.addDirectoryItem(HANDLE, path, item, False)


def matches(names, text):
    return [key for key, name in names.items() if text.lower() in name.lower()]


def search_text():
    # The text given in the path, else the last one searched, else ask with Kodi's keyboard.
    home = xbmcgui.Window(10000)
    text = ARGS.get('query') or home.getProperty(LAST_SEARCH) or xbmcgui.Dialog().input('Search')
    home.setProperty(LAST_SEARCH, text)
    return text


action = ARGS.get('action', 'browse_main')
cache = True
if action == 'browse_main':
    folder('Playlists', action='browse_playlists')
    folder('Saved tracks', action='browse_savedtracks')
    folder('Search', action='search')
elif action == 'search':
    text = xbmcgui.Dialog().input('Search')
    xbmcgui.Window(10000).setProperty(LAST_SEARCH, text)
    # Each row tells how many results it holds (so Kodi's screen differs from the menu's fixed labels).
    found = lambda names: len(matches(names, text))
    folder('Artists (%d)' % found(ARTISTS), action='search_artists', artistid='', query=text)
    folder('Playlists (%d)' % found({k: v[0] for k, v in PLAYLISTS.items()}), action='search_playlists', playlistid='', query=text)
    folder('Albums (%d)' % found({k: v[0] for k, v in ALBUMS.items()}), action='search_albums', albumid='', query=text)
    folder('Songs (%d)' % found({k: v[0] for k, v in TRACKS.items()}), action='search_tracks', trackid='', query=text)
    cache = False
elif action == 'search_artists':
    for rid in matches(ARTISTS, search_text()):
        folder(ARTISTS[rid], action='browse_artist', artistid=rid)
elif action == 'search_playlists':
    for pid in matches({k: v[0] for k, v in PLAYLISTS.items()}, search_text()):
        folder(PLAYLISTS[pid][0], action='browse_playlist', playlistid=pid)
elif action == 'search_albums':
    for aid in matches({k: v[0] for k, v in ALBUMS.items()}, search_text()):
        folder(ALBUMS[aid][0], action='browse_album', albumid=aid)
elif action == 'search_tracks':
    tracks(matches({k: v[0] for k, v in TRACKS.items()}, search_text()))
elif action == 'browse_artist':
    for aid, (name, rid) in ALBUMS.items():
        if rid == ARGS.get('artistid'):
            folder(name, action='browse_album', albumid=aid)
elif action == 'browse_playlists':
    for pid, (name, _) in PLAYLISTS.items():
        folder(name, action='browse_playlist', playlistid=pid)
elif action == 'browse_playlist':
    tracks(PLAYLISTS.get(ARGS.get('playlistid'), ('', []))[1])
elif action == 'browse_album':
    tracks(tid for tid, t in TRACKS.items() if t[1] == ARGS.get('albumid'))
elif action == 'browse_savedtracks':
    tracks(TRACKS)
xbmcplugin.endOfDirectory(HANDLE, cacheToDisc=cache)
