/*
 * Read consumes all of T3DMeshData's fields, then one variable-length integer kept as LVersion.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DA3MeshData : T3DMeshData
    {
        protected UInt32 LVersion;

        public override bool Add()
        {
            // The result of base.Add is discarded, so this returns true even when T3DData.Add
            // reports a failure.
            base.Add();
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            {
                res += "T3DMeshData :\n" +
                    "LVersion = " + LVersion.ToString() +
                    "\n";
            }
            return (res);
        }

    }

}
