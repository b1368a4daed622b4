using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
   #region class CcRuledSolid

   /// <summary>Represents the ruled solid.</summary>
   [DebuggerDisplay("Ruled solid Id = {Id}, Surfaces = {SolidBrep.OuterBoundary.Faces.Count}")]
   public sealed class CcRuledSolid : CcSolid
   {
      #region Private static methods

      /// <summary>Remove parents from the new surfaces and line segments.</summary> <param name="newSurfaces">New surfaces.</param>
      /// <param name="newLineSegments">New line segments.</param>
      private static void unlinkNewSurfacesAndLineSegments(List<CcSurface> newSurfaces, List<CcLineCurve> newLineSegments)
      {
         foreach (var newSurface in newSurfaces)
            foreach (var edgeCurve in newSurface.SurfaceBrep.OuterBoundary.Edges)
               edgeCurve.RemoveParent(newSurface);

         foreach (var newLineSegment in newLineSegments)
            foreach (var newLineSegmentPoint in newLineSegment.CurveBrep.GetAllPoints())
               newLineSegmentPoint.RemoveParent(newLineSegment);
      }
      /// <summary>Creates a boundary between first and second surfaces.</summary> <param name="firstSurface">First surface.</param>
      /// <param name="secondSurface">Second surface.</param>
      /// <param name="holes">[out] Hole solids.</param>
      /// <returns>CcSolidBoundary.</returns>
      internal static CcSolidBoundary CreateBoundariesBetweenTwoFaces(CcSurface firstSurface, CcSurface secondSurface, out List<CcSolid> holes)
      {
         // The holes out value is always null here, so CreateBrep stores null in _holeSolids. Hole
         // surfaces are bridged below as extra faces of the same boundary, not as separate hole
         // solids.
         holes = null; // for first version we skip holes

         // Hole counts are compared only when both surfaces have holes. If only one side has
         // holes, the hole block below is skipped and that side's holes get no bridging faces.
         if (firstSurface.HasHoleSurfaces && secondSurface.HasHoleSurfaces &&
             firstSurface.HoleSurfaces.Count != secondSurface.HoleSurfaces.Count)
         {
            if (CcMessageLog.Active)
               CcMessageLog.AddError("Opposite surfaces have a different number of hole surfaces.");

            return null;
         }

         var newSurfaces = new List<CcSurface>();
         var newLineSegments = new List<CcLineCurve>();
         // newSurfaces and newLineSegments collect every piece created for this solid, so a
         // failure at any stage can detach all of them.
         var boundary = createBoundary(firstSurface.SurfaceBrep.OuterBoundary, secondSurface.SurfaceBrep.OuterBoundary, ref newSurfaces, ref newLineSegments);
         if (boundary == null)
         {
            if (CcMessageLog.Active)
               CcMessageLog.AddError("Unable to create an outer boundary of a ruled solid");

            // Detaches the partly built pieces so the shared edges and vertices do not keep them
            // as parents.
            unlinkNewSurfacesAndLineSegments(newSurfaces, newLineSegments);

            return null;
         }

         // The two capping surfaces must stay at face indices 0 and 1. Create(CcSolidBrep) reads
         // BaseSurface and SecondSurface from exactly these slots.
         boundary.Faces.Insert(0, firstSurface);
         boundary.Faces.Insert(1, secondSurface);

         if (firstSurface.HasHoleSurfaces && secondSurface.HasHoleSurfaces)
         {
            var surfacesPairs = new Dictionary<CcSurface, CcSurface>();
            var firstHoleSurfaces = firstSurface.HoleSurfaces.ToList();
            var secondHoleSurfaces = secondSurface.HoleSurfaces.ToList();

            // Greedy pairing by nearest centroid in the order of the first surface's holes.
            // Removing each match keeps the pairing one-to-one, but a hole handled early can take
            // a partner that a later hole was closer to.
            foreach (var firstHoleSurface in firstHoleSurfaces)
            {
               var minDistance = double.MaxValue;
               CcSurface minDistanceSurface = null;

               foreach (var secondHoleSurface in secondHoleSurfaces)
               {
                  // Squared distance keeps the same ordering as true distance without a square
                  // root.
                  var distance = CcPoint3d.DistanceSquared(firstHoleSurface.Centroid, secondHoleSurface.Centroid);

                  if (distance < minDistance)
                  {
                     minDistance = distance;
                     minDistanceSurface = secondHoleSurface;
                  }
               }

               // The equal-count check above means a partner is always left, so minDistanceSurface
               // is not null here.
               secondHoleSurfaces.Remove(minDistanceSurface);

               surfacesPairs[firstHoleSurface] = minDistanceSurface;
            }

            foreach (var pairSurfaces in surfacesPairs)
            {
               var testBoundary = createBoundary(pairSurfaces.Key.SurfaceBrep.OuterBoundary, pairSurfaces.Value.SurfaceBrep.OuterBoundary, ref newSurfaces, ref newLineSegments);
               if (testBoundary == null)
               {
                  if (CcMessageLog.Active)
                     CcMessageLog.AddError("Unable to create a hole boundary of a ruled solid");

                  unlinkNewSurfacesAndLineSegments(newSurfaces, newLineSegments);

                  return null;
               }
               else
               {
                  // Hole side faces are appended after the outer side faces, keeping indices 0 and
                  // 1 for the caps.
                  boundary.Faces.AddRange(testBoundary.Faces);
               }
            }
         }

         // Orientations are recomputed for the whole face list, replacing the placeholder true
         // values that createBoundary added.
         boundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(boundary.Faces);

         return boundary;
      }
      /// <summary>
      /// Scores one way of pairing vertices. Vertex 0 of the first boundary is tied to vertex j of
      /// the second, then j steps by jIncrement with wrap-around while i steps by iIncrement. It
      /// returns true only when the total is strictly below minSum, so on a tie the earlier
      /// candidate wins.
      /// </summary>
      private static bool findMinimalSumInCreateBoundary(double minSum, int i, int j, double squareLength, int edgesCount, CcSurfaceBoundary firstBoundary, CcSurfaceBoundary secondBoundary, int iIncrement, int jIncrement, Predicate<int> iPredicate, out double sum, out int[] vertexIndices_FirstSurface, out int[] vertexIndices_SecondSurface)
      {
         // uzivatel nemusi zacinat v prvnim vrcholu, proto se do totalDistance pricte
         // vzdalenost prvniho vrcholu od prveho vrcholu druhe plochy
         sum = squareLength;
         // Both index arrays are indexed by first-boundary vertex. Entry i holds the pair (i, j)
         // joined by one straight edge.
         vertexIndices_FirstSurface = new int[edgesCount];
         vertexIndices_SecondSurface = new int[edgesCount];

         vertexIndices_FirstSurface[0] = 0;
         vertexIndices_SecondSurface[0] = j;

         // Example with edgesCount 4, start j = 2 and jIncrement -1: i = 1, 2, 3 get j = 1, 0, 3.
         // Each squared gap is added to the running sum.
         while (iPredicate(i))
         {
            j += jIncrement;

            // Wraps j around the closed loop, so index 4 becomes 0 and index -1 becomes 3 when
            // edgesCount is 4.
            if (j == edgesCount)
               j = 0;
            else if (j == -1)
               j = edgesCount - 1;

            var firstVertexSecondSurface = firstBoundary.Vertices[i];
            var secondVertexSecondSurface = secondBoundary.Vertices[j];

            // When i counts down (iIncrement -1), the loop also reaches i = 0 and overwrites the
            // starting pair with the last stepped j.
            vertexIndices_FirstSurface[i] = i;
            vertexIndices_SecondSurface[i] = j;

            // Squared lengths are summed, so one long edge costs more than several short ones of
            // the same total length.
            sum += (firstVertexSecondSurface.Location - secondVertexSecondSurface.Location).SquareLength;

            i += iIncrement;
         }

         return sum < minSum; // if true => other indices form better boundary
      }
      /// <summary>Creates a boundary between two boundary.</summary>
      /// <param name="firstBoundary">First boundary.</param>
      /// <param name="secondBoundary">Second boundary.</param>
      /// <param name="newSurfaces">[ref] New surfaces.</param>
      /// <param name="newLineSegments">[ref] New line segments.</param>
      /// <returns>CcSolidBoundary.</returns>
      private static CcSolidBoundary createBoundary(CcSurfaceBoundary firstBoundary, CcSurfaceBoundary secondBoundary, ref List<CcSurface> newSurfaces, ref List<CcLineCurve> newLineSegments)
      {
         var boundary = new CcSolidBoundary();

         // A one-edge boundary (a closed curve) gets a single ruled face between the two lone
         // edges, with no vertex matching.
         if (firstBoundary.Edges.Count == 1) // circle or quad
         {
            var ruledSurface = CcRuledSurface.Create(firstBoundary.Edges[0], secondBoundary.Edges[0]);
            if (ruledSurface == null || !ruledSurface.IsValid)
               return null;

            boundary.Faces.Add(ruledSurface);
            boundary.FacesOrientations.Add(true);
         }
         else
         {
            // The vertex count stands for the edge count of a closed polygon. The second boundary
            // must have at least this many vertices, because it is indexed by the same range.
            var edgesCount = firstBoundary.Vertices.Count;
            // Through ref this replaces the caller's list, so afterwards it holds only the
            // straight edges made by this call.
            newLineSegments = new List<CcLineCurve>(edgesCount);
            //	Pro kazdy vrchol prvni oblasti spocitam najblizsi vrchol druhe oblasti beze zmeny pootoceni,
            //	tedy prvni vrchol prvni oblasti je spojen s tim vrcholem druhe oblasti, ktery je od nej nejbliz,
            //	vzdalenosti se scitaji do totalDistance, predave se v ref a nejnizsi se oznaci
            //	totalDistance1-4 jsou vzdalenosti v ruznem smeru pootoceni
            // 
            //	Z techto mozeznych pripadu se vybere ten nejoptimalnejsi
            //	- rozdil je pouze v promenne vrcholu druhe oblasti v normalni velikosti a az je na konci presahnuta, tak o velikost celeho objemu dat zpet 

            // NejPrve jsou inkrementy v cyklu kladne pokud j je 0 a i je 1 
            //	i se iteruje od 1 do edgesCount (2) ve smeru hodin a j se iteruje taky o jednu

            // Pote jsou inkrementy v aktualnim cyklu záporné pokud j je 0 a i je 1
            // i se iteruje od 1 do edgesCount (2) ve smeru hodinových rucicek a j se iteruje o jednu ale proti smeru hodinovych rucicek
            //            pokud j bude nabývat hodnoty -1, tak se j = edgesCount - 1

            // Pote jsou inkrementy opet kladné pokud j je 1 a i je 0
            //	i se iteruje od edgesCount - 1 (1) k nule a j se iteruje taky o jednu

            // Pote jsou inkrementy záporné pokud j je 1 a i je 0
            //	i se iteruje od edgesCount - 1 (1) k nule a j se iteruje o jednu ale proti smeru hodinovych rucicek
            //            pokud j bude nabývat hodnoty -1, tak se j = edgesCount - 1

            var verticesCountSquareLength = new (CcPoint Vertex, double SquareLength)[edgesCount];

            // Squared distance from vertex 0 of the first boundary to every vertex of the second.
            // Each of these vertices is tried as the starting partner.
            for (var i = 0; i < edgesCount; i++)
            {
               var vertexSecondSurface = secondBoundary.Vertices[i];
               var squareLength = (firstBoundary.Vertices[0].Location - vertexSecondSurface.Location).SquareLength;
               verticesCountSquareLength[i] = (vertexSecondSurface, squareLength);
            }

            var minimumVertexIndex_FirstSurface = new int[edgesCount];
            var minimumVertexIndex_SecondSurface = new int[edgesCount];
            var minSum = double.MaxValue;
            foreach (var vertexSquareLength in verticesCountSquareLength)
            {
               // Recovers the start index j. Because the array was filled in vertex order, this
               // equals the position in the array.
               var j = secondBoundary.Vertices.IndexOf(vertexSquareLength.Vertex);
               var squareLength = vertexSquareLength.SquareLength;

               // Four pairings per start vertex: two walk directions of i times two directions of
               // j. That is 4·n candidates of n steps each, so n² work overall.
               if (findMinimalSumInCreateBoundary(minSum, 1, j, squareLength, edgesCount, firstBoundary, secondBoundary, 1, 1, i => i < edgesCount, out var sum_Option1, out var vertexIndices_FirstSurface_Option1, out var vertexIndices_SecondSurface_Option1))
               {
                  minimumVertexIndex_FirstSurface = vertexIndices_FirstSurface_Option1;
                  minimumVertexIndex_SecondSurface = vertexIndices_SecondSurface_Option1;
                  minSum = sum_Option1;
               }

               if (findMinimalSumInCreateBoundary(minSum, 1, j, squareLength, edgesCount, firstBoundary, secondBoundary, 1, -1, i => i < edgesCount, out var sum_Option2, out var vertexIndices_FirstSurface_Option2, out var vertexIndices_SecondSurface_Option2))
               {
                  minimumVertexIndex_FirstSurface = vertexIndices_FirstSurface_Option2;
                  minimumVertexIndex_SecondSurface = vertexIndices_SecondSurface_Option2;
                  minSum = sum_Option2;
               }

               if (findMinimalSumInCreateBoundary(minSum, edgesCount - 1, j, squareLength, edgesCount, firstBoundary, secondBoundary, -1, 1, i => i > -1, out var sum_Option3, out var vertexIndices_FirstSurface_Option3, out var vertexIndices_SecondSurface_Option3))
               {
                  minimumVertexIndex_FirstSurface = vertexIndices_FirstSurface_Option3;
                  minimumVertexIndex_SecondSurface = vertexIndices_SecondSurface_Option3;
                  minSum = sum_Option3;
               }

               if (findMinimalSumInCreateBoundary(minSum, edgesCount - 1, j, squareLength, edgesCount, firstBoundary, secondBoundary, -1, -1, i => i > -1, out var sum_Option4, out var vertexIndices_FirstSurface_Option4, out var vertexIndices_SecondSurface_Option4))
               {
                  minimumVertexIndex_FirstSurface = vertexIndices_FirstSurface_Option4;
                  minimumVertexIndex_SecondSurface = vertexIndices_SecondSurface_Option4;
                  minSum = sum_Option4;
               }
            }

            // UnsortedLineSegments predstavuji cesty od i bodu prvni plochy k i bodu druhe plochy.

            //kazdy bod bazove plochy je spojen s pruhlednym bodem horni plochy
            for (var i = 0; i < edgesCount; i++)
               newLineSegments.Add(new CcLineCurve(firstBoundary.Vertices[minimumVertexIndex_FirstSurface[i]], secondBoundary.Vertices[minimumVertexIndex_SecondSurface[i]]));

            // Joins each straight edge to the next one, wrapping the last edge to the first, so
            // the side faces close the loop.
            for (var i = 0; i < edgesCount; i++)
            {
               var j = i < edgesCount - 1 ? i + 1 : 0;

               var firstInterveningLS = newLineSegments[i];
               var secondInterveningLS = newLineSegments[j];

               // Finds the first boundary's edges whose two end vertices are the start points of
               // both neighbouring straight edges. Where is lazy, so Count and ElementAt below
               // re-run this filter.
               var firstBoundaryCurves = firstBoundary.Edges.Where(firstCurve =>
               {
                  var points = new[]{firstCurve.VertexAtStart, firstCurve.VertexAtEnd};
                  if (points.Contains(firstInterveningLS.VertexAtStart) && points.Contains(secondInterveningLS.VertexAtStart))
                     return true;
                  else
                     return false;
               });

               var secondBoundaryCurves = secondBoundary.Edges.Where(secondCurve =>
               {
                  var points = new[]{secondCurve.VertexAtStart, secondCurve.VertexAtEnd};
                  if (points.Contains(firstInterveningLS.VertexAtEnd) && points.Contains(secondInterveningLS.VertexAtEnd))
                     return true;
                  else
                     return false;
               });

               // Each side face needs matching edges on both boundaries. Zero edges, or unequal
               // counts, mean the chosen vertex pairing does not follow the boundary edges, so no
               // solid is built.
               if (firstBoundaryCurves.Count() == 0 || secondBoundaryCurves.Count() == 0 ||
                   firstBoundaryCurves.Count() != secondBoundaryCurves.Count())
               {
                  if (CcMessageLog.Active)
                  {
                     CcMessageLog.Init(nameof(createBoundary), null);
                     CcMessageLog.AddError("Problem with connecting intervening line segments with boundary curves. " +
                                           "Zero or different count of curves on opposite boundaries.");
                  }

                  if (Debugger.IsAttached)
                     Debugger.Break();

                  return null;
               }

               for (var k = 0; k < firstBoundaryCurves.Count(); k++)
               {
                  // Edge order forms a closed loop: first-boundary edge, straight edge,
                  // second-boundary edge, next straight edge.
                  var createdFace = CcSurfaceCreator.Create(new CcSimpleCurve[] {firstBoundaryCurves.ElementAt(k), firstInterveningLS, secondBoundaryCurves.ElementAt(k), secondInterveningLS}); // first - second - third - fourth
                  if (createdFace == null || !createdFace.IsValid)
                     return null;

                  boundary.Faces.Add(createdFace);
                  boundary.FacesOrientations.Add(true);

                  newSurfaces.Add(createdFace);

                  if (k > 0)
                     i++;
               }
            }
         }

         return boundary;
      }

      #endregion

      #region Constructors

      /// <summary>Initializes a new instance of the <see cref="CcRuledSolid" /> class. Prevents a default instance of this class from being created.</summary>
      // ReSharper disable once NotNullMemberIsNotInitialized
      private CcRuledSolid() : base(CcGlobals.NewVolumeId()) { }
      /// <summary>Initializes a new instance of the <see cref="CcRuledSolid" /> class. Prevents a default instance of this class from being created.</summary>
      /// <param name="other">The other.</param>
      /// <param name="copyHoles">true if hole solids are duplicated too; otherwise, solids that have holes will have no holes in copy.</param>
      private CcRuledSolid(CcRuledSolid other, bool copyHoles) : base(other, copyHoles)
      {
         // The copy's faces are matched to the original's faces by index, so the copy must keep
         // the same face order as the source.
         BaseSurface = SolidBrep.OuterBoundary.Faces[other.SolidBrep.OuterBoundary.Faces.IndexOf(other.BaseSurface)];
         SecondSurface = SolidBrep.OuterBoundary.Faces[other.SolidBrep.OuterBoundary.Faces.IndexOf(other.SecondSurface)];
      }

      #endregion

      #region Public and internal static methods

      /// <summary>Creates a new instance of the <see cref="CcRuledSolid" /> class.</summary>
      /// <param name="baseSurface">First surface.</param>
      /// <param name="secondSurface">Second surface.</param>
      /// <returns>New instance or null if some problem occurs.</returns>
      private static CcRuledSolid CreateSolid(CcSurface baseSurface, CcSurface secondSurface)
      {
         var ruledSolid = new CcRuledSolid
               {BaseSurface = baseSurface, SecondSurface = secondSurface};

         // CreateGeometry builds the brep through CreateBrep, which bridges the two surfaces.
         ruledSolid.CreateGeometry();
         if (ruledSolid.Brep == null || !ruledSolid.IsValid)
            return null;

         return ruledSolid;
      }
      /// <summary>Creates a new instance of the <see cref="CcRuledSolid" /> class.</summary>
      /// <param name="baseSurface">First surface.</param>
      /// <param name="secondSurface">Second surface.</param>
      /// <returns>New instance or null if some problem occurs.</returns>
      public static CcRuledSolid Create(CcSurface baseSurface, CcSurface secondSurface)
      {
         if (CcMessageLog.Active)
         {
            CcMessageLog.Init(0, CcSurfaceType.Ruled, "Create");
            CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
            CcMessageLog.ValidateOtherObject("secondSurface", secondSurface);
            CcMessageLog.ValidateEqualityOfSurfacesEdgesCount(baseSurface, secondSurface);
            if (CcMessageLog.HasErrors)
               return null;
         }
         else
         {
            if (baseSurface == null || !baseSurface.IsValid ||
                secondSurface == null || !secondSurface.IsValid ||
                baseSurface.SurfaceBrep.OuterBoundary.Edges.Count != secondSurface.SurfaceBrep.OuterBoundary.Edges.Count)
               return null;
         }

         // Edge counts were checked equal above. CreateBrep repeats this check in case the
         // surfaces are later replaced.
         return CreateSolid(baseSurface, secondSurface);
      }
      /// <summary>Creates a new instance of the <see cref="CcRuledSolid" /> class.</summary>
      /// <param name="baseSurface">First surface.</param>
      /// <param name="secondSurface">Second surface.</param>
      /// <param name="outerSurfaces">Surfaces that define outer boundary.</param>
      /// <returns>New instance or null if some problem occurs.</returns>
      public static CcRuledSolid Create(CcSurface baseSurface, CcSurface secondSurface, IEnumerable<CcSurface> outerSurfaces)
      {
         if (CcMessageLog.Active)
         {
            CcMessageLog.Init(0, CcSurfaceType.Ruled, "Create");
            CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
            CcMessageLog.ValidateOtherObject("secondSurface", secondSurface);
            CcMessageLog.ValidateEqualityOfSurfacesEdgesCount(baseSurface, secondSurface);
            if (CcMessageLog.HasErrors)
               return null;
         }
         else
         {
            if (baseSurface == null || !baseSurface.IsValid ||
                secondSurface == null || !secondSurface.IsValid ||
                baseSurface.SurfaceBrep.OuterBoundary.Edges.Count != secondSurface.SurfaceBrep.OuterBoundary.Edges.Count)
               return null;
         }

         // This overload does not bridge the surfaces. The supplied outerSurfaces become the
         // boundary as given, and base and second surfaces only set the box and centroid.
         var ruledSolid = new CcRuledSolid();
         ruledSolid.BaseSurface = baseSurface;
         ruledSolid.SecondSurface = secondSurface;

         #region Create brep

         var solidBrep = new CcSolidBrep(ruledSolid);
         solidBrep.BoundingBox = CcBoundingBox.Union(baseSurface.BoundingBox, secondSurface.BoundingBox);
         solidBrep.OuterBoundary = new CcSolidBoundary();
         // Face order comes from outerSurfaces, so indices 0 and 1 are the caps only if the caller
         // put them there.
         solidBrep.OuterBoundary.Faces = outerSurfaces.ToList();
         solidBrep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(outerSurfaces);
         ruledSolid.Brep = solidBrep;

         // Rejects a set of faces that intersect one another before any mesh is made.
         if (!CcSolidAnalyzer.ValidateIntersections(solidBrep.GetAllSurfaces(CcBoundaryType.All).ToList()))
            return null;

         // The centroid is the midpoint of the two caps' centroids, not the centroid of the
         // volume.
         solidBrep.Centroid = CcPoint3d.GetMidPoint(baseSurface.Centroid, secondSurface.Centroid);
         solidBrep.SolidBrepType = CcSolidBrepType.Ruled;
         solidBrep.AddParent(ruledSolid);

         #endregion

         if (!CreateMeshAndBOData(ruledSolid, ruledSolid.SolidType, "Create"))
         {
            if (CcMessageLog.Active)
            {
               CcMessageLog.Init(0, CcSurfaceType.Ruled, "CreateBrep");
               CcMessageLog.AddError("Mesh of a ruled solid couldn't be created.");
            }
            return null;
         }

         return ruledSolid;
      }
      /// <summary>Creates a new instance of the <see cref="CcRuledSolid" /> class according to brep.</summary>
      /// <param name="brep">CcSolidBrep used to create ruled solid.</param>
      /// <returns>New instance or null if some problem occurs.</returns>
      internal static CcRuledSolid Create(CcSolidBrep brep)
      {
         if (CcMessageLog.Active)
         {
            CcMessageLog.Init(0, CcSurfaceType.Ruled, "Create");
            CcMessageLog.ValidateSolidBrep("brep", brep);
            if (CcMessageLog.HasErrors)
               return null;
         }
         else
         {
            if (brep == null || !brep.IsValid)
               return null;
         }

         var ruledSolid = new CcRuledSolid();
         // The owner is set before the brep is attached, so the brep refers to this solid from the
         // start.
         brep.Owner = ruledSolid;
         // Relies on the face order set by CreateBoundariesBetweenTwoFaces: base cap first, second
         // cap next.
         ruledSolid.BaseSurface = brep.OuterBoundary.Faces[0];
         ruledSolid.SecondSurface = brep.OuterBoundary.Faces[1];
         brep.AddParent(ruledSolid);
         ruledSolid.Brep = brep;

         ruledSolid.SolidMesh = ruledSolid.CreateSolidMesh(CcSolidMeshLevel.All);
         // A failed mesh leaves SolidBOData null, and that null is the single failure signal
         // checked below.
         ruledSolid.SolidBOData = ruledSolid.SolidMesh?.CreateBOData() as SolidBOData;
         if (ruledSolid.SolidBOData == null)
         {
            // An error already logged by the mesh step is not overwritten by this generic one.
            if (CcMessageLog.Active && !CcMessageLog.HasErrors)
            {
               CcMessageLog.Init(0, CcSurfaceType.Ruled, "Create");
               CcMessageLog.AddError("Graphic data (BOData) wasn't created.");
            }
            return null;
         }

         // Set directly because this path does not go through CreateGeometry.
         ruledSolid.IsValid = true;
         return ruledSolid;
      }

      #endregion

      #region Public instance methods

      #region ReplaceOuterBoundaryFace

      /// <summary>Replaces the Ith surface of outer boundary with a new one.</summary>
      /// <param name="newSurface">New surface.</param>
      /// <param name="index">Index of face of outer boundary.</param>
      /// <param name="newOrientation">New orientation</param>
      public override bool ReplaceOuterBoundaryFace(CcSurface newSurface, int index, bool newOrientation)
      {
         // Checked before the base call, because after it Faces[index] already holds the new
         // surface.
         var replacedFromBaseSurface = SolidBrep.OuterBoundary.Faces[index] == BaseSurface;
         var replacedFromSecondSurface = SolidBrep.OuterBoundary.Faces[index] == SecondSurface;

         var baseReplaceOuterBoundaryFace = base.ReplaceOuterBoundaryFace(newSurface, index, newOrientation);
         if (!baseReplaceOuterBoundaryFace)
            return false;

         // Without this step, BaseSurface and SecondSurface would keep pointing at a face that is
         // no longer in the brep.
         if (replacedFromBaseSurface)
            BaseSurface = newSurface;
         if (replacedFromSecondSurface)
            SecondSurface = newSurface;

         return true;
      }

      #endregion

      #region CreateBrep

      /// <summary>Creates a new instance of the <see cref="CcBrep" /> class.</summary>
      /// <returns>Solid brep.</returns>
      internal override CcBrep CreateBrep()
      {
         if (BaseSurface.SurfaceBrep.OuterBoundary.Edges.Count != SecondSurface.SurfaceBrep.OuterBoundary.Edges.Count)
         {
            if (CcMessageLog.Active)
            {
               CcMessageLog.Init(0, CcSurfaceType.Ruled, "CreateBrep");
               CcMessageLog.AddError("Bottom and top surfaces must have same count of edges.");
            }
            return null;
         }

         var solidBrep = new CcSolidBrep(this);
         solidBrep.BoundingBox = CcBoundingBox.Union(BaseSurface.BoundingBox, SecondSurface.BoundingBox);
         // The outer boundary is null when bridging fails. Messages are already logged by then.
         solidBrep.OuterBoundary = CreateBoundariesBetweenTwoFaces(BaseSurface, SecondSurface, out var holes);
         if (solidBrep.OuterBoundary == null)
            return null;

         if (!CcSolidAnalyzer.ValidateIntersections(solidBrep.GetAllSurfaces(CcBoundaryType.All).ToList()))
            return null;

         // Receives null, because hole faces live inside OuterBoundary.
         _holeSolids = holes;
         solidBrep.Centroid = CcPoint3d.GetMidPoint(BaseSurface.Centroid, SecondSurface.Centroid);
         solidBrep.SolidBrepType = CcSolidBrepType.Ruled;
         solidBrep.AddParent(this);

         return solidBrep;
      }
      /// <summary>Duplicates the solid.</summary>
      /// <param name="copyHoles">if set to <c>true</c> [copy holes].</param>
      /// <returns>CcSolid.</returns>
      public override CcSolid DuplicateSolid(bool copyHoles)
      {
         if (!IsValid)
            return null;

         return new CcRuledSolid(this, copyHoles);
      }

      #endregion

      #region Overrided methods

      /// <summary>Gets a value indicating whether this instance is valid.</summary>
      /// <returns>true if this instance is valid; otherwise, false.</returns>
      protected override bool GetIsValid()
      {
         return BaseSurface != null && BaseSurface.IsValid && SecondSurface.IsValid;
      }
      /// <summary>Ensures that all properties of this instance are valid.</summary>
      protected override void ValidateObject() { }
      /// <summary>Returns a <see cref="String" /> that represents this instance.</summary>
      /// <returns>A <see cref="String" /> that represents this instance.</returns>
      public override string ToString()
      {
         return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Ruled solid ID={0} (first surface={1}, second surface={2})", Id, BaseSurface?.Id, SecondSurface?.Id);
      }

      #endregion

      #endregion

      #region Public and internal properties

      /// <summary>Gets or sets the base surface.</summary>
      /// <value>Base surface.</value>
      public CcSurface BaseSurface { get; internal set; }
      /// <summary>Gets or sets the second surface.</summary>
      /// <value>Second surface.</value>
      public CcSurface SecondSurface { get; internal set; }
      /// <summary>Gets the type of the solid.</summary>
      /// <value>Type of the solid.</value>
      public override CcSolidType SolidType => CcSolidType.Ruled;

      #endregion
   }

   #endregion
}
