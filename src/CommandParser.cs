/*
 * Pulls one value out of an ampersand-separated command string.
 */
using System;

namespace DrateRia
{
    public static class CommandParser
    {
        /// <summary>
        /// Returns the text after the first occurrence of token, up to the next &amp; or the end; a
        /// missing token gives an empty string. Example: "a=1&amp;b=2" with "b=" gives "2".
        /// </summary>
        public static string GetParam(string command, string token)
        {
            if (command.IndexOf(token) == -1)
                return "";

            Int32 valStart = command.IndexOf(token) + token.Length;
            Int32 valEnd = command.IndexOf("&", valStart);
            if (valEnd != -1)
                return command.Substring(valStart, valEnd - valStart);
            return command.Substring(valStart);
        }
    }
}
