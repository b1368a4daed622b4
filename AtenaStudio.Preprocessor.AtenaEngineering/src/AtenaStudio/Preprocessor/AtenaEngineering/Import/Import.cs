/*
 * Loads an Atena engineering file into the shared data store, replacing what was there. ReadFile
 * clears each listed DataCenter collection and sets the analysis type to static. It then picks the
 * 2D or 3D reader by file extension and sets the space type to match before parsing.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System.IO;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import
{
    class Import
    {
        /// <summary>
        /// Only static members are used, so no instance can be created.
        /// </summary>
        private Import() { }

        private static void InitClear()
        {
            DataCenter.Instance.GmPoints.Clear();
            DataCenter.Instance.GmCurves.Clear();
            DataCenter.Instance.GmSurfaces.Clear();
            DataCenter.Instance.GmSolids.Clear();
            DataCenter.Instance.ElementTypes.Clear();
            DataCenter.Instance.Materials.Clear();
            DataCenter.Instance.AmFunctions.Clear();
            DataCenter.Instance.AmConditions.Clear();
            DataCenter.Instance.AmLoadCases.Clear();
            DataCenter.Instance.AmMonitors.Clear();
            DataCenter.Instance.AmParameters.Clear();
            DataCenter.Instance.AmTasks.Clear();
            DataCenter.Instance.FEMeshSizeParams.Clear();
            DataCenter.Instance.FEMeshTypeParams.Clear();
        }

        public static bool ReadFile(string inputFilename, bool advanced)
        {
            InitClear();

            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            FileStream fs = new FileStream(inputFilename, FileMode.Open);
            long s = fs.Length;
            // The comparison is exact and case-sensitive: only ".cc2" takes the 2D path, and any
            // other extension, including ".CC2", is read as 3D.
            if (Path.GetExtension(inputFilename) == ".cc2")
            {
                // Deserializing is true only around the space type assignment and is lowered
                // before parsing starts.
                ActiveState.Deserializing = true;
                ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
                ActiveState.Deserializing = false;
                cc2.Read(new FineBinaryReader(fs), inputFilename);
            }
            else
            {
                ActiveState.Deserializing = true;
                ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
                ActiveState.Deserializing = false;
                jalbera.Read(new FineBinaryReader(fs), inputFilename);
            }
            fs.Close();
            return true;
        }

    }
}
