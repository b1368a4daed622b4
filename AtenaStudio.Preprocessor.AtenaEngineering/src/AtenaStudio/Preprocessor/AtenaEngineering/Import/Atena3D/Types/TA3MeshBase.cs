/*
 * Reads the meshing attributes of a joint, line, surface, macroelement or contact: the TATBase
 * header, a format version, then fields and one attribute object chosen by the data kind the
 * caller passes. Joint, line and surface records start with a macroelement index and a further
 * integer before the attribute block. Macroelement and contact records carry only that second
 * integer. A kind with no case reads only the header and version.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Child-owned descentants of TATBase with meshing atribute (joint, line, surface, macroelement, contact)
    /// </summary>
    class TA3MeshBase: TATBase
    {
        protected uint LVersion;
        /// <summary>
        /// Set only for the joint, line and surface kinds; other kinds leave its earlier value in
        /// place.
        /// </summary>
        public int FTempMacroelement;
        private int FATBase;
        public TA3MeshAttrJoint A3MeshAttrJoint;
        public TA3MeshAttrLine A3MeshAttrLine;
        public TA3MeshAttrSurface A3MeshAttrSurface;
        public TA3MeshAttrMacroelement A3MeshAttrMacroelement;
        public TA3MeshAttrContact A3MeshAttrContact;

        /// <summary>
        /// TA3MeshBase from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="DataKind"></param>
        /// <returns></returns>
        public bool Read(FineBinaryReader ar, TATDataKind DataKind)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            // For example, dk_Line reads two Int32 values, creates A3MeshAttrLine if it is null,
            // and lets it read the rest of the record.
            switch (DataKind)
            {
                case TATDataKind.dk_Joint:
                    {
                        FTempMacroelement = ar.ReadInt32();
                        FATBase = ar.ReadInt32();
                       
                        // Attribute objects are created on first use and reused, so a repeated
                        // read refills the same object.
                        if(A3MeshAttrJoint == null)
                            A3MeshAttrJoint = new TA3MeshAttrJoint();
                        A3MeshAttrJoint.Read(ar);
                    }
                    break;
                case TATDataKind.dk_Line:
                    {
                        FTempMacroelement = ar.ReadInt32();
                        FATBase = ar.ReadInt32();
                        
                        if(A3MeshAttrLine == null)
                            A3MeshAttrLine = new TA3MeshAttrLine();
                        A3MeshAttrLine.Read(ar);
                    }
                    break;
                case TATDataKind.dk_Surface:
                    {
                        FTempMacroelement = ar.ReadInt32();
                        FATBase = ar.ReadInt32();

                        if(A3MeshAttrSurface == null)
                            A3MeshAttrSurface = new TA3MeshAttrSurface();
                        A3MeshAttrSurface.Read(ar);
                    }
                    break;
                // Unlike the joint, line and surface cases, no macroelement index comes before
                // FATBase here.
                case TATDataKind.dk_Macroelement:
                    {
                        FATBase = ar.ReadInt32();

                        if(A3MeshAttrMacroelement == null)
                            A3MeshAttrMacroelement = new TA3MeshAttrMacroelement();
                        A3MeshAttrMacroelement.Read(ar);
                    }
                    break;
                case TATDataKind.dk_Contact:
                    {
                        FATBase = ar.ReadInt32();

                        if(A3MeshAttrContact == null)
                            A3MeshAttrContact = new TA3MeshAttrContact();
                        A3MeshAttrContact.Read(ar);
                    }
                    break;

            }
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
