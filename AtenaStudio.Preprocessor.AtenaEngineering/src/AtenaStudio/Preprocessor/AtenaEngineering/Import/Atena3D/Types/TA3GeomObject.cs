/*
 * Adds only a trailing version number after the full mesh object record.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3GeomObject : T3DMeshObject
    {
        protected uint LVersion;

        /// <summary>
        /// The mesh object must be read first, because the version follows it.
        /// </summary>
        public override bool Read(int i, FineBinaryReader ar)
        {
            base.Read(i, ar);
            LVersion = ar.ReadVLI();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + LVersion + "\n";
        }
    }
}
