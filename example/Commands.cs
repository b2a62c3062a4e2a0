using System;
using System.Globalization;

namespace Example
{
    /// <summary>
    /// The typed commands, one a line, each answered with text.
    /// </summary>
    public static class Commands
    {
        public static string Run(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            switch (words[0])
            {
                case "wait":
                    Host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return "ok";
                default:
                    return $"unknown command: {words[0]}";
            }
        }
    }
}
