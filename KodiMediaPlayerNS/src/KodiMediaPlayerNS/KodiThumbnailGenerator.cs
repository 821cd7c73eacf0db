using System;
using System.Text;
using KodiMediaPlayerNS.Settings;

namespace KodiMediaPlayerNS
{
    /// <summary>
    /// Creates image URLs for images served from the connected Kodi host
    /// </summary>
    public class KodiThumbnailGenerator : IKodiThumbnailGenerator
    {
        string ip;

        /// <summary>
        /// Initializes a new instance of the image decoder, using the contents of the settings parameter.
        /// </summary>
        /// <param name="settings">User settings containing the IP settings of the host</param>
        public KodiThumbnailGenerator(IKodiMediaPlayerSettings settings)
        {
            StringBuilder sb = new StringBuilder("http://");

            if (!string.IsNullOrEmpty(settings.HttpUsername))
            {
                if (!string.IsNullOrEmpty(settings.HttpPassword))
                {
                    sb.Append(settings.HttpUsername);
                    sb.Append(':');
                    sb.Append(settings.HttpPassword);
                    sb.Append('@');
                }
            }

            sb.Append(settings.IPAddress);
            sb.Append(':');
            sb.Append(settings.HttpPort);
            sb.Append("/image/");

            ip = sb.ToString();
        }

        /// <summary>
        /// Returns a well-formed url pointing to the desired image resource stored on the Kodi host.
        /// </summary>
        /// <param name="imageAddress">Address returned from JSON for the desired image</param>
        /// <returns>A well-formed url for the desired image</returns>
        public string DecodeThumbnailUri(string imageAddress)
        {
            if (imageAddress == null || imageAddress == "" || imageAddress == "\\images\\1x1.png")
                return "\\images\\1x1.png";

            var sb = new StringBuilder(ip);

            sb.Append(KodiUtils.EscapeString(imageAddress));

            if (sb.ToString().EndsWith("/"))
                sb.Remove(sb.Length - 1, 1);

            // Needs at least four characters, which always holds because the host prefix comes
            // first.
            string ext = sb.ToString().Substring(sb.Length - 4);

            switch (ext)
            {
                case ".bmp":
                case ".jpg":
                case ".png":
                case ".gif":
                    break;
                default:
                    sb.Append("?a.jpg");
                    break;
            }
            return sb.ToString();
        }
    }
}
