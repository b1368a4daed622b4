/*
 * Reads an IFC4 model held in the base importer's Store and turns its building elements into
 * preprocessor element types registered in the DataCenter singleton. Import runs three steps in a
 * fixed order: profiles, then building elements, then reinforcing bars, and it reports progress
 * through ProgressReporter. For each building element, the IFC class picks an element type and
 * subtype, GetShapeModel picks one representation and GetBuildingElementSolids walks its items.
 * The element type is added to the data center only when at least one solid comes back.
 * Coordinates are scaled by the shared LengthFactor before points and curves are stored in the
 * DataCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.StructuralElementsDomain;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    /// <summary>
    /// Represents an object for importing IFC 4 files.
    /// </summary>
    [Obsolete]
    public sealed class Ifc4Importer : IfcVersionImporter
    {
        #region Private methods
        #region Import of building elements

        /// <summary>
        /// Imports IFC building elements and saves them into the data center.
        /// </summary>
        private void ImportBuildingElements()
        {
            // OfType is lazy, so Count() and the foreach below each enumerate the store's
            // instances.
            IEnumerable<IfcBuildingElement> buildingElements = Store.Instances.OfType<IfcBuildingElement>();
            if (buildingElements != null && buildingElements.Count() > 0)
            {
                // The progress text is shown once, and only when the model holds at least one
                // building element.
                ProgressReporter.Text("Loading building elements...");
                ProgressReporter.Update();

                foreach (IfcBuildingElement buildingElement in buildingElements)
                {
                    BEType beType = null;
                    // Name is an optional IFC attribute; when it is absent, null is passed to the
                    // type constructor.
                    string name = buildingElement.Name.HasValue ? (string)buildingElement.Name.Value : null;

                    // Each IFC class maps to a fixed subtype: most map to a concrete subtype, but
                    // a ramp flight maps to steel. IfcStair and any class not listed are skipped.
                    if (buildingElement is IfcBeam)
                        beType = new BEBeamType(BEBeamSubtype.BeamConcrete, name);
                    else if (buildingElement is IfcBuildingElementProxy)
                        beType = new BEProxyType(BEProxySubtype.Proxy, name);
                    else if (buildingElement is IfcColumn)
                        beType = new BEColumnType(BEColumnSubtype.ColumnConcrete, name);
                    else if (buildingElement is IfcFooting)
                        beType = new BEFootingType(BEFootingSubtype.FootingConcrete, name);
                    else if (buildingElement is IfcMember)
                        beType = new BEMemberType(BEMemberSubtype.MemberConcrete, name);
                    else if (buildingElement is IfcPile)
                        beType = new BEPileType(BEPileSubtype.PileConcrete, name);
                    else if (buildingElement is IfcPlate)
                        beType = new BEPlateType(BEPlateSubtype.PlateConcrete, name);
                    else if (buildingElement is IfcRampFlight)
                        beType = new BERampFlightType(BERampFlightSubtype.RampFlightSteel, name);
                    else if (buildingElement is IfcSlab)
                        beType = new BESlabType(BESlabSubtype.SlabConcrete, name);
                    else if (buildingElement is IfcStair)
                        continue;
                    else if (buildingElement is IfcStairFlight)
                        beType = new BEStairFlightType(BEStairFlightSubtype.StairFlightConcrete, name);
                    else if (buildingElement is IfcWall)
                    {
                        // IfcWallStandardCase derives from IfcWall, so it has to be tested inside
                        // the IfcWall branch. It goes to SolveWallStandardCase and never reaches
                        // the registration below.
                        if (buildingElement is IfcWallStandardCase)
                        {
                            SolveWallStandardCase(buildingElement as IfcWallStandardCase);
                            continue;
                        }
                        else
                            beType = new BEWallType(BEWallSubtype.WallConcrete, name);
                    }
                    else
                        continue;

                    if (beType == null)
                        continue;

                    // This yields null when the element has no usable shape model, and an empty
                    // list when none of its items yields a solid.
                    IEnumerable<GmSolid> solids = GetBuildingElementSolids(buildingElement);

                    // ImportedId is set to the IFC entity label before the type is added, so the
                    // stored type keeps its link to the source entity.
                    if (solids != null && solids.Count() > 0)
                    {
                        // store the ifc id
                        beType.ImportedId = buildingElement.EntityLabel;

                        DataCenter.Instance.ElementTypes.Add(beType);

                        foreach (GmSolid solid in solids)
                            beType.AddGmObject(solid, true);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the solids of a standard-case wall through GetBuildingElementSolids, the same
        /// path the other element kinds use.
        /// </summary>
        void SolveWallStandardCase(IfcWallStandardCase wall)
        {
            IEnumerable<GmSolid> solids = GetBuildingElementSolids(wall);
        }

        /// <summary>
        /// Only an IfcShapeRepresentation contributes items; a topology model selected by
        /// GetShapeModel gives an empty list. Each geometric item is passed with the element's own
        /// ObjectPlacement.
        /// </summary>
        IEnumerable<GmSolid> GetBuildingElementSolids(IfcBuildingElement be)
        {
            List<GmSolid> solids = new List<GmSolid>();

            IfcShapeModel shapeModel = GetShapeModel(be);
            if (shapeModel == null)
                return null;

            if (shapeModel as IfcShapeRepresentation != null)
            {
                foreach (IfcRepresentationItem representationItem in GetBuildingElementRepresentations(shapeModel))
                {
                    // The operator stays null, so GetOrigin adds only the placement offset.
                    IfcCartesianTransformationOperator3D transOp = null;

                    GmSolid solid = null;
                    if (representationItem is IfcGeometricRepresentationItem)
                        solid = GetSolid(representationItem as IfcGeometricRepresentationItem, be.ObjectPlacement, transOp);

                    if (solid != null)
                        solids.Add(solid);
                }
            }

            return solids;
        }

        /// <summary>
        /// This yields nothing for any shape model other than IfcShapeRepresentation.
        /// </summary>
        private IEnumerable<IfcRepresentationItem> GetBuildingElementRepresentations(IfcShapeModel shapeModel)
        {
            if (shapeModel as IfcShapeRepresentation != null)
            {
                foreach (IfcRepresentationItem item in shapeModel.Items)
                    yield return item;
            }
        }

        /// <summary>
        /// Only IfcLine is converted; every other curve type gives null.
        /// </summary>
        private GmCurve GetCurve(IfcCurve ifcCurve, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            if (ifcCurve is IfcLine)
                return GetLine(ifcCurve as IfcLine, placement, transOperator);

            return null;
        }

        /// <summary>
        /// Builds a segment from Pnt along Dir, with length Magnitude, both offset by the placement
        /// origin. Example: LengthFactor 0.001, Magnitude 2000, Orientation (0,3,0), Pnt (1000,0,0)
        /// and origin (1,2,3). The start is (2,2,3), the length is 2 and the end is (2,4,3).
        /// </summary>
        private GmLineCurve GetLine(IfcLine ifcLine, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            double mag = ifcLine.Dir.Magnitude * LengthFactor;
            XbimVector3D or = ifcLine.Dir.Orientation.XbimVector3D();
            // The direction is normalized so that the segment length comes only from the scaled
            // magnitude.
            or = or.Normalized();

            CcPoint3d origin = GetOrigin(placement, transOperator);

            double x = origin.X + (ifcLine.Pnt.X * LengthFactor);
            double y = origin.Y + (ifcLine.Pnt.Y * LengthFactor);
            double z = origin.Z + (ifcLine.Pnt.Z * LengthFactor);

            double x2 = x + or.X * mag;
            double y2 = y + or.Y * mag;
            double z2 = z + or.Z * mag;

            // Both end points are registered in the DataCenter before the curve, which is built
            // from their CcPoint values.
            GmPoint gmPoint1 = new GmPoint(new CcPoint3d(x, y, z), null);
            DataCenter.Instance.GmPoints.Add(gmPoint1);
            GmPoint gmPoint2 = new GmPoint(new CcPoint3d(x2, y2, z2), null);
            DataCenter.Instance.GmPoints.Add(gmPoint2);

            GmLineCurve curve = new GmLineCurve(new CcLineCurve(gmPoint1.CcPoint, gmPoint2.CcPoint), null, null);
            DataCenter.Instance.GmCurves.Add(curve, true);

            return curve;
        }

        /// <summary>
        /// Adds the scaled Location of this placement's own relative placement and the scaled
        /// LocalOrigin of the operator. Example: Location (100,0,50), LengthFactor 0.01 and no
        /// operator give (1,0,0.5).
        /// </summary>
        CcPoint3d GetOrigin(IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            // A placement that is not an IfcLocalPlacement, or a relative placement that is not
            // an IfcAxis2Placement3D, contributes a zero offset.
            var rp = placement is IfcLocalPlacement ? ((IfcLocalPlacement)placement).RelativePlacement as IfcAxis2Placement3D : null;
            double x = rp == null ? 0 : rp.Location.X * LengthFactor;
            double y = rp == null ? 0 : rp.Location.Y * LengthFactor;
            double z = rp == null ? 0 : rp.Location.Z * LengthFactor;

            // A null operator adds no offset.
            x += transOperator == null ? 0 : transOperator.LocalOrigin.X * LengthFactor;
            y += transOperator == null ? 0 : transOperator.LocalOrigin.Y * LengthFactor;
            z += transOperator == null ? 0 : transOperator.LocalOrigin.Z * LengthFactor;

            return new CcPoint3d(x, y, z);
        }
        #endregion

        #region Import of profiles
        private void ImportProfiles()
        {
        }

        #endregion

        #region Import of reinforcing elements
        private void ImportReinforcingElements()
        {
            // OfType returns a sequence rather than null, so only the count is checked.
            IEnumerable<IfcReinforcingBar> ifcRebars = Store.Instances.OfType<IfcReinforcingBar>();
            if (ifcRebars.Count() > 0)
                ImportRebars(ifcRebars);
        }

        private void ImportRebars(IEnumerable<IfcReinforcingBar> rebars)
        {
            // Reached only when the store holds at least one IfcReinforcingBar.
            ProgressReporter.Text("Loading rebars...");
            ProgressReporter.Update();

            foreach (IfcReinforcingBar bar in rebars)
            {
            }
        }

        /// <summary>
        /// Unlike GetBuildingElementRepresentations, this also yields the items of an
        /// IfcTopologyRepresentation.
        /// </summary>
        IEnumerable<IfcRepresentationItem> GetRebarRepresentations(IfcShapeModel shapeModel)
        {
            if (shapeModel as IfcShapeRepresentation != null)
            {
                foreach (IfcRepresentationItem item in shapeModel.Items)
                    yield return item;
            }
            else if (shapeModel as IfcTopologyRepresentation != null)
            {
                foreach (IfcRepresentationItem item in (shapeModel as IfcTopologyRepresentation).Items)
                    yield return item;
            }
        }
        #endregion

        /// <summary>
        /// With no shape model, this logs an error and returns null. With exactly one, it returns
        /// that one whatever its kind. With several, it logs a warning and prefers the first
        /// IfcShapeRepresentation, then the first IfcTopologyRepresentation. For example,
        /// [topology, shape] gives the shape model.
        /// </summary>
        private IfcShapeModel GetShapeModel(IfcBuildingElement bElement)
        {
            // An element without a Representation has no geometry and is skipped.
            if (bElement.Representation == null)
                return null;
            // Representations can hold models other than IfcShapeModel; these are filtered out
            // here.
            IEnumerable<IfcShapeModel> shapeModels = bElement.Representation.Representations.OfType<IfcShapeModel>();

            int count = shapeModels.Count();

            if (count == 0)
            {
                Log.Error("No geometry found", null);
                return null;
            }
            else if (count == 1)
                return shapeModels.First();
            else
            {
                Log.Warning("More geometries found", null);
                IEnumerable<IfcShapeRepresentation> shapeRepresentations = shapeModels.OfType<IfcShapeRepresentation>();
                if (shapeRepresentations.Count() > 0)
                    return shapeRepresentations.First();

                IEnumerable<IfcTopologyRepresentation> topologyRepresentations = shapeModels.OfType<IfcTopologyRepresentation>();
                if (topologyRepresentations.Count() > 0)
                    return topologyRepresentations.First();
            }

            return null;
        }

        private GmSolid GetSolid(IfcGeometricRepresentationItem solid, IfcObjectPlacement placement, IfcCartesianTransformationOperator3D transOperator)
        {
            return null;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Initializes a new instance of the IFC importer.
        /// </summary>
        /// <param name="ifcStore">IFC store</param>
        /// <param name="log">Log info</param>
        public Ifc4Importer(IfcStore ifcStore, Log log) : base(ifcStore, log)
        {
        }

        /// <summary>
        /// Each read enumerates the whole store again.
        /// </summary>
        private int IfcBuildingElementsCount => Store.Instances.OfType<IfcBuildingElement>().Count();
        private int IfcSolidsCount => Store.Instances.OfType<IfcSolidModel>().Count();

        /// <summary>
        /// Begins actual import based on the IFC store.
        /// </summary>
        /// <returns>The result of import action</returns>
        public override ActionResult Import()
        {
            // The steps run in this fixed order, and Success is returned without checking what
            // they produced.
            ImportProfiles();
            ImportBuildingElements();
            ImportReinforcingElements();

            return ActionResult.Success;
        }
        #endregion
    }
}
