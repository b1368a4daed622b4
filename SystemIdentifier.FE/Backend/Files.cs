using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SystemIdentifier.DTO;

namespace SystemIdentifier.Utils
{
    /// <summary>Reads monitors.csv: one column group per monitor. The first row names the monitor above its
    /// first column (empty cells continue the group), the second row names the columns (step, load factor,
    /// value), the other rows hold the values of each step; cells that are empty or no number are NaN.</summary>
    public static class Monitors
    {
        private static double Number(string s) =>
            double.TryParse(s.Trim().Trim('"'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN;

        public static Output[] Read(string path)
        {
            var lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
            char sep = lines[0].Contains(';') ? ';' : ',';
            var rows = lines.Select(l => l.Split(sep)).ToArray();
            var titles = rows[0];
            var columns = Enumerable.Range(0, titles.Length).Select(c =>
            {
                var values = rows.Skip(2).Select(r => c < r.Length ? Number(r[c]) : double.NaN).ToList();
                while (values.Count > 0 && double.IsNaN(values[values.Count - 1])) values.RemoveAt(values.Count - 1);
                var name = c < rows[1].Length ? rows[1][c].Trim().Trim('"') : string.Empty;
                return new Series(name, ListModule.OfSeq(values));
            }).ToArray();
            var outputs = new List<Output>();
            for (int c = 0, start = 0; c <= titles.Length; c++)
            {
                if (c == titles.Length || (c > 0 && titles[c].Trim().Length > 0))
                {
                    outputs.Add(new Output(titles[start].Trim().Trim('"'), columns.Skip(start).Take(c - start).ToArray()));
                    start = c;
                }
            }
            return outputs.ToArray();
        }
    }

    /// <summary>The target (experimental) data: an (x, y) pair per row of a csv file or of the first sheet
    /// of an xlsx workbook; rows without two numbers (headers) are skipped.</summary>
    public static class TargetData
    {
        public static Tuple<double, double>[] Read(string path)
        {
            var rows = Path.GetExtension(path).Equals(".xlsx", StringComparison.OrdinalIgnoreCase)
                ? XlsxRows(path)
                : File.ReadLines(path).Select(l => l.Split(new[] { ';', ',', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            var pairs = new List<Tuple<double, double>>();
            foreach (var r in rows)
            {
                if (r.Length >= 2 && double.TryParse(r[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                    && double.TryParse(r[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                {
                    pairs.Add(Tuple.Create(x, y));
                }
            }
            return pairs.ToArray();
        }

        /// <summary>Cells A and B of each row of the first worksheet (numbers only).</summary>
        private static IEnumerable<string[]> XlsxRows(string path)
        {
            using var zip = ZipFile.OpenRead(path);
            var sheet = zip.Entries.Where(e => e.FullName.StartsWith("xl/worksheets/sheet")).OrderBy(e => e.FullName).First();
            XDocument doc;
            using (var s = sheet.Open()) doc = XDocument.Load(s);
            XNamespace ns = doc.Root.Name.Namespace;
            string Cell(XElement row, string col) => row.Elements(ns + "c")
                .FirstOrDefault(c => Regex.IsMatch((string)c.Attribute("r") ?? "", $"^{col}\\d+$") && c.Attribute("t") == null)?.Element(ns + "v")?.Value;
            return doc.Descendants(ns + "row").Select(r => new[] { Cell(r, "A"), Cell(r, "B") }).Where(r => r[0] != null && r[1] != null).ToList();
        }
    }

    /// <summary>
    /// The model's inputs in its .inp file. SA: material parameters marked by a comment before their value,
    /// e.g. "E /*# E*/ 3.872e+04". FRC: the multilinear function named by the material's TENSION_FUNCTION
    /// (crack strain xvalues, relative stress yvalues) and the size TENSION_CHARACTERISTIC_SIZE.
    /// </summary>
    public static class InpFile
    {
        private const string NumberPattern = @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?";
        private static readonly Regex Marked = new Regex(@"(?<mark>/\*#\s*(?<name>.*?)\s*\*/\s*)(?<value>" + NumberPattern + ")");

        private static double Number(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        private static string Text(double v) => v.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>The marked parameters in order of first appearance.</summary>
        public static Tuple<string, double>[] ReadParameters(string inpPath) =>
            Marked.Matches(File.ReadAllText(inpPath)).GroupBy(m => m.Groups["name"].Value)
                .Select(g => Tuple.Create(g.Key, Number(g.First().Groups["value"].Value))).ToArray();

        /// <summary>The .inp text with each marked parameter given its new value (others stay).</summary>
        public static string WriteParameters(string text, IEnumerable<Tuple<string, double>> parameters)
        {
            var values = parameters.ToDictionary(p => p.Item1, p => p.Item2);
            return Marked.Replace(text, m => values.TryGetValue(m.Groups["name"].Value, out var v) ? m.Groups["mark"].Value + Text(v) : m.Value);
        }

        public static double ReadCharSize(string inpPath) =>
            Number(Regex.Match(File.ReadAllText(inpPath), @"TENSION_CHARACTERISTIC_SIZE\s+(" + NumberPattern + ")", RegexOptions.IgnoreCase).Groups[1].Value);

        public static MultilinearFunction ReadFrcFunction(string inpPath)
        {
            var lines = File.ReadAllLines(inpPath);
            int id = int.Parse(Regex.Match(string.Join("\n", lines), @"TENSION_FUNCTION\s+(\d+)", RegexOptions.IgnoreCase).Groups[1].Value);
            var (start, end) = FunctionBlock(lines, id);
            var body = string.Join(" ", lines.Skip(start + 1).Take(end - start - 1));
            double[] Values(string key) => Regex.Matches(Regex.Match(body, key + @"((?:\s+" + NumberPattern + ")+)", RegexOptions.IgnoreCase).Groups[1].Value, NumberPattern)
                .Select(m => Number(m.Value)).ToArray();
            return new MultilinearFunction(id, Values("xvalues"), Values("yvalues"));
        }

        /// <summary>The .inp text with the function's values replaced by those of the given one.</summary>
        public static string WriteFunction(string text, MultilinearFunction mlf)
        {
            var lines = text.Replace("\r\n", "\n").Split('\n').ToList();
            var (start, end) = FunctionBlock(lines, mlf.id);
            lines.RemoveRange(start + 1, end - start - 1);
            lines.InsertRange(start + 1, new[] {
                "   REMOVE_ALL",
                "   xvalues " + string.Join(" ", mlf.x.Select(Text)),
                "   yvalues " + string.Join(" ", mlf.y.Select(Text)) });
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Header line of "FUNCTION ID id" and the first line after its value lines.</summary>
        private static (int, int) FunctionBlock(IList<string> lines, int id)
        {
            int start = lines.ToList().FindIndex(l => Regex.IsMatch(l, $@"^\s*FUNCTION\s+ID\s+{id}\b", RegexOptions.IgnoreCase));
            if (start < 0)
                throw new InvalidDataException($"The model has no FUNCTION ID {id}");
            int end = start + 1;
            while (end < lines.Count && Regex.IsMatch(lines[end], @"^\s*(xvalues|yvalues|remove_all|[-+.\d])", RegexOptions.IgnoreCase))
                end++;
            return (start, end);
        }
    }

    /// <summary>
    /// The project's settings saved beside the model (name.apis.json), so that a project opened again
    /// resumes with its target data, limits and chosen monitors.
    /// </summary>
    public static class Configuration
    {
        public class Saved
        {
            public ProjectConfiguration project { get; set; }
            public FrcConfiguration frc { get; set; }
            public SaConfiguration sa { get; set; }
        }

        public static string FilePath(string inpPath) => Path.ChangeExtension(inpPath, ".apis.json");

        public static Saved Read(string inpPath) =>
            File.Exists(FilePath(inpPath)) ? JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath(inpPath))) : null;

        /// <summary>The saved project settings of the model, if any.</summary>
        public static FSharpOption<ProjectConfiguration> CheckPrevContent(string inpPath)
        {
            var saved = Read(inpPath);
            return saved?.project == null ? FSharpOption<ProjectConfiguration>.None : FSharpOption<ProjectConfiguration>.Some(saved.project);
        }

        public static void Save(ProjectConfiguration project, FrcConfiguration frc, SaConfiguration sa)
        {
            var saved = Read(project.inpPath) ?? new Saved();
            saved.project = project;
            saved.frc = frc ?? saved.frc;
            saved.sa = sa ?? saved.sa;
            File.WriteAllText(FilePath(project.inpPath), JsonSerializer.Serialize(saved, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
