using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net;
using KodiSimplSharp.Files;
using System.Runtime.CompilerServices;

namespace KodiMediaPlayerNS
{
    /// <summary>
    /// Various utilities
    /// </summary>
    public static class KodiUtils
    {
        /// <summary>
        /// Convert a string array to a string which containst the array elements seperated by commas
        /// ex. new string[]{"foo", "bar"} becomes "foo, bar"
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static string Convert1DStringArray(string[] array)
        {
            // Null or empty gives "[]", yet a filled array is not bracketed. One element is
            // returned on its own.
            if (array == null || array.Length == 0)
                return "[]";

            StringBuilder sb = new StringBuilder(array[0]);

            for (int i = 1; i < array.Length; i++)
            {
                sb.Append(", ");
                sb.Append(array[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generate the path to the thumbnail image
        /// </summary>
        /// <param name="imageAddress">Image address of online image or RawThumbnail value from object</param>
        /// <param name="IPAddress">IP address of the Kodi server</param>
        /// <param name="httpport">HTTP port of the Kodi server</param>
        /// <returns></returns>
        public static string DecodeThumbnailUri(string imageAddress, string IPAddress, uint httpport)
        {
            // Missing input and the placeholder itself both map to the placeholder, so it is never
            // wrapped into a server URL.
            if (imageAddress == null || imageAddress == "" || imageAddress == URL_TO_EMPTY_THUMBNAIL)
                return URL_TO_EMPTY_THUMBNAIL;

            //Common prefix to all request and most of the other stuff that will always remain the same
            StringBuilder imageAddressReturn = new StringBuilder("http://");

            imageAddressReturn.Append(IPAddress);
            imageAddressReturn.Append(':');
            imageAddressReturn.Append(httpport);
            imageAddressReturn.Append("/image/");

            imageAddressReturn.Append(EscapeString(imageAddress));

            //Get rid of trailing '/' in certain images/albums which do not load in the current browser
            if (imageAddressReturn.ToString().EndsWith("/"))
            {
                // The trailing '/' is removed before the extension check, so "x.png/" still counts
                // as ending in ".png".
                imageAddressReturn.Remove(imageAddressReturn.Length - 1, 1);
            }

             // The prefix already holds more than 4 chars, so Substring cannot start before 0. The
             // match is case-sensitive, so ".JPG" or ".jpeg" also gets the suffix.
             var extension = imageAddressReturn.ToString().Substring(imageAddressReturn.Length - 4);
             switch (extension)
             {
                 case ".bmp":
                 case ".jpg":
                 case ".png":
                 case ".gif":
                     break;
                 default:
                     //the url must end with an extension
                     imageAddressReturn.Append("?a.jpg");
                     break;
             }
            
            return imageAddressReturn.ToString();

        }

        public const string URL_TO_EMPTY_THUMBNAIL="\\images\\1x1.png";

        /// <summary>
        /// Guess the image address based on a file name
        /// Used to detect the thumbnails for items which do not contain a Thumbnail value
        /// </summary>
        /// <param name="fileNamePath">Path to file</param>
        /// <param name="fileType">Known type of file, unknown or folder</param>
        /// <returns></returns>
        public static string ThumbnailFromFilenameAndType(string fileNamePath, Media fileType)
        {
            if (String.IsNullOrEmpty(fileNamePath))
                return "";


            StringBuilder thumbnailImage =
             new StringBuilder("image://");

            //if the type of file is known then append the type
            if (fileType == Media.Music || fileType == Media.Video)
            {
                // This appends the enum member name, e.g. "Video@". Any other type gets no prefix.
                thumbnailImage.Append(fileType.ToString());
                thumbnailImage.Append('@');
            }

            thumbnailImage.Append(EscapeString(fileNamePath, true));

            return thumbnailImage.ToString();
        }

        /// <summary>
        /// EscapeString manages the special characters in URLs which are interpreted by the web server
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string EscapeString(string input)
        {
            return EscapeString(input, false);
        }

        /// <summary>
        /// EscapeString manages the special characters in URLs which are interpreted by the web server
        /// </summary>
        /// <param name="input"></param>
        /// <param name="additionalEscaping">Used to escape %-sign separated pathnames further than the reserved characters</param>
        /// <returns></returns>
        public static string EscapeString(string input, bool additionalEscaping)
        {

            // A null input throws here.
            // Escaped byte by byte in UTF-8, as Kodi's web server decodes it.
            byte[] rawInput = Encoding.UTF8.GetBytes(input);

            StringBuilder safe =
             new StringBuilder();

            //the decimal value of the char is accepted for comparison in the http/1.1
            //specification. (http://www.ietf.org/rfc/rfc2616.txt page 20)
            //Other characters are escaped as their UTF-8 bytes.
            foreach (char currentRawChar in rawInput)
            {
                // Unescaped are '-', '.', digits, letters, '_' and '~'. '/' and ':' stay as they
                // are only when additionalEscaping is false.
                if ((currentRawChar >= '-' && currentRawChar <= '.') ||
                 (currentRawChar == '/' && !additionalEscaping) ||
                 (currentRawChar >= '0' && currentRawChar <= '9') ||
                 (currentRawChar == ':' && !additionalEscaping) ||
                 (currentRawChar >= 'A' && currentRawChar <= 'Z') ||
                 (currentRawChar >= 'a' && currentRawChar <= 'z') ||
                 (currentRawChar == '_') ||
                 (currentRawChar == '~'))
                {
                    safe.Append(currentRawChar);
                }
                //Go through each char and decide whether the char must be escaped or 
                //is safe to pass as it is. 
                else
                {
                    // Each unsafe char becomes '%' plus two upper-case hex digits: 48 + n gives
                    // '0'-'9' and 55 + n gives 'A'-'F'. For example ' ' (32) becomes %20 and '?'
                    // (63) becomes %3F.
                    safe.Append('%');
                    //The answer is first build up in the escaped string and returned, if the
                    //char should be escaped. So the hex number is calculated and added to the
                    //answer. 
                    if ((currentRawChar / 16) >= 10)
                        safe.Append((char)(55 + currentRawChar / 16)); //char values A - F
                    else
                        safe.Append((char)(48 + currentRawChar / 16)); //char values 0 - 9
                    if ((currentRawChar % 16) >= 10)
                        safe.Append((char)(55 + (currentRawChar % 16))); //char values A - F
                    else
                        safe.Append((char)(48 + (currentRawChar % 16))); //char values 0 - 9
                }
            }
            return safe.ToString();
        }




        /// <summary>
        /// Returns a human readable size string 
        /// </summary>
        /// <param name="i">File size in bytes</param>
        /// <returns></returns>
        public static String GetBytesReadable(long i)
        {

            // Get absolute value
            long absolute_i = (i < 0 ? -i : i);

            // Determine the suffix and readable value
            string suffix;
            double readable;

            // Thresholds are powers of 1024 tested on the absolute value, so negative sizes get
            // the same unit as positive ones.
            if (absolute_i >= 0x1000000000000000) // Exabyte
            {
                suffix = "EB";
                // The shift plus the later division by 1024 scale by the unit. For example 1572864
                // >> 10 = 1536, and 1536 / 1024 gives "1.5 MB". The shift keeps the sign of i.
                readable = (i >> 50);
            }
            else if (absolute_i >= 0x4000000000000) // Petabyte
            {
                suffix = "PB";
                readable = (i >> 40);
            }
            else if (absolute_i >= 0x10000000000) // Terabyte
            {
                suffix = "TB";
                readable = (i >> 30);
            }
            else if (absolute_i >= 0x40000000) // Gigabyte
            {
                suffix = "GB";
                readable = (i >> 20);
            }
            else if (absolute_i >= 0x100000) // Megabyte
            {
                suffix = "MB";
                readable = (i >> 10);
            }
            else if (absolute_i >= 0x400) // Kilobyte
            {
                suffix = "KB";
                readable = i;
            }
            else
            {
                // Below 1024 the value is shown as whole bytes, e.g. "512 B".
                return i.ToString("0 B"); // Byte
            }
            // Divide by 1024 to get fractional value
            readable = (readable / 1024);

            // Return formatted number with suffix
            return readable.ToString("0.## ") + suffix;
        }

        /// <summary>
        /// Converts the date string to a readable value
        /// </summary>
        /// <param name="dt">Date string, usually from the Kodi output</param>
        /// <returns></returns>
        public static String GetPrettyDate(string dt)
        {
            DateTime date;

            // Parsing uses the current culture. A string that cannot be parsed is returned
            // unchanged.
            try
            {
                //if conversion is successful then proceed
                date = Convert.ToDateTime(dt);
            }
            catch (Exception)
            {
                return dt;
            }

            // get timespan between now and date
            int curHour = DateTime.Now.Hour;
            TimeSpan ts = DateTime.Now.Subtract(date);

            // get total number of days elapsed
            int totalDays = (int)ts.TotalDays;

            // get total number of weeks elapsed
            int totalWeeks = (int)Math.Round(totalDays / 7d);

            // get total number of months elapsed
            int totalMonths = (int)Math.Round(totalWeeks / 4d);

            String prettyDate;

            if (totalDays < 0)
            {
                // Dates in the future give an empty string.
                prettyDate = "";
            }
            else if (totalDays == 0)
            {
                // A gap under 24 hours whose hour is later than the current hour fell on the
                // previous calendar day.
                prettyDate = (curHour < date.Hour) ? "Yesterday" : "Today";
            }
            else if (totalDays == 1)
            {
                prettyDate = "Yesterday";
            }
            else if (totalDays < 7)
            {
                // Days 2 to 6 show the weekday name in the current culture.
                prettyDate = date.ToString("dddd");
            }
            else if (totalWeeks < 2)
            {
                // The days are rounded to weeks: 7 to 10 days give 1 week, and 11 days give 2.
                prettyDate = "About a week ago";
            }
            else if (totalWeeks < 4)
            {
                prettyDate = string.Format("About {0} weeks ago", totalWeeks);
            }
            else if (totalMonths < 2)
            {
                // The weeks are divided by 4 and rounded half to even. So 4 and 5 weeks give one
                // month, 6 weeks (1.5) gives 2, and 10 weeks (2.5) also gives 2.
                prettyDate = string.Format("About a month ago", totalMonths);
            }
            else if (totalMonths < 11)
            {
                prettyDate = string.Format("About {0} months ago", totalMonths);
            }
            else if (totalMonths <= 12)
            {
                // 11 and 12 months read as a year; from 13 on, it is "Over a year ago".
                prettyDate = string.Format("About a year ago", totalMonths);
            }
            else
            {
                prettyDate = "Over a year ago";
            }

            return prettyDate;
        }

        /// <summary>
        /// Gets a dictionary of all URL parameters
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Dictionary<string, string> DecodeQueryParameters(this Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            // No query gives an empty dictionary rather than null.
            if (uri.Query.Length == 0)
                return new Dictionary<string, string>();

            // Only the first '=' splits key from value, so "a=b=c" gives "b=c", and "a" with no
            // '=' gives "". Repeated keys are joined with ',', so "?x=1;x=2" gives x = "1,2". Keys
            // are case-sensitive, and nothing is unescaped here.
            return uri.Query.TrimStart('?')
                            .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(parameter => parameter.Split(new[] { '=' }))
                            .GroupBy(parts => parts[0],
                                             parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : (parts.Length > 1 ? parts[1] : ""))
                            .ToDictionary(grouping => grouping.Key,
                                                      grouping => string.Join(",", grouping.ToArray()));
        }

        #region Console Messages



        public static void SendErrorMessageToConsole(string message, params object[] args)
        {
            try
            {
                // With one string argument this binds to the non-params overload below, so it
                // formats once and does not recurse. A message without args calls that overload
                // directly, so braces in it are never parsed as format items.
                SendErrorMessageToConsole(string.Format(message, args));
            }
            catch (FormatException ex)
            {
                // If formatting fails, only the format error is logged, and the message itself is
                // neither logged nor printed.
                ErrorLog.Error("KODI_MEDIA_PLAYER: Error formatting string. '{0}'", ex.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Error("Error sending message to console. '{0}'", ex.Message);
            }
        }
        public static void SendWarningMessageToConsole(string message, params object[] args)
        {
            try
            {
                SendWarningMessageToConsole(string.Format(message, args));
            }
            catch (FormatException ex)
            {
                ErrorLog.Error("KODI_MEDIA_PLAYER: Error formatting string. '{0}'", ex.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Error("Error sending message to console. '{0}'", ex.Message);
            }
        }



        public static void SendErrorMessageToConsole(string message)
		{
			// Every message goes to both the error log and the console.
			ErrorLog.Error(message);
			CrestronConsole.PrintLine(message);
		}

        public static void SendWarningMessageToConsole(string message)
        {
            ErrorLog.Warn(message);
            CrestronConsole.PrintLine(message);
        }



        public static void SendNoticeToConsole(string notice, params object[] args)
        {
            try
            {
                SendNoticeToConsole(string.Format(notice, args));
            }
            catch (FormatException ex)
            {
                ErrorLog.Error("KODI_MEDIA_PLAYER: Error formatting string. '{0}'", ex.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Error("Error sending message to console. '{0}'", ex.Message);
            }
        }

		public static void SendNoticeToConsole(string message)
		{
			ErrorLog.Notice(message);
			CrestronConsole.PrintLine(message);
		}
        #endregion

        public static string Assembly_Version_Number()
        {
            var Assembly_Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var Assembly_Version_split = Assembly_Version.Split(".".ToCharArray());
            return string.Join(".", Assembly_Version_split.Take(3).ToArray());
        }
    }
}
