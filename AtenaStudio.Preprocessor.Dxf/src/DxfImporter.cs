/*
 * Imports a DXF drawing into the application's geometric model, using netDxf to read the file. The
 * caller checks the version with CheckVersion, then calls LoadLayers, which reads the document
 * into the shared dxf field and returns layer descriptors numbered by their place in the file. The
 * caller then sets Layers and Scale and runs BackgroundWorker_DoWork. That method goes through the
 * entity kinds in a fixed order and hands each entity whose layer was kept to a loader. The
 * loaders scale the coordinates and add points, curves, compound curves and surfaces to
 * DataCenter, reusing existing points and 3D-face edges where they can.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Dxf.Helpers;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using netDxf;
using netDxf.Collections;
using netDxf.Entities;
using netDxf.Header;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Color = System.Windows.Media.Color;

namespace AtenaStudio.Preprocessor.Dxf
{
    /// <summary>
    /// Runs as an Importer on a background worker and, through ILayersImporter, offers the file's
    /// layer table for the user to choose from before the import starts.
    /// </summary>
    public sealed class DxfImporter : Importer, ILayersImporter
    {
        /// <summary>
        /// Set only by LoadLayers; BackgroundWorker_DoWork and importedLayer read it, so if
        /// LoadLayers was not called, the first access throws inside DoWork's try and the catch
        /// only logs it.
        /// </summary>
        private DxfDocument dxf;
        /// <summary>
        /// Entity number at the last progress report, used to throttle reports in
        /// SetProgressReporter.
        /// </summary>
        private long _lastEntity;
        /// <summary>
        /// Count of all entities in the file, the divisor for progress percentages.
        /// </summary>
        private long _totalEntityCount;
        private int _lineTotalNumber;
        /// <summary>
        /// Edges created for 3D faces, keyed by their ordered endpoint pair, so adjacent faces
        /// share one line curve; it lives as long as the importer instance.
        /// </summary>
        private Dictionary<Tuple<GmPoint, GmPoint>, GmLineCurve> LineCurves;

        public DxfImporter(Log log) : base(log)
        {
            LineCurves = new Dictionary<Tuple<GmPoint, GmPoint>, GmLineCurve>();
        }

        /// <summary>
        /// Multiplies every imported coordinate and radius; it must be set before importing,
        /// because its default of 0 would put every point at the origin.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// Assigned by the caller from the LoadLayers result; DoWork adds every entry to DataCenter
        /// and matches entities to them through ImportedId.
        /// </summary>
        public List<Layer> Layers { get; set; }

        /// <summary>
        /// Use this method to check if the version is supported and use the file.
        /// </summary>
        public bool CheckVersion()
        {
            // The detected version enum is compared by its name, so only files reported as
            // AutoCad2018 are accepted; any other version is shown to the user by its name.
            string version = DxfDocument.CheckDxfFileVersion(_path).ToString();
            if (version == DxfVersion.AutoCad2018.ToString())
            {
                return true;
            }
            RegularMessages.UnsupportedVersionToImport("DXF", version);
            return false;
        }
        /// <summary>
        /// Reads the whole file once and keeps it in dxf for the later import. Each layer gets
        /// ImportedId equal to its position in the table, so the third layer gets 2. Returns null
        /// if Load returned null.
        /// </summary>
        public List<Layer> LoadLayers()
        {
            // load the document
            dxf = DxfDocument.Load(_path);
            if (dxf != null)
            {
                List<Layer> layers = new List<Layer>();
                foreach (var layer in dxf.Layers)
                {
                    Layer l = new Layer(null, true);
                    l.ImportedId = layers.Count;
                    l.Name = layer.Name;
                    // FromRgb builds an opaque colour from the layer's RGB channels.
                    l.Color = Color.FromRgb(layer.Color.R, layer.Color.G, layer.Color.B);
                    l.IsVisible = layer.IsVisible;
                    l.IsLocked = layer.IsLocked;
                    layers.Add(l);
                }
                return layers;
            }

            return null;
        }
        /// <summary>
        /// The layer chosen in the import dialog for a layer of the file, found by its place in
        /// the file's layer table, so a layer renamed in the dialog still takes its entities.
        /// </summary>
        private Layer importedLayer(netDxf.Tables.Layer fileLayer)
        {
            // The layer table is enumerated again on every call, and the index found has to follow
            // the same order LoadLayers used for the ids to line up; a layer not in the table
            // gives -1, which no chosen layer has.
            int index = dxf.Layers.ToList().IndexOf(fileLayer);
            return Layers.FirstOrDefault(l => l.ImportedId == index);
        }

        /// <summary>
        /// Adds the chosen layers, then loads points, lines, 2D and 3D polylines, circles, arcs,
        /// splines and 3D faces in that order. Some other entity kinds are only reported to the
        /// log. Any exception stops the rest of the import and is logged rather than rethrown.
        /// </summary>
        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Log.StartEvent("Start loading...");
                ProgressReporter.StartNumericCustom(0, 100, "Loading ...");

                // This count includes entity kinds that are never loaded, so the reported
                // percentage stays below 100 when the file has such entities.
                _totalEntityCount = dxf.Entities.All.Count();
                // Every chosen layer is added, whether or not any entity uses it.
                foreach (var layer in Layers)
                {
                    DataCenter.Instance.Layers.Add(layer);
                }

                // One counter runs across all the loops, so progress is cumulative over every
                // entity kind.
                long entityNumber = 0;

                foreach (netDxf.Entities.Point point in dxf.Entities.Points)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Point, entityNumber);
                    // The loaders get the layer only through ActiveState.Layer, so it must be set
                    // before each load call; null means the file layer has no chosen counterpart,
                    // and the entity is skipped.
                    ActiveState.Layer = importedLayer(point.Layer);

                    // Check if the geometry type should be loaded
                    if (ActiveState.Layer != null)
                    {
                        LoadPoint(point);
                    }
                }

                foreach (netDxf.Entities.Line line in dxf.Entities.Lines)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Line, entityNumber);
                    ActiveState.Layer = importedLayer(line.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadLine(line);
                    }
                }

                foreach (netDxf.Entities.Polyline2D polyline2d in dxf.Entities.Polylines2D)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Polyline2D, entityNumber);
                    ActiveState.Layer = importedLayer(polyline2d.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadPolyline2D(polyline2d);
                    }
                }

                foreach (netDxf.Entities.Polyline3D polyline3d in dxf.Entities.Polylines3D)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Polyline3D, entityNumber);
                    ActiveState.Layer = importedLayer(polyline3d.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadPolyline3D(polyline3d);
                    }
                }

                foreach (netDxf.Entities.Circle circle in dxf.Entities.Circles)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Circle, entityNumber);
                    ActiveState.Layer = importedLayer(circle.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadCircle(circle);
                    }
                }

                foreach (netDxf.Entities.Arc arc in dxf.Entities.Arcs)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Arc, entityNumber);
                    ActiveState.Layer = importedLayer(arc.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadCircularArc(arc);
                    }
                }

                foreach (netDxf.Entities.Spline spline in dxf.Entities.Splines)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Spline, entityNumber);
                    ActiveState.Layer = importedLayer(spline.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadSpline(spline);
                    }
                }

                foreach (netDxf.Entities.Face3D face3D in dxf.Entities.Faces3D)
                {
                    entityNumber++;
                    SetProgressReporter(DxfGeometryType.Face3D, entityNumber);
                    ActiveState.Layer = importedLayer(face3D.Layer);

                    if (ActiveState.Layer != null)
                    {
                        LoadFaces3D(face3D);
                    }
                }

                // For these kinds nothing is created; one log line per kind is written if the file
                // has any of them.
                if (dxf.Entities.Solids.Count() > 0)
                {
                    ActiveState.Log.Information("Solids are not supported.");
                }
                if (dxf.Entities.Dimensions.Count() > 0)
                {
                    ActiveState.Log.Information("Dimensions are not supported.");
                }
                if (dxf.Entities.Rays.Count() > 0)
                {
                    ActiveState.Log.Information("Rays are not supported.");
                }
                if (dxf.Entities.Shapes.Count() > 0)
                {
                    ActiveState.Log.Information("Shapes are not supported.");
                }
                if (dxf.Entities.Texts.Count() > 0)
                {
                    ActiveState.Log.Information("Texts are not supported.");
                }

                ProgressReporter.Value(_lineTotalNumber);
                ProgressReporter.Update();
            }
            catch (Exception ex)
            {
                // The inner exception's message, when there is one, is logged as detail under the
                // outer message.
                string message = ex.InnerException != null ? ex.InnerException.Message : null;
                Log.Error(ex.Message, message);
            }
            finally
            {
                // Runs after both success and failure, so the log event is always closed.
                Log.EndEvent("Finished loading");
            }
        }
        /// <summary>
        /// Reports only when more than 10 entities have passed since the last report. For example,
        /// with _lastEntity 0, entity 11 reports, and with 200 entities in total it shows
        /// 11*100/200 = 5 percent. The multiplication is done before the division so integer
        /// division does not truncate to zero. The type only picks the message text.
        /// </summary>
        public void SetProgressReporter(DxfGeometryType type, long entity)
        {
            if (entity - _lastEntity > 10)
            {
                _lastEntity = entity;
                int progress = (int)(entity * 100 / _totalEntityCount);

                switch (type)
                {
                    case DxfGeometryType.Point:
                        BackgroundWorker.ReportProgress(progress, "Creating points ...");
                        break;
                    case DxfGeometryType.Line:
                        BackgroundWorker.ReportProgress(progress, "Creating line curves ...");
                        break;
                    case DxfGeometryType.Arc:
                        BackgroundWorker.ReportProgress(progress, "Creating circular arcs ...");
                        break;
                    case DxfGeometryType.Circle:
                        BackgroundWorker.ReportProgress(progress, "Creating circles ...");
                        break;
                    case DxfGeometryType.Polyline2D:
                        BackgroundWorker.ReportProgress(progress, "Creating polylines 2D ...");
                        break;
                    case DxfGeometryType.Polyline3D:
                        BackgroundWorker.ReportProgress(progress, "Creating polylines 3D ...");
                        break;
                    case DxfGeometryType.Spline:
                        BackgroundWorker.ReportProgress(progress, "Creating splines ...");
                        break;
                    case DxfGeometryType.Face3D:
                        BackgroundWorker.ReportProgress(progress, "Creating face 3D ...");
                        break;
                    default:
                        BackgroundWorker.ReportProgress(progress, "Creating others ...");
                        break;
                }
            }
        }
        private void LoadPoint(netDxf.Entities.Point dxfPoint)
        {
            // The point's 3D position goes through the merging overload, so a point at an existing
            // location is not duplicated.
            AddPoint(dxfPoint.Position);
        }
        private GmPoint AddPoint(netDxf.Vector2 position)
        {
            // A 2D position is placed at z = 0 and then follows the 3D path.
            return AddPoint(new netDxf.Vector3(position.X, position.Y, 0));
        }
        /// <summary>
        /// Scales the position and returns the point DataCenter already holds at that location, as
        /// decided by FindIdenticalPoint; only when there is none is the new point added. This
        /// makes lines that share an end share one GmPoint.
        /// </summary>
        private GmPoint AddPoint(netDxf.Vector3 position)
        {
            var gmPoint = new GmPoint(position.X * Scale, position.Y * Scale, position.Z * Scale);

            GmPoint existingGmPoint = DataCenter.Instance.GmPoints.FindIdenticalPoint(gmPoint.Location);
            if (existingGmPoint == null)
            {
                DataCenter.Instance.GmPoints.Add(gmPoint);
                return gmPoint;
            }
            else
            {
                return existingGmPoint;
            }
        }
        /// <summary>
        /// Maps a 2D position on a plane with the given normal and elevation to world coordinates.
        /// The axes are ax = Z × N and ay = N × ax, and the result is N·elevation + x·ax + y·ay,
        /// all scaled. For example, with N = (1,0,0), ax = (0,1,0) and ay = (0,0,1), so (x, y) at
        /// elevation e becomes (e, x, y)·Scale. Only the exact normal (0,0,1) takes the plain 2D
        /// path. Points off that plane are always added new, without searching for an identical
        /// one.
        /// </summary>
        private GmPoint AddPoint(netDxf.Vector2 position, netDxf.Vector3 normal, double elevation)
        {
            CcVector3d normvec = new CcVector3d(normal.X, normal.Y, normal.Z);
            if (normvec.Equals(new CcVector3d(0, 0, 1)))
            {
                return AddPoint(position);
            }

            var ax = CcVector3d.CrossProduct(new CcVector3d(0, 0, 1), normvec).ToUnitVector();
            var ay = CcVector3d.CrossProduct(normvec, ax).ToUnitVector();

            GmPoint gmPoint = new GmPoint(new CcPoint3d(0, 0, 0) + normvec * (elevation * Scale) +  position.X * ax * Scale + position.Y * ay * Scale);
            DataCenter.Instance.GmPoints.Add(gmPoint);
            return gmPoint;
        }
        private void LoadLine(netDxf.Entities.Line dxfLine)
        {
            // Both ends are merged with existing points, but the line itself is not entered in
            // LineCurves, so a face edge on the same points is not matched with it.
            GmPoint startpoint = AddPoint(dxfLine.StartPoint);
            GmPoint endpoint = AddPoint(dxfLine.EndPoint);

            GmLineCurve gmLineCurve = new GmLineCurve(startpoint, endpoint);
            DataCenter.Instance.GmCurves.Add(gmLineCurve);
        }
        private void LoadCircularArc(netDxf.Entities.Arc dxfArc)
        {
            // The centre is scaled like every other coordinate, and the plane is built through it
            // from the entity's normal.
            CcPoint3d center = new CcPoint3d(dxfArc.Center.X * Scale, dxfArc.Center.Y * Scale, dxfArc.Center.Z * Scale);
            CcVector3d normvec = new CcVector3d(dxfArc.Normal.X, dxfArc.Normal.Y, dxfArc.Normal.Z);

            CcPlane plane;
            if (normvec.Equals(new CcVector3d(0, 0, 1)))
            {
                plane = CcPlane.CreateFromNormal(center, normvec);
            }
            else
            {
                // For a tilted normal the plane's x axis is Z × N, and its y axis is N crossed
                // with that axis made unit length.
                var ax = CcVector3d.CrossProduct(new CcVector3d(0, 0, 1), normvec);
                var ay = CcVector3d.CrossProduct(normvec, ax.ToUnitVector());
                plane = CcPlane.CreateFromXY(center, ax, ay);
            }

            //convert angles to radians
            double start = dxfArc.StartAngle * Math.PI / 180;
            double end = dxfArc.EndAngle * Math.PI / 180;

            // Keeps the angle interval increasing when the arc crosses 0°. For example, a start of
            // 350° and an end of 10° become about −0.1745 to 0.1745 radians, a 20° sweep.
            if (start > end)
            {
                start -= 2 * Math.PI;
            }

            GmCircularArcCurve gmCurve = new GmCircularArcCurve(CcCircularArcCurve.Create(new CcCircularArc(plane, dxfArc.Radius * Scale, new CcInterval(start, end))));

            if (gmCurve != null)
            {
                DataCenter.Instance.GmCurves.Add(gmCurve);
            }
            else
            {
                ActiveState.Log.Error("Error loading Arc", "Arc could not be created.");
            }
        }
        private void LoadCircle(netDxf.Entities.Circle dxfCircle)
        {
            CcPoint3d center = new CcPoint3d(dxfCircle.Center.X * Scale, dxfCircle.Center.Y * Scale, dxfCircle.Center.Z * Scale);
            CcVector3d normvec = new CcVector3d(dxfCircle.Normal.X, dxfCircle.Normal.Y, dxfCircle.Normal.Z);

            // The circle lies in the plane through the scaled centre with the entity's normal, and
            // its radius is scaled too.
            GmCircleCurve gmCircle = new GmCircleCurve(CcCircleCurve.Create(new CcPlane(center, normvec), dxfCircle.Radius * Scale));

            if (gmCircle != null)
            {
                DataCenter.Instance.GmCurves.Add(gmCircle);
            }
            else
            {
                ActiveState.Log.Error("Error loading Circle", "Circle could not be created.");
            }
        }
        /// <summary>
        /// Turns a 2D polyline into one curve per segment plus a compound curve built from them.
        /// Vertices are mapped through the normal and elevation overload of AddPoint. An empty
        /// vertex list throws at the first index, which DoWork's catch logs, ending the import.
        /// </summary>
        private void LoadPolyline2D(netDxf.Entities.Polyline2D dxfPolyline)
        {
            GmPoint startpoint = AddPoint(dxfPolyline.Vertexes[0].Position, dxfPolyline.Normal, dxfPolyline.Elevation);
            GmPoint firstpoint = startpoint;

            double bulge;
            // Scaling the normal does not change the arc construction below, because only the unit
            // vector of the cross product with it is used.
            CcVector3d normvec = new CcVector3d(dxfPolyline.Normal.X * Scale, dxfPolyline.Normal.Y * Scale, dxfPolyline.Normal.Z * Scale);
            List<CcSimpleCurve> ccCurveSegments = new List<CcSimpleCurve>();
            // A closed polyline gets one more segment, from the last vertex back to the first.
            for (int i = 1; i < dxfPolyline.Vertexes.Count + (dxfPolyline.IsClosed ? 1 : 0); i++)
            {
                // On the closing pass, i equals the vertex count and the segment returns to the
                // first point. For example, 4 vertices closed give i = 1..4 and 4 segments.
                GmPoint endpoint = i < dxfPolyline.Vertexes.Count ? AddPoint(dxfPolyline.Vertexes[i].Position, dxfPolyline.Normal, dxfPolyline.Elevation) : firstpoint;

                // The bulge stored on the segment's start vertex decides whether that segment is
                // straight or an arc.
                bulge = dxfPolyline.Vertexes[i - 1].Bulge;
                if (bulge == 0) //line segment
                {
                    GmLineCurve gmLineCurve = new GmLineCurve(startpoint, endpoint);
                    DataCenter.Instance.GmCurves.Add(gmLineCurve);
                    ccCurveSegments.Add(gmLineCurve.CcSimpleCurve);
                }
                else //create arc
                {
                    CcVector3d tangent = new CcVector3d(endpoint.Location.X - startpoint.Location.X, endpoint.Location.Y - startpoint.Location.Y, endpoint.Location.Z - startpoint.Location.Z);
                    // The arc is fixed by a third point, offset from the chord midpoint
                    // perpendicular to the chord by bulge times half the chord length. For
                    // example, from (0,0) to (2,0) with bulge 1 and normal (0,0,1), the offset
                    // direction is (1,0,0) × (0,0,1) = (0,−1,0), so the third point is (1,−1,0),
                    // giving a semicircle of radius 1 about (1,0).
                    double gamma = bulge * (tangent.Length / 2);

                    var unitTn = CcVector3d.CrossProduct(tangent.ToUnitVector(), normvec).ToUnitVector();
                    CcPoint3d mpoint = new CcPoint3d((startpoint.Location.X + endpoint.Location.X) / 2, (startpoint.Location.Y + endpoint.Location.Y) / 2, (startpoint.Location.Z + endpoint.Location.Z) / 2);
                    CcPoint3d perpoint = new CcPoint3d(mpoint.X + (unitTn.X * gamma), mpoint.Y + (unitTn.Y * gamma), mpoint.Z + (unitTn.Z * gamma));
                    GmCircularArcCurve gmCircularArcCurve = new GmCircularArcCurve(CcCircularArcCurve.Create(startpoint.CcPoint, perpoint, endpoint.CcPoint));
                    DataCenter.Instance.GmCurves.Add(gmCircularArcCurve);
                    ccCurveSegments.Add(gmCircularArcCurve.CcSimpleCurve);
                }
                // Each segment starts at the previous segment's end point object, so consecutive
                // segments are connected.
                startpoint = endpoint;
            }

            SetCoumpoundCurve(ccCurveSegments);
        }
        /// <summary>
        /// Vertices are world points merged through AddPoint, and every segment is a straight line
        /// added on its own and also collected for the compound curve.
        /// </summary>
        private void LoadPolyline3D(netDxf.Entities.Polyline3D dxfPolyline)
        {
            GmPoint startpoint = AddPoint(dxfPolyline.Vertexes[0]);
            GmPoint endpoint;
            List<CcSimpleCurve> ccCurveSegments = new List<CcSimpleCurve>();
            // A closed polyline gets one more segment, from the last vertex back to the first.
            for (int i = 1; i < dxfPolyline.Vertexes.Count() + (dxfPolyline.IsClosed ? 1 : 0); i++)
            {
                // The modulo wraps the closing pass back to vertex 0. For example, 3 vertices
                // closed use indices 1, 2, 0.
                endpoint = AddPoint(dxfPolyline.Vertexes[i % dxfPolyline.Vertexes.Count()]);

                GmLineCurve gmLineCurve = new GmLineCurve(startpoint, endpoint);
                DataCenter.Instance.GmCurves.Add(gmLineCurve);
                ccCurveSegments.Add(gmLineCurve.CcSimpleCurve);
                startpoint = endpoint;
            }

            SetCoumpoundCurve(ccCurveSegments);
        }
        /// <summary>
        /// Combines the segments into one compound curve and adds it to DataCenter. Its inner
        /// vertices are hidden from the point collection, and each segment is linked to it as its
        /// parent. The segments stay in GmCurves either way. If creation fails, the segments are
        /// listed in the log.
        /// </summary>
        private void SetCoumpoundCurve(List<CcSimpleCurve> segments)
        {
            //Create combined curve out of segments
            CcCompoundCurve combinedCurve = CcCompoundCurveCreator.Create(segments);

            //if the combined curve could be created, create and add the compound curve
            if (combinedCurve is CcCompoundCurve)
            {
                // Reached only when the combined curve is not null, since the is test fails on
                // null.
                GmCompoundCurve gmCompoundCurve = GmCompoundCurve.Create(combinedCurve);

                if (gmCompoundCurve != null)
                {
                    DataCenter.Instance.GmCurves.Add(gmCompoundCurve);

                    //Set the points of the CompundCurve to internal
                    foreach (GmPoint gmPoint in gmCompoundCurve.SegmentVertices)
                    {
                        //Exclude the compound curves start pointer and endpoints
                        if (gmPoint != gmCompoundCurve.StartPoint && gmPoint != gmCompoundCurve.EndPoint)
                        {
                            // Only the compound curve's own start and end points stay visible;
                            // shared interior vertices are hidden.
                            gmPoint.IsVisibleInCollection = false;
                        }
                    }

                    //Set the curves of the CompoundCurve to internal
                    foreach (GmSimpleCurve gmCurve in gmCompoundCurve.SegmentCurves)
                    {
                        gmCurve.SetParentCompoundCurve(gmCompoundCurve);
                    }
                }
                else
                {
                    ActiveState.Log.Error("Error loading Polyline", "Polyline from curves " + ConvertHelper.ToStringSeparatedByComma(segments.ToArray()) + " could not be created.");
                    return;
                }
            }
            else
            {
                ActiveState.Log.Error("Error loading Polyline", "Polyline from curves " + ConvertHelper.ToStringSeparatedByComma(segments.ToArray()) + " could not be created.");
            }
        }
        private void LoadSpline(netDxf.Entities.Spline dxfSpline)
        {
            short degree = dxfSpline.Degree;
            // Only the control points are scaled; the weights pass unchanged.
            CcPoint3d[] cp = dxfSpline.ControlPoints.Select(p => new CcPoint3d(p.X * Scale, p.Y * Scale, p.Z * Scale)).ToArray();
            // The first and last knot values are dropped. For example, the degree 3 vector
            // [0,0,0,0,1,1,1,1] becomes [0,0,0,1,1,1].
            double[] kn = dxfSpline.Knots.Skip(1).Take(dxfSpline.Knots.Length - 2).ToArray();
            double[] w = dxfSpline.Weights;

            // The first and last control points are passed as the start and end tangent arguments
            // of CcNurbsCurve.Create.
            CcPoint tangentStart = new CcPoint(cp.First());
            CcPoint tangentEnd = new CcPoint(cp.Last());

            GmNurbsCurve gmNurbsCurve = new GmNurbsCurve(CcNurbsCurve.Create(degree, cp, kn, w, tangentStart, tangentEnd));

            if (gmNurbsCurve != null)
            {
                DataCenter.Instance.GmCurves.Add(gmNurbsCurve);
            }
            else
            {
                ActiveState.Log.Error("Error loading Spline", "Spline could not be created.");
            }
        }
        /// <summary>
        /// Builds a surface bounded by line curves from a 3D face, reusing points and edges that
        /// already exist. Corners that repeat collapse, so a face whose fourth vertex equals its
        /// third becomes a triangle.
        /// </summary>
        private void LoadFaces3D(netDxf.Entities.Face3D face3D)
        {
            //check for the vertexes and create points
            CcPoint3d FirstVertex = new CcPoint3d(face3D.FirstVertex.X * Scale, face3D.FirstVertex.Y * Scale, face3D.FirstVertex.Z * Scale);
            CcPoint3d SecondVertex = new CcPoint3d(face3D.SecondVertex.X * Scale, face3D.SecondVertex.Y * Scale, face3D.SecondVertex.Z * Scale);
            CcPoint3d ThirdVertex = new CcPoint3d(face3D.ThirdVertex.X * Scale, face3D.ThirdVertex.Y * Scale, face3D.ThirdVertex.Z * Scale);
            CcPoint3d FourthVertex = new CcPoint3d(face3D.FourthVertex.X * Scale, face3D.FourthVertex.Y * Scale, face3D.FourthVertex.Z * Scale);

            //Cull dublicates
            CcPolygon polygon = new CcPolygon(CcPoint3d.CullDuplicates(new CcPoint3d[] { FirstVertex, SecondVertex, ThirdVertex, FourthVertex }).ToArray());

            //Check if points exists in the datacenter
            List<GmPoint> points = new List<GmPoint>(5);
            // Capacity 5 allows four corners plus the repeated first point. Because the first
            // corner is added before the repeat is looked up, the repeat resolves to the same
            // GmPoint, so the closing edge ends on the starting point object.
            for (int i = 0; i < polygon.Count(); i++)
            {
                GmPoint gmPoint = new GmPoint(polygon[i]);
                GmPoint existingGmPoint = DataCenter.Instance.GmPoints.FindIdenticalPoint(polygon[i]);
                if (existingGmPoint == null)
                {
                    DataCenter.Instance.GmPoints.Add(gmPoint);
                    points.Add(gmPoint);
                }
                else
                {
                    points.Add(existingGmPoint);
                }
            }

            //create lines or check in cache id line already exists
            List<GmSimpleCurve> curves = new List<GmSimpleCurve>(4);
            // CcPolygon stores its first point again at the end, so the last pair of consecutive
            // points here is the closing edge from the last corner back to the first.
            for (int i = 0; i < polygon.Count() - 1; i++) //minus 1 because then last point connection to first needs to get a line too
            {
                GmLineCurve lineCurve = new GmLineCurve(points[i], points[i + 1]);
                // Lookup is by endpoints in either order, so an edge shared by two adjacent faces
                // becomes one curve, and both surfaces bound onto it.
                GmLineCurve existingLineCurve = FindExistingLine(lineCurve.StartPoint, lineCurve.EndPoint);
                if (existingLineCurve == null)
                {
                    DataCenter.Instance.GmCurves.Add(lineCurve);
                    LineCurves[new Tuple<GmPoint, GmPoint>(lineCurve.StartPoint, lineCurve.EndPoint)] = lineCurve;
                    curves.Add(lineCurve);
                }
                else
                {
                    curves.Add(existingLineCurve);
                }
            }

            //create surface
            if (curves.Count() > 2)
            {
                GmSurface gmSurface = GmSurface.Create(curves);
                if (gmSurface != null)
                {
                    DataCenter.Instance.GmSurfaces.Add(gmSurface);
                }
                else
                {
                    // The failed face is identified in the log by the ids of its first three
                    // points.
                    ActiveState.Log.Error("Error loading 3dFace", string.Format("The 3dFace (Point Id={0}, {1}, {2}) could not be created.", points[0].Id, points[1].Id, points[2].Id));
                }
            }
        }

        /// <summary>
        /// Finds a face edge already created between two points in either direction. For example,
        /// an edge stored as (A, B) is found when asked for (B, A). Only edges added by LoadFaces3D
        /// are searched.
        /// </summary>
        private GmLineCurve FindExistingLine(GmPoint pointA, GmPoint pointB)
        {
            var key1 = new Tuple<GmPoint, GmPoint>(pointA, pointB);
            var key2 = new Tuple<GmPoint, GmPoint>(pointB, pointA);

            GmLineCurve gmLineCurve;
            if (LineCurves.TryGetValue(key1, out gmLineCurve))
            {
                return gmLineCurve;
            }
            if (LineCurves.TryGetValue(key2, out gmLineCurve))
            {
                return gmLineCurve;
            }
            return null;
        }
    }
}
