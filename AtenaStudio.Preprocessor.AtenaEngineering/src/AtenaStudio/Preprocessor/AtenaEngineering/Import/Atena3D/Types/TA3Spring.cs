/*
 * Reads the fields common to every spring kind after TA3Base has consumed the header and the
 * property block for the passed kind: a spring version, two integers and an active flag. Joint,
 * line and surface springs call this with their own kind.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Spring in 3D body
    /// </summary>
    class TA3Spring: TA3Base
    {
        protected uint ver_TA3Spring;

        private int FTempMacroelement;
        private int FMacroOwnedBase;
        private bool FActive;
        /// <summary>
        /// TA3Spring from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="DataKind"></param>
        /// <returns></returns>
        public bool Read(FineBinaryReader ar, TATDataKind DataKind)
        {
            // Passing DataKind on lets TA3Base pick which spring property block to read.
            base.Read(ar, DataKind);
            ver_TA3Spring = ar.ReadVLI();
            FTempMacroelement = ar.ReadInt32();
            FMacroOwnedBase = ar.ReadInt32();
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
                $"LVersion = {ver_TA3Spring}\n";
        }
    }
}
