/*
 * Reads a mesh group record: a generated flag, the mesh source, a generator GUID and the lists of
 * macroelements and contacts it covers, with an element degree only in newer versions.
 */
using System;
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MeshGroup : TBsObject
    {
        #region Types
        private enum TA3MeshSource
        {
            msrc_Import,
            msrc_Generator
        }

        #endregion
        #region Attributes
        #endregion
        #region Properties

        protected uint LVersion;

        bool FGenerated;
        TA3MeshSource FMeshSource;
        TGUID FMeshGenerator;
        TATBaseObjectList FMacroelements;
        TATBaseObjectList FContacts;
        int FElementDegree;

        #endregion
        #region Methods
        /// <summary>
        /// Only forwards the base Add result; the group creates nothing of its own.
        /// </summary>
        public override bool Add()
        {
            if (!base.Add())
                return false;
            return true;
        }
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            LVersion = ar.ReadVLI();

            FGenerated = ar.ReadBoolean();
            FMeshSource = (TA3MeshSource)(int)ar.ReadUInt32();
            // The GUID is created empty and then filled from the stream.
            FMeshGenerator = new TGUID("");
            FMeshGenerator.Read(ar);
            FMacroelements = new TATBaseObjectList();
            // Both lists are read in place, macroelements before contacts, with the same flags.
            FMacroelements.Read(ar, TBsObject.TATDataKind.dk_Macroelement, true, TBsObject.TATDataKind.dk_None);
            FContacts = new TATBaseObjectList();
            FContacts.Read(ar, TBsObject.TATDataKind.dk_Contact, true, TBsObject.TATDataKind.dk_None);
            // Version 1 records end before the degree, so it defaults to 0; for LVersion 2 or
            // higher one Int32 follows.
            if (LVersion > 1)
                FElementDegree = ar.ReadInt32();
            else
                FElementDegree = 0;

            return true;
        }

        public override string ToString()
        {
            return base.ToString() +
                "TATBase :\n" +
                "Version = " + LVersion.ToString() + "\n";
        }

        #endregion
    }
}
