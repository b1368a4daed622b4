/*
 * Builds a solid that stands for a set of surfaces or for a merge of other macro-element solids.
 * The surface path wraps the faces in a new CcSolidBrep, averages their valid centroids, derives
 * face orientations, and hands the brep to the brep path. The brep path validates the brep, links
 * it to a new solid, unions the face boxes into the brep's bounding box, and creates mesh and BO
 * data. CreateGeneric instead concatenates the outer faces and orientations of existing solids,
 * merges their meshes and marks the result valid directly. GetIsValid returns true and
 * ValidateObject does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
    public sealed class CcMacroElementSolid : CcSolid
    {
        // ##################################################################################################
        // Constructors
        #region Constructors
        private CcMacroElementSolid()
            : base(CcGlobals.NewVolumeId())
        { }
        /// <summary>
        /// Used by DuplicateSolid. All copying, including whether holes are carried over, is done
        /// by the CcSolid copy constructor.
        /// </summary>
        private CcMacroElementSolid(CcMacroElementSolid other, bool copyHoles)
            : base(other, copyHoles)
        { }
		#endregion

        // **************************************************************************************************
        #region Create(s)
        // ------------------------------------------------
        // Create(...) from CcSolidBrep
        // ------------------------------------------------
        internal static CcMacroElementSolid Create(CcSolidBrep brep)
        {
            // Argument verification
            if (CcMessageLog.Active)
            {
                // Verify 'surfaces'... 
                CcMessageLog.Init(0, CcSolidType.MacroElement, nameof(Create));
                // When logging is active, a null or invalid brep is caught through the log's error
                // state. The direct null and validity check in the else branch covers the inactive
                // case.
                CcMessageLog.ValidateSolidBrep("brep", brep);

                // No more attempts if something is wrong
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else if (brep == null || !brep.IsValid)
                return null;

            // Each call draws a new volume id from CcGlobals, even when creation fails later.
            CcMacroElementSolid solid = new CcMacroElementSolid();

            // Link solid and brep and make nested links
            LinkGeometryWithBrep(solid, brep);

            // Compute bounding box
            bool firstFace = true;
            foreach (CcSurface face in brep.OuterBoundary.Faces)
            {
                // The first face's box seeds the union and each later face widens it. For example,
                // faces spanning x from 0 to 1 and from 2 to 3 give a box from 0 to 3. With no
                // faces, the brep keeps the box it already had.
                brep.BoundingBox = firstFace ? face.BoundingBox : CcBoundingBox.Union(brep.BoundingBox, face.BoundingBox);
                firstFace = false;
            }

            // Create mesh and BO data:
            // ------------------------
            if(!CreateMeshAndBOData(solid, CcSolidType.MacroElement, nameof(Create)))
                return null;

            FinishCreatingGeometryFromBrep(solid, brep);
            return solid;
        }
        // ------------------------------------------------
        // Create(...) from a list of surfaces
        // ------------------------------------------------
        public static CcMacroElementSolid Create(IEnumerable<CcSurface> surfaces)
        {
            // A fresh MacroElement brep is filled here. The face list is a copy, so the caller's
            // collection stays separate from the brep.
            CcSolidBrep brep = new CcSolidBrep();
            brep.SolidBrepType = CcSolidBrepType.MacroElement;
            brep.OuterBoundary.Faces = surfaces.ToList();

            // Compute centroid
            double sumX = 0.0, sumY = 0.0, sumZ = 0.0;
            double x = 0.0, y = 0.0, z = 0.0;
            int tally = 0;

            // Only faces whose Centroid is valid add to the sums and to tally. For example, valid
            // centroids (0,0,0), (2,0,0) and (1,3,0) sum to (3,3,0) and give (1,1,0) for a tally
            // of 3.
            for (int i = 0; i < brep.OuterBoundary.Faces.Count; i++)
            {
                if (brep.OuterBoundary.Faces[i].Centroid.IsValid)
                {
                    sumX += brep.OuterBoundary.Faces[i].Centroid.X;
                    sumY += brep.OuterBoundary.Faces[i].Centroid.Y;
                    sumZ += brep.OuterBoundary.Faces[i].Centroid.Z;
                    tally++;
                }
            }

            x = sumX / tally;
            y = sumY / tally;
            z = sumZ / tally;
            brep.Centroid = new CcPoint3d(x, y, z);

            // Compute FacesOrientations
            brep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(surfaces);

            // Create solid through the CcSolidBrep overloaded method from this file
            return Create(brep);
        }
        // ------------------------------------------------
        // Create(.) from the list of CcMacroElementSolids
        // ------------------------------------------------
        public static CcMacroElementSolid CreateGeneric(IEnumerable<CcMacroElementSolid> solids)
        {
            // An empty input returns null before any brep or solid is made. The solids sequence is
            // enumerated again here, in the loop and for the mesh.
            if (solids.Count() == 0)
                return null;

            CcSolidBrep brep = new CcSolidBrep();
            brep.SolidBrepType = CcSolidBrepType.MacroElement;
            CcMacroElementSolid retVal = new CcMacroElementSolid();
            brep.Owner = retVal;
            // Replaces the boundary with an empty one, so its faces and orientations come only
            // from the input solids.
            brep.OuterBoundary = new CcSolidBoundary();
            foreach (var solid in solids)
            {
                // Faces and orientations are appended per solid in the same order, so index i in
                // both lists refers to the same face.
                brep.OuterBoundary.Faces.AddRange(solid.SolidBrep.OuterBoundary.Faces);
                brep.OuterBoundary.FacesOrientations.AddRange(solid.SolidBrep.OuterBoundary.FacesOrientations);
                brep.Centroid += solid.Centroid;
            }
            // The sum of the solids' centroids, accumulated onto the brep's initial Centroid, is
            // divided by the number of solids.
            brep.Centroid /= solids.Count();
            retVal.Brep = brep;
            // Validity is set directly. Unlike Create, this path runs no brep validation and
            // computes no bounding box.
            retVal.IsValid = true;
            retVal.SolidMesh = new CcSolidMesh(solids.Select(s => s.SolidMesh));
            // The as cast leaves SolidBOData null if CreateBOData returns an object of another
            // type.
            retVal.SolidBOData = retVal.SolidMesh.CreateBOData() as SolidBOData;

            return retVal;
        }
        #endregion

        // **************************************************************************************************

        #region CcSolid overridden functions
        #region CcSolidType and class type related
        public sealed override CcSolidType SolidType => CcSolidType.MacroElement;
        #endregion

        #region CcSolidBrepType and class brep type related
        public override bool IsFaceted => throw new System.NotImplementedException();
        #endregion

        #region Solid related functions
        /// <summary>
        /// No brep is built here; breps for this type come from the Create methods.
        /// </summary>
        internal override CcBrep CreateBrep()
        {
            return null;
        }
        /// <summary>
        /// An invalid solid yields null instead of a copy.
        /// </summary>
        public sealed override CcSolid DuplicateSolid(bool copyHoles)
        {
            if (!IsValid)
                return null;

            return new CcMacroElementSolid(this, copyHoles);
        }
        public override CcSolid ConvertToBrepSolid()
        {
            return null;
        }
        public override IEnumerable<CcSolid> Clip(CcPlane clippingPlane, bool agreementFlag)
        {
            throw new System.NotImplementedException();
        }
        #endregion

        #region Validity related
        protected override bool GetIsValid()
        {
            return true;
        }

        protected override void ValidateObject()
        {
        }
        #endregion

        #region ToString()
        /// <summary>
        /// Returns the Ids of the outer-boundary surfaces, separated by commas and with no trailing
        /// separator. For example, faces with Ids 4, 7 and 9 give "4, 7, 9".
        /// </summary>
        public override string ToString()
        {
            var faceListBuilder = new StringBuilder();
            var faces = SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary);
            var faceCount = faces.Count;
            int faceIndex = 0;
            foreach (var f in faces)
            {
                faceListBuilder.Append(faces.ElementAt(faceIndex).Id);
                if (faceIndex != faceCount - 1)
                    faceListBuilder.Append(", ");
                faceIndex++;
            }
            return faceListBuilder.ToString();
        }
        #endregion
        #endregion
    }
}
