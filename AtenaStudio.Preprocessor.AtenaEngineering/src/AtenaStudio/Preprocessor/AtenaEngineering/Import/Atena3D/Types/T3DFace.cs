/*
 * Reads one face record: edge number, normal vector, a double value, the outer polygon, and,
 * depending on the record version, inner polygons, border-edge and hole reference lists and a
 * number position. Each later version only appends fields, so the nested version checks must keep
 * this order.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DFace : T3DBase
    {
        protected uint ver_T3DFace;

        private int FFaceEdge;
        /// <summary>
        /// Pre-created because TXYZPt.Read fills an existing point; the same holds for
        /// FNumberPosition.
        /// </summary>
        private TXYZPt FNormalVector = new TXYZPt(0.0, 0.0, 0.0);

        private double D;

        private TXYZPt[] FPolygon;

        public TBsFastObjectList FBorderEdges = new TBsFastObjectList();

        private TXYZPt[][] FInnerPolygons;

        public TBsFastObjectList FFaceHoles = new TBsFastObjectList();
        private TXYZPt FNumberPosition = new TXYZPt(0.0, 0.0, 0.0);
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DFace = ar.ReadVLI();
            FFaceEdge = ar.ReadInt32();
            FNormalVector.Read(ar);
            D = ar.ReadDouble();
            FPolygon = ar.ReadXYZPtDynArray();
            // Version 1 stops after the outer polygon, version 2 adds inner polygons, and version
            // 3 adds the edge and hole lists.
            if (ver_T3DFace >= 2u)
            {
                FInnerPolygons = ar.ReadXYZPtDynArray2D();
                if (ver_T3DFace >= 3u)
                {
                    FBorderEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3Edges, ReferencesFrom: true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                    FFaceHoles.Read(ar, TBsObject.TATDataAttrKind.dk_A3Holes, ReferencesFrom: true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                }
            }
            // Below version 4 the number position stays at the origin it was created with.
            if (ver_T3DFace >= 4u)
            {
                FNumberPosition.Read(ar);
            }
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DFace + "\n";
        }
    }
}
