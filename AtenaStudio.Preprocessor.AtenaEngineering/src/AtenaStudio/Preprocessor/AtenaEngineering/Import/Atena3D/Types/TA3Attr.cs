/*
 * Base of attribute records. Read consumes the TBsObject fields, a version and a used flag, and
 * subclasses read their own fields after these.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3Attr : TBsObject
    {
        protected UInt32 Version;
        protected bool FUsed;

        /// <summary>
        /// Accepts any load case id and does nothing.
        /// </summary>
        public override bool Add(int LoadCaseId)
        {
            return (true);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadVLI();
            FUsed = ar.ReadBoolean();
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "TATBase :\n" +
                "Version = " + Version.ToString() + "\n" +
                "FUsed = " + FUsed.ToString() + "\n";
            return (res);
        }

    }

}
