/*
 * Reads one contact-face record from the binary stream and later turns it into two fixed-contact
 * conditions in the analytic model. Read must run first: it fills the face, object and polygon
 * fields in stream order and sets WithoutMesh, which the mesh subclass checks before reading
 * further. Add then creates a supports load case keyed by this record's Id, and calls AddContact
 * twice. AddContact finds that case, the solid and the face through their ImportedId values in
 * DataCenter.Instance, and attaches a named contact to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DContactFace : T3DBase
    {
        protected uint ver_T3DContactFace;

        /// <summary>
        /// True when the record version is 2 or lower; derived classes skip their mesh arrays in
        /// that case.
        /// </summary>
        public bool WithoutMesh;

        /// <summary>
        /// Zero-based face numbers; Add adds one before matching them against a face's ImportedId.
        /// </summary>
        private int FFace1;
        private int FFace2;

        private int FObject1;
        private int FObject2;

        private bool FSameGeometry;

        /// <summary>
        /// Number of polygons that follow in the stream; kept after reading.
        /// </summary>
        private int Count;

        private TPolygonWithHoles[] FPolygonsWithHoles;

        private TXYZPt FNumberPosition;

        /// <summary>
        /// Builds one surface contact in four steps: it gets the load case, registers the
        /// condition, finds the solid and the face, then names the contact. Each lookup uses Last,
        /// so if several items share an ImportedId the latest one wins, and Last throws if none
        /// match. The method reports true whenever it does not throw.
        /// </summary>
        private bool AddContact(int LoadCaseId, int ObjectId, int FaceId, string ContactName, BcMasterSlave TypeOfCondition)
        {
            var _AmContact = new AmFixedContact(ConditionSubject.Surface);
            AmLoadCase AmLoadCase = DataCenter.Instance.AmLoadCases
                                                               .Where(p =>
                                                               {
                                                                   return p.ImportedId == LoadCaseId;
                                                               })
                                                               .Last();

            // The condition is removed from the load case and then added again, so the add always
            // acts on a case that does not already hold it, whatever SetLoadCase did.
            _AmContact.SetLoadCase(AmLoadCase, false, true, null);
            DataCenter.Instance.AmConditions.Add(_AmContact, true, null);
            AmLoadCase.RemoveCondition(_AmContact, false, null);
            AmLoadCase.AddCondition(_AmContact, false, null);
            // The cast throws if the solid with this ImportedId is not a faceted brep.
            GmFacetedBrepSolid gmFacetedBrepSolid = (GmFacetedBrepSolid)DataCenter.Instance.GmSolids
                                                                             .Where(p =>
                                                                             {
                                                                                 return p.ImportedId == ObjectId;
                                                                             })
                                                                             .Last();
            GmSurface gmBoundaryLoop = gmFacetedBrepSolid.OuterBoundary.Faces
                                                                     .Where(p =>
                                                                     {
                                                                         return p.ImportedId == FaceId;
                                                                     })
                                                                     .Last();
            _AmContact.AddGeometrySubject(gmBoundaryLoop, true, null);
            // For example, contact Id 7, Slave, solid Id 3 and face Id 12 give "7 : Slave 3 / 12".
            _AmContact.Name = _AmContact.Id.ToString() + " : " + TypeOfCondition.ToString() + " " + gmFacetedBrepSolid.Id.ToString() + " / " + gmBoundaryLoop.Id.ToString();
            _AmContact.ContactName = ContactName;
            _AmContact.TypeOfCondition = TypeOfCondition;
            return true;
        }
        /// <summary>
        /// The new load case takes this record's Id as its ImportedId, and AddContact looks the
        /// case up by that value, not by the LoadCaseId argument.
        /// </summary>
        public override bool Add(int LoadCaseId)
        {
            // Object numbers are shown one-based: FObject1 = 0 and FObject2 = 4 give "Contact 1 -
            // 5".
            string ContactName = "Contact " + (FObject1 + 1) + " - " + (FObject2 + 1);
            var AmLoadCase = new AmLoadCase(true)
            {
                LoadType = LoadType.Supports,
                LoadCategory = LoadCategory.Undefined
            };
            AmLoadCase.ImportedId = Id;
            DataCenter.Instance.AmLoadCases.Add(AmLoadCase, true, null);
            // The slave side is created before the master side, and both share one contact name.
            AddContact(AmLoadCase.ImportedId, FObject2, FFace2 + 1, ContactName, BcMasterSlave.Slave);
            AddContact(AmLoadCase.ImportedId, FObject1, FFace1 + 1, ContactName, BcMasterSlave.Master);
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DContactFace = ar.ReadVLI();
            // Fields are read in fixed order and must match the writer exactly; one wrong read
            // shifts every later value.
            WithoutMesh = ver_T3DContactFace <= 2;
            FFace1 = ar.ReadInt32();
            FFace2 = ar.ReadInt32();
            FObject1 = ar.ReadInt32();
            FObject2 = ar.ReadInt32();
            FSameGeometry = ar.ReadBoolean();
            Count = ar.ReadInt32();
            // A negative count is rejected before any polygon is read.
            if (Count < 0)
            {
                throw new InvalidDataException("Invalid polygon count: " + Count);
            }
            List<TPolygonWithHoles> polygons = new List<TPolygonWithHoles>();
            for (int i = 0; i < Count; i++)
            {
                TPolygonWithHoles polygon = new TPolygonWithHoles();
                polygon.Read(ar);
                polygons.Add(polygon);
            }
            FPolygonsWithHoles = polygons.ToArray();

            // Below version 2 no number position is stored, and FNumberPosition stays null.
            if (ver_T3DContactFace >= 2u)
            {
                FNumberPosition = new TXYZPt(0.0, 0.0, 0.0);
                FNumberPosition.Read(ar);
            }

            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DContactFace + "\n";
        }

        /// <summary>
        /// One outer border ring plus any number of hole rings, read as two point arrays.
        /// </summary>
        private class TPolygonWithHoles
        {
            private TXYZPt[] Border;

            private TXYZPt[][] Holes;



            public bool Read(FineBinaryReader ar)
            {
                Border = ar.ReadXYZPtDynArray();
                Holes = ar.ReadXYZPtDynArray2D();
                return true;
            }
        }
    }
}
