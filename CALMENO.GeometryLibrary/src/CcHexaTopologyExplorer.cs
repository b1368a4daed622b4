/*
 * Labels the six faces of a hexahedral solid as top, bottom, front, back, left and right, and
 * returns them in that order for two layouts. In a shell, top and bottom come from a pair of
 * opposite faces joined by four straight edges; in a beam, front and back come from such a pair.
 * Each public entry point first validates the solid and pairs every face with the face it shares
 * no edge with. It then either takes the caller's chosen faces or casts rays along given vectors
 * from one face's centroid, to find which face of a pair lies in that direction. Once top and
 * front are fixed, their common edge, oriented by the solid's face and edge orientation flags,
 * decides which remaining face is left and which is right. Every failure is written to
 * CcMessageLog and reported by a false return with all outputs null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcHexaTopologyExplorer
    {
        #region Methods
        
        #region Shell 3d

        /// <summary>
        /// Uses the caller's top surface. It must belong to one of the extrudable opposite pairs,
        /// and the other face of that pair becomes bottom. For example, if the pair (A, B) is
        /// extrudable and topSurface is B, bottom is A. The caller's v1 is then passed on unchanged
        /// as the ray direction that picks front and back.
        /// </summary>
        public static bool ExploreShell3d(CcSolid solid, CcVector3d v1, CcSurface topSurface, 
            out CcSurface[] orderedSurfaces, out List<CcLineCurve> shortLines)
        {
            // The outputs are nulled first, so every false return below leaves them null.
            orderedSurfaces = null;
            shortLines = null;

            //---------------------------------------------------------------------------------

            if (!initShell3dValidation(solid)) return false;

            if(!findAvailableTopAndBottomSurfacesOfShell3d(solid, 
                out Dictionary<CcSurface, CcSurface> oppositeSurfaces,
                out Dictionary<CcSurface, CcSurface> availableTopBottomSurfaces)) return false;

            CcSurface bottomSurface = null;

            // Both key and value are checked because each pair is stored in one direction only.
            // The loop has no break, so a later matching pair would overwrite bottomSurface.
            foreach (KeyValuePair<CcSurface, CcSurface> pair in availableTopBottomSurfaces)
            {
                if (pair.Key == topSurface) bottomSurface = pair.Value;

                if (pair.Value == topSurface) bottomSurface = pair.Key;
            }

            if (bottomSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Surface id={topSurface.Id} cannot be top surface " +
                    "of shell 3D, because it isn't one of the the largest surfaces " +
                    "or/and cannot be extruded in T3d to opposite surface.");

                return false;
            }

            //---------------------------------------------------------------------------------

            return findOtherSurfacesOfShell3d(solid, v1, oppositeSurfaces, topSurface, bottomSurface, 
                out orderedSurfaces, out shortLines);
        }

        /// <summary>
        /// Picks top and bottom by the direction v3 instead of by a named surface. An orthonormal
        /// frame is built from v3 and v1. Its Z axis, not the raw v3, selects the top among the
        /// extrudable pairs. Its X axis, not the caller's v1, is what gets passed on to choose
        /// front and back.
        /// </summary>
        public static bool ExploreShell3d(CcSolid solid, CcVector3d v1, CcVector3d v3, 
            out CcSurface[] orderedSurfaces, out List<CcLineCurve> shortLines)
        {
            orderedSurfaces = null;
            shortLines = null;

            //---------------------------------------------------------------------------------

            if (!initShell3dValidation(solid)) return false;

            if (!findAvailableTopAndBottomSurfacesOfShell3d(solid,
                out Dictionary<CcSurface, CcSurface> oppositeSurfaces,
                out Dictionary<CcSurface, CcSurface> availableTopBottomSurfaces)) return false;

            CcOrthonormalXYZ orthonormalXyz = CcOrthonormalXYZ.CreateFromZX(v3, v1);

            CcSurface topSurface = null;
            CcSurface bottomSurface = null;

            // findIntersection clears its outputs on every call that does not return Inside. After
            // the loop, both surfaces are therefore non-null only if some pair was hit. The ray
            // starts at the bottom face's centroid and reaches the top face.
            foreach (KeyValuePair<CcSurface, CcSurface> pair in availableTopBottomSurfaces)
            {
                if (findIntersection(orthonormalXyz.ZAxis, pair.Key, pair.Value,
                    out bottomSurface, out topSurface) == RayIntersectionRelation.Inside) break;
            }

            if (topSurface == null || bottomSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Vector v3 ({orthonormalXyz.ZAxis.X}, {orthonormalXyz.ZAxis.Y}, {orthonormalXyz.ZAxis.Z}) " +
                    "is wrong, because it doesn't determine top and bottom surfaces of shell 3d.");

                return false;
            }

            //---------------------------------------------------------------------------------

            return findOtherSurfacesOfShell3d(solid, orthonormalXyz.XAxis, oppositeSurfaces, 
                topSurface, bottomSurface, out orderedSurfaces, out shortLines);
        }

        /// <summary>
        /// Shared tail of both shell entry points. It chooses front and back along v1 among the
        /// pairs other than top's, then left and right from the top-front edge, then collects the
        /// short lines. The output positions are fixed: 0 top, 1 bottom, 2 front, 3 back, 4 left, 5
        /// right.
        /// </summary>
        private static bool findOtherSurfacesOfShell3d(CcSolid solid, CcVector3d v1, Dictionary<CcSurface, CcSurface> oppositeSurfaces, 
            CcSurface topSurface, CcSurface bottomSurface, out CcSurface[] orderedSurfaces, out List<CcLineCurve> shortLines)
        {
            orderedSurfaces = null;
            shortLines = null;

            //---------------------------------------------------------------------------------
            
            // Finding LEFT, RIGHT, FRONT and REAR surfaces ... ASSIGNING TOPOLOGY

            if (!findFrontAndBackSurfacesOfShell3d(solid, v1, oppositeSurfaces, topSurface, 
                out CcSurface frontSurface, out CcSurface backSurface)) return false;
            
            // -------------------------------------------------------------
            // If topSurface and frontSurface have a common edge, this edge is the RIGHT edge
            // -------------------------------------------------------------

            if (!findLeftAndRightSurfacesOfShellOrBeam3d(solid, topSurface, frontSurface, 
                bottomSurface, backSurface, out CcSurface leftSurface, out CcSurface rightSurface)) return false;

            // The short lines are the straight edges lying on neither top nor bottom, that is, the
            // side edges linking them. For a box there are four.
            shortLines = getCurvesBetweenSurfaces(solid, topSurface, bottomSurface)
                .OfType<CcLineCurve>().ToList();

            orderedSurfaces = new CcSurface[6];
            orderedSurfaces[0] = topSurface;
            orderedSurfaces[1] = bottomSurface;
            orderedSurfaces[2] = frontSurface;
            orderedSurfaces[3] = backSurface;
            orderedSurfaces[4] = leftSurface;
            orderedSurfaces[5] = rightSurface;

            return true;
        }

        /// <summary>
        /// Tests each opposite pair except the one containing top. The first pair where a ray along
        /// v1 from one face's centroid hits the other face sets front to the face the ray starts on
        /// and back to the face it hits.
        /// </summary>
        private static bool findFrontAndBackSurfacesOfShell3d(CcSolid solid, CcVector3d v1, 
            Dictionary<CcSurface, CcSurface> oppositeSurfaces, CcSurface topSurface, 
            out CcSurface frontSurface, out CcSurface backSurface)
        {
            frontSurface = null;
            backSurface = null;

            foreach (KeyValuePair<CcSurface, CcSurface> pair in oppositeSurfaces)
            {
                // Skipping the top/bottom pair leaves the two side pairs as candidates.
                if (pair.Key == topSurface || pair.Value == topSurface) continue;

                if (findIntersection(v1, pair.Key, pair.Value, out frontSurface,
                    out backSurface) == RayIntersectionRelation.Inside) break;
            }

            if (frontSurface == null || backSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Vector v1 ({v1.X}, {v1.Y}, {v1.Z}) is wrong, " +
                    "because it doesn't determine front and back surfaces of shell 3d.");

                return false;
            }

            return true;
        }

        // If topSurface and frontSurface have a common edge, this edge is the RIGHT edge
        private static bool findLeftAndRightSurfacesOfShellOrBeam3d(CcSolid solid, CcSurface topSurface, 
            CcSurface frontSurface, CcSurface bottomSurface, CcSurface backSurface, 
            out CcSurface leftSurface, out CcSurface rightSurface)
        {
            // Requires top and front to share an edge; that edge, once oriented, separates the
            // left face from the right face.
            leftSurface = null;
            rightSurface = null;

            // -------------------------------------------------------------

            HasCommonEdge(frontSurface, topSurface, out CcSimpleCurve rightEdge);

            // The null check stands in for HasCommonEdge's return value, since the edge is only
            // set when a shared edge is found.
            if (rightEdge == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Top (id={topSurface.Id}) and front (id={frontSurface.Id}) surfaces don't have a common edge.");

                return false;
            }

            // Both IndexOf lookups require topSurface to be in the solid's face list and rightEdge
            // to be in top's outer loop. Each orientation flag is read from the parallel
            // orientation list at that same index.
            int topSurfaceIndex = solid.SolidBrep.OuterBoundary.Faces.IndexOf(topSurface);
            bool solidFaceOrientation = solid.SolidBrep.OuterBoundary.FacesOrientations[topSurfaceIndex];

            int rightEdgeIndex = topSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(rightEdge);
            bool rightEdgeOrientation = topSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[rightEdgeIndex];

            CcPoint rightStart;
            CcPoint rightEnd;

            // Equal flags keep the edge's own direction and differing flags reverse it, in effect
            // an XNOR. So true/true or false/false gives start to end, while true/false or
            // false/true gives end to start.
            if ((solidFaceOrientation && rightEdgeOrientation) ||
                (solidFaceOrientation == false && rightEdgeOrientation == false))
            {
                rightStart = rightEdge.VertexAtStart;
                rightEnd = rightEdge.VertexAtEnd;
            }
            else
            {
                rightStart = rightEdge.VertexAtEnd;
                rightEnd = rightEdge.VertexAtStart;
            }

            // -------------------------------------------------------------

            foreach (CcSurface surface in solid.SolidBrep.OuterBoundary.Faces)
            {
                // Only the two unlabelled faces remain. The one whose outer-loop vertices contain
                // the oriented start vertex becomes left; otherwise the one containing the end
                // vertex becomes right. If both remaining faces contain the start vertex, both are
                // assigned to left and right stays null, so the check below fails.
                if (surface == topSurface || surface == bottomSurface ||
                    surface == frontSurface || surface == backSurface) continue;
                
                if (surface.SurfaceBrep.OuterBoundary.Vertices.Contains(rightStart))
                {
                    leftSurface = surface;
                }
                else if (surface.SurfaceBrep.OuterBoundary.Vertices.Contains(rightEnd))
                {
                    rightSurface = surface;
                }
            }

            if (leftSurface == null || rightSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Left and right surfaces weren't found.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Pairs every face with its non-adjacent face and requires exactly three such pairs, as a
        /// hexahedron has. It then keeps only pairs joined by exactly four straight edges and fails
        /// if none remain.
        /// </summary>
        private static bool findAvailableTopAndBottomSurfacesOfShell3d(CcSolid solid, out Dictionary<CcSurface, CcSurface> oppositeSurfaces, 
            out Dictionary<CcSurface, CcSurface> availableTopBottomSurfaces)
        {
            availableTopBottomSurfaces = null;

            oppositeSurfaces = getOppositeSurfaces(solid);

            if (oppositeSurfaces.Count != 3)
            {
                CcMessageLog.AddError($"Solid id={solid.Id} doesn't contain three pairs of opposite surfaces");
                return false;
            }

            // The returned dictionary holds only the extrudable pairs.
            if (getExtrudableSurfaces(oppositeSurfaces, solid).Count == 0)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id} doesn't have any pair of opposite surfaces " +
                    $"which can be extrude in T3D from one surface to opposite one.");
                return false;
            }

            availableTopBottomSurfaces = getExtrudableSurfaces(oppositeSurfaces, solid);

            return true;
        }

        /// <summary>
        /// Opens the message-log context for the tool and ExploreShell3d, which is why it runs
        /// first in each shell entry point. It then rejects solids where the faces not connected to
        /// holes do not number exactly six.
        /// </summary>
        private static bool initShell3dValidation(CcSolid solid)
        {
            CcMessageLog.StartTool("CcHexaTopologyExplorer");
            CcMessageLog.InitMethod(nameof(ExploreShell3d));

            //---------------------------------------------------------------------------------

            if (solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles().Count() != 6)
            {
                CcMessageLog.AddError($"Solid id={solid.Id} doesn't contain exactly 6 faces.");
                return false;
            }

            // Zero area is judged by CcMath.IsZero over all outer-boundary faces, including any
            // left out of the six-face count above.
            if (solid.SolidBrep.OuterBoundary.Faces.Any(f => CcMath.IsZero(f.Area)))
            {
                CcMessageLog.AddError($"Solid id={solid.Id} doesn't contain all faces with area larger than zero.");
                return false;
            }

            return true;
        }

        #endregion

        #region Beam 3d

        /// <summary>
        /// For a beam, the extrudable pair is read as front and back rather than top and bottom. In
        /// the frame built from v3 and v1, the X axis picks front (the face the ray starts on) and
        /// back (the face hit) among the extrudable pairs. The Z axis then picks bottom (start) and
        /// top (hit) among the remaining pairs, and left and right follow as for a shell. It also
        /// returns the edges the right face shares with top and with bottom.
        /// </summary>
        public static bool ExploreBeam3d(CcSolid solid, CcVector3d v1, CcVector3d v3, out CcSurface[] orderedSurfaces,
            out List<CcLineCurve> shortLines, out CcCurve rightTopEdge, out CcCurve rightBottomEdge)
        {
            orderedSurfaces = null;
            shortLines = null;
            rightTopEdge = null;
            rightBottomEdge = null;

            //---------------------------------------------------------------------------------

            if (!initBeam3dValidation(solid)) return false;

            if (!findAvailableFrontAndBackSurfacesOfBeam3d(solid,
                out Dictionary<CcSurface, CcSurface> oppositeSurfaces,
                out Dictionary<CcSurface, CcSurface> availableFrontBackSurfaces)) return false;

            CcOrthonormalXYZ orthonormalXyz = CcOrthonormalXYZ.CreateFromZX(v3, v1);

            CcSurface frontSurface = null;
            CcSurface backSurface = null;

            foreach (KeyValuePair<CcSurface, CcSurface> pair in availableFrontBackSurfaces)
            {
                if (findIntersection(orthonormalXyz.XAxis, pair.Key, pair.Value,
                        out frontSurface, out backSurface) == RayIntersectionRelation.Inside) break;
            }

            if (frontSurface == null || backSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Vector v1 ({orthonormalXyz.XAxis.X}, {orthonormalXyz.XAxis.Y}, {orthonormalXyz.XAxis.Z}) " +
                    "is wrong, because it doesn't determine front and back surfaces of beam 3d.");

                return false;
            }
            
            if (!findTopAndBottomSurfacesOfBeam3d(solid, orthonormalXyz.ZAxis, oppositeSurfaces, 
                frontSurface, out CcSurface topSurface, out CcSurface bottomSurface)) return false;
            
            if (!findLeftAndRightSurfacesOfShellOrBeam3d(solid, topSurface, frontSurface,
                bottomSurface, backSurface, out CcSurface leftSurface, out CcSurface rightSurface)) return false;

            // Here the short lines are all straight edges of the front and back faces, eight for a
            // box. The two faces are opposite, so by construction they share no edge and none is
            // added twice.
            shortLines = new List<CcLineCurve>();
            shortLines.AddRange(frontSurface.SurfaceBrep.OuterBoundary.Edges.OfType<CcLineCurve>());
            shortLines.AddRange(backSurface.SurfaceBrep.OuterBoundary.Edges.OfType<CcLineCurve>());

            orderedSurfaces = new CcSurface[6];
            orderedSurfaces[0] = topSurface;
            orderedSurfaces[1] = bottomSurface;
            orderedSurfaces[2] = frontSurface;
            orderedSurfaces[3] = backSurface;
            orderedSurfaces[4] = leftSurface;
            orderedSurfaces[5] = rightSurface;

            // A missing shared edge does not fail the call; the matching output simply stays null.
            if (HasCommonEdge(bottomSurface, rightSurface, out CcSimpleCurve bottomEdge))
                rightBottomEdge = bottomEdge;

            if (HasCommonEdge(topSurface, rightSurface, out CcSimpleCurve topEdge))
                rightTopEdge = topEdge;
            
            return true;
        }

        /// <summary>
        /// Takes front and top from the caller. Front must belong to an extrudable pair, whose
        /// other face becomes back. Top is looked up only among the opposite pairs other than
        /// front's, so passing the front or back face as top finds no bottom and fails. The
        /// remaining steps match the vector overload.
        /// </summary>
        public static bool ExploreBeam3d(CcSolid solid, CcSurface frontSurface, CcSurface topSurface, out CcSurface[] orderedSurfaces,
            out List<CcLineCurve> shortLines, out CcCurve rightTopEdge, out CcCurve rightBottomEdge)
        {
            orderedSurfaces = null;
            shortLines = null;
            rightTopEdge = null;
            rightBottomEdge = null;

            //---------------------------------------------------------------------------------

            if (!initBeam3dValidation(solid)) return false;

            if (!findAvailableFrontAndBackSurfacesOfBeam3d(solid,
                out Dictionary<CcSurface, CcSurface> oppositeSurfaces,
                out Dictionary<CcSurface, CcSurface> availableFrontBackSurfaces)) return false;

            CcSurface backSurface = null;

            foreach (KeyValuePair<CcSurface, CcSurface> pair in availableFrontBackSurfaces)
            {
                if (pair.Key == frontSurface)
                {
                    backSurface = pair.Value;
                    break;
                }

                if (pair.Value == frontSurface)
                {
                    backSurface = pair.Key;
                    break;
                }
            }

            if (backSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Surface id={frontSurface.Id} cannot be front surface " +
                    "of beam 3D, because it not one of the the smallest surfaces " +
                    "or/and cannot be extruded in T3d to opposite surface.");

                return false;
            }
            
            CcSurface bottomSurface = null;

            foreach (KeyValuePair<CcSurface, CcSurface> pair in oppositeSurfaces)
            {
                if (pair.Key == frontSurface || pair.Value == frontSurface) continue;

                if (pair.Key == topSurface)
                {
                    bottomSurface = pair.Value;
                    break;
                }
                
                if (pair.Value == topSurface)
                {
                    bottomSurface = pair.Key;
                    break;
                }
            }

            if (bottomSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Surface id={topSurface.Id} cannot be top surface " +
                    "of beam 3D, because it has not an opposite surface.");

                return false;
            }
            
            if (!findLeftAndRightSurfacesOfShellOrBeam3d(solid, topSurface, frontSurface,
                bottomSurface, backSurface, out CcSurface leftSurface, out CcSurface rightSurface)) return false;

            shortLines = new List<CcLineCurve>();
            shortLines.AddRange(frontSurface.SurfaceBrep.OuterBoundary.Edges.OfType<CcLineCurve>());
            shortLines.AddRange(backSurface.SurfaceBrep.OuterBoundary.Edges.OfType<CcLineCurve>());

            orderedSurfaces = new CcSurface[6];
            orderedSurfaces[0] = topSurface;
            orderedSurfaces[1] = bottomSurface;
            orderedSurfaces[2] = frontSurface;
            orderedSurfaces[3] = backSurface;
            orderedSurfaces[4] = leftSurface;
            orderedSurfaces[5] = rightSurface;

            if (HasCommonEdge(bottomSurface, rightSurface, out CcSimpleCurve bottomEdge))
                rightBottomEdge = bottomEdge;

            if (HasCommonEdge(topSurface, rightSurface, out CcSimpleCurve topEdge))
                rightTopEdge = topEdge;
            
            return true;
        }

        /// <summary>
        /// Uses the same pairing and the same four-straight-edge filter as the shell version; only
        /// the log texts differ.
        /// </summary>
        private static bool findAvailableFrontAndBackSurfacesOfBeam3d(CcSolid solid, 
            out Dictionary<CcSurface, CcSurface> oppositeSurfaces, out Dictionary<CcSurface, CcSurface> availableFrontBackSurfaces)
        {
            availableFrontBackSurfaces = null;

            oppositeSurfaces = getOppositeSurfaces(solid);

            if (oppositeSurfaces.Count != 3)
            {
                CcMessageLog.AddError($"Solid id={solid.Id} doesn't contain three pairs of opposite surfaces");
                return false;
            }

            if (getExtrudableSurfaces(oppositeSurfaces, solid).Count == 0)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id} doesn't have any pair of opposite surfaces " +
                    $"which are connected by line segments.");
                return false;
            }

            availableFrontBackSurfaces = getExtrudableSurfaces(oppositeSurfaces, solid);

            return true;
        }

        /// <summary>
        /// Skips front's pair. The first remaining pair hit by a ray along v3 sets bottom to the
        /// face the ray starts on and top to the face it hits.
        /// </summary>
        private static bool findTopAndBottomSurfacesOfBeam3d(CcSolid solid, CcVector3d v3, 
            Dictionary<CcSurface, CcSurface> oppositeSurfaces, CcSurface frontSurface,
            out CcSurface topSurface, out CcSurface bottomSurface)
        {
            topSurface = null;
            bottomSurface = null;

            foreach (KeyValuePair<CcSurface, CcSurface> pair in oppositeSurfaces)
            {
                if (pair.Key == frontSurface || pair.Value == frontSurface) continue;

                if (findIntersection(v3, pair.Key, pair.Value,
                    out bottomSurface, out topSurface) == RayIntersectionRelation.Inside) break;
            }

            if (bottomSurface == null || topSurface == null)
            {
                CcMessageLog.AddError(
                    $"Solid id={solid.Id}: Vector v3 ({v3.X}, {v3.Y}, {v3.Z}) is wrong, " +
                    "because it doesn't determine top and bottom surfaces of beam 3d.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes the same checks as the shell validation. The differences are that the six-face
        /// count is taken over all outer-boundary faces rather than those not connected to holes,
        /// and the log context names ExploreBeam3d.
        /// </summary>
        private static bool initBeam3dValidation(CcSolid solid)
        {
            CcMessageLog.StartTool("CcHexaTopologyExplorer");
            CcMessageLog.InitMethod(nameof(ExploreBeam3d));

            //---------------------------------------------------------------------------------

            if (solid.SolidBrep.OuterBoundary.Faces.Count != 6)
            {
                CcMessageLog.AddError($"Solid id={solid.Id} doesn't contain exactly 6 faces.");
                return false;
            }

            if (solid.SolidBrep.OuterBoundary.Faces.Any(f => CcMath.IsZero(f.Area)))
            {
                CcMessageLog.AddError($"Solid id={solid.Id} doesn't contain all faces with area larger than zero.");
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Maps faces to faces they share no edge with, storing each pair once. A face already
        /// recorded as a value is skipped as a key, and if a face has several non-adjacent faces
        /// the last one wins. Example for a box whose faces come in the order T, B, F, K, L, R: T
        /// maps to B, B is skipped, F maps to K, K is skipped, L maps to R, R is skipped. That
        /// gives three entries, the only count callers accept.
        /// </summary>
        private static Dictionary<CcSurface, CcSurface> getOppositeSurfaces(CcSolid solid)
        {
            Dictionary<CcSurface, CcSurface> oppositeSurfaces = new Dictionary<CcSurface, CcSurface>();

            foreach (CcSurface s1 in solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles())
            {
                foreach (CcSurface s2 in solid.SolidBrep.GetAllSurfacesExceptConnectedToHoles())
                {
                    if (s1 == s2) continue;

                    if (HasCommonEdge(s1, s2, out CcSimpleCurve _)) continue;

                    if (oppositeSurfaces.ContainsValue(s1)) continue;

                    oppositeSurfaces[s1] = s2;
                }
            }

            return oppositeSurfaces;
        }

        /// <summary>
        /// Keeps a pair only if exactly four line curves lie between the two faces, as with the
        /// four edges joining opposite faces of a box. Curved joining edges or extra straight ones
        /// change the count and drop the pair.
        /// </summary>
        private static Dictionary<CcSurface, CcSurface> getExtrudableSurfaces(Dictionary<CcSurface, CcSurface> oppositeSurfaces, CcSolid solid)
        {
            Dictionary<CcSurface, CcSurface> extrudableSurfaces = new Dictionary<CcSurface, CcSurface>();

            foreach (KeyValuePair<CcSurface, CcSurface> pair in oppositeSurfaces)
            {
                if (getCurvesBetweenSurfaces(solid, pair.Key, pair.Value).OfType<CcLineCurve>().Count() == 4)
                {
                    extrudableSurfaces[pair.Key] = pair.Value;
                }
            }

            return extrudableSurfaces;
        }

        /// <summary>
        /// Returns only Inside or Outside. For a surface with a set plane and a mesh, it intersects
        /// the ray's line with the plane and rejects a negative parameter t. It then counts the hit
        /// if the mesh reports the point inside, on a vertex or on an edge within
        /// CcSettings.ZeroTolerance. Otherwise it falls back to a mesh ray test in which any Inside
        /// or Boundary hit counts. Touching the boundary is a hit on both paths.
        /// </summary>
        private static RayIntersectionRelation intersectsSurfaceWithMesh(CcPoint3d origin, CcVector3d direction, CcSurface surface)
        {
            CcRay r = new CcRay(origin, direction);

            if (surface.Plane != CcPlane.Unset && surface.SurfaceMesh != null)
            {
                CcLineSegment ls = (CcLineSegment)r;

                if (!CcIntersection.LinePlane(ls, surface.Plane, false, out double t) || t < 0) return RayIntersectionRelation.Outside;

                CcPoint3d point = ls.PointAt(t);

                PointRelation pr = surface.SurfaceMesh.GetPointRelation(ref point, CcSettings.ZeroTolerance);

                if (pr == PointRelation.Inside || pr == PointRelation.OnVertex || pr == PointRelation.OnEdge)
                {
                    return RayIntersectionRelation.Inside;
                }

                return RayIntersectionRelation.Outside;
            }

            surface.SurfaceMesh.IntersectsRay(r, CcSettings.ZeroTolerance, false, out List<RayIntersectionRelation> intersectionRelation,
                                            out List<double> rayParameters, out List<double> triangleParameterAs, out List<double> triangleParameterBs, null);

            if (intersectionRelation.Any(relation => relation == RayIntersectionRelation.Inside || relation == RayIntersectionRelation.Boundary))
            {
                return RayIntersectionRelation.Inside;
            }

            return RayIntersectionRelation.Outside;
        }

        /// <summary>
        /// Tries both directions of a pair: first a ray along v from s2's centroid to s1, then from
        /// s1's centroid to s2. Example: if v points from s1 toward s2, the first ray leaves s1
        /// behind and misses. The second hits, giving s1 as originSurface and s2 as
        /// intersectedSurface. Both outputs stay null unless the result is Inside.
        /// </summary>
        private static RayIntersectionRelation findIntersection(CcVector3d v, CcSurface s1, CcSurface s2, 
            out CcSurface originSurface, out CcSurface intersectedSurface)
        {
            originSurface = null;
            intersectedSurface = null;

            RayIntersectionRelation rayIntersectionRelation = intersectsSurfaceWithMesh(s2.Centroid, v, s1);

            if (rayIntersectionRelation == RayIntersectionRelation.Unknown) return rayIntersectionRelation;
            
            if (rayIntersectionRelation == RayIntersectionRelation.Inside)
            {
                intersectedSurface = s1;
                originSurface = s2;

                return rayIntersectionRelation;
            }

            rayIntersectionRelation = intersectsSurfaceWithMesh(s1.Centroid, v, s2);

            if (rayIntersectionRelation == RayIntersectionRelation.Unknown) return rayIntersectionRelation;

            if (rayIntersectionRelation == RayIntersectionRelation.Inside)
            {
                intersectedSurface = s2;
                originSurface = s1;

                return rayIntersectionRelation;
            }

            return RayIntersectionRelation.Outside;
        }

        /// <summary>
        /// Returns the first edge of surface1's outer loop that also appears, compared with ==, in
        /// surface2's outer loop. Inner loops are not searched.
        /// </summary>
        public static bool HasCommonEdge(CcSurface surface1, CcSurface surface2, out CcSimpleCurve commonEdge)
        {
            commonEdge = null;

            foreach (CcSimpleCurve curve1 in surface1.SurfaceBrep.OuterBoundary.Edges)
            {
                foreach (CcSimpleCurve curve2 in surface2.SurfaceBrep.OuterBoundary.Edges)
                {
                    if (curve1 == curve2)
                    {
                        commonEdge = curve1;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the same search as HasCommonEdge, but returns the edge itself or null instead of a
        /// flag.
        /// </summary>
        public static CcSimpleCurve GetCommonEdge(CcSurface surface1, CcSurface surface2)
        {
            foreach (CcSimpleCurve curve1 in surface1.SurfaceBrep.OuterBoundary.Edges)
            {
                foreach (CcSimpleCurve curve2 in surface2.SurfaceBrep.OuterBoundary.Edges)
                {
                    if (curve1 == curve2) return curve1;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the edges that lie on the solid's other faces but on neither s1 nor s2. Hole
        /// faces, and faces having any edge with a hole surface among its parents, are left out.
        /// For a box with s1 and s2 opposite, the four side faces contribute only the four edges
        /// joining s1 to s2.
        /// </summary>
        private static List<CcCurve> getCurvesBetweenSurfaces(CcSolid solid, CcSurface s1, CcSurface s2)
        {
            List<CcCurve> sharedCurves = new List<CcCurve>();

            foreach (CcSimpleCurve curve1 in s1.SurfaceBrep.OuterBoundary.Edges)
            {
                sharedCurves.Add(curve1);
            }

            foreach (CcSimpleCurve curve2 in s2.SurfaceBrep.OuterBoundary.Edges)
            {
                sharedCurves.Add(curve2);
            }

            List<CcCurve> result = new List<CcCurve>();

            foreach (CcSurface s in solid.SolidBrep.OuterBoundary.Faces)
            {
                if (s == s1 || s == s2 || s.IsHoleSurface) continue;

                if (s.SurfaceBrep.OuterBoundary.Edges.Any(e => 
                e.Parents.FirstOrDefault(p => (p as CcSurface).IsHoleSurface) != null)) continue; //< If surface has edges seating on holes

                foreach (CcSimpleCurve curve in s.SurfaceBrep.OuterBoundary.Edges)
                {
                    // Each joining edge is shared by two side faces. The check on result adds it
                    // only once, which keeps the count at four as getExtrudableSurfaces requires.
                    if (!sharedCurves.Contains(curve) && !result.Contains(curve)) result.Add(curve);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks c1's start before its end, so when the curves share both ends c1's start is
        /// returned. Returns null if they share no vertex.
        /// </summary>
        public static CcPoint GetCommonVertex(CcSimpleCurve c1, CcSimpleCurve c2)
        {
            if (c1.VertexAtStart == c2.VertexAtStart || c1.VertexAtStart == c2.VertexAtEnd)
            {
                return c1.VertexAtStart;
            }

            if (c1.VertexAtEnd == c2.VertexAtStart || c1.VertexAtEnd == c2.VertexAtEnd)
            {
                return c1.VertexAtEnd;
            }

            return null;
        }

        #endregion
    }
}
