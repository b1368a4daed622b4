/*
 * These tests drive geometry building through script text: each one assembles command lines in a
 * StringBuilder, runs them as a single script with ScriptExecuteCommand.Instance.Execute, and then
 * checks the point, curve, surface and solid counts in the DataCenter.Instance singleton. Some
 * tests also walk the parent links between entities to check topology. Every test ends by calling
 * ScriptingCommon.UndoLastAndAsserts(true) after its assertions. Because every check reads the
 * shared DataCenter state, the asserted counts are only valid right after Execute and before that
 * undo call.
 */
using System;
using System.Linq;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting;

public partial class ScriptingGeometry
{
	[TestMethod]
	public void CopySurfaceFourTimesAndCollapseThree()
	{
		var lines = new System.Text.StringBuilder();

		// 正射影面
		lines.AppendLine("line(startPoint = [0.1, -1.9, 0], endPoint = [1.8, -1.4, 0]) # id = 1");
		lines.AppendLine("line(startPoint = 2, endPoint = [1, 0.3, 0]) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = [-0.8, -0.1, 0]) # id = 3");
		lines.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
		lines.AppendLine("surfaceByEdges(edges = [1, 4, 3, 2]) # id = 1");

		// 3 回コピー
		lines.AppendLine("copy(surfaces = [1])");
		// Three copies of surface 1 give surfaces 1 to 4, with 16 points and 16 curves in total
		// before the collapse.
		lines.AppendLine("copy(surfaces = [1])");
		lines.AppendLine("copy(surfaces = [1])");

		// 結合
		lines.AppendLine("collapse(surfaces = [1, 2, 3])");

		// 実行と検証
		// こちらは整合性の取れたスクリプトなので、例外は発生しない(発生すると上流側の問題)
		ScriptExecuteCommand.Instance.Execute(lines.ToString());
		// Collapsing surfaces 1, 2 and 3 into one leaves that surface plus copy 4, so the expected
		// totals are 4 + 4 = 8 points, 8 curves and 2 surfaces.
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 8);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 2);

		// トポロジを検証
		var surf = DataCenter.Instance.GmSurfaces[4];
		// GmSurfaces has a Count of 2 here but is read with key 4, so lookup is by surface id, not
		// by position. Surface 4 was left out of the collapse, so it must stay a standalone quad.
		foreach (var edge in surf.OuterBoundary.Edges)
		{
			// Each edge of the untouched copy has only this surface as a parent, and each corner
			// point is shared by exactly two of its edges.
			Assert.AreEqual(edge.ParentSurfaces.Count(), 1);
			Assert.IsTrue(edge.ParentSurfaces.Contains(surf));

			var pnt = edge.StartPoint;
			Assert.AreEqual(pnt.ParentCurves.Count(), 2);
			Assert.IsTrue(pnt.ParentCurves.Contains(edge));

			pnt = edge.EndPoint;
			Assert.AreEqual(pnt.ParentCurves.Count(), 2);
			Assert.IsTrue(pnt.ParentCurves.Contains(edge));
		}

		// This call runs only after the assertions, because undoing first would change the counts
		// they read.
		ScriptingCommon.UndoLastAndAsserts(true);
	}

	[TestMethod]
	public void CopySolidTwiceAndCollapseOnce()
	{
		// スクリプトを記述
		var lines = new System.Text.StringBuilder();

		// 底面を作成して押し出す
		lines.AppendLine("line(startPoint = [0.3, -0.7, 0], endPoint = [0.1, -1.3, 0]) # id = 1");
		lines.AppendLine("line(startPoint = 2, endPoint = [-0.8, -0.4, 0]) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = [-0.3, 0.3, 0]) # id = 3");
		lines.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
		lines.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
		// Extruding the quad along the vector from startPoint to endPoint, here [0, 0, 0.8], with
		// createSolids set yields one hexahedron. That hexahedron has 8 points, 12 curves, 6
		// surfaces and solid id 1.
		lines.AppendLine("translate(startPoint = [0, -2, 0.2], endPoint = [0, -2, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");

		// コピー
		lines.AppendLine("copy(solids = [1])");
		// Two copies give solids 1 to 3, that is 24 points, 36 curves and 18 surfaces. Only solids
		// 1 and 2 are collapsed next, so copy 3 stays separate.
		lines.AppendLine("copy(solids = [1])");

		// 密着形状を作成
		lines.AppendLine("collapse(solids = [1,2])");

		// 実行と検証
		// こちらは整合性の取れたスクリプトなので、例外は発生しない(発生すると上流側の問題)
		ScriptExecuteCommand.Instance.Execute(lines.ToString());
		// After collapsing the coincident solids 1 and 2, two hexahedra remain, giving 2 × 8
		// points, 2 × 12 curves and 2 × 6 surfaces.
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 16);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 24);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 12);
		Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);

		// トポロジを検証
		foreach (var solid in new GmSolid[] { DataCenter.Instance.GmSolids[1], DataCenter.Instance.GmSolids[3] })
		{
			// Solids are read by id, so the surviving ids are 1 and 3. In a closed hexahedron each
			// face has one parent solid, each edge borders two faces, and each corner joins three
			// edges.
			foreach (var surf in solid.OuterBoundary.Faces)
			{
				Assert.AreEqual(surf.ParentSolids.Count(), 1);
				Assert.IsTrue(surf.ParentSolids.Contains(solid));
				foreach (var edge in surf.OuterBoundary.Edges)
				{
					Assert.AreEqual(edge.ParentSurfaces.Count(), 2);
					Assert.IsTrue(edge.ParentSurfaces.Contains(surf));

					var pnt = edge.StartPoint;
					Assert.AreEqual(pnt.ParentCurves.Count(), 3);
					Assert.IsTrue(pnt.ParentCurves.Contains(edge));

					pnt = edge.EndPoint;
					Assert.AreEqual(pnt.ParentCurves.Count(), 3);
					Assert.IsTrue(pnt.ParentCurves.Contains(edge));
				}
			}
		}

		// As in the other tests, the undo comes after every count and topology check.
		ScriptingCommon.UndoLastAndAsserts(true);
	}

	[TestMethod]
	public void CreateCubeByCopyingPoints()
	{
		// スクリプトを記述
		var lines = new System.Text.StringBuilder();

		// 点作成
		lines.AppendLine("point(location = [1, -0.5, 0]) # id = 1");
		// Points get ids 1 to 4 in creation order; the line commands below rely on this numbering.
		lines.AppendLine("point(location = [0, -0.5, 0]) # id = 2");
		lines.AppendLine("point(location = [0, 1.5, 0]) # id = 3");
		lines.AppendLine("point(location = [1, 1.5, 0]) # id = 4");
		// With copies = 1 and extrude off, only the four points are copied, shifted by [0, 0.1,
		// 0.2], and they become ids 5 to 8. The lines below pair them as 5↔1, 6↔2, 7↔3 and 8↔4.
		lines.AppendLine("translate(startPoint = [1, 0.8, 0], endPoint = [1, 0.9, 0.2], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", points = [1, 2, 3, 4])");

		// 線作成
		lines.AppendLine("line(startPoint = 1, endPoint = 4) # id = 1");
		lines.AppendLine("line(startPoint = 4, endPoint = 3) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = 2) # id = 3");
		lines.AppendLine("line(startPoint = 2, endPoint = 1) # id = 4");
		lines.AppendLine("line(startPoint = 6, endPoint = 7) # id = 5");
		lines.AppendLine("line(startPoint = 7, endPoint = 8) # id = 6");
		lines.AppendLine("line(startPoint = 8, endPoint = 5) # id = 7");
		lines.AppendLine("line(startPoint = 5, endPoint = 6) # id = 8");
		lines.AppendLine("line(startPoint = 6, endPoint = 2) # id = 9");
		lines.AppendLine("line(startPoint = 1, endPoint = 5) # id = 10");
		lines.AppendLine("line(startPoint = 4, endPoint = 8) # id = 11");
		lines.AppendLine("line(startPoint = 3, endPoint = 7) # id = 12");

		// 面作成
		lines.AppendLine("surfaceByEdges(edges = [4, 8, 9, 10]) # id = 1");
		lines.AppendLine("surfaceByEdges(edges = [4, 1, 2, 3]) # id = 2");
		lines.AppendLine("surfaceByEdges(edges = [3, 5, 9, 12]) # id = 3");
		lines.AppendLine("surfaceByEdges(edges = [8, 5, 6, 7]) # id = 4");
		lines.AppendLine("surfaceByEdges(edges = [1, 7, 10, 11]) # id = 5");
		lines.AppendLine("surfaceByEdges(edges = [6, 2, 11, 12]) # id = 6");

		// ブレップ形状を作る
		lines.AppendLine("solidBrep(surfaces = [1, 2, 3, 4, 5, 6]) # id = 1");

		// 実行と検証
		// こちらは整合性の取れたスクリプトなので、例外は発生しない(発生すると上流側の問題)
		ScriptExecuteCommand.Instance.Execute(lines.ToString());
		// The cube is built by hand, so no entity is added beyond the 8 points, 12 lines, 6 faces
		// and 1 solid written in the script.
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
		Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

		ScriptingCommon.UndoLastAndAsserts(true);
	}

	[TestMethod]
	public void CreateCubeByExtrudingSurface()
	{
		var lines = new System.Text.StringBuilder();
		lines.AppendLine("line(startPoint = [0.5, -0.5, 0], endPoint = [0, -0.5, 0]) # id = 1");
		lines.AppendLine("line(startPoint = 2, endPoint = [0, 0, 0]) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = [0.5, 0, 0]) # id = 3");
		lines.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
		lines.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
		// The base points and curves are listed along with surface 1, but the result must still be
		// a single cube with no duplicated entities.
		lines.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.5], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
		ScriptExecuteCommand.Instance.Execute(lines.ToString());
		// The 0.5-high extrusion of the quad adds 4 points, 8 curves and 5 surfaces to the base,
		// giving 8, 12 and 6, plus one solid.
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
		Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

		ScriptingCommon.UndoLastAndAsserts(true);
	}

	[TestMethod]
	public void CreateThreeCubesAndDisconnectThem()
	{
		// Each translate below extrudes one face of the previous block into a new block, so the
		// test ends up with three blocks joined through shared faces.
		var lines = new System.Text.StringBuilder();

		// 正射影面
		lines.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1.5, -0.5, 0]) # id = 1");
		// After the first extrusion, surface 3 and then surface 6 are used as the faces that the
		// following extrusions grow from.
		lines.AppendLine("line(startPoint = 2, endPoint = [1, -0.5, 0]) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = [1, -1, 0]) # id = 3");
		lines.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
		lines.AppendLine("surfaceByEdges(edges = [4, 1, 2, 3]) # id = 1");

		// 全体を正の Z 方向に伸ばす
		lines.AppendLine("translate(startPoint = [0, -1.8, -0.3], endPoint = [0, -1.8, 0.2], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");

		// 最上段を -Y 方向に伸ばす
		lines.AppendLine("translate(startPoint = [0, -1.8, 0.5], endPoint = [0, -2.3, 0.5], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [3])");

		// 右用を -X 方向に伸ばす
		lines.AppendLine("translate(startPoint = [0.4, -0.5, 0], endPoint = [-0.1, -0.5, 0], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [6])");

		// 底面のヘキサヘドロンを消す
		lines.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"False\", solids = [3])");

		// 面を平行移動
		lines.AppendLine("translate(startPoint = [0.7, -0.2, 0], endPoint = [-0.2, -0.2, 0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [13, 14, 12, 16, 15])");

		// 実行と検証
		// こちらは整合性の取れたスクリプトなので、例外は発生しない(発生すると上流側の問題)
		ScriptExecuteCommand.Instance.Execute(lines.ToString());
		// Solid 3 was deleted without removing its surfaces, and the five surfaces were moved with
		// copies = 0, which moves them instead of copying them. The surface count therefore stays
		// at 16, while the totals of 20 points and 32 curves show the moved faces now have
		// boundaries of their own.
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 20);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 32);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 16);
		Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);

		// The same undo pattern as the other tests is applied after the disconnect checks.
		ScriptingCommon.UndoLastAndAsserts(true);
	}

	[TestMethod]
	public void CreateParametricBlock()
	{
		// スクリプトを記述
		var lines = new System.Text.StringBuilder();

		// a=1, b=1.5, c=2 の前提でスクリプトを構成する
		lines.AppendLine("globalParameter(equation = \"a = 1\") # id = 1");
		lines.AppendLine("globalParameter(equation = \"b = 1.5\") # id = 2");
		lines.AppendLine("globalParameter(equation = \"c = 2\") # id = 3");
		// Quoted coordinates are parameter names evaluated as expressions, so this point lies at
		// [1, 0, 0].
		lines.AppendLine("line(startPoint = [\"a\", 0, 0], endPoint = [0, 0, 0]) # id = 1");
		lines.AppendLine("line(startPoint = 2, endPoint = [0, \"b\", 0]) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = [\"a\", \"b\", 0]) # id = 3");
		lines.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
		lines.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
		// The extrusion height is the parameter c = 2. Because createSolids is "False", the six
		// faces are created but no solid is.
		lines.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, \"c\"], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"False\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");

		// 実行と検証
		// こちらは整合性の取れたスクリプトなので、例外は発生しない(発生すると上流側の問題)
		ScriptExecuteCommand.Instance.Execute(lines.ToString());

		// パラメータ検証
		Assert.AreEqual(DataCenter.Instance.GlobalParameters.Count, 3);
		// GlobalParameters is read by parameter id 1 to 3; ExpressionResult holds the evaluated
		// numeric value.
		Assert.AreEqual(DataCenter.Instance.GlobalParameters[1].ExpressionResult, 1.0);
		Assert.AreEqual(DataCenter.Instance.GlobalParameters[2].ExpressionResult, 1.5);
		Assert.AreEqual(DataCenter.Instance.GlobalParameters[3].ExpressionResult, 2.0);

		// 中身検証
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
		// The geometry forms a closed box of 8 points, 12 curves and 6 surfaces, but the solid
		// count must stay at zero.
		Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 0);

		ScriptingCommon.UndoLastAndAsserts(true);
	}

	[TestMethod]
	public void ExtrudeTwoSurfacesWithSharedEdge()
	{
		var lines = new System.Text.StringBuilder();

		// 正射影面
		lines.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.3, -2, 0]) # id = 1");
		lines.AppendLine("line(startPoint = 2, endPoint = [0.8, -0.7, 0]) # id = 2");
		lines.AppendLine("line(startPoint = 3, endPoint = [0.2, -0.7, 0]) # id = 3");
		lines.AppendLine("line(startPoint = 4, endPoint = [0.9, 0.5, 0]) # id = 4");
		lines.AppendLine("line(startPoint = 5, endPoint = [-0.2, 0.4, 0]) # id = 5");
		lines.AppendLine("line(startPoint = 6, endPoint = [0.8, 2, 0]) # id = 6");
		lines.AppendLine("line(startPoint = 7, endPoint = [1.8, 1.1, 0]) # id = 7");
		lines.AppendLine("line(startPoint = 8, endPoint = [1.7, 0.3, 0]) # id = 8");
		lines.AppendLine("line(startPoint = 9, endPoint = [2.2, 0.4, 0]) # id = 9");
		lines.AppendLine("line(startPoint = 10, endPoint = 1) # id = 10");
		lines.AppendLine("line(startPoint = 1, endPoint = [3, -0.9, 0]) # id = 11");
		lines.AppendLine("line(startPoint = 11, endPoint = [1.8, -2.7, 0]) # id = 12");
		lines.AppendLine("line(startPoint = 12, endPoint = 2) # id = 13");
		lines.AppendLine("surfaceByEdges(edges = [13, 1, 11, 12]) # id = 1");
		lines.AppendLine("surfaceByEdges(edges = [2, 3, 4, 5, 6, 7, 8, 9, 10, 1]) # id = 2");

		// 全体を正の Z 方向に伸ばす
		lines.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [7, 8, 6, 5, 4, 3, 11, 1, 2, 12, 9, 10], curves = [6, 5, 4, 3, 2, 12, 11, 1, 13, 7, 8, 9, 10], surfaces = [1, 2])");

		// 実行と検証
		// こちらは整合性の取れたスクリプトなので、例外は発生しない(発生すると上流側の問題)
		ScriptExecuteCommand.Instance.Execute(lines.ToString());
		// Twelve base points give 24 points after extrusion. There are 13 base curves, 13 top
		// curves and 12 vertical curves, giving 38 curves. There are 2 base faces, 2 top faces and
		// one side face per base curve, giving 17 surfaces. The shared edge yields a single side
		// face, and each base surface yields a solid, giving 2 solids.
		Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 24);
		Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 38);
		Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 17);
		Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);

		// Undo follows the assertions, as in the other tests.
		ScriptingCommon.UndoLastAndAsserts(true);
	}
}
