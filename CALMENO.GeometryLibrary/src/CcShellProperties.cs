/*
 * Holds the orientation data for 2D and 3D shells. CcShell2dProperties keeps a V1 direction, the
 * kind of definition it came from and an orientation flag; its static check accepts only two
 * definition kinds, and only with a valid, non-tiny vector. CcShell3dProperties checks its input
 * either against a chosen top surface or against its V1/V3 vectors. SetQuadFaces registers a solid
 * on the first two ordered surfaces, and RemoveQuadFaces takes it off again.
 */
using CALMENO.GeometryLibrary;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public class CcShell2dProperties : CcBeamShellProperties
    {
        /// <summary>
        /// Stays CcVector3d.Unset until a constructor or caller assigns it.
        /// </summary>
        public CcVector3d VectorV1 { get; set; } = CcVector3d.Unset;
        public CcShell2dProperties()
        {
        }

        public CcShell2dProperties(CcVectorVxDef vectorV1Def, CcVector3d vectorV1, bool normalsReversed)
        {
            VectorV1Def = vectorV1Def;
            VectorV1 = vectorV1;
            OrientationReversed = normalsReversed;
        }

        
        public CcVectorVxDef VectorV1Def { get; set; }

        /// <summary>
        /// Recomputed from VectorV1 on every read by unitizing it and then applying Round(10).
        /// </summary>
        public CcVector3d VectorV1Normalized
        {
            get
            {
                var vector = VectorV1;
                vector = vector.ToUnitVector();
                return vector.Round(10);
            }
        }

        public bool OrientationReversed { get; set; }
        public T3dLCS2d T3dLCS { get; set; }
        /// <summary>
        /// Identical forces false, Opposite forces true, and Reversed flips the current value (true
        /// becomes false). Any other value leaves the flag unchanged.
        /// </summary>
        public void SetReversed(CcDirection normalsOrientation)
        {
            switch (normalsOrientation)
            {
                case CcDirection.Identical:
                    OrientationReversed = false;
                    break;
                case CcDirection.Opposite:
                    OrientationReversed = true;
                    break;
                case CcDirection.Reversed:
                    OrientationReversed = !OrientationReversed;
                    break;
            }
        }

        /// <summary>
        /// Returns false for None, for both Contrdirected kinds and for any kind not listed. For
        /// the two Walls kinds it returns true only when the vector IsValid and is not IsTiny. The
        /// vector is passed by ref but is not written here.
        /// </summary>
        public static bool ValidateInputData(CcVectorVxDef vectorV1Def, ref CcVector3d vectorV1)
        {
            switch (vectorV1Def)
            {
                case CcVectorVxDef.None:
                case CcVectorVxDef.ContrdirectedWithZxCoordinateSystemZ:
                case CcVectorVxDef.ContrdirectedWithZxCoordinateSystemX:
                    return false;
                case CcVectorVxDef.WallsInMoreThan2Planes:
                case CcVectorVxDef.WallsIn2OrLessPlanesAndShell2dVectorIsNotSet:
                    if (vectorV1.IsValid && !vectorV1.IsTiny())
                        return true;
                    return false;

            }

            return false;
        }
    }


    public class CcShell3dProperties : CcBeamShell3dProperties
    {
        public CcShell3dProperties()
        {
        }

        public CcSurface ExtrudedSurface { get; internal set; }

        /// <summary>
        /// When a top surface is set, V3 must be left fully unset (Unset vector and None
        /// definition), and V1 must be valid with definition ElementType or UserDefined. Without a
        /// top surface the base ValidateInputVectors decides.
        /// </summary>
        public override bool ValidateInputData()
        {
            if (TopSurface != null)
            {
                if (VectorV3 != CcVector3d.Unset || VectorV3Def != CcVectorVxDef.None)
                    return false;
                if (VectorV1.IsValid && (VectorV1Def == CcVectorVxDef.ElementType || VectorV1Def == CcVectorVxDef.UserDefined))
                    return true;
                return false;
            }

            return ValidateInputVectors();
        }



        /// <summary>
        /// Method updates the quad surfaces of the current shell3d solid
        /// as well as the solid quad collection. 
        /// This method should be invoked after the solid properties 
        /// that are responsible for determining the fem orientation vector,
        /// are explored and established.
        /// </summary>
        internal void SetQuadFaces(CcSolid solid)
        {
            // A null OrderedSurfaces returns silently; otherwise at least two entries are
            // expected.
            if (OrderedSurfaces == null)
                return;

            for (var i = 0; i < 2; i++)
            {
                if (OrderedSurfaces[i].Shell3dQuadFace == null)
                    OrderedSurfaces[i].Shell3dQuadFace = new HashSet<CcSolid>();

                // The set is a HashSet, so registering the same solid twice keeps one entry.
                OrderedSurfaces[i].Shell3dQuadFace.Add(solid);
            }
        }

        internal void RemoveQuadFaces(CcSolid solid)
        {
            if (OrderedSurfaces == null)
                return;

            for (var i = 0; i < 2; i++)
            {
                // The loop stops at the first surface without a set, so if the first set is null
                // the second surface is not visited.
                if (OrderedSurfaces[i].Shell3dQuadFace == null)
                    break;
                OrderedSurfaces[i].Shell3dQuadFace.Remove(solid);
            }
        }
    }

}
