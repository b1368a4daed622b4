/*
 * Extends the contact-face record with finite-element node and 3D element arrays for both faces,
 * which are read only when the base record carries mesh data.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshContactFace : T3DContactFace
    {
        protected uint LVersion;
        private int[] FFace1FENodes;
        private int[] FFace2FENodes;
        private int[] FFace1Elements3D;
        private int[] FFace2Elements3D;

        /// <summary>
        /// Delegates to the base Add and reports success whatever the base returns.
        /// </summary>
        public override bool Add()
        {
            base.Add();
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            // WithoutMesh was set by base.Read, so the base must be read first; when it is true,
            // no mesh bytes follow, and the arrays and LVersion stay unset.
            if (!WithoutMesh)
            {
                LVersion = ar.ReadVLI();
                FFace1FENodes = ar.ReadIntegerDynArray();
                FFace2FENodes = ar.ReadIntegerDynArray();
                FFace1Elements3D = ar.ReadIntegerDynArray();
                FFace2Elements3D = ar.ReadIntegerDynArray();
            }
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + LVersion + "\n";
        }
    }
}
