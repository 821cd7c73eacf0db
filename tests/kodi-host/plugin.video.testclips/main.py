# Test data for the Kodi test host: a tiny video plugin. Its root lists folders, each folder lists clips
# (the test host's generated files in ~/media/clips), and a clip is played through setResolvedUrl.
import os
import sys
from urllib.parse import parse_qsl, urlencode

import xbmcgui
import xbmcplugin

BASE, HANDLE, ARGS = sys.argv[0], int(sys.argv[1]), dict(parse_qsl(sys.argv[2][1:]))
CLIPS = os.path.join(os.path.expanduser('~'), 'media', 'clips')
FOLDERS = {'Nature': ['River', 'Meadow'], 'City': ['Street', 'Bridge']}


def url(**query):
    return BASE + '?' + urlencode(query)


if ARGS.get('action') == 'play':
    item = xbmcgui.ListItem(path=os.path.join(CLIPS, ARGS['clip'] + '.mp4'))
    xbmcplugin.setResolvedUrl(HANDLE, True, item)
elif 'folder' in ARGS:
    xbmcplugin.setContent(HANDLE, 'videos')
    for name in FOLDERS[ARGS['folder']]:
        item = xbmcgui.ListItem(name)
        item.setProperty('IsPlayable', 'true')
        item.getVideoInfoTag().setTitle(name)
        xbmcplugin.addDirectoryItem(HANDLE, url(action='play', clip=name.lower()), item, False)
    xbmcplugin.endOfDirectory(HANDLE)
else:
    for name in FOLDERS:
        xbmcplugin.addDirectoryItem(HANDLE, url(folder=name), xbmcgui.ListItem(name), True)
    xbmcplugin.endOfDirectory(HANDLE)
