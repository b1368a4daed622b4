/*
 * Converts a T3D geometry file into ATENA .inp input. Convert reads the file, decides from
 * keywords whether it can be meshed, and fills one or two StringBuilders in a fixed order: header,
 * element definitions, T3D_GENERATE, the copied T3D entity lines and a closing line. SaveFiles
 * then writes them next to the input. The no-mesh output ends with RETURN; the meshed output,
 * built only for files that mention regions, surfaces, shells or patches, ends with T3D_END and
 * adds a dummy material, four element types, and per-region geometries and element groups that the
 * REGION lines reference through appended elemgroup ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.T3d
{
    public sealed class T3dToInpConverter
    {
        /// <summary>
        /// First words that mark a line as a T3D entity to copy; they are compared with the
        /// lower-cased first word, so case does not matter.
        /// </summary>
        private readonly List<string> T3dEntities = new List<string>()
        {
            "curve", "interface", "patch", "polygon", "region", "shell", "surface", "vertex"
        };

        private string[] _inputLines;
        /// <summary>
        /// Number of lines starting with region, used to size the geometry and element group
        /// definitions.
        /// </summary>
        private int _regionsCount;
        private StringBuilder _noMeshSb;
        private StringBuilder _meshedSb;
        private string _outputNoMeshPath;
        private string _outputMeshedPath;
        /// <summary>
        /// Decides whether the meshed builder and output path exist; every meshed step checks it.
        /// </summary>
        private bool _canBeMeshed;

        public T3dToInpConverter()
        { }

        /// <summary>
        /// Resets the per-run state at the start of each Convert.
        /// </summary>
        private void Initialize()
        {
            _regionsCount = 0;
            _noMeshSb = null;
            _meshedSb = null;
            _outputNoMeshPath = null;
            _outputMeshedPath = null;
            _canBeMeshed = false;
        }

        /// <summary>
        /// Read errors are swallowed: without content nothing is written and no message is shown.
        /// </summary>
        public void Convert(string inputFilePath)
        {
            Initialize();
            string fileContent = null;

            try
            {
                fileContent = File.ReadAllText(inputFilePath).ToLowerInvariant();
                _inputLines = File.ReadAllLines(inputFilePath);
            }
            catch
            { }

            if (fileContent != null)
            {
                // Matching runs on the lower-cased whole text and includes the trailing space, so
                // a keyword followed only by a tab or line end does not count.
                _canBeMeshed = fileContent.Contains("region ") ||
                    fileContent.Contains("surface ") ||
                    fileContent.Contains("shell ") ||
                    fileContent.Contains("patch ");

                // The output names depend on _canBeMeshed, so it is set first.
                CreateOutNames(inputFilePath);

                _noMeshSb = new StringBuilder(1024);
                if (_canBeMeshed)
                    _meshedSb = new StringBuilder(1024);

                AddHeader();

                if (_canBeMeshed)
                {
                    // The region count has to be known before the element definitions are written.
                    GetRegionsCount();
                    AddElementDefinitions();
                }

                AddT3dGenerate();
                AddT3dContent();
                AddT3dEnd();

                SaveFiles();
            }
        }

        /// <summary>
        /// Drops comment lines and every line that is neither a T3D entity nor a continuation of
        /// one, and collapses blank lines.
        /// </summary>
        private void AddT3dContent()
        {
            var previousLineContinues = false;
            var t3dEntity = false;
            var flagExtraLine = false;
            int regionNoBefore = 0;

            var noMesh = new List<string>(_inputLines.Count());
            List<string> mesh = null;
            if (_canBeMeshed)
                mesh = new List<string>(_inputLines.Count());

            foreach (var line in _inputLines)
            {
                var lowerTrimLine = line.Trim().ToLowerInvariant();

                if (lowerTrimLine.StartsWith("#"))
                    continue;

                if (lowerTrimLine == string.Empty)
                {
                    // Runs of blank lines collapse to one, and no blank line is kept before the
                    // first content line.
                    if (noMesh.Count > 0 && noMesh.Last() != string.Empty)
                    {
                        noMesh.Add(string.Empty);
                        if (mesh != null)
                            mesh.Add(string.Empty);
                    }
                    continue;
                }

                if (!previousLineContinues)
                {
                    // items[0] always exists because empty lines were skipped above.
                    var items = lowerTrimLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (T3dEntities.Contains(items[0]))
                    {
                        t3dEntity = true;
                        noMesh.Add(line);

                        if (mesh != null)
                        {
                            mesh.Add(line);

                            if (items[0] == "region")
                            {
                                regionNoBefore++;

                                if (!lowerTrimLine.EndsWith("\\"))
                                {
                                    // The n-th region gets groups 100n+1 to 100n+4, matching
                                    // AddElementDefinitions; for the third region this appends
                                    // "elemgroup 301 302 303 304".
                                    var groupIdBase = (100 * regionNoBefore);
                                    mesh[mesh.Count - 1] += $" elemgroup {groupIdBase + 1} {groupIdBase + 2} {groupIdBase + 3} {groupIdBase + 4}";
                                }
                                else
                                    flagExtraLine = true;
                            }
                        }
                    }
                    else
                        t3dEntity = false;
                }
                // Continuation lines are copied only while they belong to an entity; the first
                // line not ending in a backslash closes it.
                if (previousLineContinues & t3dEntity)
                {
                    noMesh.Add(line);

                    if (mesh != null)
                        mesh.Add(line);

                    if (!lowerTrimLine.EndsWith("\\"))
                    {
                        previousLineContinues = false;
                        t3dEntity = false;

                        if (flagExtraLine && mesh != null)
                        {
                            var groupIdBase = (100 * regionNoBefore);
                            mesh[mesh.Count - 1] += $" elemgroup {groupIdBase + 1} {groupIdBase + 2} {groupIdBase + 3} {groupIdBase + 4}";
                            flagExtraLine = false;
                        }
                    }
                }

                // Continuation is tracked for every line, so continuation lines of a skipped
                // command are skipped as well.
                if (lowerTrimLine.EndsWith("\\"))
                    previousLineContinues = true;
                else
                    previousLineContinues = false;
            }

            foreach (var item in noMesh)
                _noMeshSb.AppendLine(item);

            if (mesh != null)
            {
                foreach (var item in mesh)
                    _meshedSb.AppendLine(item);
            }
        }

        /// <summary>
        /// Example with two regions: GEOMETRY ID 1 and 2, then groups 101 to 104 on geometry 1 and
        /// 201 to 204 on geometry 2, each group's TYPE being the element type id 1 to 4 from the
        /// header.
        /// </summary>
        private void AddElementDefinitions()
        {
            _meshedSb.AppendLine();
            for (int ii = 1; ii <= _regionsCount; ii++)
                _meshedSb.AppendFormat($"GEOMETRY ID {ii} TYPE \"3D\"{Environment.NewLine}");

            for (int ii = 1; ii <= _regionsCount; ii++)
            {
                _meshedSb.AppendLine();
                for (int jj = 1; jj <= 4; jj++)
                    _meshedSb.AppendFormat($"ELEMENT GROUP ID {100 * ii + jj} TYPE {jj} MATERIAL 1 GEOMETRY {ii}{Environment.NewLine}");
            }
        }

        private void AddT3dEnd()
        {
            _noMeshSb.AppendLine();
            _noMeshSb.AppendLine("RETURN");

            if (_canBeMeshed)
            {
                _meshedSb.AppendLine();
                _meshedSb.AppendLine("T3D_END");
            }
        }

        private void AddT3dGenerate()
        {
            // The parameters from GetT3dParams are placed in quotes; with none the line is
            // T3D_GENERATE "".
            var item = $"T3D_GENERATE \"{GetT3dParams()}\"";
            _noMeshSb.AppendLine();
            _noMeshSb.AppendLine(item);
            _noMeshSb.AppendLine();

            if (_canBeMeshed)
            {
                _meshedSb.AppendLine();
                _meshedSb.AppendLine(item);
                _meshedSb.AppendLine();
            }
        }

        /// <summary>
        /// Both outputs start with TASK DIMENSION 3; only the meshed one gets the dummy material
        /// and the four element types used by the element groups.
        /// </summary>
        private void AddHeader()
        {
            var item = "TASK DIMENSION 3";
            _noMeshSb.AppendLine(item);

            if (_canBeMeshed)
            {
                _meshedSb.AppendLine(item);
                _meshedSb.AppendLine();
                _meshedSb.AppendLine("MATERIAL ID 1 NAME \"DUMMY\" TYPE \"CC3DElastIsotropic\"");
                _meshedSb.AppendLine();
                _meshedSb.AppendLine("ELEMENT TYPE ID 1 NAME \"Tetra elements\" TYPE \"CCIsoTetra<xxxx>\"");
                _meshedSb.AppendLine("ELEMENT TYPE ID 2 NAME \"Pyram.elements\" TYPE \"CCIsoBrick<xxxxxxxx>\"");
                _meshedSb.AppendLine("ELEMENT TYPE ID 3 NAME \"Wedge elements\" TYPE \"CCIsoWedge<xxxxxx>\"");
                _meshedSb.AppendLine("ELEMENT TYPE ID 4 NAME \"Hexa, i.e.brick elements\" TYPE \"CCIsoBrick<xxxxxxxx>\"");
            }
        }

        private void CreateOutNames(string inputFile)
        {
            var dir = Path.GetDirectoryName(inputFile);
            var title = Path.GetFileNameWithoutExtension(inputFile);

            // A meshable input gives two files with -NoMesh and -Mesh suffixes in its folder;
            // otherwise only one file named after the input with .inp.
            if (_canBeMeshed)
            {
                _outputNoMeshPath = dir + @"\" + title + "-NoMesh.inp";
                _outputMeshedPath = dir + @"\" + title + "-Mesh.inp";
            }
            else
                _outputNoMeshPath = dir + @"\" + title + ".inp";
        }

        /// <summary>
        /// Counts every trimmed, lower-cased line starting with region.
        /// </summary>
        private void GetRegionsCount()
        {
            foreach (var line in _inputLines)
            {
                if (line.Trim().ToLowerInvariant().StartsWith("region"))
                    _regionsCount++;
            }
        }

        /// <summary>
        /// Uses the first comment line containing "t3d": words that start with # and the word t3d
        /// itself are dropped. Example: "# t3d -d 0.5 -p 8" gives "-d 0.5 -p 8". Returns an empty
        /// string when no such line exists.
        /// </summary>
        private string GetT3dParams()
        {
            string t3dParams = string.Empty;
            foreach (var item in _inputLines)
            {
                var line = item.Trim();
                if (line.StartsWith("#") && line.ToLowerInvariant().Contains("t3d"))
                {
                    var items = item.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var subItem in items)
                    {
                        if (!subItem.StartsWith("#") &&
                            subItem.ToLowerInvariant() != "t3d")
                        {
                            t3dParams = t3dParams + subItem + " ";
                        }
                    }
                    return t3dParams.Trim();
                }
            }
            return t3dParams;
        }

        private void SaveFiles()
        {
            // Turns any # still inside the kept lines into //.
            _noMeshSb.Replace("#", "//");

            if (_canBeMeshed)
                _meshedSb.Replace("#", "//");

            try
            {
                File.WriteAllText(_outputNoMeshPath, _noMeshSb.ToString());

                if (_canBeMeshed)
                    File.WriteAllText(_outputMeshedPath, _meshedSb.ToString());

                MessageCenter.Instance.SuccessMessage("T3d file was successfully converted to an INP file.");
            }
            catch (Exception ex)
            {
                // Errors are reported through the message center instead of being thrown; the
                // success message appears only when all writes complete.
                MessageCenter.Instance.FatalMessage("Error occured during conversion T3d file to INP file.", ex.Message);
            }
        }
    }
}
