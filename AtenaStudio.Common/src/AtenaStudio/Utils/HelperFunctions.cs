using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;
using AtenaStudio.ObjectModel;

namespace AtenaStudio.Utils
{
    /// <summary>
    /// Small helpers shared by the pre-processor and the studio. Colour channels are fractions
    /// from 0 to 1, as the solver's colour settings store them.
    /// </summary>
    public static class HelperFunctions
    {
        /// <summary>
        /// True when the program runs as a 64-bit process.
        /// </summary>
        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }

        /// <summary>
        /// All values of the enum in declaration order, without the given ones.
        /// </summary>
        public static T[] GetValuesOfEnum<T>(params T[] except) where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Where(v => !except.Contains(v)).ToArray();
        }

        /// <summary>
        /// Channels are cut down, not rounded, so 0.5 becomes 127.
        /// </summary>
        public static Color RgbToColor(double red, double green, double blue)
        {
            return Color.FromRgb((byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
        }

        public static Color ArgbToColor(double alpha, double red, double green, double blue)
        {
            return Color.FromArgb((byte)(alpha * 255), (byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
        }

        /// <summary>
        /// The channels in the order [R, G, B].
        /// </summary>
        public static double[] ColorToRgb(Color color)
        {
            return new double[] { color.R / 255d, color.G / 255d, color.B / 255d };
        }

        /// <summary>
        /// The channels in the order [A, R, G, B].
        /// </summary>
        public static double[] ColorToArgb(Color color)
        {
            return new double[] { color.A / 255d, color.R / 255d, color.G / 255d, color.B / 255d };
        }

        /// <summary>
        /// Text longer than maxLength is cut to maxLength characters ending with "...".
        /// </summary>
        public static string TrimText(string text, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            return text.Substring(0, Math.Max(0, maxLength - 3)) + "...";
        }

        /// <summary>
        /// The root itself when no name starts with it, else the root with the next free number,
        /// e.g. "View (2)".
        /// </summary>
        public static string GetSuitableName(string root, IEnumerable<string> names)
        {
            var nums = names.Where(name => name != null && name.StartsWith(root))
                            .Select(name => int.TryParse(name.Substring(root.Length).Replace("(", "").Replace(")", ""), out int n) ? n : 0).ToArray();
            int highestNumber = 0;
            if (nums.Length > 0)
            {
                highestNumber = nums.Max();
                // Only unnumbered matches: their count stands in for the highest number.
                if (highestNumber == 0)
                    highestNumber = nums.Length;
            }
            return highestNumber + 1 > 1 ? root + " (" + (highestNumber + 1).ToString() + ")" : root;
        }

        /// <summary>
        /// One more than the highest number that ends a title ("Activity 3" gives 4); 1 when no
        /// title ends with a number.
        /// </summary>
        public static int GetNextNumberFromListOfNumberedTitles(IEnumerable<string> titles)
        {
            int max = 0;
            foreach (var title in titles)
            {
                if (string.IsNullOrEmpty(title))
                    continue;
                var last = title.Trim().Split(' ').Last();
                if (int.TryParse(last, out int number) && number > max)
                    max = number;
            }
            return max + 1;
        }

        /// <summary>
        /// Dots per inch of the primary monitor (96 at 100 % scaling).
        /// </summary>
        public static int GetDpiOfPrimaryMonitor()
        {
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)graphics.DpiX;
            }
        }

        /// <summary>
        /// The name with every character that a file name may not hold left out.
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            if (name == null)
                return null;
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// True when the file lies directly in the given directory; a bare file name counts as
        /// lying there.
        /// </summary>
        public static bool CheckIfFileIsInSameDirectory(string fileName, string directory)
        {
            if (string.IsNullOrWhiteSpace(directory))
                return false;
            var fileDirectory = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(directory, fileName)));
            var fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fileDirectory, fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsValidEmail(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return false;
            try
            {
                return new MailAddress(address).Address == address.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Hex SHA-256 hash of the text.
        /// </summary>
        public static string EncodePassword(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Upper colour of the new-project and project-properties dialogs' gradient: a light tint
        /// of the module's colour.
        /// </summary>
        public static Color GetDialogTopColorFromProjectType(AtenaModule projectType)
        {
            switch (projectType)
            {
                case AtenaModule.Dynamics: return Color.FromRgb(0xE3, 0xF4, 0xE3);
                case AtenaModule.Transport: return Color.FromRgb(0xFB, 0xEB, 0xDD);
                case AtenaModule.Creep: return Color.FromRgb(0xEE, 0xE6, 0xF6);
                default: return Color.FromRgb(0xE3, 0xEC, 0xF8);
            }
        }

        /// <summary>
        /// Lower colour of the dialogs' gradient: the module's colour.
        /// </summary>
        public static Color GetDialogBottomColorFromProjectType(AtenaModule projectType)
        {
            switch (projectType)
            {
                case AtenaModule.Dynamics: return Color.FromRgb(0x9C, 0xCF, 0x9C);
                case AtenaModule.Transport: return Color.FromRgb(0xE8, 0xB0, 0x80);
                case AtenaModule.Creep: return Color.FromRgb(0xBC, 0xA6, 0xD8);
                default: return Color.FromRgb(0x9C, 0xB8, 0xE0);
            }
        }
    }
}
