/*
 * Reads a contact attribute: after the TA3Attr fields come a version, the contact type stored as a
 * 32-bit integer and cast to TA3ContactType, and a contact material number.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3AttrContact : TA3Attr
    {
        protected enum TA3ContactType { ct_Fixed, ct_Free, ct_GAP };
        protected UInt32 LVersion;
        protected TA3ContactType FContactType;
        protected int FContactMaterial;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            // Stream values 0, 1 and 2 map to ct_Fixed, ct_Free and ct_GAP.
            FContactType = (TA3ContactType)ar.ReadInt32();
            FContactMaterial = ar.ReadInt32();
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "TATBase :\n" +
                "Version = " + Version.ToString() + "\n";
            return (res);
        }
    }
}
