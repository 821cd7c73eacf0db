/*
 * Shared delegates, interfaces and enums for the media player module. IMediaPlayerExtended adds
 * the album art property and the ban and heart actions to IMediaPlayer.
 */
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using System;

namespace KodiMediaPlayerNS
{
    public delegate void DelegateFnSetFlag(ushort On);

    public delegate void DelegateFnString(SimplSharpString myString);

    /// <summary>
    /// Each value is a distinct power of two, so a set of home menu entries fits in one int; for
    /// example, Movies | Music is 17.
    /// </summary>
    [Flags]
    public enum HomeMenuTypes
    {
        Movies = 1,
        RecentMovies = 2,
        TVShows = 4,
        RecentEpisodes = 8,
        Music = 16,
        LiveTV = 32,
        LiveTVGroups = 64,
        Pictures = 128,
        Video_Addons = 256,
        Files_Video = 512,
        Files_Audio = 1024,
        Files_Pictures = 2048,
        Files_Programs = 4096
    }

    public interface ICommand
    {
        void Execute();
    }

    public interface IKodiThumbnailGenerator
    {
        string DecodeThumbnailUri(string imageAddress);
    }

    public interface IMediaPlayerExtended : IMediaPlayer
    {
        string AlbumArtUrlNAT { get; }

        bool BanTrack();

        bool Heart();
    }

    public enum IconType
    {
        ICON_NONE = 0,
        ICON_JPEG = 1,
        ICON_PNG = 2,
        ICON_GIF = 3
    }
}
