using System.Collections.Generic;
using System.Text;

namespace KodiSimplSharp.Client
{
    /// <summary>
    /// Cuts Kodi's notification stream (JSON objects back to back, no separator) into whole objects.
    /// One receive may hold part of an object or several objects; braces inside strings, and escaped
    /// quotes, do not count.
    /// </summary>
    internal class JsonObjectSplitter
    {
        private readonly StringBuilder pending = new StringBuilder();
        private int depth;
        private bool inString;
        private bool escaped;

        /// <summary>Adds received text and returns the objects it completes.</summary>
        public List<string> Append(string data)
        {
            var done = new List<string>();
            foreach (char c in data)
            {
                // Text between objects (whitespace) is skipped.
                if (depth == 0 && c != '{')
                    continue;

                pending.Append(c);
                if (inString)
                {
                    if (escaped)
                        escaped = false;
                    else if (c == '\\')
                        escaped = true;
                    else if (c == '"')
                        inString = false;
                }
                else if (c == '"')
                    inString = true;
                else if (c == '{' || c == '[')
                    depth++;
                else if (c == '}' || c == ']')
                {
                    depth--;
                    if (depth == 0)
                    {
                        done.Add(pending.ToString());
                        pending.Clear();
                    }
                }
            }
            return done;
        }

        /// <summary>Drops a half-received object, e.g. after the connection was made again.</summary>
        public void Reset()
        {
            pending.Clear();
            depth = 0;
            inString = false;
            escaped = false;
        }
    }
}
