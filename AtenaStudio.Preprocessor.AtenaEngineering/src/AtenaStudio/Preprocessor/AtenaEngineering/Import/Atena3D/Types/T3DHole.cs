/*
 * Reads one hole record in a fixed layout with no version branches: owner face, border half-edge
 * references, outline polygon, number position and face edge.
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
    internal class T3DHole : T3DBase
    {
        protected uint ver_T3DHole;
        private int FOwnerFace;
        private TBsFastObjectList FBorderEdges = new TBsFastObjectList();

        private TXYZPt[] FPolygon;

        /// <summary>
        /// Pre-created because TXYZPt.Read fills an existing point.
        /// </summary>
        private TXYZPt FNumberPosition = new TXYZPt(0.0, 0.0, 0.0);
        private int FFaceEdge;

        /// <summary>
        /// ver_T3DHole is read but changes nothing here; the layout is the same for every version.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DHole = ar.ReadVLI();
            FOwnerFace = ar.ReadInt32();
            FBorderEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3HalfEdges, ReferencesFrom: true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            FPolygon = ar.ReadXYZPtDynArray();
            FNumberPosition.Read(ar);
            FFaceEdge = ar.ReadInt32();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DHole + "\n";
        }
    }
}
