/*
 * Quotes a string as one command-line argument: each quote gets a backslash, and backslashes
 * before a quote or the end double.
 */
using System;
using System.Text.RegularExpressions;

namespace ZalroZa.Utils
{
    static class Process
    {
        public static string EscapeArgument(string argument)
        {
            string result = Regex.Replace(argument, @"(\\*)" + "\"", @"$1$1\" + "\"");
            result = "\"" + Regex.Replace(result, @"(\\+)$", @"$1$1") + "\"";

            return result;
        }
    }
}
