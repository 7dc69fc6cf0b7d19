using System;

namespace Obsalin
{
    public static class StringExtensions
    {
        /// <summary>
        /// The string.Split(string, StringSplitOptions) that .NET Framework lacks.
        /// </summary>
        public static string[] Split(this string text, string separator, StringSplitOptions options)
        {
            return text.Split(new[] { separator }, options);
        }
    }
}
