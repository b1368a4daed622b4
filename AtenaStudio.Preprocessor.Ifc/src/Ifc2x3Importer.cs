/*
 * Imports an IFC 2x3 model held in an IfcStore into the preprocessor's shared DataCenter. Import
 * first turns each building element into an element type by its IFC class, then looks for
 * reinforcing bars. Standard-case walls are sent down a geometry path instead. On that path
 * GetShapeModel picks one shape model and GetBuildingElementRepresentations flattens its items.
 * GetSolid then dispatches each item by type, and GetOrigin adds the placement location to an
 * optional operator origin. Coordinates are scaled by LengthFactor, and created points and curves
 * are registered in DataCenter as a side effect.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Elements;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.UserInterface;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc2x3.Extensions;
using Xbim.Ifc2x3.GeometricConstraintResource;
using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.HvacDomain;
using Xbim.Ifc2x3.PlumbingFireProtectionDomain;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.RepresentationResource;
using Xbim.Ifc2x3.SharedBldgElements;
using Xbim.Ifc2x3.StructuralAnalysisDomain;
using Xbim.Ifc2x3.StructuralElementsDomain;
using Xbim.Ifc2x3.TopologyResource;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    /// <summary>
    /// Implements the IFC 2x3 importer for IFC files.
    /// </summary>
    [Obsolete]
    public sealed class Ifc2x3Importer : IfcVersionImporter
    {
        /// <summary>
        /// Keeps no state of its own; the store and log are handed to IfcVersionImporter and
        /// reached below through Store and Log.
        /// </summary>
        public Ifc2x3Importer(IfcStore ifcStore, Log log)
            : base(ifcStore, log)
        {
        }

        /// <summary>
        /// Gets the number of IFC building elements.
        /// </summary>
        /// <value>The size of the IFC BE collection.</value>
        private int IfcBuildingElementsCount
        {
            get
            {
                // Each read enumerates the whole store again, because the count is not cached.
                IEnumerable<IfcBuildingElement> bElements = Store.Instances.OfType<IfcBuildingElement>();
                return bElements.Count();
            }
        }

        /// <summary>
        /// Gets the number of IFC Solids.
        /// </summary>
        /// <value>The number of the IFC solids collection.</value>
        private int IfcSolidsCount
        {
            get
            {
                // Like the building element count, this scans every instance in the store on each
                // read.
                IEnumerable<IfcSolidModel> solids = Store.Instances.OfType<IfcSolidModel>();
                return solids.Count();
            }
        }

        /// <summary>
        /// Gets the number of IFC structural analysis model instances.
        /// </summary>
        /// <value>The size of the IFC structural analysis model collection.</value>
        private int IfcStructuralAnalysisCount
        {
            get
            {
                // Counts every IfcStructuralAnalysisModel instance, scanning the store on each
                // read.
                IEnumerable<IfcStructuralAnalysisModel> analyticalModels = 
                    Store.Instances.OfType<IfcStructuralAnalysisModel>();
                return analyticalModels.Count();
            }
        }

        #region IfcVersionImporter Members

        /// <summary>
        /// Implements the IFC file import.
        /// </summary>
        /// <returns>
        /// The procedure action result.
        /// </returns>
        public override ActionResult Import()
        {
            // Element types are loaded before reinforcing elements; both steps add straight to
            // DataCenter rather than returning data.
            ImportBETypes();
            ImportReinforcingElements();
            // Ok is returned once both steps have run without throwing.
            return ActionResult.Ok;
        }

        #endregion

        /// <summary>
        /// Loads the Element Types.
        /// </summary>
        private void ImportBETypes()
        {
            // The query is lazy, so the Count below and the foreach each enumerate the store.
            var bElements = Store.Instances.OfType<IfcBuildingElement>();
            // An empty model returns here, before any progress text is shown.
            if (bElements.Count() <= 0)
            {
                return;
            }
            ProgressReporter.Text("Loading building elements...");
            ProgressReporter.Update();
            foreach (var ifcBE in bElements)
            {
                // Components such as reinforcing bars derive from IfcBuildingElementComponent and
                // are handled by ImportReinforcingElements, not here.
                if (ifcBE is IfcBuildingElementComponent)
                {
                    continue;
                }
                else
                {
                    // Classes with an empty branch, such as IfcCovering, IfcDoor, IfcRailing,
                    // IfcRamp or IfcStair, leave eType null and add nothing.
                    BEType eType = null;

                    if (ifcBE is IfcBeam)
                    {
                        eType = new BEBeamType(BEBeamSubtype.Beam, ifcBE.Name);
                    }
                    else if (ifcBE is IfcBuildingElementProxy)
                    {
                        eType = new BEProxyType(BEProxySubtype.ProxyGeneric, ifcBE.Name);
                    }
                    else if (ifcBE is IfcColumn)
                    {
                        eType = new BEColumnType(BEColumnSubtype.Column, ifcBE.Name);
                    }
                    else if (ifcBE is IfcCovering) { }
                    else if (ifcBE is IfcCurtainWall) { }
                    else if (ifcBE is IfcDoor) { }
                    else if (ifcBE is IfcFooting)
                    {
                        eType = new BEFootingType(BEFootingSubtype.Footing, ifcBE.Name);
                    }
                    else if (ifcBE is IfcMember)
                    {
                        eType = new BEMemberType(BEMemberSubtype.Member, ifcBE.Name);
                    }
                    else if (ifcBE is IfcPile)
                    {
                        eType = new BEPileType(BEPileSubtype.Generic, ifcBE.Name);
                    }
                    else if (ifcBE is IfcPlate)
                    {
                        eType = new BEPlateType(BEPlateSubtype.Generic, ifcBE.Name);
                    }
                    else if (ifcBE is IfcRailing) { }
                    else if (ifcBE is IfcRamp) { }
                    else if (ifcBE is IfcRampFlight)
                    {
                        eType = new BERampFlightType(BERampFlightSubtype.Generic, ifcBE.Name);
                    }
                    else if (ifcBE is IfcSlab)
                    {
                        eType = new BESlabType(BESlabSubtype.Slab, ifcBE.Name);
                    }
                    else if (ifcBE is IfcStair) { }
                    else if (ifcBE is IfcStairFlight)
                    {
                        eType = new BEStairFlightType(BEStairFlightSubtype.GenericStairFlight, ifcBE.Name);
                    }
                    else if (ifcBE is IfcWall)
                    {
                        // IfcWallStandardCase is a subclass of IfcWall, so it is tested inside the
                        // IfcWall branch.
                        if (ifcBE is IfcWallStandardCase)
                        {
                            SolveWallStandardCase((IfcWallStandardCase)ifcBE);
                            // Skips the add below, so a standard-case wall produces no BEWallType.
                            continue;
                        }
                        // Any other wall becomes a Phantom wall type named after the IFC element.
                        eType = new BEWallType(BEWallSubtype.Phantom, ifcBE.Name);
                    }

                    if (eType != null)
                    {
                        // Each element that maps to a type adds its own new instance, so two beams
                        // named alike give two BEBeamType entries.
                        DataCenter.Instance.ElementTypes.Add(eType);
                    }
                }
            }
        }

        /// <summary>
        /// Standard-case walls go through the solid extraction path instead of the type mapping
        /// used for other walls.
        /// </summary>
        private void SolveWallStandardCase(IfcWallStandardCase wall)
        {
            GetBuildingElementSolids(wall);
        }

        /// <summary>
        /// Returns null when no shape model is found. It returns a list, possibly empty, when the
        /// chosen model is not an IfcShapeRepresentation, for example a topology representation.
        /// </summary>
        private IEnumerable<GmSolid> GetBuildingElementSolids(IfcBuildingElement be)
        {
            var solids = new List<GmSolid>();
            IfcShapeModel shapeModel = GetShapeModel(be);
            if (shapeModel == null)
            {
                return null;
            }
            
            else if (shapeModel is IfcShapeRepresentation)
            {
                foreach (IfcRepresentationItem ifcRepresentation in GetBuildingElementRepresentations(shapeModel))
                {
                    // No operator is ever set here, so GetOrigin adds no local origin offset for
                    // these solids.
                    IfcCartesianTransformationOperator3D transOperator = null;
                    GmSolid solid = null;
                    // Items that are not geometric representation items are skipped and add no
                    // solid.
                    if (ifcRepresentation is IfcGeometricRepresentationItem)
                    {
                        solid = GetSolid(ifcRepresentation as IfcGeometricRepresentationItem, be.ObjectPlacement, transOperator);
                    }

                    if (solid != null)
                    {
                        solids.Add(solid);
                    }
                }
            }
            return solids;
        }

        /// <summary>
        /// Yields lazily, walking each representation reachable from the shape model and emitting
        /// the items of those that are IfcShapeRepresentation; other kinds are passed over.
        /// </summary>
        private IEnumerable<IfcRepresentationItem> GetBuildingElementRepresentations(IfcShapeModel shapeModel)
        {
            foreach (var representation in shapeModel.Representations)
            {
                if (representation is IfcShapeRepresentation)
                {
                    var shapeRepresentation = representation as IfcShapeRepresentation;
                    foreach (var representationItem in shapeRepresentation.Items)
                    {
                        yield return representationItem;
                    }
                }
            }
        }

        /// <summary>
        /// Only IfcLine is turned into a curve; every other curve type gives null to the caller.
        /// </summary>
        private GmCurve GetCurve(IfcCurve ifcCurve, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            if (ifcCurve is IfcLine)
            {
                return GetLine(ifcCurve as IfcLine, placement, transOperator);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a straight segment from the line's point along its direction, with length taken
        /// from the direction's magnitude. Example with LengthFactor 0.001, origin (0,0,0), Pnt
        /// (1000,0,0) and a direction of orientation (0,0,5) and magnitude 2000: length is 2 and
        /// the orientation normalizes to (0,0,1). The start is (1,0,0) and the end is (1,0,2).
        /// </summary>
        private GmLineCurve GetLine(IfcLine ifcLine, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            double length = ifcLine.Dir.Magnitude * LengthFactor;

            // Normalizing makes the orientation's own length irrelevant; only Magnitude sets the
            // segment length.
            XbimVector3D xbimOri = ifcLine.Dir.Orientation.XbimVector3D().Normalized();
            CcPoint3d originPoint = GetOrigin(placement, transOperator);

            // The line point is scaled and shifted by the element origin; no rotation from the
            // placement is applied.
            double xStart = originPoint.X + ifcLine.Pnt.X * LengthFactor;
            double yStart = originPoint.Y + ifcLine.Pnt.Y * LengthFactor;
            double zStart = originPoint.Z + ifcLine.Pnt.Z * LengthFactor;

            double xEnd = xStart + xbimOri.X * length;
            double yEnd = yStart + xbimOri.Y * length;
            double zEnd = zStart + xbimOri.Z * length;

            GmPoint pStart = new GmPoint(new CcPoint3d(xStart, yStart, zStart));
            // Both end points are registered in DataCenter before the curve is built from their
            // coordinates.
            DataCenter.Instance.GmPoints.Add(pStart);
            GmPoint pEnd = new GmPoint(new CcPoint3d(xEnd, yEnd, zEnd));
            DataCenter.Instance.GmPoints.Add(pEnd);

            GmLineCurve gmLine = new GmLineCurve(new CcLineCurve(pStart.CcPoint, pEnd.CcPoint));
            // The curve is registered as well, so callers receive an object already stored in
            // DataCenter.
            DataCenter.Instance.GmCurves.Add(gmLine, true);

            return gmLine;
        }

        /// <summary>
        /// Only the Location point of the relative placement is read. Its axis directions and the
        /// placement it is relative to do not enter the result. Example with LengthFactor 0.01,
        /// Location (100,200,0) and no operator: the result is (1,2,0).
        /// </summary>
        private CcPoint3d GetOrigin(IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            // A placement that is not an IfcLocalPlacement, or a relative placement that is not
            // 3D, leaves the location part at zero.
            IfcAxis2Placement3D ifcPlacement = placement is IfcLocalPlacement ? ((IfcLocalPlacement)placement).RelativePlacement as IfcAxis2Placement3D : null;

            double xStart = ifcPlacement == null ? 0 : ifcPlacement.Location.X * LengthFactor;
            double yStart = ifcPlacement == null ? 0 : ifcPlacement.Location.Y * LengthFactor;
            double zStart = ifcPlacement == null ? 0 : ifcPlacement.Location.Z * LengthFactor;

            // The operator's LocalOrigin, scaled the same way, is added on top of the placement
            // location.
            xStart += (transOperator == null) ? 0 : transOperator.LocalOrigin.X * LengthFactor;
            yStart += (transOperator == null) ? 0 : transOperator.LocalOrigin.Y * LengthFactor;
            zStart += (transOperator == null) ? 0 : transOperator.LocalOrigin.Z * LengthFactor;

            return new CcPoint3d(xStart, yStart, zStart);
        }

        /// <summary>
        /// Loads the Reinforcing Elements.
        /// </summary>
        private void ImportReinforcingElements()
        {
            // The count check avoids calling ImportRebars when the store holds no reinforcing
            // bars.
            IEnumerable<IfcReinforcingBar> rBars = Store.Instances.OfType<IfcReinforcingBar>();
            if (rBars.Count() > 0)
            {
                ImportRebars(rBars);
            }
        }

        private void ImportRebars(IEnumerable<IfcReinforcingBar> rebars)
        {
        }

        /// <summary>
        /// Gets the Shape Model.
        /// </summary>
        /// <param name="bElement">The BE Element.</param>
        /// <returns>The IFCShapeModel.</returns>
        private IfcShapeModel GetShapeModel(IfcBuildingElement bElement)
        {
            // An element without a Representation has no geometry. Only its shape models are taken
            // into account.
            if (bElement.Representation == null)
            {
                Log.Error("No geometry found");
                return null;
            }
            // Shape models are filtered from the element's representations; any other
            // representation type is ignored when choosing.
            var shapeModels = bElement.Representation.Representations.OfType<IfcShapeModel>();
            var shapeModelsCount = shapeModels.Count();
            if (shapeModelsCount == 0)
            {
                Log.Error("No geometry found");
                return null;
            }
            else if (shapeModelsCount == 1)
            {
                // With exactly one shape model it is returned without checking its kind.
                return shapeModels.First();
            }

            // With several models, an IfcShapeRepresentation is preferred and then an
            // IfcTopologyRepresentation. For example, with one of each, the shape representation
            // is returned.
            Log.Warning("More geometries found");
            var shapeRepresentations = shapeModels.OfType<IfcShapeRepresentation>();
            if (shapeRepresentations.Count() > 0)
            {
                return shapeRepresentations.First();
            }

            var topologyRepresentations = shapeModels.OfType<IfcTopologyRepresentation>();
            if (topologyRepresentations.Count() > 0)
            {
                return topologyRepresentations.First();
            }
            // Reached when the several models include neither kind; the caller then treats the
            // element as having no geometry.
            return null;
        }

        /// <summary>
        /// Only faceted B-reps are dispatched; other geometric items return null and are dropped by
        /// GetBuildingElementSolids.
        /// </summary>
        private GmSolid GetSolid(IfcGeometricRepresentationItem solid, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            if (solid is IfcFacetedBrep)
            {
                return GetFacetedBrepSolid(solid as IfcFacetedBrep, placement, transOperator);
            }
            return null;
        }

        private GmFacetedBrepSolid GetFacetedBrepSolid(IfcFacetedBrep brep, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            // The origin is computed with the same placement-plus-operator sum used by GetLine.
            CcPoint3d originPoint = GetOrigin(placement, transOperator);

            foreach (var ifcFace in (brep.Outer as IfcConnectedFaceSet).CfsFaces)
            {
                var bounds = ifcFace.Bounds.Count;
            }

            return null;
        }
    }
}
