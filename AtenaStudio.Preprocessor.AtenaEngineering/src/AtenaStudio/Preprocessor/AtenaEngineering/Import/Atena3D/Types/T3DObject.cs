/*
 * Reads one macroelement of an Atena 3D file and builds its geometry in DataCenter while reading:
 * a line curve for each edge, a surface for each face and one solid for the element. Vertex
 * records are read first, and the points they add to DataCenter.Instance.GmPoints, keyed by
 * ImportedId, are what edges are resolved against; the resulting curves are what faces are
 * resolved against. Files before object version 2 have no edge list, so edges are rebuilt from the
 * line ids each joint carries. The trailing reads (gravity center, bounding box, merge flag) must
 * stay last to match the stream layout.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DObject : T3DBase
    {
        protected UInt32 ObjectVersion;
        private bool FMergedContruction;

        /// <summary>
        /// i is the element's position among macroelements. It becomes the solid's ImportedId and
        /// name suffix, and it salts the ids of vertices that no edge uses. Geometry is created
        /// only when DataCenter already holds points or curves, and that check covers the whole
        /// store, not just this element.
        /// </summary>
        public virtual bool Read(int i, FineBinaryReader ar)
        {
            base.Read(ar);
            ObjectVersion = ar.ReadVLI();
            FVertices.Read(ar, TATDataAttrKind.dk_A3Vertices, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            FHalfEdges.Read(ar, TATDataAttrKind.dk_A3HalfEdges, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);


            //Definice hran 
            if (ObjectVersion < 2)
            {
                //import Alea, pokud exituje nějaký bod
                if (!DataCenter.Instance.GmPoints.IsEmpty)
                {
                    var joints = FVertices.A3MacroJoint;
                    foreach (var joint in joints)
                    {
                        if (joint.FVertexEdges.A3MacroLineID != null)
                        {
                            foreach (var lineId in joint.FVertexEdges.A3MacroLineID)
                            {
                                foreach (var joint2 in joints)
                                {
                                    //pokud je číslo spoje vetší než u předchozího tak je možně ho spojit do linie
                                    if (joint.FNumber < joint2.FNumber && joint2.FVertexEdges.A3MacroLineID != null)
                                    {
                                        foreach (var line in joint2.FVertexEdges.A3MacroLineID)
                                        {
                                            //pokud mají spoje stejnou hranu
                                            if (lineId == line)
                                            {
                                                // Last picks the most recently added point with this
                                                // number, because each TA3MacroJoint.Read adds a new
                                                // point and earlier reads may have added points with
                                                // the same number. Enumerable.Last throws if no
                                                // point matches.
                                                var tempFirstPoint = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == joint.FNumber).Last();
                                                var tempSecondPoint = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == joint2.FNumber).Last();
                                                var tempCurve = new GmLineCurve(new CcLineCurve(tempFirstPoint.CcPoint, tempSecondPoint.CcPoint), null, null, false);
                                                tempFirstPoint.AddParentCurve(tempCurve);
                                                tempSecondPoint.AddParentCurve(tempCurve);
                                                tempCurve.ImportedId = lineId;
                                                tempCurve.Name = lineId.ToString();
                                                DataCenter.Instance.GmCurves.Add(tempCurve);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                FEdges.Read(ar, TATDataAttrKind.dk_A3Edges, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                //import Atena Macro, pokud exituje nějaký bod
                if (!DataCenter.Instance.GmPoints.IsEmpty)
                {
                    foreach (var lin in FEdges.A3MacroLine)
                    {
                        // FVertex1 and FVertex2 are indexes into this element's joint list, not
                        // joint numbers; the joint's FNumber then finds its point.
                        var vertex1 = FVertices.A3MacroJoint[lin.FVertex1];
                        var vertex2 = FVertices.A3MacroJoint[lin.FVertex2];
                        var point1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == vertex1.FNumber).Last();
                        var point2 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == vertex2.FNumber).Last();
                        var curve = new GmLineCurve(new CcLineCurve(point1.CcPoint, point2.CcPoint), null, null, false);
                        curve.ImportedId = lin.FNumber;
                        curve.Name = lin.FNumber.ToString();
                        var tempb = curve;
                        point1.AddParentCurve(tempb);
                        point2.AddParentCurve(tempb);
                        DataCenter.Instance.GmCurves.Add(tempb);
                    }
                    //nemají přiřazenou hranu - Geometrie bodů
                    var vertices = FVertices.A3MacroJoint;
                    // Joints that no edge of this element touches keep their point but get a new
                    // ImportedId, so later lookups by plain joint number no longer find it.
                    foreach (var vertex in vertices)
                    {
                        bool nearestDistance = false;
                        foreach (var lin in FEdges.A3MacroLine)
                        {
                            var vertex1 = FVertices.A3MacroJoint[lin.FVertex1];
                            var vertex2 = FVertices.A3MacroJoint[lin.FVertex2];
                            if (vertex.FNumber == vertex1.FNumber || vertex.FNumber == vertex2.FNumber)
                            {
                                nearestDistance = true;
                                break;
                            }
                        }
                        if (!nearestDistance)
                        {
                            var tempPoint = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == vertex.FNumber).Last();
                            // Operator precedence makes this ((i + 1) << 16) ^ FNumber. For i = 2
                            // and FNumber 7 it gives 196608 ^ 7 = 196615. Adding 1 keeps element 0
                            // away from the raw number: for i = 0 and FNumber 5 the id is 65541.
                            tempPoint.ImportedId = i + 1 << 16 ^ vertex.FNumber;
                            DataCenter.Instance.GmPoints.Update(tempPoint);
                        }
                    }
                }

                // načtení "dirových" křivek makro prvku
                FHoles.Read(ar, TATDataAttrKind.dk_A3Holes, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            }

            // načtení plochy Makroprvku
            FFaces.Read(ar, TATDataAttrKind.dk_A3Faces, false, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);

            // import Atena Macro, pokud exituje nějaká křivka
            if (!DataCenter.Instance.GmCurves.IsEmpty)
            {
                // Only surfaces created here go into the solid. Faces for which GmSurface.Create
                // returns null are left out of both the store and the solid.
                List<GmPolygonalSurface> surfaces = new List<GmPolygonalSurface>();
                foreach (var face in FFaces.A3MacroSurface)
                {

                    List<GmLineCurve> curves = new List<GmLineCurve>();
                    foreach (var faceId in face.FBorderEdges.A3MacroLineID)
                    {
                        // Border edge ids are used as indexes into this element's edge list; a
                        // pre-version-2 file has no edge list, and its curves carry the border
                        // edge id as imported id.
                        var curve = ObjectVersion < 2
                            ? (GmLineCurve)DataCenter.Instance.GmCurves.Where(p => p.ImportedId == faceId).Last()
                            : (GmLineCurve)DataCenter.Instance.GmCurves.Where(p => p.ImportedId == FEdges.A3MacroLine[faceId].FNumber).Last();
                        curves.Add(curve);
                    }


                    // Create receives the border curves in the order the face lists them.
                    var surface = GmSurface.Create(curves.Select(c => c.CcCurve as CcSimpleCurve));
                    if (surface != null)
                    {

                        surface.ImportedId = face.FNumber;
                        DataCenter.Instance.GmSurfaces.Add(surface);
                        surfaces.Add(surface as GmPolygonalSurface);
                    }

                }
                // The ImportedId and name come from i; for example, i = 3 gives ImportedId 3 and
                // the name "Macroelement 3".
                GmSolid solid = GmSolid.Create(surfaces);
                if (solid != null)
                {
                    solid.ImportedId = i;
                    solid.Name = "Macroelement " + i.ToString();
                    // The solid is added only when Create returned one.
                    DataCenter.Instance.GmSolids.Add(solid);
                }
            }

            // These three fields follow the faces in the stream and are read even when no geometry
            // was created.
            FGravityCenter.Read(ar);
            FBoundingBox.Read(ar);
            FMergedContruction = ar.ReadBoolean();
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "TATBase :\n" +
                "Version = " + ObjectVersion.ToString() + "\n";
            return (res);
        }

        /// <summary>
        /// FVertices is public so its joints can be reached after Read; the other lists are filled
        /// only by Read.
        /// </summary>
        public TBsFastObjectList FVertices = new TBsFastObjectList();

        TBsFastObjectList FHalfEdges = new TBsFastObjectList(),
            FEdges = new TBsFastObjectList(),
            FHoles = new TBsFastObjectList(),
            FFaces = new TBsFastObjectList();
        TXYZPt FGravityCenter = new TXYZPt(0, 0, 0);
        TXYZBox FBoundingBox = new TXYZBox();
    }

}
