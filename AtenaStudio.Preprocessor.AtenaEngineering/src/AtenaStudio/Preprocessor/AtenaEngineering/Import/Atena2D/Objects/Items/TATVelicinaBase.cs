/*
 * Reads the header shared by TATVelicinaSkalar and TATVelicinaVektorTenzor: TFineObject part,
 * version, internal and visible labels, a placement kind and an index; subclasses read their own
 * data after it.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
    class TATVelicinaBase : TFineObject
    {
        public UInt32 Version;
        enum TTypUmisteni { umUzly, umUzlyPrvku, umPrvky, umIntegracniBody };
        string FInternalLabel, FVisibleLabel;
        TTypUmisteni FUmisteni;
        int FIndex;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            FInternalLabel = ar.ReadLongString();
            FVisibleLabel = ar.ReadLongString();

            // Values 0 to 3 map to umUzly, umUzlyPrvku, umPrvky and umIntegracniBody in
            // declaration order.
            FUmisteni = (TTypUmisteni)ar.ReadInt32();
            FIndex = ar.ReadInt32();

            return true;
        }
    }
}
