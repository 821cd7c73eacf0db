# Test data of the Kodi test host: a video add-on labelled "Exodus", because the project's add-on menu opens an
# add-on of that label in its search list (menu 41). The root lists "Search" and "Movies"; Movies lists the
# test host's generated clips in ~/media/clips.
import os
import sys

import xbmcgui
import xbmcplugin

BASE, HANDLE = sys.argv[0], int(sys.argv[1])
CLIPS = os.path.join(os.path.expanduser('~'), 'media', 'clips')

if 'action=movies' in sys.argv[2]:
    for name in sorted(os.listdir(CLIPS)):
        xbmcplugin.addDirectoryItem(HANDLE, os.path.join(CLIPS, name), xbmcgui.ListItem(name[:-4].title()), False)
elif 'action=search' not in sys.argv[2]:
    for label in ('Search', 'Movies'):
        xbmcplugin.addDirectoryItem(HANDLE, BASE + '?action=' + label.lower(), xbmcgui.ListItem(label), True)
xbmcplugin.endOfDirectory(HANDLE)
