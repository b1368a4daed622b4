/*
 * Builds a three-box solid model as XML, loads it, and checks that point, curve and surface merges
 * produce shared topology. The model is written as XML with ids and parent links, then loaded
 * through the serialization helper into the shared DataCenter singleton, which every later
 * assertion reads. Three collapse commands are run as one script through ScriptExecuteCommand, in
 * the order points, then curves, then surfaces. The remaining counts and parent links show that
 * coincident entities were merged. Undo and redo follow, and each solid's stored face orientations
 * must match a fresh recomputation.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    public partial class ScriptingGeometry
    {
        /// <summary>
        /// Solid 1 spans z 0..1, solid 2 spans z 2..3, and solid 3 spans z 1..2 between them. Solid
        /// 3's bottom corners sit exactly on solid 1's top corners, and its top corners sit on
        /// solid 2's bottom corners. The collapse script removes those duplicates so that solid 3
        /// shares a face with each neighbour.
        /// </summary>
        [TestMethod]
        public void CollapseGeometry()
        {
            // Each element lists both its own data and its upward links (Curves on points,
            // Surfaces on curves, Solids on surfaces), so the loaded model carries full adjacency
            // from the start.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<Data>");
            sb.AppendLine(@"  <Geometry>");
            sb.AppendLine(@"    <Points>");
            // Points 1-4 form the z=0 base rectangle of solid 1 and points 5-8 its z=1 top. Each
            // point is the end of three edges: two rectangle sides and one vertical edge.
            sb.AppendLine(@"      <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 0"" Curves=""1, 4, 10"" />");
            sb.AppendLine(@"      <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 0"" Curves=""1, 2, 9"" />");
            sb.AppendLine(@"      <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 0"" Curves=""2, 3, 11"" />");
            sb.AppendLine(@"      <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0, 0.5, 0"" Curves=""3, 4, 12"" />");
            sb.AppendLine(@"      <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 1"" Curves=""8, 5, 10"" />");
            sb.AppendLine(@"      <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 1"" Curves=""6, 5, 9"" />");
            sb.AppendLine(@"      <Point Id=""7"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 1"" Curves=""7, 6, 11"" />");
            sb.AppendLine(@"      <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""0, 0.5, 1"" Curves=""8, 7, 12"" />");
            // Solid 2 lists its z=3 rectangle first (points 9-12) and its z=2 rectangle second
            // (points 13-16). That ordering is consistent with its extrusion vector pointing
            // toward negative z.
            sb.AppendLine(@"      <Point Id=""9"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 3"" Curves=""13, 16, 22"" />");
            sb.AppendLine(@"      <Point Id=""10"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 3"" Curves=""13, 14, 21"" />");
            sb.AppendLine(@"      <Point Id=""11"" Flag=""1"" Layer=""1"" XYZ=""0, 0.5, 3"" Curves=""14, 15, 23"" />");
            sb.AppendLine(@"      <Point Id=""12"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 3"" Curves=""15, 16, 24"" />");
            sb.AppendLine(@"      <Point Id=""13"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 2"" Curves=""17, 20, 22"" />");
            sb.AppendLine(@"      <Point Id=""14"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 2"" Curves=""17, 18, 21"" />");
            sb.AppendLine(@"      <Point Id=""15"" Flag=""1"" Layer=""1"" XYZ=""0, 0.5, 2"" Curves=""18, 19, 23"" />");
            sb.AppendLine(@"      <Point Id=""16"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 2"" Curves=""19, 20, 24"" />");
            // Points 17-24 belong to solid 3 and repeat coordinates already used. For example, 17
            // (0,0,1) equals point 5 and 21 (0,0,2) equals point 14; these are the duplicates the
            // collapse step removes.
            sb.AppendLine(@"      <Point Id=""17"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 1"" Curves=""25, 28, 34"" />");
            sb.AppendLine(@"      <Point Id=""18"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 1"" Curves=""25, 26, 33"" />");
            sb.AppendLine(@"      <Point Id=""19"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 1"" Curves=""26, 27, 35"" />");
            sb.AppendLine(@"      <Point Id=""20"" Flag=""1"" Layer=""1"" XYZ=""0, 0.5, 1"" Curves=""27, 28, 36"" />");
            sb.AppendLine(@"      <Point Id=""21"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 2"" Curves=""29, 32, 34"" />");
            sb.AppendLine(@"      <Point Id=""22"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 2"" Curves=""29, 30, 33"" />");
            sb.AppendLine(@"      <Point Id=""23"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 2"" Curves=""30, 31, 35"" />");
            sb.AppendLine(@"      <Point Id=""24"" Flag=""1"" Layer=""1"" XYZ=""0, 0.5, 2"" Curves=""31, 32, 36"" />");
            sb.AppendLine(@"    </Points>");
            sb.AppendLine(@"    <Curves>");
            // Curves come in groups of twelve per solid: four base edges, four top edges, then
            // four vertical edges. Each edge names the two faces that meet along it.
            sb.AppendLine(@"      <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" />");
            sb.AppendLine(@"      <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1, 4"" />");
            sb.AppendLine(@"      <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1, 5"" />");
            sb.AppendLine(@"      <LineSegment Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""1"" Surfaces=""1, 6"" />");
            sb.AppendLine(@"      <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""5"" E=""6"" Surfaces=""2, 3"" />");
            sb.AppendLine(@"      <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""6"" E=""7"" Surfaces=""2, 4"" />");
            sb.AppendLine(@"      <LineSegment Id=""7"" Flag=""1"" Layer=""1"" S=""7"" E=""8"" Surfaces=""2, 5"" />");
            sb.AppendLine(@"      <LineSegment Id=""8"" Flag=""1"" Layer=""1"" S=""8"" E=""5"" Surfaces=""2, 6"" />");
            sb.AppendLine(@"      <LineSegment Id=""9"" Flag=""1"" Layer=""1"" S=""2"" E=""6"" Surfaces=""3, 4"" />");
            sb.AppendLine(@"      <LineSegment Id=""10"" Flag=""1"" Layer=""1"" S=""1"" E=""5"" Surfaces=""3, 6"" />");
            sb.AppendLine(@"      <LineSegment Id=""11"" Flag=""1"" Layer=""1"" S=""3"" E=""7"" Surfaces=""4, 5"" />");
            sb.AppendLine(@"      <LineSegment Id=""12"" Flag=""1"" Layer=""1"" S=""4"" E=""8"" Surfaces=""5, 6"" />");
            // Curves 17-20 are solid 2's z=2 rectangle. Solid 3's top edges 29-32 run over the
            // same segments; for instance, 29 goes from point 21 to 22, which is 14 to 13, the
            // reverse of curve 17.
            sb.AppendLine(@"      <LineSegment Id=""13"" Flag=""1"" Layer=""1"" S=""9"" E=""10"" Surfaces=""7, 9"" />");
            sb.AppendLine(@"      <LineSegment Id=""14"" Flag=""1"" Layer=""1"" S=""10"" E=""11"" Surfaces=""7, 10"" />");
            sb.AppendLine(@"      <LineSegment Id=""15"" Flag=""1"" Layer=""1"" S=""11"" E=""12"" Surfaces=""7, 11"" />");
            sb.AppendLine(@"      <LineSegment Id=""16"" Flag=""1"" Layer=""1"" S=""12"" E=""9"" Surfaces=""7, 12"" />");
            sb.AppendLine(@"      <LineSegment Id=""17"" Flag=""1"" Layer=""1"" S=""13"" E=""14"" Surfaces=""8, 9"" />");
            sb.AppendLine(@"      <LineSegment Id=""18"" Flag=""1"" Layer=""1"" S=""14"" E=""15"" Surfaces=""8, 10"" />");
            sb.AppendLine(@"      <LineSegment Id=""19"" Flag=""1"" Layer=""1"" S=""15"" E=""16"" Surfaces=""8, 11"" />");
            sb.AppendLine(@"      <LineSegment Id=""20"" Flag=""1"" Layer=""1"" S=""16"" E=""13"" Surfaces=""8, 12"" />");
            sb.AppendLine(@"      <LineSegment Id=""21"" Flag=""1"" Layer=""1"" S=""10"" E=""14"" Surfaces=""9, 10"" />");
            sb.AppendLine(@"      <LineSegment Id=""22"" Flag=""1"" Layer=""1"" S=""9"" E=""13"" Surfaces=""9, 12"" />");
            sb.AppendLine(@"      <LineSegment Id=""23"" Flag=""1"" Layer=""1"" S=""11"" E=""15"" Surfaces=""10, 11"" />");
            sb.AppendLine(@"      <LineSegment Id=""24"" Flag=""1"" Layer=""1"" S=""12"" E=""16"" Surfaces=""11, 12"" />");
            // Curves 25-28 of solid 3 lie on the same segments as curves 5-8 of solid 1, once
            // their end points are merged.
            sb.AppendLine(@"      <LineSegment Id=""25"" Flag=""1"" Layer=""1"" S=""17"" E=""18"" Surfaces=""13, 15"" />");
            sb.AppendLine(@"      <LineSegment Id=""26"" Flag=""1"" Layer=""1"" S=""18"" E=""19"" Surfaces=""13, 16"" />");
            sb.AppendLine(@"      <LineSegment Id=""27"" Flag=""1"" Layer=""1"" S=""19"" E=""20"" Surfaces=""13, 17"" />");
            sb.AppendLine(@"      <LineSegment Id=""28"" Flag=""1"" Layer=""1"" S=""20"" E=""17"" Surfaces=""13, 18"" />");
            sb.AppendLine(@"      <LineSegment Id=""29"" Flag=""1"" Layer=""1"" S=""21"" E=""22"" Surfaces=""14, 15"" />");
            sb.AppendLine(@"      <LineSegment Id=""30"" Flag=""1"" Layer=""1"" S=""22"" E=""23"" Surfaces=""14, 16"" />");
            sb.AppendLine(@"      <LineSegment Id=""31"" Flag=""1"" Layer=""1"" S=""23"" E=""24"" Surfaces=""14, 17"" />");
            sb.AppendLine(@"      <LineSegment Id=""32"" Flag=""1"" Layer=""1"" S=""24"" E=""21"" Surfaces=""14, 18"" />");
            sb.AppendLine(@"      <LineSegment Id=""33"" Flag=""1"" Layer=""1"" S=""18"" E=""22"" Surfaces=""15, 16"" />");
            sb.AppendLine(@"      <LineSegment Id=""34"" Flag=""1"" Layer=""1"" S=""17"" E=""21"" Surfaces=""15, 18"" />");
            sb.AppendLine(@"      <LineSegment Id=""35"" Flag=""1"" Layer=""1"" S=""19"" E=""23"" Surfaces=""16, 17"" />");
            sb.AppendLine(@"      <LineSegment Id=""36"" Flag=""1"" Layer=""1"" S=""20"" E=""24"" Surfaces=""17, 18"" />");
            sb.AppendLine(@"    </Curves>");
            sb.AppendLine(@"    <Surfaces>");
            // Each box has a polygonal base face, a polygonal top face and four extruded side
            // faces. The four edges of a side face are its bottom, one vertical, its top and the
            // other vertical.
            sb.AppendLine(@"      <PolygonalSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2, 3, 4"" Solids=""1"" />");
            sb.AppendLine(@"      <PolygonalSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""5, 6, 7, 8"" Solids=""1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 9, 5, 10"" Solids=""1"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 11, 6, 9"" Solids=""1"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 12, 7, 11"" Solids=""1"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""4, 10, 8, 12"" Solids=""1"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <PolygonalSurface Id=""7"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 14, 15, 16"" Solids=""2"" />");
            sb.AppendLine(@"      <PolygonalSurface Id=""8"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""17, 18, 19, 20"" Solids=""2"" />");
            // The side faces of solid 2 carry the same extrusion vector as solid 2 itself,
            // pointing down from z=3 to z=2.
            sb.AppendLine(@"      <ExtrudedSurface Id=""9"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 21, 17, 22"" Solids=""2"" ExtrusionVector=""-1.22460635382238E-16, 0, -1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""10"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""14, 23, 18, 21"" Solids=""2"" ExtrusionVector=""-1.22460635382238E-16, 0, -1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""11"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""15, 24, 19, 23"" Solids=""2"" ExtrusionVector=""-1.22460635382238E-16, 0, -1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""12"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""16, 22, 20, 24"" Solids=""2"" ExtrusionVector=""-1.22460635382238E-16, 0, -1"" />");
            // Surfaces 13 and 14 are solid 3's bottom and top faces. They coincide with surface 2
            // (top of solid 1) and surface 8 (z=2 face of solid 2), and they are the two surfaces
            // collapsed later.
            sb.AppendLine(@"      <PolygonalSurface Id=""13"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""25, 26, 27, 28"" Solids=""3"" />");
            sb.AppendLine(@"      <PolygonalSurface Id=""14"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""29, 30, 31, 32"" Solids=""3"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""15"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""25, 33, 29, 34"" Solids=""3"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""16"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""26, 35, 30, 33"" Solids=""3"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""17"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""27, 36, 31, 35"" Solids=""3"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSurface Id=""18"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""28, 34, 32, 36"" Solids=""3"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"    </Surfaces>");
            sb.AppendLine(@"    <Solids>");
            // BaseSurface names the polygonal face that is swept along ExtrusionVector;
            // OuterSurfaces lists all six faces of the box.
            sb.AppendLine(@"      <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""1, 2, 3, 4, 5, 6"" BaseSurface=""1"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"      <ExtrudedSolid Id=""2"" Flag=""1"" Layer=""1"" OuterSurfaces=""7, 8, 9, 10, 11, 12"" BaseSurface=""7"" ExtrusionVector=""-1.22460635382238E-16, 0, -1"" />");
            sb.AppendLine(@"      <ExtrudedSolid Id=""3"" Flag=""1"" Layer=""1"" OuterSurfaces=""13, 14, 15, 16, 17, 18"" BaseSurface=""13"" ExtrusionVector=""0, 0, 1"" />");
            sb.AppendLine(@"    </Solids>");
            sb.AppendLine(@"  </Geometry>");
            sb.AppendLine(@"  <Layers>");
            // All entities reference this single layer through Layer="1".
            sb.AppendLine(@"     <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsExpanded=""True"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" />");
            sb.AppendLine(@"  </Layers>");
            sb.AppendLine(@"</Data>");

            // The loaded model is read back only through DataCenter.Instance, so all assertions
            // below depend on this call replacing the shared store's contents.
            Serialization.DeserializeHelper.DeserializeSerializeDeserialize(sb);
            Serialization.DeserializeHelper.CheckGeometryValidity();

            // Before any collapse, the counts equal the raw XML totals: 3 boxes × 8 points, 12
            // edges and 6 faces each.
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmPoints.Count, 24);
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmCurves.Count, 36);
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmSurfaces.Count, 18);
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmSolids.Count, 3);

            // The loops use i + 1 as the key because ids here run contiguously from 1 to Count.
            // After collapsing, the ids have gaps, which is why the later checks use explicit id
            // lists.
            for (int i = 0; i < Data.Storage.DataCenter.Instance.GmPoints.Count; i++)
            {
                // Every corner of a box touches three edges while the three solids are still
                // disjoint.
                Assert.AreEqual(Data.Storage.DataCenter.Instance.GmPoints[i + 1].ParentCurves.Count(), 3);
            }

            for (int i = 0; i < Data.Storage.DataCenter.Instance.GmCurves.Count; i++)
            {
                // The cast to GmSimpleCurve is required to reach ParentSurfaces. Every edge
                // borders exactly two faces of its own box.
                Assert.AreEqual((Data.Storage.DataCenter.Instance.GmCurves[i + 1] as Data.GeometricModel.GmSimpleCurve).ParentSurfaces.Count(), 2);
            }

            for (int i = 0; i < Data.Storage.DataCenter.Instance.GmSurfaces.Count; i++)
            {
                // Before merging, no face is shared, so each surface has exactly one parent solid.
                Assert.AreEqual(Data.Storage.DataCenter.Instance.GmSurfaces[i + 1].ParentSolids.Count(), 1);
            }

            for (int i = 0; i < Data.Storage.DataCenter.Instance.GmSolids.Count; i++)
            {
                // This checks each solid's boundary representation rather than its XML list,
                // confirming that all six faces were attached.
                Assert.AreEqual(Data.Storage.DataCenter.Instance.GmSolids[i + 1].OuterBoundary.CcSolidBoundary.Faces.Count(), 6);
            }

            // The script is built with the same StringBuilder pattern, and each line is one script
            // statement.
            sb = new StringBuilder();
            // Lists both sides of each coincident pair, 5-8 and 17-20 at z=1, and 13-16 and 21-24
            // at z=2. Each pair merges into one point, so 24 points become 16.
            sb.AppendLine(@"collapse(points = [5, 6, 7, 8, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24])");
            // After the point merge, each of curves 25-32 has the same end points as one of 5-8 or
            // 17-20. Collapsing these eight pairs leaves 28 of the 36 curves.
            sb.AppendLine(@"collapse(curves = [5, 6, 7, 8, 17, 18, 19, 20, 25, 26, 27, 28, 29, 30, 31, 32])");
            // Runs after the curve merge, so surfaces 13 and 14 now have the same boundary edges
            // as surfaces 2 and 8 and can merge into them. This takes 18 surfaces to 16.
            sb.AppendLine(@"collapse(surfaces = [2, 8, 13, 14])");

            // All three statements go in one Execute call, which is also the single step that the
            // undo at the end reverts.
            Commands.ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // Unlike the earlier validity check, this one runs on the merged model, in which faces
            // and edges are shared between solids.
            Serialization.DeserializeHelper.CheckGeometryTopology();

            // Solids are not merged; only their shared faces are, so the solid count stays at 3.
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmPoints.Count, 16);
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmCurves.Count, 28);
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmSurfaces.Count, 16);
            Assert.AreEqual(Data.Storage.DataCenter.Instance.GmSolids.Count, 3);

            // These points lay on no collapsed curve, so their three edges are unchanged.
            foreach (int pointId in new int[] { 1, 2, 3, 4, 9, 10, 11, 12 })
            {
                Assert.AreEqual(Data.Storage.DataCenter.Instance.GmPoints[pointId].ParentCurves.Count(), 3);
            }
            // Merged points gain the vertical edge of the other box. For example, point 5 keeps
            // edges 5, 8 and 10 and gains 34 from point 17, giving 4.
            foreach (int pointId in new int[] { 5, 6, 7, 8, 13, 14, 15, 16 })
            {
                Assert.AreEqual(Data.Storage.DataCenter.Instance.GmPoints[pointId].ParentCurves.Count(), 4);
            }

            // Ids 25-32 are missing from both lists because those curves were merged away. Edges
            // 33-36 of solid 3 remain and still border two faces.
            foreach (int curveId in new int[] { 1, 2, 3, 4, 9, 10, 11, 12, 13, 14, 15, 16, 21, 22, 23, 24, 33, 34, 35, 36 })
            {
                Assert.AreEqual((Data.Storage.DataCenter.Instance.GmCurves[curveId] as Data.GeometricModel.GmSimpleCurve).ParentSurfaces.Count(), 2);
            }
            // A merged edge now borders the shared face plus one side face from each box. For
            // example, curve 5 borders surface 2, surface 3 and surface 15, giving 3.
            foreach (int curveId in new int[] { 5, 6, 7, 8, 17, 18, 19, 20 })
            {
                Assert.AreEqual((Data.Storage.DataCenter.Instance.GmCurves[curveId] as Data.GeometricModel.GmSimpleCurve).ParentSurfaces.Count(), 3);
            }

            // Filters over all remaining surfaces rather than by id, so the count of 14 also
            // proves that no other surface gained a second parent. The Contains calls on id 17 and
            // id 18 succeed with only 16 surfaces left, which shows the indexer looks entries up
            // by id, not by position.
            IEnumerable<Data.GeometricModel.GmSurface> srf1 = Data.Storage.DataCenter.Instance.GmSurfaces.Where(s => s.ParentSolids.Count() == 1);
            Assert.AreEqual(srf1.Count(), 14);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[1]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[3]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[4]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[5]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[6]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[7]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[9]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[10]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[11]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[12]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[15]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[16]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[17]), true);
            Assert.AreEqual(srf1.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[18]), true);

            // Exactly the two faces that absorbed surfaces 13 and 14 are now shared by two solids.
            IEnumerable<Data.GeometricModel.GmSurface> srf2 = Data.Storage.DataCenter.Instance.GmSurfaces.Where(s => s.ParentSolids.Count() == 2);
            Assert.AreEqual(srf2.Count(), 2);
            Assert.AreEqual(srf2.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[2]), true);
            Assert.AreEqual(srf2.Contains(Data.Storage.DataCenter.Instance.GmSurfaces[8]), true);

            // Undo - Redo
            Commands.UndoCommand.Instance.Execute(null);
            // Undo reverts the whole script from the single Execute above, and redo reapplies it.
            // The following checks confirm that redo rebuilds the same shared topology.
            Commands.RedoCommand.Instance.Execute(null);

            // Only topology and orientations are rechecked after redo; the counts are not
            // repeated.
            Serialization.DeserializeHelper.CheckGeometryTopology();
            foreach (Data.GeometricModel.GmSolid solid in Data.Storage.DataCenter.Instance.GmSolids)
            {
                // ToList takes a snapshot, so the comparison is not made against the same list
                // that the recomputation may change.
                List<bool> oldOrientations = solid.CcSolid.SolidBrep.OuterBoundary.FacesOrientations.ToList();
                // Recomputes orientations from the current geometry. The stored values restored by
                // redo must equal these fresh results.
                solid.CcSolid.UpdateAlFacesOrientations();
                // Iterates over the snapshot's length, so only positions present before the
                // recomputation are compared.
                for (int i = 0; i < oldOrientations.Count; i++)
                {
                    Assert.AreEqual(oldOrientations[i], solid.CcSolid.SolidBrep.OuterBoundary.FacesOrientations[i]);
                }
            }
        }
    }
}
