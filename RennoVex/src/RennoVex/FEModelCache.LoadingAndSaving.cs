using System;

namespace RennoVex
{
    /// <summary>
    /// The rest of FEModelCache: loading and saving FE models is the native kernel's work
    /// (stubs/RennoVex.Native). Without it no model loads, so the factories return null, which
    /// the callers check.
    /// </summary>
    public partial class FEModelCache
    {
        private static unsafe CCFEModel* loadFEModel(string resultFile, string modelName)
        {
            return null;
        }

        public static FEModelCache CreateNewFromCurrentFEModel()
        {
            return null;
        }

        /// <summary>Reads the analysis GUID stored in a result file: needs the kernel, so it fails.</summary>
        public static bool ReadGuidFromResultFile(string resultFile, ref Guid guid)
        {
            return false;
        }

        private void ReleaseModel()
        {
        }

        public void SetAsActive(bool active)
        {
        }

        public bool SaveFEModelToFile(string fileName)
        {
            return false;
        }

        public string GetModelTaskName()
        {
            return string.Empty;
        }

        public int GetIterationsCount()
        {
            return 0;
        }

        public double GetTime()
        {
            return 0;
        }

        public int GetStepID()
        {
            return 0;
        }
    }
}
