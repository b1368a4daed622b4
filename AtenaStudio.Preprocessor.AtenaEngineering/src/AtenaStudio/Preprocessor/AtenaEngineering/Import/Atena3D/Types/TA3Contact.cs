/*
 * Reads a contact record: the shared header and the contact property block come through TA3Base,
 * then this class's own VLI format version, then the active flag.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Contact in 3D body
    /// </summary>
    class TA3Contact : TA3Base
    {
        protected uint LVersion;
        protected bool FActive;
        /// <summary>
        /// TA3Contact from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public override bool Read(FineBinaryReader ar)
        {
            // Passing dk_Contact makes TA3Base read and keep the contact property block, which
            // comes before LVersion in the stream.
            Read(ar, TATDataKind.dk_Contact);
            LVersion = ar.ReadVLI();
            if (Version < 2)
                FActive = true;
            else
                FActive = ar.ReadBoolean();
            return true;
        }
        public override string ToString()
        {
            return base.ToString() +
                $"TATConstructionState :\n" +
                $"LVersion = {LVersion}\n";
        }
    }
}
