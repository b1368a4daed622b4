/*
 * String helpers for formatting, shortening and cleaning text. ShortenPath fits a file path into a
 * length limit by keeping leading and trailing directories around "...", and TrimText cuts plain
 * text at its end. The other helpers split text on separators, whitespace or line breaks and
 * rejoin the pieces, or change letter case word by word.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Shorthand for string.Format: "{0} was added.".F(name).
        /// </summary>
        public static string F(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Parts are taken alternately from the start and the end until the next one would exceed
        /// maxLength. With '\' as separator, "C:\dir\sub\file.txt" and 15 take "C:\" (3+3 ≤ 15),
        /// then "\file.txt" (3+9+3 = 15); "dir\" would reach 19, so the result is
        /// "C:\...\file.txt".
        /// </summary>
        public static string ShortenPath(this string path, int maxLength)
        {
            // Setup
            string ellipses = "...";
            char directorySeparatorChar = Path.DirectorySeparatorChar;
            string shortenedPath;
            string directorySeparatorCharToString = directorySeparatorChar.ToString();

            //Check if the path length is already shorter than maxPathLength
            if (path.Length <= maxLength)
            {
                return path;
            }
            int ellipsesLength = ellipses.Length;
            //Check if the maxPathLength is too short to shorten string
            if (maxLength <= ellipsesLength)
            {                
                return ellipses;
            }

            // Common variable all Cases 
            bool notShorten = true;
            string firstPart = "";
            string lastPart = "";
            int firstPartIndex = 0;
            int lastPartIndex = 0;

            string[] splitPath = path.Split(directorySeparatorChar);
            for (int i = 0; i < splitPath.Length; i++)
            {
                if (notShorten)
                {
                    string pathPart = splitPath[firstPartIndex] + directorySeparatorCharToString;
                    if (firstPart.Length + lastPart.Length + pathPart.Length + ellipsesLength > maxLength)
                    {
                        break;
                    }

                    firstPart += pathPart;
                    // A part that is only a separator comes from an empty segment, such as a
                    // doubled separator. It does not switch sides, so the next part is still taken
                    // from the same end.
                    if (pathPart != directorySeparatorCharToString)
                    {
                        notShorten = false;
                    }
                    
                    firstPartIndex++;
                }
                else
                {
                    int lastPartCounter = splitPath.Length - lastPartIndex - 1;
                    
                    string pathPart = directorySeparatorCharToString + splitPath[lastPartCounter];
                    if (firstPart.Length + lastPart.Length + pathPart.Length + ellipsesLength > maxLength)
                    {
                        break;
                    }

                    
                    lastPart = pathPart + lastPart;
                    if (pathPart != directorySeparatorCharToString)
                    {
                        notShorten = true;
                    }
                    lastPartIndex++;
                }
            }

            // No trailing part fitted, so the tail of the last segment fills the room left. For
            // "C:\averyveryverylongname.txt" with 12, the first part is "C:\", the start is
            // 25+3+3-12 = 19 and the length is 12-3-3 = 6, giving "C:\...me.txt".
            if (lastPart == "")
            {
                lastPart = splitPath[splitPath.Length - 1];                
                lastPart = lastPart.Substring(
                    lastPart.Length + ellipsesLength + firstPart.Length - maxLength, maxLength - ellipsesLength - firstPart.Length);
            }


            shortenedPath = firstPart + ellipses + lastPart;

            return shortenedPath;
        }

        /// <summary>
        /// Returns null or text of at most maxTotalLength unchanged. Longer text ends in "...".
        /// When maxTotalLength is below 3 the result is just "...", which is longer than the limit.
        /// Chart titles and axis labels take the default of 50.
        /// </summary>
        public static string TrimText(this string text, int maxTotalLength = 50) 
        {
            if (text == null || text.Length <= maxTotalLength)
                return text;

            // "abcdef".TrimText(5) keeps two characters and gives "ab...", exactly five long.
            return text.Substring(0, Math.Max(0,maxTotalLength - "...".Length)) + "...";
        }

        /// <summary>
        /// Not an extension method. Null or empty input gives null, not an empty string; otherwise
        /// it joins the items' ToString results with ", ", so {1, 2, 3} gives "1, 2, 3".
        /// </summary>
        public static string IEnumerableToString<T>(IEnumerable<T> array)
        {
            if (array == null || array.Count() < 1)
                return null;

            string str = "";
            foreach (var item in array)
            {
                str += item.ToString() + ", ";
            }

            // Drops the ", " left after the last item.
            str = str.Remove(str.Length-2, 2);
            return str;
        }

        public static string Replace(this string s, char[] separators, string newVal)
        {
            string[] temp;

            // Runs of separators, and separators at either end, produce empty entries that are
            // dropped. So "a,,b;" with ',' and ';' and "-" gives "a-b".
            temp = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            return String.Join(newVal, temp);
        }


        public static string RemoveWhitespace(this string str)
        {
            // A null separator array makes Split break on any whitespace character, so tabs and
            // line breaks are removed as well as spaces.
            return string.Join("", str.Split(default(string[]), StringSplitOptions.RemoveEmptyEntries));
        }

        // Removes empty lines and most of unreadable white characters
        public static string RemoveEmptyLines(this string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            // Whitespace-only lines are dropped too; kept lines keep their leading and inner
            // spaces.
            string[] allNonEmptyLines = text
                .Split(new[] { '\r', '\n', }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .ToArray();

            // Output always uses "\r\n", whatever line breaks the input had.
            return string.Join("\r\n", allNonEmptyLines);
        }

        // Converts names like "my-example_name" to "MyExampleName"
        public static string Camelize(this string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            // Lowercasing first means only each fragment's first letter ends up capital:
            // "HTTP_server" becomes "HttpServer".
            text = text.ToLowerInvariant();
            string[] fragments = text.Split(new[] { '-', '_', }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < fragments.Length; ++i)
            {
                fragments[i] = fragments[i].Substring(0, 1).ToUpperInvariant() + fragments[i].Substring(1);
            }
            string ret = fragments[0];
            for (int i = 1; i < fragments.Length; ++i)
            {
                ret += fragments[i];
            }
            return ret;
        }

        public static string SetFirstLetterCapital(this string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;
            if (text.Length == 0)
                return text;

            // Only the first character changes; the rest keep their case.
            string f = text.Substring(0, 1).ToUpperInvariant();
            text = text.Remove(0,1);
            text = text.Insert(0, f);
            return text;
        }

        public static int GetNumberOfUpperChars(this string text)
        {
            int numberOfUpperLetters = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]))
                    numberOfUpperLetters++;
            }

            return numberOfUpperLetters;
        }

        /// <summary>
        /// Lowercases words with exactly one capital letter and keeps the others, so words with no
        /// capitals and abbreviations with two or more stay as they are: "Add New FEM Mesh" gives
        /// "add new FEM mesh". Words are split on spaces with empty entries removed, so repeated
        /// spaces collapse to one.
        /// </summary>
        public static string ToLowerExceptShortcuts(this string text)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string[] splitText = text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < splitText.Length; i++)
            {
                string word = splitText[i];
                if (GetNumberOfUpperChars(word) == 1)
                {
                    stringBuilder.Append(word.ToLower());
                }
                else
                {
                    stringBuilder.Append(word);
                }                

                if(i != splitText.Length - 1)
                    stringBuilder.Append(" ");
            }

            return stringBuilder.ToString();
        }
    }
}
