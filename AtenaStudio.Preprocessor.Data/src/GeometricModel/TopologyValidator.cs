/*
 * Validates and, on request, repairs the consistency of the geometric model held by DataCenter.
 * Each Gm entity is compared with its Cc geometry counterpart and with its two-way links to
 * element types, monitors, boundary conditions, selections, FE mesh parameters, parents, holes and
 * trims. CheckCompleteGeometryValidity sets the repair flag, copies every geometry collection into
 * static hash sets, then runs the per-type geometry checks followed by the analytic-model link
 * checks; the geometry checks read those sets for their database-membership rules, so it must run
 * first. Every single rule goes through checkItem, which tests a predicate, runs a repair only in
 * repair mode, re-tests, logs a success or error message and records the entity as repaired or
 * unrepaired. Missing entities are put back into DataCenter and into the hash sets by
 * addItemToDatabase, and a failing entity is highlighted, which later nested checks use to skip
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Commands;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Class of static methods for project geometry and properties validation.
    /// </summary>
    public static class TopologyValidator
    {
        #region private static fields

        /// <summary>
        /// HashSet of all points in a database.
        /// </summary>
        private static HashSet<GmPoint> _gmPoints;

        /// <summary>
        /// HashSet of all curves in a database.
        /// </summary>
        private static HashSet<GmCurve> _gmCurves;

        /// <summary>
        /// HashSet of all surfaces in a database.
        /// </summary>
        private static HashSet<GmSurface> _gmSurfaces;

        /// <summary>
        /// HashSet of all solids in a database.
        /// </summary>
        private static HashSet<GmSolid> _gmSolids;

        /// <summary>
        /// HashSet of all 2d interfaces in a database.
        /// </summary>
        private static HashSet<GmInterface2d> _gmInterfaces2d;

        /// <summary>
        /// HashSet of all 3d interfaces in a database.
        /// </summary>
        private static HashSet<GmInterface3d> _gmInterfaces3d;

        /// <summary>
        /// True, if the validator try to repair the errors.
        /// </summary>
        private static bool _tryToRepair;

        /// <summary>
        /// List of all objects, which have been repaired during an action of a private method checkItem.
        /// </summary>
        private static EntitiesGroup _repairedEntities;

        /// <summary>
        /// List of all objects, which have been tried to repair during an action of a private method checkItem, but the objects have not been repaired anyway.
        /// </summary>
        private static EntitiesGroup _unrepairedEntities;

        #endregion

        #region check geometry validity

        /// <summary>
        /// Checks and repairs complete validity of the geometric project.
        /// (geometric entities and materials of properties).
        /// </summary>
        /// <param name="tryToRepair">
        /// True, if the validator should try to repair the errors.
        /// </param>
        public static void CheckCompleteGeometryValidity(bool tryToRepair = false)
        {
            // Stored in a static field because checkItem reads it for every rule. With false, no
            // repair action ever runs and each failed rule is only logged as an error and returns
            // false.
            _tryToRepair = tryToRepair;

            // The repaired and unrepaired groups are created only in repair mode, and checkItem
            // adds to them only in that mode, so a check-only run never touches them. After a
            // repair run they keep that run's entities until the next repair run replaces them
            // with fresh groups.
            if (_tryToRepair)
            {
                _repairedEntities = new EntitiesGroup();
                _unrepairedEntities = new EntitiesGroup();
            }

            // These copies turn every "is it in the database" rule into a hash lookup.
            // addItemToDatabase adds to them whenever it puts an entity into DataCenter, so a
            // repaired membership rule passes when it is re-tested. The public Check methods that
            // test membership read these sets, so they must be filled here before any of those
            // methods is used.
            _gmPoints = new HashSet<GmPoint>(DataCenter.Instance.GmPoints);
            _gmCurves = new HashSet<GmCurve>(DataCenter.Instance.GmCurves);
            _gmSurfaces = new HashSet<GmSurface>(DataCenter.Instance.GmSurfaces);
            _gmSolids = new HashSet<GmSolid>(DataCenter.Instance.GmSolids);
            _gmInterfaces2d = new HashSet<GmInterface2d>(DataCenter.Instance.GmInterfaces2d);
            _gmInterfaces3d = new HashSet<GmInterface3d>(DataCenter.Instance.GmInterfaces3d);

            // Entity kinds are checked from points up to 3d interfaces. The collection overload
            // highlights every entity that fails, and the nested checks of surfaces, curves and
            // points skip highlighted entities, so a bad point found in the point pass is not
            // reported again by every curve and surface that uses it. Each call passes true, so
            // points also check that their parent curves are in the database.
            CheckGeometryValidity(_gmPoints, true);
            CheckGeometryValidity(_gmCurves, true);
            CheckGeometryValidity(_gmSurfaces, true);
            CheckGeometryValidity(_gmSolids, true);
            CheckGeometryValidity(_gmInterfaces2d, true);
            CheckGeometryValidity(_gmInterfaces3d, true);


            // element types links check
            foreach (ElementType eltype in DataCenter.Instance.ElementTypes)
            {
                // The boolean results of these link checks are discarded here. Their outcome
                // reaches the user only through the messages that checkItem logs and, in repair
                // mode, through the repaired and unrepaired groups.
                CheckElementTypeLinks(eltype);
            }

            // loab cases links check
            foreach (AmLoadCase loadCase in DataCenter.Instance.AmLoadCases)
            {
                // Each load case is checked from its own side: every condition it lists must point
                // back to it. The reverse direction, from each condition to its load case, is
                // covered by the next loop.
                CheckAmLoadCaseLinks(loadCase);
            }

            // boundary conditions links check
            foreach (AmCondition bc in DataCenter.Instance.AmConditions)
            {
                // Runs after the load-case pass. In repair mode, a condition whose load case was
                // just reset by SetLoadCase is therefore tested against its updated link.
                CheckAmConditionLinks(bc);
            }

            // monitors links check
            foreach (AmMonitor monitor in DataCenter.Instance.AmMonitors)
            {
                // Monitors, selections and FE mesh parameters are checked from their own side
                // only: every geometry they list must link back to them. The opposite direction,
                // from a geometry to these objects, is covered per entity in
                // CheckGeometryDeepValidity.
                CheckAmMonitorLinks(monitor);
            }

            // selections links check
            foreach (AmSelection selection in DataCenter.Instance.AmSelections)
            {
                CheckAmSelectionLinks(selection);
            }

            // FE Mesh params links check
            foreach (FEMeshParams feParams in DataCenter.Instance.FEMeshParams)
            {
                // An FE parameter set is accepted by a geometry in any of its four FE mesh slots.
                // See CheckFEMeshParameters.
                CheckFEMeshParameters(feParams);
            }
        }

        /// <summary>
        /// Checks and repairs deep validity of the geometry entity.
        /// </summary>
        /// <param name="entityName">
        /// Name of geometry entity.
        /// </param>
        /// <param name="gmObject">
        /// Geometry entity.
        /// </param>
        /// <returns>
        /// True, if the geometry entity is valid.
        /// </returns>
        private static bool CheckGeometryDeepValidity(string entityName, GmObject gmObject)
        {
            // The three Cc rules below have no repair action and fail at once with an error
            // message. Every later rule either compares against the Cc geometry and its B-rep or
            // repairs by reloading from them.
            if (gmObject.CcGeometry == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("{0} {1} has not defined CcGeometry", entityName, gmObject.Id));
                return false;
            }

            if (gmObject.CcGeometry.Brep == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("{0} {1} has not defined B-rep", entityName, gmObject.Id));
                return false;
            }

            // Relies on the Cc geometry's own validity flag. An invalid Cc geometry fails the
            // entity before any link rule is tried.
            if (!gmObject.CcGeometry.IsValid)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("{0} {1} has invalid CcGeometry", entityName, gmObject.Id));
                return false;
            }

            // check identificators of entities
            if (!checkItem(gmObject,
                          g => g.CcGeometry.Id == g.Id,
                          string.Format("{0} {1} has repaired Id to be same as its CcGeometry Id {2}", entityName, gmObject.Id, gmObject.CcGeometry.Id),
                          string.Format("{0} {1} has different Id against to CcGeometry Id {2}", entityName, gmObject.Id, gmObject.CcGeometry.Id),
                          g =>
                          {
                              // The repair picks a direction by sign. A positive Gm Id with a
                              // negative Cc Id is copied to the Cc side: Gm 5 and Cc -1 gives Cc
                              // 5. A non-negative Gm Id with a positive Cc Id takes the Cc Id: Gm
                              // 0 and Cc 7, or Gm 5 and Cc 7, both give Gm 7. Any other pair, such
                              // as a Cc Id of 0 or a negative Gm Id, is left unchanged, so the
                              // re-test fails and the entity is logged as unrepaired. Both
                              // messages were formatted before the repair, so they show the old
                              // Ids.
                              if (gmObject.Id > 0 && gmObject.CcGeometry.Id < 0)
                              {
                                  gmObject.CcGeometry.Id = gmObject.Id;
                              }
                              else if (gmObject.Id >= 0 && gmObject.CcGeometry.Id > 0)
                              {
                                  // repair
                                  gmObject.IdLock = AccessLocks.EntityIdLock;
                                  // SetId runs while IdLock holds EntityIdLock. The lock is set to
                                  // None afterwards, whatever value it had before the repair.
                                  gmObject.SetId(gmObject.CcGeometry.Id);
                                  gmObject.IdLock = AccessLocks.None;
                              }
                          }))
                return false;

            // check Brep owner
            if (!checkItem(gmObject,
                          g => g.CcBrep.Owner == gmObject.CcGeometry,
                          string.Format("{0} {1} has repaired Owner of B-rep.", entityName, gmObject.Id),
                          string.Format("Brep of {0} {1} has not owner same as CcGeometry", entityName, gmObject.Id),
                          g => gmObject.CcBrep.SetOwnerIfInconsintencyExists(gmObject.CcGeometry)))
                return false;

            // check element type link
            if (!checkItem(gmObject,
                          g => g.ElementType == null || g.ElementType.GeometryEntities.Contains(g),
                          string.Format("Element type {0} has repaired link to {1} {2}.", gmObject.ElementType != null ? gmObject.ElementType.Id : 0, entityName, gmObject.Id),
                          string.Format("{0} {1} has link to element type {2} but element type doesn't link to {0}.", entityName, gmObject.Id, gmObject.ElementType != null ? gmObject.ElementType.Id : 0, entityName.ToLower()),
                          g =>
                          {
                              // This action runs only when ElementType is non-null, because the
                              // condition accepts a null element type. The re-test checks that
                              // AddGmObject made the element type's GeometryEntities contain the
                              // entity.
                              g.ElementType.AddGmObject(g, false);
                          }))
                return false;

            // check points monitors links
            foreach (AmMonitor monitor in gmObject.AmMonitors)
            {
                // Each monitor the entity points to must list the entity in AssignedGeometry. The
                // first monitor that stays unlinked returns false, so the condition, selection and
                // FE mesh rules after it are not evaluated for this entity.
                if (!checkItem(gmObject,
                              g => monitor.AssignedGeometry.Contains(g),
                              string.Format("Monitor {0} has repaired link to {1} {2}.", monitor.Id, entityName, gmObject.Id),
                              string.Format("{0} {1} has link to monitor {2} but monitor doesn't link to {0}.", entityName, gmObject.Id, monitor.Id, entityName.ToLower()),
                              g => monitor.AddGeometrySubject(g, false)))
                    return false;
            }

            // check points boundary conditions links
            foreach (AmCondition bc in gmObject.AmConditions)
            {
                // Same back-link rule for boundary conditions, repaired through AddGeometrySubject
                // with the same false argument as the monitor repair.
                if (!checkItem(gmObject,
                               g => bc.AssignedGeometry.Contains(g),
                               string.Format("Boundary condition {0} has repaired link to {1} {2}.", bc.Id, entityName, gmObject.Id),
                               string.Format("{0} {1} has link to boundary condition {2} but boundary condition doesn't link to {0}.", entityName, gmObject.Id, bc.Id, entityName.ToLower()),
                               g => bc.AddGeometrySubject(g, false)))
                    return false;
            }

            // check selection link
            if (gmObject.AmSelection != null)
            {
                // Only a non-null selection is checked. The message arguments read AmSelection.Id
                // while being formatted, before checkItem runs, which is why they must stay inside
                // this null guard.
                if (!checkItem(gmObject,
                              g => g.AmSelection.AssignedGeometry.Contains(g),
                              string.Format("Selection {0} has repaired link to {1} {2}.", gmObject.AmSelection.Id, entityName, gmObject.Id),
                              string.Format("{0} {1} has link to selection {2} but selection doesn't link to {0}.", entityName, gmObject.Id, gmObject.AmSelection.Id, entityName.ToLower()),
                              g => g.AmSelection.AddGeometrySubject(g, false)))
                    return false;
            }


            // check links with fe mesh params
            List<FEMeshParams> feMeshParamsList = new List<FEMeshParams>();

            // FE mesh size parameters
            if (gmObject.FEMeshSizeParams != null)
                feMeshParamsList.Add(gmObject.FEMeshSizeParams);

            // FE mesh type parameters
            if (gmObject.FEMeshTypeParams != null)
                feMeshParamsList.Add(gmObject.FEMeshTypeParams);

            // FE mesh extrusion parameters
            if (gmObject.FEMeshExtrusionParams != null)
                feMeshParamsList.Add(gmObject.FEMeshExtrusionParams);

            // FE mesh advanced parameters
            if (gmObject.FEMeshAdvancedParams != null)
                feMeshParamsList.Add(gmObject.FEMeshAdvancedParams);


            // The list holds at most four entries, one per non-null FE mesh slot. A parameter set
            // assigned to two slots appears twice and is simply checked twice.
            foreach (FEMeshParams feParam in feMeshParamsList)
            {
                // Each parameter set must list the entity in GeometryEntities. The message also
                // reads feParam.Name, and it is formatted even when the link is correct.
                if (!checkItem(gmObject,
                        g => feParam.GeometryEntities.Contains(g),
                        string.Format("FE mesh parameters {0} has repaired link to {1} {2}.", feParam.Id, entityName, gmObject.Id),
                        string.Format("{0} {1} has link to FE params {2} (\"{3}\") but FE params doesn't link to {4}.", entityName, gmObject.Id, feParam.Id, feParam.Name, entityName.ToLower()),
                        g =>
                        {
                            // AddGmObject is called with false, as in the element type repair, and
                            // the re-test again looks the entity up in GeometryEntities.
                            feParam.AddGmObject(g, false);
                        }))
                    return false;
            }


            // True means every rule held or, in repair mode, was repaired. The type-specific
            // checks in the callers continue only in that case.
            return true;
        }

        /// <summary>
        /// Checks and repairs deep validity of the 3d interface.
        /// </summary>
        /// <param name="interface3d">
        /// 3d interface.
        /// </param>
        /// <returns>
        /// True, if the 3d interface is valid.
        /// </returns>
        public static bool CheckInterface3dValidity(GmInterface3d interface3d)
        {
            // The shared Gm/Cc and link rules run first; a failing 3d interface returns before its
            // surfaces are examined.
            if (!CheckGeometryDeepValidity("Interface 3d", interface3d))
                return false;

            // first surface setting
            if (!checkItem(interface3d,
                            i => i.FirstSurface != null,
                            string.Format("Interface 3d {0} has loaded a first surface.", interface3d.Id),
                            string.Format("Interface 3d {0} has not a first surface.", interface3d.Id),
                            i =>
                            {
                                // Both null rules repair by reloading every link from the Cc
                                // geometry. One reload may therefore fill both surfaces, in which
                                // case the second rule passes on its first test and logs nothing.
                                i.LoadLinksFromCcGeometry();
                            }))
                return false;


            // second surface setting
            if (!checkItem(interface3d,
                            i => i.SecondSurface != null,
                            string.Format("Interface 3d {0} has loaded a second surface.", interface3d.Id),
                            string.Format("Interface 3d {0} has not a second surface.", interface3d.Id),
                            i =>
                            {
                                // Must pass before the rules below. Their messages read
                                // SecondSurface.Id, and those messages are formatted before the
                                // condition is evaluated.
                                i.LoadLinksFromCcGeometry();
                            }))
                return false;


            // first surface link
            if (!checkItem(interface3d,
                            i => i.FirstSurface.ParentInterface == i,
                            string.Format("First surface {0} of interface 3d {1} has been linked to this interface 3d {1}.", interface3d.FirstSurface.Id, interface3d.Id),
                            string.Format("Interface 3d {0} has link to a first surface {1}, but the first surface has not link to interface 3d.", interface3d.Id, interface3d.FirstSurface.Id),
                            i =>
                            {
                                // The repair sets this interface as the surface's parent
                                // interface. The re-test compares the surface's ParentInterface
                                // with the interface by reference.
                                i.FirstSurface.SetParentInterface(i, false);
                            }))
                return false;


            // second surface link
            if (!checkItem(interface3d,
                            i => i.SecondSurface.ParentInterface == i,
                            string.Format("Second surface {0} of interface 3d {1} has been linked to this interface 3d {1}.", interface3d.SecondSurface.Id, interface3d.Id),
                            string.Format("Interface 3d {0} has link to a second surface {1}, but the second surface has not link to interface 3d.", interface3d.Id, interface3d.SecondSurface.Id),
                            i =>
                            {
                                // Same parent-interface repair for the second surface.
                                i.SecondSurface.SetParentInterface(i, false);
                            }))
                return false;


            // a first surface added to a database
            if (!checkItem(interface3d,
                            i => _gmSurfaces.Contains(interface3d.FirstSurface),
                            string.Format("First surface {0} of interface 3d {1} has been added to the database", interface3d.FirstSurface.Id, interface3d.Id),
                            string.Format("First surface {0} of interface 3d {1} is not in database.", interface3d.FirstSurface.Id, interface3d.Id),
                            i =>
                            {
                                // addItemToDatabase puts the surface into
                                // DataCenter.Instance.GmSurfaces and into _gmSurfaces, and the
                                // re-test reads that set. An invalid surface is not added, so the
                                // rule then fails.
                                addItemToDatabase(i.FirstSurface, DataCenter.Instance.GmSurfaces);
                            }))
                return false;


            // a second surface added to a database
            if (!checkItem(interface3d,
                            i => _gmSurfaces.Contains(interface3d.SecondSurface),
                            string.Format("Second surface {0} of interface 3d {1} has been added to the database", interface3d.SecondSurface.Id, interface3d.Id),
                            string.Format("Second surface {0} of interface 3d {1} is not in database.", interface3d.SecondSurface.Id, interface3d.Id),
                            i =>
                            {
                                // Same database repair for the second surface.
                                addItemToDatabase(i.SecondSurface, DataCenter.Instance.GmSurfaces);
                            }))
                return false;

            // True means both surfaces exist, point back to this interface and are present in the
            // surface set.
            return true;
        }

        /// <summary>
        /// Checks and repairs deep validity of the interface.
        /// </summary>
        /// <param name="interface2d">
        /// 2d interface.
        /// </param>
        /// <returns>
        /// True, if the 2d interface is valid.
        /// </returns>
        public static bool CheckInterface2dValidity(GmInterface2d interface2d)
        {
            // Mirrors CheckInterface3dValidity with curves in place of surfaces. The shared rules
            // are checked first.
            if (!CheckGeometryDeepValidity("Interface 2d", interface2d))
                return false;

            // first curve setting
            if (!checkItem(interface2d,
                            i => i.FirstCurve != null,
                            string.Format("Interface 2d {0} has loaded a first curve.", interface2d.Id),
                            string.Format("Interface 2d {0} has not a first curve.", interface2d.Id),
                            i =>
                            {
                                // A reload from the Cc geometry is the only repair for a missing
                                // curve, and it may fill both curves at once.
                                i.LoadLinksFromCcGeometry();
                            }))
                return false;


            // second curve setting
            if (!checkItem(interface2d,
                            i => i.SecondCurve != null,
                            string.Format("Interface 2d {0} has loaded a second curve.", interface2d.Id),
                            string.Format("Interface 2d {0} has not a second curve.", interface2d.Id),
                            i =>
                            {
                                // Must come before the link and database rules. Their messages
                                // read SecondCurve.Id and are formatted before checkItem evaluates
                                // anything.
                                i.LoadLinksFromCcGeometry();
                            }))
                return false;


            // first curve link
            if (!checkItem(interface2d,
                            i => i.FirstCurve.ParentInterface == i,
                            string.Format("First curve {0} of interface 2d {1} has been linked to this interface 2d {1}.", interface2d.FirstCurve.Id, interface2d.Id),
                            string.Format("Interface 2d {0} has link to a first curve {1}, but the first curve has not link to interface 2d.", interface2d.Id, interface2d.FirstCurve.Id),
                            i =>
                            {
                                // The repair sets this interface as the curve's parent interface.
                                // The comparison is by reference.
                                i.FirstCurve.SetParentInterface(i, false);
                            }))
                return false;


            // second curve link
            if (!checkItem(interface2d,
                            i => i.SecondCurve.ParentInterface == i,
                            string.Format("Second curve {0} of interface 2d {1} has been linked to this interface 2d {1}.", interface2d.SecondCurve.Id, interface2d.Id),
                            string.Format("Interface 2d {0} has link to a second curve {1}, but the second curve has not link to interface 2d.", interface2d.Id, interface2d.SecondCurve.Id),
                            i =>
                            {
                                // Same parent-interface repair for the second curve.
                                i.SecondCurve.SetParentInterface(i, false);
                            }))
                return false;


            // a first curve added to a database
            if (!checkItem(interface2d,
                            i => _gmCurves.Contains(interface2d.FirstCurve),
                            string.Format("First curve {0} of interface 2d {1} has been added to the database", interface2d.FirstCurve.Id, interface2d.Id),
                            string.Format("First curve {0} of interface 2d {1} is not in database.", interface2d.FirstCurve.Id, interface2d.Id),
                            i =>
                            {
                                // The curve is added to DataCenter.Instance.GmCurves and to
                                // _gmCurves. The re-test checks _gmCurves.
                                addItemToDatabase(i.FirstCurve, DataCenter.Instance.GmCurves);
                            }))
                return false;


            // second curve added to a database
            if (!checkItem(interface2d,
                            i => _gmCurves.Contains(interface2d.SecondCurve),
                            string.Format("Second curve {0} of interface 2d {1} has been added to the database", interface2d.SecondCurve.Id, interface2d.Id),
                            string.Format("Second curve {0} of interface 2d {1} is not in database.", interface2d.SecondCurve.Id, interface2d.Id),
                            i =>
                            {
                                // Same database repair for the second curve.
                                addItemToDatabase(i.SecondCurve, DataCenter.Instance.GmCurves);
                            }))
                return false;

            // True means both curves exist, point back to this 2d interface and are present in the
            // curve set.
            return true;
        }

        /// <summary>
        /// Checks and repairs deep validity of the solid.
        /// </summary>
        /// <param name="solid">
        /// Solid.
        /// </param>
        /// <returns>
        /// True, if the solid is valid.
        /// </returns>
        public static bool CheckSolidValidity(GmSolid solid)
        {
            // The shared rules come first. A solid that fails them is not examined further.
            if (!CheckGeometryDeepValidity("Solid", solid))
                return false;

            // These Cc boundary rules have no repair and fail outright. The Gm boundary below is
            // rebuilt from them by LoadLinksFromCcGeometry and compared against their counts, so
            // an empty Cc boundary leaves nothing to rebuild from.
            if (solid.OuterBoundary.CcSolidBoundary == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Solid {0} has not Cc outer boundary.", solid.Id));
                return false;
            }

            // An empty Cc face list fails here, before the Gm face rules are evaluated.
            if (solid.OuterBoundary.CcSolidBoundary.Faces.Count == 0)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Solid {0} has no Cc outer faces.", solid.Id));
                return false;
            }

            // Orientations are required on the Cc side as well, because the Gm orientation count
            // is compared with this list further down.
            if (solid.OuterBoundary.CcSolidBoundary.FacesOrientations.Count == 0)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Solid {0} has no Cc outer faces orientations.", solid.Id));
                return false;
            }


            // outer boundary
            if (!checkItem(solid,
                            s => s.OuterBoundary != null && s.OuterBoundary.Faces != null,
                            string.Format("Solid {0} has created Gm outer boundary.", solid.Id),
                            string.Format("Solid {0} has not Gm outer boundary.", solid.Id),
                            s =>
                            {
                                // Every Gm boundary rule repairs with a full reload from the Cc
                                // solid. A reload triggered by one rule also changes what the
                                // following rules test, so they may pass on their first test.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // outer faces collections
            if (!checkItem(solid,
                            s => s.OuterBoundary != null && s.OuterBoundary.Faces != null && s.OuterBoundary.Faces.Count > 0,
                            string.Format("Solid {0} has loaded {1} faces from CcBoundary to GmBoundary .", solid.Id, solid.OuterBoundary.Faces.Count),
                            string.Format("Solid {0} has no Gm outer faces.", solid.Id),
                            s =>
                            {
                                // The success message reads OuterBoundary.Faces.Count while being
                                // formatted, before this rule runs.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // outer faces orientations collections
            if (!checkItem(solid,
                            s => s.OuterBoundary != null && s.OuterBoundary.FacesOrientations != null && s.OuterBoundary.FacesOrientations.Count > 0,
                            string.Format("Solid {0} has loaded {1} faces orientations from CcBoundary to GmBoundary .", solid.Id, solid.OuterBoundary.Faces.Count),
                            string.Format("Solid {0} has no Gm outer faces orientations.", solid.Id),
                            s =>
                            {
                                // Requires a non-empty orientations list. Its exact size is
                                // checked against the Cc side two rules later.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // synchronization of outer faces collections
            if (!checkItem(solid,
                            s => s.OuterBoundary.Faces.Count == s.OuterBoundary.CcSolidBoundary.Faces.Count,
                            string.Format("Solid {0} has synchronized count of faces between GmBoundary and CcBoundary.", solid.Id),
                            string.Format("Solid {0} has in Gm ({1}) faces but in Cc ({2}) faces.", solid.Id, solid.OuterBoundary.Faces.Count, solid.OuterBoundary.CcSolidBoundary.Faces.Count),
                            s =>
                            {
                                // Only the face counts are compared here, not the faces
                                // themselves. The face loop then checks each face individually.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // synchronization of outer faces orientations collections
            if (!checkItem(solid,
                            s => s.OuterBoundary.FacesOrientations.Count == s.OuterBoundary.CcSolidBoundary.FacesOrientations.Count,
                            string.Format("Solid {0} has synchronized count of faces orientations between GmBoundary and CcBoundary.", solid.Id),
                            string.Format("Solid {0} has in Gm ({1}) faces orientations but in Cc ({2}) faces orientations.", solid.Id, solid.OuterBoundary.FacesOrientations.Count, solid.OuterBoundary.CcSolidBoundary.FacesOrientations.Count),
                            s =>
                            {
                                // Same count rule for face orientations against CcSolidBoundary.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // checking validity of outer faces collections
            foreach (GmSurface face in solid.OuterBoundary.Faces)
            {
                //face added to database
                if (!checkItem(face,
                                s => _gmSurfaces.Contains(s),
                                string.Format("Face {0} of solid {1} has been added to database", face.Id, solid.Id),
                                string.Format("Face {0} of solid {1} is not in database.", face.Id, solid.Id),
                                s =>
                                {
                                    // Every outer face must be in _gmSurfaces, must list this
                                    // solid among its ParentSolids and, unless already
                                    // highlighted, must pass the full surface check.
                                    addItemToDatabase(s, DataCenter.Instance.GmSurfaces);

                                }))

                    return false;


                //parent solid set
                if (!checkItem(face,
                                f => f.ParentSolids.Contains(solid),
                                string.Format("Face {0} has added link to parent solid {1}", face.Id, solid.Id),
                                string.Format("Face {0} of solid {1} has not link to parent solid {1}.", face.Id, solid.Id),
                                s =>
                                {
                                    // AddParentSolid is the only repair. The re-test looks for the
                                    // solid in the face's ParentSolids.
                                    s.AddParentSolid(solid);
                                }))
                    return false;


                //check validity of face
                if (!face.IsHighlighted)
                {
                    // An already highlighted face is skipped, for example one that failed in the
                    // surface pass of CheckCompleteGeometryValidity, so a bad face is reported
                    // once and does not fail every solid built on it. A face that fails here is
                    // highlighted and ends the solid check.
                    if (!CheckSurfaceValidity(face))
                    {
                        face.Highlight();
                        return false;
                    }
                }
            }


            //synchronization of parent solid link
            if (!checkItem(solid,
                            s => s.HasHoleSolids == s.CcSolid.HasHoleSolids,
                            string.Format("Solid {0} has synchronized, whether has holes in Gm and Cc.", solid.Id),
                            string.Format("Solid {0} has in Gm ({1}): {2} holes but in Cc ({3}): {4} holes.", solid.Id, solid.HasHoleSolids ? solid.HoleSolids.Count() : 0, solid.HasHoleSolids ? solid.HoleSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty, solid.CcSolid.HasHoleSolids ? solid.CcSolid.HoleSolids.Count() : 0, solid.CcSolid.HasHoleSolids ? solid.CcSolid.HoleSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty),
                            s =>
                            {
                                // Holes are compared first as a yes/no flag, then by count, and
                                // only then hole by hole.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // The per-hole rules run only for a solid with holes. A solid without holes skips
            // straight to the check of its own parent hole solid.
            if (solid.HasHoleSolids)
            {
                //check the number od holes in a collection between Gm and Cc
                if (!checkItem(solid,
                                s => s.HoleSolids.Count() == solid.CcSolid.HoleSolids.Count(),
                                string.Format("Solid {0} has synchronized number of holes in Gm and Cc.", solid.Id),
                                string.Format("Solid {0} has in Gm ({1}): {2} holes but in Cc ({3}): {4} holes", solid.Id, solid.HoleSolids.Count(), solid.HoleSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), solid.CcSolid.HoleSolids.Count(), solid.CcSolid.HoleSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma()),
                                s =>
                                {
                                    // A count mismatch is repaired by a reload. The hole loop
                                    // below then uses the reloaded Gm collection.
                                    s.LoadLinksFromCcGeometry();
                                }))
                    return false;


                //check collection of holes solids
                foreach (GmSolid hole in solid.HoleSolids)
                {
                    //Gm hole link to parent solid
                    if (!checkItem(hole,
                                        s => s.ParentHoleSolid != null,
                                        string.Format("Hole solid {0} has repaired a link to the Gm parent hole solid {1}.", hole.Id, solid.Id),
                                        string.Format("Solid {0} has in Gm {1} hole but this hole has not a link to the parent hole solid {0}", solid.Id, hole.Id),
                                        h =>
                                        {
                                            // Both parent-null rules use the same repair,
                                            // SetParentHoleSolidIfInconsistency with the solid
                                            // being checked. The Gm rule tests the hole's
                                            // ParentHoleSolid; the Cc rule tests the hole's
                                            // CcSolid.ParentHoleSolid.
                                            h.SetParentHoleSolidIfInconsistency(solid);
                                        }))
                        return false;


                    //Cc hole link to parent solid
                    if (!checkItem(hole,
                                        s => s.CcSolid.ParentHoleSolid != null,
                                        string.Format("Hole solid {0} has repaired a link to the Cc parent hole solid {1}.", hole.Id, solid.Id),
                                        string.Format("Solid {0} has in Cc {1} hole but this hole has not a link to the parent hole solid {0}", solid.Id, hole.Id),
                                        h =>
                                        {
                                            // Reaching this rule means the Gm parent link is set.
                                            // It also has to pass before the containment rules,
                                            // whose conditions dereference both parents.
                                            h.SetParentHoleSolidIfInconsistency(solid);
                                        }))
                        return false;


                    //Gm validity of link to parent solid
                    if (!checkItem(hole,
                                        h => h.ParentHoleSolid.HoleSolids.Contains(h),
                                        string.Format("Hole solid {0} has been added to a Gm hole solids collection of a parent solid {1}.", hole.Id, solid.Id),
                                        string.Format("Hole solid in Gm {0} has link to parent solid {1}, but the parent solid {1} doesn't contain this hole solid {0}.", hole.Id, solid.Id),
                                        h =>
                                        {
                                            // doNotSetCc is read from the Cc side at repair time.
                                            // It is true when the hole's Cc parent does not list
                                            // the hole's CcSolid; for example, a Cc parent with no
                                            // holes gives true. The next rule checks that Cc
                                            // containment on its own.
                                            bool doNotSetCc = !h.CcSolid.ParentHoleSolid.HoleSolids.Contains(h.CcSolid);      // do not set parent Cc if parent Gm contains but Cc solid doesn't contain this hole
                                            h.ParentHoleSolid.AddHoleSolid(h, doNotSetCc);
                                        }))
                        return false;


                    //Cc validity of link to parent solid
                    if (!checkItem(hole,
                                        h => h.CcSolid.ParentHoleSolid.HoleSolids.Contains(h.CcSolid),
                                        string.Format("Hole solid {0} has been added to a Cc hole solids collection of a parent solid {1}.", hole.Id, solid.Id),
                                        string.Format("Hole solid in Cc {0} has link to parent solid {1}, but the parent solid {1} doesn't contain this hole solid {0}.", hole.CcSolid.Id, solid.CcSolid.Id),
                                        h =>
                                        {
                                            // The Cc repair adds to the CcSolid of the Gm parent,
                                            // while the condition reads the hole's own Cc parent.
                                            // The re-test passes only when these refer to the same
                                            // Cc solid.
                                            h.ParentHoleSolid.CcSolid.AddHoleSolid(h.CcSolid);
                                        }))
                        return false;


                    // hole added to database
                    if (!checkItem(hole,
                                        h => _gmSolids.Contains(h),
                                        string.Format("Hole {0} in solid {1} has been added to database", hole.Id, solid.Id),
                                        string.Format("Hole {0} in solid {1} is not in database.", hole.Id, solid.Id),
                                        h =>
                                        {
                                            // Adds the hole to DataCenter.Instance.GmSolids and to
                                            // _gmSolids, so that a later solid referring to it
                                            // finds it there.
                                            addItemToDatabase(h, DataCenter.Instance.GmSolids);
                                        }))


                        return false;
                }
            }

            // The reverse direction: when this solid is itself a hole, its Gm parent and its Cc
            // parent must both contain it, and the parent must be in _gmSolids.
            if (solid.ParentHoleSolid != null)
            {
                // is in the parent solid object
                if (!checkItem(solid,
                                        s => s.ParentHoleSolid.HoleSolids.Contains(s),
                                        string.Format("Parent hole solid {0} has been linked to a Gm hole {1}.", solid.ParentHoleSolid.Id, solid.Id),
                                        string.Format("Hole solid in Gm {0} has link to a parent solid {1}, but the parent solid {1} doesn't contain this hole solid {0}.", solid.Id, solid.ParentHoleSolid.Id),
                                        s =>
                                        {
                                            // Same doNotSetCc rule as in the hole loop, this time
                                            // read from the Gm parent's CcSolid. It is true when
                                            // that Cc solid does not yet list this solid's
                                            // CcSolid.
                                            bool doNotSetCc = !s.ParentHoleSolid.CcSolid.HoleSolids.Contains(s.CcSolid);      // do not set parent Cc if parent Gm contains but Cc solid doesn't contain this hole
                                            s.ParentHoleSolid.AddHoleSolid(s, doNotSetCc);
                                        }))
                    return false;


                if (!checkItem(solid,
                                        s => s.ParentHoleSolid.CcSolid.HoleSolids.Contains(s.CcSolid),
                                        string.Format("Parent hole solid {0} has been linked to a Cc hole {1}.", solid.ParentHoleSolid.Id, solid.Id),
                                        string.Format("Hole solid in Cc {0} has link to a parent solid {1}, but the parent solid {1} doesn't contain this hole solid {0}.", solid.CcSolid.Id, solid.ParentHoleSolid.CcSolid.Id),
                                        s =>
                                        {
                                            // The Cc containment is repaired directly on the
                                            // parent's CcSolid. It is not left to the Gm
                                            // AddHoleSolid call above.
                                            s.ParentHoleSolid.CcSolid.AddHoleSolid(s.CcSolid);
                                        }))
                    return false;


                //is in database
                if (!checkItem(solid,
                                        s => _gmSolids.Contains(s.ParentHoleSolid),
                                        string.Format("Parent hole solid {0} of hole {1} has been added to database", solid.ParentHoleSolid.Id, solid.Id),
                                        string.Format("Parent hole solid {0} of hole {1} is not in database.", solid.ParentHoleSolid.Id, solid.Id),
                                        s =>
                                        {
                                            // The parent is added under its own Id, or under a new
                                            // key if its Id is 0, as addItemToDatabase decides.
                                            addItemToDatabase(s.ParentHoleSolid, DataCenter.Instance.GmSolids);
                                        }))
                    return false;
            }

            // True means the boundary, faces, holes and parent-hole links all agree between Gm and
            // Cc.
            return true;
        }


        /// <summary>
        /// Checks and repairs deep validity of the surface.
        /// </summary>
        /// <param name="surface">
        /// Surface.
        /// </param>
        /// <returns>
        /// True, if the surface is valid.
        /// </returns>
        public static bool CheckSurfaceValidity(GmSurface surface)
        {
            // The shared Gm/Cc and link rules run first; the surface rules below assume they
            // passed.
            if (!CheckGeometryDeepValidity("Surface", surface))
                return false;

            // These four Cc boundary rules have no repair and fail at once. The Gm boundary is
            // reloaded from them and compared against their counts, so without them there is
            // nothing to rebuild from.
            if (surface.OuterBoundary.CcSurfaceBoundary == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} has not Cc outer boundary.", surface.Id));
                return false;
            }

            // An empty Cc edge list fails here. Otherwise the edge loop below would have no Cc
            // edge to compare each Gm edge with.
            if (surface.OuterBoundary.CcSurfaceBoundary.Edges.Count == 0)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} has no Cc outer edge.", surface.Id));
                return false;
            }

            // Orientations are required on the Cc side because the Gm orientation count is
            // compared with this list.
            if (surface.OuterBoundary.CcSurfaceBoundary.EdgesOrientations.Count == 0)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} has no Cc outer edges orientations.", surface.Id));
                return false;
            }

            // Cc vertices must also exist. The Gm vertex list is only required to be non-empty,
            // not to match this count.
            if (surface.OuterBoundary.CcSurfaceBoundary.Vertices.Count == 0)
            {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} has no Cc outer vertex.", surface.Id));
                return false;
            }


            // outer boundary
            if (!checkItem(surface,
                            s => s.OuterBoundary != null && s.OuterBoundary.Edges != null,
                            string.Format("Surface {0} has created Gm outer boundary.", surface.Id),
                            string.Format("Surface {0} has not Gm outer boundary.", surface.Id),
                            s =>
                            {
                                // Every Gm boundary rule below repairs by reloading all links from
                                // the Cc surface. One reload can satisfy several of the rules that
                                // follow.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // outer edges collections
            if (!checkItem(surface,
                            s => s.OuterBoundary.Edges.Count > 0,
                            string.Format("Surface {0} has loaded Gm outer edges.", surface.Id),
                            string.Format("Surface {0} has no Gm outer edge.", surface.Id),
                            s =>
                            {
                                // Edges, vertices and orientations only need to be non-empty at
                                // this point. Exact edge and orientation counts are compared after
                                // the orientation validity rule.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // outer vertices collections
            if (!checkItem(surface,
                            s => s.OuterBoundary.Vertices.Count > 0,
                            string.Format("Surface {0} has loaded Gm outer vertices.", surface.Id),
                            string.Format("Surface {0} has no Gm outer veretices.", surface.Id),
                            s =>
                            {
                                // Missing Gm vertices are reloaded. The vertex loop later checks
                                // each vertex against the point set and, unless highlighted, its
                                // own validity.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // outer edges orientations collections
            if (!checkItem(surface,
                            s => s.OuterBoundary.EdgesOrientations.Count > 0,
                            string.Format("Surface {0} has loaded Gm outer edges orientations.", surface.Id),
                            string.Format("Surface {0} has no Gm outer edges orientations.", surface.Id),
                            s =>
                            {
                                // Same reload repair when the Gm edge orientations are empty.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // edges orientations validity check
            if (!checkItem(surface,
                            s => s.CcSurface.CheckEdgesOrientations(),
                            string.Format("Surface {0} has repaired edges orientations.", surface.Id),
                            string.Format(string.Format("Surface {{0}} has the wrong orientation of the edges."), surface.Id),
                            s =>
                            {
                                // The Cc surface first tries to repair its own edge orientations,
                                // and the Gm side is reloaded only if that returned true;
                                // otherwise nothing changes and the re-test fails. The error text
                                // uses doubled braces, so the inner Format returns "Surface {0}
                                // has the wrong orientation of the edges." and the outer one
                                // inserts the Id; for example, Id 12 gives "Surface 12 has the
                                // wrong orientation of the edges."
                                if (s.CcSurface.TryToRepairEdgesOrientations())
                                    surface.LoadLinksFromCcGeometry();
                            }))
                return false;


            // synchronization of outer edges orientations collections
            if (!checkItem(surface,
                            s => s.OuterBoundary.EdgesOrientations.Count == s.OuterBoundary.CcSurfaceBoundary.EdgesOrientations.Count,
                            string.Format("Surface {0} has synchronized count of outer edges orientations in Cc and Gm.", surface.Id),
                            string.Format("Surface {0} has in Gm ({1}) edges orientations but in Cc ({2}) edges orientations.", surface.Id, surface.OuterBoundary.EdgesOrientations.Count, surface.OuterBoundary.CcSurfaceBoundary.EdgesOrientations.Count),
                            s =>
                            {
                                // Runs after the orientation repair, which may have reloaded the
                                // Gm boundary, so the counts compared here are the final ones.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // synchronization of outer edges collections
            if (!checkItem(surface,
                            s => s.OuterBoundary.Edges.Count == s.OuterBoundary.CcSurfaceBoundary.Edges.Count,
                            string.Format("Surface {0} has synchronized count of outer edges in Cc and Gm.", surface.Id),
                            string.Format("Surface {0} has in Gm ({1}) edges but in Cc ({2}) edges.", surface.Id, surface.OuterBoundary.Edges.Count, surface.OuterBoundary.CcSurfaceBoundary.Edges.Count),
                            s =>
                            {
                                // The edge counts must match before the edge loop, which indexes
                                // the Cc brep edges by the position of each Gm edge. With fewer Cc
                                // edges, that index, also read while formatting the loop's
                                // messages, would run past the end of the list.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;

            // checking validity of outer edges collections
            int index = 0;
            // index tracks the position of edge in the Gm boundary, so the edge can be compared by
            // reference with the Cc brep edge at the same position. It is advanced only at the end
            // of an iteration, and every failure returns before that point.
            foreach (GmSimpleCurve edge in surface.OuterBoundary.Edges)
            {
                //check synchronization of edges between Cc and Gm
                if (!checkItem(edge,
                                e => edge.CcCurve == surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[index],
                                string.Format("Edge {0} has synchronized CcCurve in a boundary of a surface {1}.", edge.Id, surface.Id),
                                string.Format("Cc of Gm edge {0} of surface {1} doesn't equal Cc edge {2} of surface brep.", edge.Id, surface.Id, surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[index].Id),
                                e =>
                                {
                                    // The repair reloads the edge's own links, not the surface's.
                                    // The re-test again compares with the Cc brep edge at the same
                                    // index.
                                    e.LoadLinksFromCcGeometry();
                                }))
                    return false;

                //edge added to database
                if (!checkItem(edge,
                                    e => _gmCurves.Contains(edge),
                                    string.Format("Edge {0} of surface {1} has been added to database", edge.Id, surface.Id),
                                    string.Format("Edge {0} of surface {1} is not in database.", edge.Id, surface.Id),
                                    e =>
                                    {
                                        // Adds the edge to DataCenter.Instance.GmCurves and to
                                        // _gmCurves. The edge's later CheckCurveValidity call
                                        // relies on the curve set as well.
                                        addItemToDatabase(e, DataCenter.Instance.GmCurves);
                                    }))
                    return false;


                //parent surface set
                if (!checkItem(edge,
                                e => e.ParentSurfaces.Contains(surface),
                                string.Format("Edge {0} has been linked to a parent surface {1}.", edge.Id, surface.Id),
                                string.Format("Edge {0} of surface {1} has not link to parent surface {1}.", edge.Id, surface.Id),
                                e =>
                                {
                                    // The parent link is repaired on the edge side with
                                    // AddParentSurface. The re-test looks for this surface in
                                    // ParentSurfaces.
                                    e.AddParentSurface(surface);
                                }))
                    return false;

                //check validity of edge
                if (!edge.IsHighlighted)
                {
                    // An edge or endpoint that fails its own check is highlighted before
                    // returning. The next surface sharing it then skips the recheck instead of
                    // failing on it again.
                    if (!CheckCurveValidity(edge))
                    {
                        edge.Highlight();
                        return false;
                    }
                }

                //check validity of edge start point
                if (!edge.StartPoint.IsHighlighted)
                {
                    // CheckPointValidity is called with its default, so the start point's parent
                    // curves are also checked for database membership.
                    if (!CheckPointValidity(edge.StartPoint))
                    {
                        edge.StartPoint.Highlight();
                        return false;
                    }
                }

                //check validity of edge end point
                if (!edge.EndPoint.IsHighlighted)
                {
                    // Same for the end point. A point shared by consecutive edges is checked again
                    // unless a failure has highlighted it.
                    if (!CheckPointValidity(edge.EndPoint))
                    {
                        edge.EndPoint.Highlight();
                        return false;
                    }
                }
                // Moves the Cc comparison index to the next edge position.
                index++;
            }


            // checking validity of outer vertices collections
            foreach (GmPoint vertex in surface.OuterBoundary.Vertices)
            {
                //vertex added to database
                if (!checkItem(vertex,
                                v => _gmPoints.Contains(v),
                                string.Format("Vertex {0} of surface {1} has been added to database", vertex.Id, surface.Id),
                                string.Format("Vertex {0} of surface {1} is not in database.", vertex.Id, surface.Id),
                                v =>
                                {
                                    // Each vertex must be in _gmPoints; the repair adds it to
                                    // DataCenter.Instance.GmPoints and to that set.
                                    addItemToDatabase(v, DataCenter.Instance.GmPoints);
                                }))
                    return false;


                //check validity of vertex
                if (!vertex.IsHighlighted)
                {
                    // Unhighlighted vertices get the full point check and are highlighted if they
                    // fail, so other surfaces sharing them skip them.
                    if (!CheckPointValidity(vertex))
                    {
                        vertex.Highlight();
                        return false;
                    }
                }
            }

            // synchronization od parent solid link
            if (!checkItem(surface,
                            s => s.CcSurface.Parents != null && s.CcSurface.Parents.Count == s.ParentSolids.Count(),
                            string.Format("Surface {0} has synchronized Cc and Gm parent solids count.", surface.Id),
                            string.Format("Surface {0} has in Gm ({1}): {2} parent solids but in Cc ({3}): {4} parent solids", surface.Id, surface.ParentSolids.Count(), surface.ParentSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), surface.CcSurface.Parents != null ? surface.CcSurface.Parents.Count : 0, surface.CcSurface.Parents != null ? surface.CcSurface.Parents.Select(cc => cc.Id).ToArray().ToStringSeparatedByComma() : string.Empty),
                            s =>
                            {
                                // The condition also fails when the Cc parent list is null. For
                                // example, null Cc parents with zero Gm parent solids still fails,
                                // and a reload is the only repair.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // With null Cc parents, any Gm parent solid is an error with no repair. Otherwise
            // every Gm parent solid must be in the solid set and list this surface among its
            // faces.
            if (surface.CcSurface.Parents == null)
            {
                if (surface.ParentSolids.Count() > 0)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} has in Gm ({1}): {2} parent solids but in Cc is no parent solid", surface.Id, surface.ParentSolids.Count(), surface.ParentSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma()));
                    return false;
                }
            }
            // checking validity of parent solids collections
            else if (surface.ParentSolids.Count() > 0)
            {
                // Each parent solid is checked only for membership and for containing this face,
                // not for full solid validity.
                foreach (GmSolid parentSolid in surface.ParentSolids)
                {
                    //parent solid added to database
                    if (!checkItem(parentSolid,
                                    s => _gmSolids.Contains(s),
                                    string.Format("Parent solid {0} of surface {1} has been added to database", parentSolid.Id, surface.Id),
                                    string.Format("Parent solid {0} of surface {1} is not in database.", parentSolid.Id, surface.Id),
                                    s =>
                                    {
                                        // Adds the parent solid to DataCenter.Instance.GmSolids
                                        // and _gmSolids, so the solid pass and later solid lookups
                                        // find it.
                                        addItemToDatabase(s, DataCenter.Instance.GmSolids);
                                    }))
                        return false;


                    //surface added to parent solid collection
                    if (!checkItem(parentSolid,
                                    s => s.OuterBoundary.Faces != null && s.OuterBoundary.Faces.Contains(surface),
                                    string.Format("Surface {0} has been added to solid {1} faces collection", surface.Id, parentSolid.Id),
                                    string.Format("Surface {0} was not found in Gm parent solids ({1}): {2}", surface.Id, surface.ParentSolids.Count(), surface.ParentSolids.Select(c => c.Id).ToArray().ToStringSeparatedByComma()),
                                    s =>
                                    {
                                        // The repair reloads the parent solid, not the surface.
                                        // The re-test checks that the solid's Faces contain this
                                        // surface.
                                        s.LoadLinksFromCcGeometry();
                                    }))
                        return false;
                }
            }



            //synchronization of hole links
            if (!checkItem(surface,
                            s => s.HasHoleSurfaces == s.CcSurface.HasHoleSurfaces,
                            string.Format("Surface {0} has synchronized number of holes in Gm and Cc.", surface.Id),
                            string.Format("Surface {0} has in Gm ({1}): {2} holes but in Cc ({3}): {4} holes", surface.Id, surface.HasHoleSurfaces ? surface.HoleSurfaces.Count() : 0, surface.HasHoleSurfaces ? surface.HoleSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty, surface.CcSurface.HasHoleSurfaces ? surface.CcSurface.HoleSurfaces.Count() : 0, surface.CcSurface.HasHoleSurfaces ? surface.CcSurface.HoleSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty),
                            s =>
                            {
                                // Hole surfaces follow the same flag, then count, then item order
                                // as solid holes.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // The per-hole rules run only when the Gm side reports holes. The flag rule above has
            // made it agree with the Cc side.
            if (surface.HasHoleSurfaces)
            {
                //check the number od holes in a collection between Gm and Cc
                if (!checkItem(surface,
                                s => s.HoleSurfaces.Count() == s.CcSurface.HoleSurfaces.Count(),
                                string.Format("Surface {0} has synchronized number of holes in Gm and Cc.", surface.Id),
                                string.Format("Surface {0} has in Gm ({1}): {2} holes but in Cc ({3}): {4} holes", surface.Id, surface.HoleSurfaces.Count(), surface.HoleSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), surface.CcSurface.HoleSurfaces.Count(), surface.CcSurface.HoleSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma()),
                                s =>
                                {
                                    // A count mismatch is repaired by a reload before the hole
                                    // loop walks the Gm collection.
                                    s.LoadLinksFromCcGeometry();
                                }))
                    return false;


                //check collection of holes surfaces
                foreach (GmSurface hole in surface.HoleSurfaces)
                {
                    // These three hole-link rules fail outright with no repair. A hole without a
                    // Gm or Cc parent, or whose Cc parent does not list it, ends the surface
                    // check.
                    if (hole.ParentHoleSurface == null)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Hole surface {0} has not link to parent surface", hole.Id));
                        return false;
                    }

                    // Also ensures the Cc parent exists before the containment rule below
                    // dereferences it.
                    if (hole.CcSurface.ParentHoleSurface == null)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Surface {0} has in Cc {1} hole but this hole has not a link to the parent hole surface {0}", surface.Id, hole.Id));
                        return false;
                    }

                    // Required before the Gm containment repair further down, which reads the same
                    // Cc containment to choose its flag.
                    if (!hole.CcSurface.ParentHoleSurface.HoleSurfaces.Contains(hole.CcSurface))
                    {
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Hole surface in Cc {0} has link to parent surface {1}, but the parent surface {1} doesn't contain this hole surface {0}.", hole.CcSurface.Id, surface.CcSurface.Id));
                        return false;
                    }


                    //Gm hole link to parent surface
                    if (!checkItem(hole,
                                    s => s.ParentHoleSurface != null,
                                    string.Format("Hole surface {0} has repaired link to a parent hole surface {1}.", surface.Id, hole.ParentHoleSurface.Id),
                                    string.Format("Surface {0} has in Gm {1} hole but this hole has not a link to the parent hole surface {0}", surface.Id, hole.Id),
                                    s =>
                                    {
                                        s.SetParentHoleSurfaceIfInconsistency(surface);
                                    }))
                        return false;


                    // hole parent surface added to database
                    if (!checkItem(hole,
                                    s => _gmSurfaces.Contains(s.ParentHoleSurface),
                                    string.Format("Surface hole {0} has been added to database", hole.Id),
                                    string.Format("Surface hole {0} is not in a database.", hole.Id),
                                    s =>
                                    {
                                        // This membership rule is about the hole's parent, which
                                        // is the surface being checked. The hole itself is checked
                                        // two rules later.
                                        addItemToDatabase(s.ParentHoleSurface, DataCenter.Instance.GmSurfaces);
                                    }))


                        return false;


                    //Gm validity of link to parent surface
                    if (!checkItem(hole,
                                    s => s.ParentHoleSurface.HoleSurfaces.Contains(s),
                                    string.Format("Surface {0} has added the {1} hole surface", hole.ParentHoleSurface.Id, hole.Id),
                                    string.Format("Hole surface in Gm {0} has link to parent surface {1}, but the parent surface {1} doesn't contain this hole surface {0}.", hole.Id, surface.Id),
                                    s =>
                                    {
                                        // doNotSetCc is false whenever the Cc parent lists the
                                        // hole's Cc surface, and the hard rule above already
                                        // required that. AddHoleSurface therefore receives false
                                        // on this path.
                                        bool doNotSetCc = !hole.CcSurface.ParentHoleSurface.HoleSurfaces.Contains(hole.CcSurface);      // do not set parent Cc if parent Gm contains but Cc solid doesn't contain this hole
                                        hole.ParentHoleSurface.AddHoleSurface(hole, doNotSetCc);
                                    }))
                        return false;


                    // hole added to database
                    if (!checkItem(hole,
                                    s => _gmSurfaces.Contains(s),
                                    string.Format("Hole {0} in surface {1} has been added to database", hole.Id, hole.ParentHoleSurface.Id),
                                    string.Format("Hole {0} in surface {1} is not in database.", hole.Id, surface.Id),
                                    s =>
                                    {
                                        // The hole is added to DataCenter.Instance.GmSurfaces and
                                        // _gmSurfaces. The re-test checks the hole itself, not its
                                        // parent.
                                        addItemToDatabase(s, DataCenter.Instance.GmSurfaces);
                                    }))
                        return false;
                }
            }




            //synchronization of parent hole link
            if (surface.ParentHoleSurface != null)
            {
                // is in the parent surface object
                if (surface.ParentHoleSurface.CcSurface.HoleSurfaces == null)
                {
                    // When this surface is itself a hole, its Cc parent must have a hole list that
                    // contains it. Both conditions are hard failures with no repair.
                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Parent hole surface in Cc {0} has no hole surfaces.", surface.ParentHoleSurface.CcSurface.Id));
                    return false;
                }

                if (!surface.ParentHoleSurface.CcSurface.HoleSurfaces.Contains(surface.CcSurface))
                {
                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Hole surface in Cc {0} has link to parent surface {1}, but the parent surface {1} doesn't contain this hole surface {0}.", surface.CcSurface.Id, surface.ParentHoleSurface.CcSurface.Id));
                    return false;
                }

                if (!checkItem(surface,
                                s => s.ParentHoleSurface.HoleSurfaces.Contains(s),
                                string.Format("To surface {0} has been added {1} hole surface", surface.ParentHoleSurface.Id, surface.Id),
                                string.Format("Hole surface in Gm {0} has link to parent surface {1}, but the parent surface {1} doesn't contain this hole surface {0}.", surface.Id, surface.ParentHoleSurface.Id),
                                s =>
                                {
                                    // The Cc containment was required just above and nothing
                                    // changes it before this repair runs, so doNotSetCc always
                                    // evaluates to false here.
                                    bool doNotSetCc = !surface.ParentHoleSurface.CcSurface.HoleSurfaces.Contains(surface.CcSurface); // do not set parent Cc if parent Gm contains but Cc solid doesn't contain this hole
                                    surface.ParentHoleSurface.AddHoleSurface(surface, doNotSetCc);
                                }))
                    return false;

                if (!checkItem(surface,
                                s => _gmSurfaces.Contains(s.ParentHoleSurface),
                                string.Format("Parent hole surface {0} of hole {1} has been added to database", surface.ParentHoleSurface.Id, surface.Id),
                                string.Format("Parent surface {0} of hole {1} is not in a database.", surface.ParentHoleSurface.Id, surface.Id),
                                s =>
                                {
                                    // The parent surface is added to
                                    // DataCenter.Instance.GmSurfaces and _gmSurfaces, following
                                    // the same Id rules as every other addition.
                                    addItemToDatabase(s.ParentHoleSurface, DataCenter.Instance.GmSurfaces);
                                }))
                    return false;


            }




            //synchronization of trims
            if (!checkItem(surface,
                            s => s.HasTrimSurfaces == s.CcSurface.HasTrimSurfaces,
                            string.Format("Surface {0} has synchronized number of trims in Gm and Cc.", surface.Id),
                            string.Format("Surface {0} has in Gm ({1}): {2} trims but in Cc ({3}): {4} trims", surface.Id, surface.HasTrimSurfaces ? surface.TrimSurfaces.Count() : 0, surface.HasTrimSurfaces ? surface.TrimSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty, surface.CcSurface.HasTrimSurfaces ? surface.CcSurface.TrimSurfaces.Count() : 0, surface.CcSurface.HasTrimSurfaces ? surface.CcSurface.TrimSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty),
                            s =>
                            {
                                // The trim flag must agree between Gm and Cc for every surface,
                                // trim or not, before any trim-specific rule runs.
                                s.LoadLinksFromCcGeometry();
                            }))
                return false;


            // A trim surface is checked from its own side. Its Cc background must exist and differ
            // from itself (hard failures); it must hold no trims of its own; and its Gm background
            // must be set, be in the database and not be the surface itself.
            if (surface is GmTrimSurface) //trim surface
            {
                GmTrimSurface trim = surface as GmTrimSurface;
                if (trim.CcTrimSurface.BackgroundSurface == null)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Trim surface {0} doesn't contain a background surface in Cc", trim.Id));
                    return false;
                }


                // Compares the Cc background with the Cc trim surface by reference. A
                // self-referencing background fails without repair.
                if (trim.CcTrimSurface.BackgroundSurface == trim.CcTrimSurface)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Trim surface {0} has a background surface same as self in Gm ", trim.Id));
                    return false;
                }

                // check invalid trim surfaces in collection
                if (!checkItem(surface,
                                s => !s.HasTrimSurfaces,
                                string.Format("Removed trim surfaces from trim surface {0}", surface.Id),
                                string.Format("Trim surface {0} cannot contain in Gm ({1}): {2} trim surfaces", surface.Id, surface.HasTrimSurfaces ? surface.TrimSurfaces.Count() : 0, surface.HasTrimSurfaces ? surface.TrimSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma() : string.Empty),
                                s =>
                                {
                                    // A trim surface with its own trim collection is reloaded from
                                    // Cc. The re-test requires HasTrimSurfaces to be false
                                    // afterwards.
                                    s.LoadLinksFromCcGeometry();
                                }))
                    return false;


                // setting background surface
                if (!checkItem(surface,
                                s => (s as GmTrimSurface).BackgroundSurface != null,
                                string.Format("Trim surface {0} has assigned background surface {1}", trim.Id, trim.BackgroundSurface != null ? trim.BackgroundSurface.Id : 0),
                                string.Format("Trim surface {0} doesn't contain a background surface in Gm", trim.Id),
                                s =>
                                {
                                    // The database rule after this one formats
                                    // trim.BackgroundSurface.Id into its messages before running,
                                    // so it depends on this non-null rule having passed.
                                    s.LoadLinksFromCcGeometry();
                                }))
                    return false;


                // background surface added to database
                if (!checkItem(surface,
                                s => _gmSurfaces.Contains((s as GmTrimSurface).BackgroundSurface),
                                string.Format("Background surface {0} of trim surface {1} has been added to a database.", trim.BackgroundSurface.Id, trim.Id),
                                string.Format("Background surface {0} of trim surface {1} is not in a database.", trim.BackgroundSurface.Id, trim.Id),
                                s =>
                                {
                                    // The background surface is added to
                                    // DataCenter.Instance.GmSurfaces and to _gmSurfaces.
                                    addItemToDatabase((s as GmTrimSurface).BackgroundSurface, DataCenter.Instance.GmSurfaces);
                                }))
                    return false;

                // background surface same to itself
                if (!checkItem(surface,
                                s => (s as GmTrimSurface).BackgroundSurface != s,
                                string.Format("Trim surface {0} has a background surface different as itself in Gm ", trim.Id),
                                string.Format("Trim surface {0} has a background surface same as itself in Gm ", trim.Id),
                                s =>
                                {
                                    // A Gm background equal to the surface itself is repaired only
                                    // by a reload from Cc. The Cc side was already required to
                                    // differ.
                                    s.LoadLinksFromCcGeometry();
                                }))
                    return false;
            }

            // For a background surface, each listed trim must name this surface as its Cc
            // background and appear in this surface's Cc trims; these are hard failures. After
            // them, the trim's Gm background is checked, added to the database if missing, and
            // reloaded if absent.
            if (surface.HasTrimSurfaces)
            {
                //check the number of trims in a collection between Gm and Cc
                if (!checkItem(surface,
                                s => s.TrimSurfaces.Count() == s.CcSurface.TrimSurfaces.Count,
                                string.Format("Synchronized number of trim surfaces of background surface {0} in Cc and Gm", surface.Id),
                                string.Format("Surface {0} has in Gm ({1}): {2} trim surfaces, but in Cc ({3}): {4}", surface.Id, surface.TrimSurfaces.Count(), surface.TrimSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), surface.CcSurface.TrimSurfaces.Count(), surface.CcSurface.TrimSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma()),
                                s =>
                                {
                                    // The Gm and Cc trim counts must match before the per-trim
                                    // loop. A mismatch is repaired by reloading this surface.
                                    s.LoadLinksFromCcGeometry();
                                }))
                    return false;


                // checking validity of trim surfaces
                foreach (GmTrimSurface trim in surface.TrimSurfaces)
                {
                    // no trim background in Cc
                    if (trim.CcTrimSurface.BackgroundSurface == null)
                    {
                        // A trim without a Cc background fails at once. The comparison below would
                        // otherwise compare against null.
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Trim surface {0} has not a background surface in Cc", trim.Id));
                        return false;
                    }


                    // invalid background surface in Cc
                    if (trim.CcTrimSurface.BackgroundSurface != surface.CcSurface)
                    {
                        // The trim's Cc background must be this surface's Cc surface, compared by
                        // reference.
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Cc surface {0} has a trim surface {1} but the trim surface {1} doesn't link on surface {0} .", surface.CcSurface.Id, trim.CcTrimSurface.Id));
                        return false;
                    }


                    // invalid background surface in Cc
                    if (!surface.CcSurface.TrimSurfaces.Contains(trim.CcSurface))
                    {
                        // Containment is tested with the trim's CcSurface in this surface's Cc
                        // trim list. A miss is a hard failure.
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("In Gm a surface {0} has a trim surface {1} but in Cc the surface {0} doesn't have a trim surface {1}.", surface.Id, trim.Id));
                        return false;
                    }

                    // background surface setting Gm
                    if (!checkItem(trim,
                                        t => t.BackgroundSurface != null,
                                        string.Format("Trim surface {0} has set a background surface in Gm", trim.Id),
                                        string.Format("Trim surface {0} has not a background surface in Gm", trim.Id),
                                        s =>
                                        {
                                            // A missing Gm background on the trim is reloaded from
                                            // the trim's Cc geometry.
                                            s.LoadLinksFromCcGeometry();
                                        }))
                        return false;


                    // background surface added to database
                    if (!checkItem(trim,
                                        t => _gmSurfaces.Contains(t.BackgroundSurface),
                                        string.Format("Background surface {0} of trim surface {1} has been added to a database.", trim.BackgroundSurface.Id, trim.Id),
                                        string.Format("Background surface {0} of trim surface {1} is not in a database.", trim.BackgroundSurface.Id, trim.Id),
                                        s =>
                                        {
                                            // The trim's background is added to
                                            // DataCenter.Instance.GmSurfaces and _gmSurfaces if
                                            // absent.
                                            addItemToDatabase(s.BackgroundSurface, DataCenter.Instance.GmSurfaces);
                                        }))
                        return false;


                    // link of the trim surface to its background surface in Gm
                    if (!checkItem(trim,
                                        t => t.BackgroundSurface != null,
                                        string.Format("Trim surface {0} has repaired link to a background surface {1}", trim.Id, surface.Id),
                                        string.Format("In Gm a surface {0} has a trim surface {1} but the trim surface doesn't link on {0} surface.", surface.Id, trim.Id),
                                        s =>
                                        {
                                            s.LoadLinksFromCcGeometry();
                                        }))
                        return false;

                }
            }

            // True means the boundary, edges, vertices, parents, holes and trims all agree between
            // Gm and Cc.
            return true;
        }

        /// <summary>
        /// Checks and repairs deep validity of the curve.
        /// </summary>
        /// <param name="curve">
        /// Curve.
        /// </param>
        /// <param name="checkInDatabase">
        /// True, if also check whether this curve is in the database and whether setting the valid parent-child links.
        /// </param>
        /// <returns>
        /// True, if the curve is valid.
        /// </returns>
        public static bool CheckCurveValidity(GmCurve curve, bool checkInDatabase = true)
        {
            // The shared rules come first; the endpoint and parent rules assume a valid Cc curve.
            if (!CheckGeometryDeepValidity("Curve", curve))
                return false;

            //start point valid
            if (!curve.StartPoint.IsHighlighted)
            {
                // Endpoint failures here return without highlighting, unlike the edge loop in
                // CheckSurfaceValidity. checkInDatabase is forwarded only to these two point
                // checks.
                if (!CheckPointValidity(curve.StartPoint, checkInDatabase))
                    return false;
            }

            //end point valid
            if (!curve.EndPoint.IsHighlighted)
            {
                // Skipped when the end point is already highlighted, for example after failing in
                // the point pass.
                if (!CheckPointValidity(curve.EndPoint, checkInDatabase))
                    return false;
            }

            //start point added to a database
            if (!checkItem(curve.StartPoint,
                             p => _gmPoints.Contains(p),
                             string.Format("Start point {0} of curve {1} has been added to a database.", curve.StartPoint.Id, curve.Id),
                             string.Format("Start point {0} of curve {1} is not in database.", curve.StartPoint.Id, curve.Id),
                             p =>
                             {
                                 // Adds the start point to DataCenter.Instance.GmPoints and to
                                 // _gmPoints.
                                 addItemToDatabase(p, DataCenter.Instance.GmPoints);
                             }))
                return false;

            //end point added to a database
            if (!checkItem(curve.EndPoint,
                             p => _gmPoints.Contains(p),
                             string.Format("End point {0} of curve {1} has been added to a database.", curve.EndPoint.Id, curve.Id),
                             string.Format("End point {0} of curve {1} is not in database.", curve.EndPoint.Id, curve.Id),
                             p =>
                             {
                                 // Same database repair for the end point.
                                 addItemToDatabase(p, DataCenter.Instance.GmPoints);
                             }))
                return false;

            //start point has a link to parent curve
            if (!checkItem(curve.StartPoint,
                             p => p.ParentCurves.Contains(curve),
                             string.Format("Start point {0} of curve {1} has been linked to parent curve {1}.", curve.StartPoint.Id, curve.Id),
                             string.Format("Start point {0} of curve {1} has not link to parent curve {1}.", curve.StartPoint.Id, curve.Id),
                             p =>
                             {
                                 // The repair reloads the point's links. The re-test then looks
                                 // for this curve in the point's ParentCurves.
                                 p.LoadLinksFromCcGeometry();
                             }))
                return false;

            //end point has a link to parent curve
            if (!checkItem(curve.EndPoint,
                             p => p.ParentCurves.Contains(curve),
                             string.Format("End point {0} of curve {1} has been linked to parent curve {1}.", curve.EndPoint.Id, curve.Id),
                             string.Format("End point {0} of curve {1} has not link to parent curve {1}.", curve.EndPoint.Id, curve.Id),
                             p =>
                             {
                                 // Same parent-curve rule for the end point. For a closed curve
                                 // where start and end are one point, it is checked twice.
                                 p.LoadLinksFromCcGeometry();
                             }))
                return false;


            // Simple curves must have as many Cc parents as Gm parent surfaces. Any other curve
            // type must have none in Cc, and the repair enforces this by clearing them.
            if (curve.CcCurve.Parents != null) // if Cc curve doesn't have any parents, do not check Gm parents
            {
                if (curve is GmSimpleCurve)
                {
                    if (!checkItem(curve,
                                 c => c.CcCurve.Parents.Count == (curve as GmSimpleCurve).ParentSurfaces.Count(),
                                 string.Format("Curve {0} has synchronized parent surfaces count in Gm and Cc", curve.Id),
                                 string.Format("Curve {0} has in Gm ({1}): {2} parent surfaces but in Cc ({3}): {4} parent surfaces", curve.Id, (curve as GmSimpleCurve).ParentSurfaces.Count(), (curve as GmSimpleCurve).ParentSurfaces.Select(cc => cc.Id).ToArray().ToStringSeparatedByComma(), curve.CcCurve.Parents.Count, curve.CcCurve.Parents.Where(p => p != null).Select(cc => cc.Id).ToArray().ToStringSeparatedByComma()),
                                 c =>
                                 {
                                     // A count mismatch on a simple curve is repaired by reloading
                                     // the curve's links from Cc.
                                     c.LoadLinksFromCcGeometry();
                                 }))
                    {
                        // Returns before the per-parent rules, so an unresolved count mismatch
                        // leaves the parent surfaces unchecked.
                        return false;
                    }
                }
                else
                {
                    // polycurve should have cleared Cc curve parents
                    if (!checkItem(curve,
                                    c => c.CcCurve.Parents.Count == 0,
                                    string.Format(string.Format("Poly curve {{0}} has cleared all parents"), curve.Id),
                                    string.Format("Poly curve {0} has in Gm 0 parent surfaces but in Cc ({1}): {2} parent surfaces", curve.Id, curve.CcCurve.Parents.Count, curve.CcCurve.Parents.Select(cc => cc.Id).ToArray().ToStringSeparatedByComma()),
                                    c =>
                                    {
                                        // The success text uses doubled braces, so the inner
                                        // Format returns "Poly curve {0} has cleared all parents"
                                        // and the outer one inserts the Id. For example, Id 8
                                        // gives "Poly curve 8 has cleared all parents".
                                        c.CcCurve.ClearParents();
                                    }))
                    {
                        return false;
                    }
                }
            }



            if (curve is GmSimpleCurve)
            {
                // Repeats the count rule with a null Cc parent list counted as zero, so it also
                // covers the case skipped above. For example, null Cc parents and two Gm parent
                // surfaces compares 0 with 2 and fails.
                if (!checkItem(curve,
                                c => (c.CcCurve.Parents != null ? c.CcCurve.Parents.Count : 0) == (c is GmSimpleCurve ? ((curve as GmSimpleCurve).ParentSurfaces.Count()) : 0),
                                string.Format("Curve {0} has synchronized number of parent surface in Gm and Cc", curve.Id),
                                string.Format("Curve {0} has in Gm ({1}): {2} parent surfaces but in Cc is no parent surface", curve.Id, (curve as GmSimpleCurve).ParentSurfaces.Count(), (curve as GmSimpleCurve).ParentSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma()),
                                c =>
                                {
                                    c.LoadLinksFromCcGeometry();
                                }))
                {
                    return false;
                }

                // Safe because of the type test above. Only simple curves carry ParentSurfaces
                // here.
                GmSimpleCurve simpleCurve = curve as GmSimpleCurve;

                if (simpleCurve.ParentSurfaces.Count() > 0)
                {
                    // Each parent surface must be in the database, have all four outer boundary
                    // collections, and list this curve among its edges. Each of these rules is
                    // repaired by reloading the surface's links.
                    foreach (GmSurface parentSurf in simpleCurve.ParentSurfaces)
                    {
                        //parent surface added to a database
                        if (!checkItem(parentSurf,
                                        s => _gmSurfaces.Contains(s),
                                        string.Format("Parent surface {0} of curve {1} has been added to a database.", parentSurf.Id, simpleCurve.Id),
                                        string.Format("Parent surface {0} of curve {1} is not in database.", parentSurf.Id, simpleCurve.Id),
                                        s =>
                                        {
                                            // Adds the parent surface to
                                            // DataCenter.Instance.GmSurfaces and _gmSurfaces.
                                            addItemToDatabase(s, DataCenter.Instance.GmSurfaces);
                                        }))
                        {
                            return false;
                        }

                        if (!checkItem(parentSurf,
                                       s => s.OuterBoundary != null && s.OuterBoundary.Edges != null && s.OuterBoundary.EdgesOrientations != null && s.OuterBoundary.Vertices != null,
                                       string.Format("Parent surface {0} of curve {1} has defined outer boundary.", parentSurf.Id, simpleCurve.Id),
                                       string.Format("Parent surface {0} of curve {1} is has null outer boundary.", parentSurf.Id, simpleCurve.Id),
                                       s =>
                                       {
                                           // Must pass before the Edges.Contains rule below, which
                                           // dereferences the edge list.
                                           s.LoadLinksFromCcGeometry();
                                       }))
                            return false;


                        if (!checkItem(parentSurf,
                                     s => s.OuterBoundary.Edges.Contains(simpleCurve),
                                     string.Format("Gm parent surface {0} has loaded links and thus the edge {1} was found", parentSurf.Id, simpleCurve.Id),
                                     string.Format("Curve {0} was not found in Gm parent surface ({1}): {2}", curve.Id, simpleCurve.ParentSurfaces.Count(), simpleCurve.ParentSurfaces.Select(c => c.Id).ToArray().ToStringSeparatedByComma()),
                                     s =>
                                     {
                                         // The repair reloads the parent surface. The re-test
                                         // searches its outer edges for this curve by reference.
                                         s.LoadLinksFromCcGeometry();
                                     }))
                        {
                            return false;
                        }
                    }
                }
            }
            else if (curve is GmCompoundCurve)
            {
                // A compound curve must have non-empty segment curves and segment vertices. Every
                // segment vertex must lie in some segment curve, and every segment's endpoints
                // must be among the segment vertices.
                GmCompoundCurve compoundCurve = curve as GmCompoundCurve;

                if (!checkItem(curve,
                                     c => (c as GmCompoundCurve).SegmentCurves != null && (c as GmCompoundCurve).SegmentCurves.Count > 0,
                                     string.Format("Compound curve {0} has defined segment curves collection", curve.Id),
                                     string.Format("Compound curve {0} has no segment curves", curve.Id),
                                     c =>
                                     {
                                         // An empty or null segment list is reloaded from Cc
                                         // before the per-segment loops below read it.
                                         c.LoadLinksFromCcGeometry();
                                     }))
                {
                    return false;
                }

                if (!checkItem(curve,
                                     c => (c as GmCompoundCurve).SegmentVertices != null && (c as GmCompoundCurve).SegmentVertices.Count > 0,
                                     string.Format("Compound curve {0} has defined segment vertices collection", curve.Id),
                                     string.Format("Compound curve {0} has no segment vertices", curve.Id),
                                     c =>
                                     {
                                         // Same reload for the segment vertices, which the start
                                         // and end point rules search.
                                         c.LoadLinksFromCcGeometry();
                                     }))
                {
                    return false;
                }


                // Iterating a copy lets the reloads below replace or change SegmentVertices
                // without breaking the loop. The conditions always read the live collections of
                // compoundCurve.
                foreach (GmPoint vertex in compoundCurve.SegmentVertices.ToArray()) // collection can be changed in the loaded Gm links from Cc
                {
                    //segment vertex is in segment curve
                    if (!checkItem(vertex,
                                    s => compoundCurve.SegmentCurves.Any(c => c.AllVertices.Contains(s)),
                                    string.Format("Segment vertex {0} has been found in segment curves of compound curve {1}", vertex.Id, curve.Id),
                                    string.Format("Segment vertex {0} was not found in segment curves of compound curve {1}", vertex.Id, curve.Id),
                                    s =>
                                    {
                                        // The repair reloads the whole compound curve. The re-test
                                        // searches each segment's AllVertices again.
                                        compoundCurve.LoadLinksFromCcGeometry();
                                    }))
                    {
                        return false;
                    }
                }


                // Also iterates a copy. A vertex that a reload removes is still tested against the
                // refreshed SegmentVertices.
                foreach (GmSimpleCurve segCurve in compoundCurve.SegmentCurves.ToArray()) // collection can be changed in the loaded Gm links from Cc
                {
                    // segment start point is in segment vertices
                    if (!checkItem(segCurve.StartPoint,
                                    p => compoundCurve.SegmentVertices.Contains(p),
                                    string.Format("Start point {0} of segment curve {1} has been found in segment vertices of compound curve {2}", segCurve.StartPoint.Id, segCurve.Id, compoundCurve.Id, compoundCurve.Id),
                                    string.Format("Start point {0} of segment curve {1} was not found in segment vertices of compound curve {2}", segCurve.StartPoint.Id, segCurve.Id, compoundCurve.Id, compoundCurve.Id),
                                    p =>
                                    {
                                        // Same compound reload when a segment's start point is
                                        // missing from the segment vertices.
                                        compoundCurve.LoadLinksFromCcGeometry();
                                    }))
                    {
                        return false;
                    }

                    // segment end point is in  segment vertices
                    if (!checkItem(segCurve.EndPoint,
                                    p => compoundCurve.SegmentVertices.Contains(p),
                                    string.Format("End point {0} of segment curve {1} has been found in segment vertices of compound curve {2}", segCurve.EndPoint.Id, segCurve.Id, compoundCurve.Id, compoundCurve.Id),
                                    string.Format("End point {0} of segment curve {1} was not found in segment vertices of compound curve {2}", segCurve.EndPoint.Id, segCurve.Id, compoundCurve.Id, compoundCurve.Id),
                                    p =>
                                    {
                                        // Same reload for a segment's end point.
                                        compoundCurve.LoadLinksFromCcGeometry();
                                    }))
                    {
                        return false;
                    }
                }
            }


            // True means the endpoints, parent links and, for compound curves, the segment
            // structure are consistent.
            return true;
        }

        /// <summary>
        /// Checks and repairs validity of a geometry object (not considering parent-child links).
        /// </summary>
        /// <param name="geometry">
        /// GmObject.
        /// </param>
        /// <param name="checkInDatabase">
        /// True, if also check whether this curve is in the database and whether setting the valid parent-child links.
        /// </param>
        /// <returns>
        /// True, if the geometry entity is valid.
        /// </returns>
        public static bool CheckGeometryValidity(GmObject geometry, bool checkInDatabase = true)
        {
            // Dispatches on GmObjectType. Only points receive checkInDatabase: curves are always
            // called with true, and the other types take no such flag.
            switch (geometry.GmObjectType)
            {
                case GmObjectType.Point:
                    return CheckPointValidity(geometry as GmPoint, checkInDatabase);
                case GmObjectType.Curve:
                    return CheckCurveValidity(geometry as GmCurve, true);
                case GmObjectType.Surface:
                    return CheckSurfaceValidity(geometry as GmSurface);
                case GmObjectType.Solid:
                    return CheckSolidValidity(geometry as GmSolid);
                case GmObjectType.Interface2d:
                    return CheckInterface2dValidity(geometry as GmInterface2d);
                case GmObjectType.Interface3d:
                    return CheckInterface3dValidity(geometry as GmInterface3d);
                default:
                    // Any other type throws ArgumentOutOfRangeException, which propagates out of
                    // the collection overload and out of CheckCompleteGeometryValidity.
                    throw new System.ArgumentOutOfRangeException("geometry");
            }
        }

        /// <summary>
        /// Checks and repairs validity of collection of geometry objects (not considering parent-child links).
        /// </summary>
        /// <param name="geometryEntities">
        /// Collection of GmObjects.
        /// </param>
        /// <param name="checkInDatabase">
        /// True, if also check whether this curve is in the database and whether setting the valid parent-child links.
        /// </param>
        public static void CheckGeometryValidity(IEnumerable<GmObject> geometryEntities, bool checkInDatabase = true)
        {
            // Count() and ElementAt(i) are re-evaluated on every pass instead of using foreach. A
            // repair can add entities to the same snapshot set being walked, and modifying a
            // HashSet during a foreach over it throws.
            for (var i = 0; i < geometryEntities.Count(); i++)
            {
                var geometry = geometryEntities.ElementAt(i);
                // A failing entity is highlighted and the loop continues, so one bad entity does
                // not stop the rest of the collection from being checked.
                if (!CheckGeometryValidity(geometry, checkInDatabase))
                    geometry.Highlight();
            }
        }

        /// <summary>
        /// Checks and repairs deep validity of the point.
        /// </summary>
        /// <param name="point">
        /// Point.
        /// </param>
        /// <param name="checkInDatabase">
        /// True, if also check whether this point is in the database and whether setting the valid parent-child links.
        /// </param>
        /// <returns>
        /// True, if the point is valid.
        /// </returns>
        public static bool CheckPointValidity(GmPoint point, bool checkInDatabase = true)
        {
            // The shared rules run first; the rules below read CcPoint and its Parents.
            if (!CheckGeometryDeepValidity("Point", point))
                return false;


            //check the same coordinates in Cc and Gm
            if (!checkItem(point,
                             p =>
                             {
                                 // All three coordinates must agree within
                                 // CcSettings.ZeroTolerance, and the nested ifs return true only
                                 // when X, Y and Z all match. For example, a point differing only
                                 // in Z by more than the tolerance fails.
                                 if (CcMath.EpsilonEquals(p.CcPoint.Location.X, p.Location.X, CcSettings.ZeroTolerance))
                                     if (CcMath.EpsilonEquals(p.CcPoint.Location.Y, p.Location.Y, CcSettings.ZeroTolerance))
                                         if (CcMath.EpsilonEquals(p.CcPoint.Location.Z, p.Location.Z, CcSettings.ZeroTolerance))
                                             return true;
                                 return false;
                             },
                             string.Format("Point {0} has synchronized a location in Gm and Cc", point.Id),
                             string.Format("Point {0} has location in Gm={1} and in Cc={2}", point.Id, point.Location, point.CcPoint.Location),
                             p =>
                             {
                                 // The Cc location is copied into the Gm point, and the re-test
                                 // compares the coordinates again with the same tolerance.
                                 p.RefreshLocationFromCcPoint(null);
                             }))
                return false;


            //check synchronization of point parent curves
            if (!checkItem(point,
                             p => p.CcPoint.Parents.Count == point.ParentCurves.Count(),
                             string.Format("Point {0} has synchronized number of parent curves in Gm and Cc", point.Id),
                             string.Format("Point {0} has in Gm ({1}): {2} parent curves but in Cc ({3}): {4} parent curves", point.Id, point.ParentCurves.Count(), point.ParentCurves.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), point.CcPoint.Parents.Count, point.CcPoint.Parents.Select(cc => cc.Id).ToArray().ToStringSeparatedByComma()),
                             p =>
                             {
                                 // A count mismatch between Cc parents and Gm parent curves is
                                 // repaired by reloading the point's links.
                                 p.LoadLinksFromCcGeometry();
                             }))
                return false;


            //check piont vs its parent curves
            if (point.ParentCurves.Count() > 0)
            {
                // Each Gm parent curve must have this point as its start or end point, compared by
                // reference. The repair reloads the curve's child links, not the point's.
                foreach (GmCurve parentCurve in point.ParentCurves)
                {
                    //point is in curve
                    if (!checkItem(parentCurve,
                                    c => c.StartPoint == point || c.EndPoint == point,
                                    string.Format("Point {0} has repaired link to parent curve {1}.", point.Id, parentCurve.Id),
                                    string.Format("Point {0} was not found in Gm parent curve {1}.", point.Id, parentCurve.Id),
                                    c =>
                                    {
                                        c.LoadChildrenLinksFromCcGeometry();
                                    }))
                        return false;


                    //parent curve added to a database
                    if (checkInDatabase)
                    {
                        // Parent curve membership is checked only when checkInDatabase is true.
                        // This is the only rule in the class that the flag switches off.
                        if (!checkItem(parentCurve,
                                        c => _gmCurves.Contains(c),
                                        string.Format("Parent curve {0} of vertex {1} has been added to database.", parentCurve.Id, point.Id),
                                        string.Format("Parent curve {0} of vertex {1} is not in database.", parentCurve.Id, point.Id),
                                        c =>
                                        {
                                            // Adds the parent curve to
                                            // DataCenter.Instance.GmCurves and _gmCurves.
                                            addItemToDatabase(c, DataCenter.Instance.GmCurves);
                                        }))
                            return false;
                    }
                }
            }

            // True means the location and parent curves agree between Gm and Cc.
            return true;
        }

        /// <summary>
        /// Checks and repairs validity of the element type.
        /// </summary>
        /// <param name="elementType">
        /// Element type.
        /// </param>
        /// <returns>
        /// True, if the element type is valid.
        /// </returns>
        public static bool CheckElementTypeLinks(ElementType elementType)
        {
            // Shell and beam geometries and spring types are exempt and always pass. Every other
            // element type must have a material.
            if (!(elementType.Geometry is GeometryShell || elementType.Geometry is GeometryBeam || elementType is SpringType))
            {
                // replacing an empty material by an some material as default
                if (!checkItem(elementType,
                                e => e.Material != null,
                                string.Format("Element type {0} has replaced a empty material by a first available material.", elementType.Id),
                                string.Format("Element type {0} has not defined a material.", elementType.Id),
                                delegate (ElementType e) {
                                    // The repair picks a default by main type: the first available
                                    // BE or RE material from the ElementType helpers, or the first
                                    // InterfaceMaterial in DataCenter for interface types. Any
                                    // other main type, or no candidate at all, leaves mat null;
                                    // SetMaterial is then not called and the rule is logged as
                                    // unrepaired.
                                    Material mat = null;
                                    switch (e.ElementMainType)
                                    {
                                        case ElementMainType.BEType:
                                            ElementType.GetAvailableBeMaterials(out mat);
                                            break;
                                        case ElementMainType.REType:
                                            ElementType.GetAvailableReMaterials(out mat, true);
                                            break;
                                        case ElementMainType.InterfaceType:
                                            mat = DataCenter.Instance.Materials.FirstOrDefault(m => m is InterfaceMaterial);
                                            break;
                                    }
                                    if (mat != null) e.SetMaterial(mat);
                                }))
                {
                    return false;
                }
            }

            // True when the element type is exempt, already has a material, or received one from
            // the repair.
            return true;
        }

        /// <summary>
        /// Checks and repairs validity of links of the load case.
        /// </summary>
        /// <param name="loadCase">
        /// Load case.
        /// </param>
        /// <returns>
        /// True, if the links of the load case are valid.
        /// </returns>
        public static bool CheckAmLoadCaseLinks(AmLoadCase loadCase)
        {
            // Each condition the load case lists must point back to it. The null test comes first
            // because the second rule's error text reads bc.LoadCase.Id while being formatted.
            foreach (AmCondition bc in loadCase.AllConditions.ToArray())  // collection can be changed bellow by setting
            {
                if (!checkItem(bc,
                                        c => c.LoadCase != null,
                                        string.Format("Boundary condition {0} has linked to load case {1}", bc.Id, loadCase.Id),
                                        string.Format("Load case {0} contains boundary condition {1}, but the boundary condition {1} has link to null load case.", loadCase.Id, bc.Id),
                                        c =>
                                        {
                                            // Both rules repair with the same SetLoadCase call on
                                            // the load case being checked.
                                            c.SetLoadCase(loadCase, true, false);
                                        }))
                    return false;


                if (!checkItem(bc,
                                    c => c.LoadCase == loadCase,
                                    string.Format("Boundary condition {0} has changed a link to a load case {1}", bc.Id, loadCase.Id),
                                    string.Format("Load case {0} contains boundary condition {1}, but the boundary condition {1} has link to the different load case {2}.", loadCase.Id, bc.Id, bc.LoadCase.Id),
                                    c =>
                                    {
                                        c.SetLoadCase(loadCase, true, false);
                                    }))
                    return false;
            }

            // True when every listed condition points back to this load case.
            return true;
        }

        /// <summary>
        /// Checks and repairs validity of links of the boundary condition.
        /// </summary>
        /// <param name="bc">
        /// Boundary condition.
        /// </param>
        /// <returns>
        /// True, if the links of the boundary condition are valid.
        /// </returns>
        public static bool CheckAmConditionLinks(AmCondition bc)
        {
            // The message arguments read bc.LoadCase.Id before the condition runs, so this method
            // expects a condition with a non-null load case. The repair adds the condition to that
            // load case's list.
            if (!checkItem(bc,
                               c => c.LoadCase.AllConditions.Contains(c),
                               string.Format("Boundary condition {0} has been added to a load case {1}", bc.Id, bc.LoadCase.Id),
                               string.Format("Boundary condition {0} has link to parent load case {1} , but the parent load case {1} has not link to the boundary condition {0}.", bc.Id, bc.LoadCase.Id),
                               c =>
                               {
                                   c.LoadCase.AddCondition(c, false);
                               }))
                return false;


            // Then every geometry assigned to the condition must list it in AmConditions. The
            // first one that stays unlinked returns false.
            foreach (GmObject geometry in bc.AssignedGeometry)
            {
                if (!checkItem(geometry,
                                g => g.AmConditions.Contains(bc),
                                string.Format("{0} {1} has been linked to a parent boundary condition {2}", geometry.GmObjectType.ToString(), geometry.Id, bc.Id),
                                string.Format("Boundary condition {0} has link to {1} {2}, but the {1} {2} has not link to the boundary condition {0}.", bc.Id, geometry.GmObjectType.ToString().ToLower(), geometry.Id),
                                g =>
                                {
                                    // AddCondition is called on the geometry side. The re-test
                                    // checks the geometry's AmConditions.
                                    g.AddCondition(bc, false);
                                }))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks and repairs validity of links of the monitor.
        /// </summary>
        /// <param name="monitor">
        /// Monitor.
        /// </param>
        /// <returns>
        /// True, if the links of the monitor are valid.
        /// </returns>
        public static bool CheckAmMonitorLinks(AmMonitor monitor)
        {
            // Every geometry listed by the monitor must contain it in AmMonitors. The first
            // failure ends the check.
            foreach (GmObject geometry in monitor.AssignedGeometry)
            {
                if (!checkItem(geometry,
                               g => g.AmMonitors.Contains(monitor),
                               string.Format("{0} {1} has been linked to a parent monitor {2}", geometry.GmObjectType.ToString(), geometry.Id, monitor.Id),
                               string.Format("Monitor {0} has link to {1} {2}, but the {1} {2} has not link to the monitor {0}.", monitor.Id, geometry.GmObjectType.ToString().ToLower(), geometry.Id),
                               g =>
                               {
                                   // AddMonitor is called on the geometry, and the re-test looks
                                   // the monitor up in its AmMonitors.
                                   g.AddMonitor(monitor, false);
                               }))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks and repairs validity of links of the selection.
        /// </summary>
        /// <param name="selection">
        /// Selection.
        /// </param>
        /// <returns>
        /// True, if the links of the selection are valid.
        /// </returns>
        public static bool CheckAmSelectionLinks(AmSelection selection)
        {
            // A geometry holds a single AmSelection, so this rule tests identity with the
            // selection, not containment.
            foreach (GmObject geometry in selection.AssignedGeometry)
            {
                if (!checkItem(geometry,
                            g => g.AmSelection == selection,
                            string.Format("{0} {1} has been linked to a parent selection {2}", geometry.GmObjectType.ToString(), geometry.Id, selection.Id),
                            string.Format("Selection {0} has link to {1} {2}, but the {1} {2} has not link to the selection {0}.", selection.Id, geometry.GmObjectType.ToString().ToLower(), geometry.Id),
                            g =>
                            {
                                // The repair assigns the selection through SetSelection. The
                                // re-test compares AmSelection by reference.
                                g.SetSelection(selection, true, false);
                            }))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks and repairs validity of links of the FE mesh parameters.
        /// </summary>
        /// <param name="feParams">
        /// FE mesh parameters.
        /// </param>
        /// <returns>
        /// True, if the links of the FE mesh parameters are valid.
        /// </returns>
        public static bool CheckFEMeshParameters(FEMeshParams feParams)
        {
            // A geometry passes if the parameter set sits in any of its four FE mesh slots. The
            // repair leaves the choice of slot to SetFEMeshParams.
            foreach (GmObject geometry in feParams.GeometryEntities)
            {
                if (!checkItem(geometry,
                            g => g.FEMeshSizeParams == feParams || g.FEMeshAdvancedParams == feParams || g.FEMeshTypeParams == feParams || g.FEMeshExtrusionParams == feParams,
                            string.Format("{0} {1} has been linked to FE mesh params {2}.", geometry.GmObjectType.ToString(), geometry.Id, feParams.Id),
                            string.Format("FE mesh parameters {0} ({3}) has link to {1} {2}, but the {1} {2} has not link to the FE mesh parameters {0}.", feParams.Id, geometry.GmObjectType.ToString().ToLower(), geometry.Id, feParams.FEMeshParamsType.ToString()),
                            g =>
                            {
                                // After SetFEMeshParams the re-test scans all four slots again, so
                                // any slot that receives the set satisfies the rule.
                                g.SetFEMeshParams(feParams, true, false);
                            }))
                    return false;
            }

            return true;
        }

        #endregion

        #region private methods


        /// <summary>
        /// Add item in the database if it is not already in a database.
        /// </summary>
        /// <typeparam name="T">
        /// Type of item.
        /// </typeparam>
        /// <param name="item">
        /// Item.
        /// </param>
        /// <param name="collection">
        /// Database.
        /// </param>
        private static void addItemToDatabase<T>(T item, PreprocessorCollection<T> collection)
            where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            // Invalid items are never added. The membership re-test in checkItem then fails and
            // the entity is recorded as unrepaired.
            if (item.IsValid)
            {
                // Id 0 always goes through Add(item, true). A non-zero Id is added under its own
                // key only if that key is free. For example, Id 14 with key 14 already taken adds
                // nothing, the snapshot set is not updated, and the re-test still fails.
                if (item.Id == 0 || !collection.ContainsKey(item.Id))
                {
                    if (item.Id == 0)
                    {
                        // This overload is used only for items whose Id is 0.
                        collection.Add(item, true);
                    }
                    else
                    {
                        // Keeps the item's existing Id as the collection key.
                        collection.Add(item.Id, item, false);
                    }

                    // The matching snapshot set is chosen by runtime type, so the calling rule's
                    // Contains re-test can now succeed. A type outside these six leaves every set
                    // unchanged.
                    if (item is GmPoint)
                    {
                        _gmPoints.Add(item as GmPoint);
                    }
                    else if (item is GmCurve)
                    {
                        _gmCurves.Add(item as GmCurve);
                    }
                    else if (item is GmSurface)
                    {
                        _gmSurfaces.Add(item as GmSurface);
                    }
                    else if (item is GmSolid)
                    {
                        _gmSolids.Add(item as GmSolid);
                    }
                    else if (item is GmInterface2d)
                    {
                        _gmInterfaces2d.Add(item as GmInterface2d);
                    }
                    else if (item is GmInterface3d)
                    {
                        _gmInterfaces3d.Add(item as GmInterface3d);
                    }
                }
            }
        }
        /// <summary>
        /// Checks condition and repairs an item, if the condition is not met.
        /// </summary>
        /// <typeparam name="T">
        /// Type of item.
        /// </typeparam>
        /// <param name="item">
        /// Item.
        /// </param>
        /// <param name="condition">
        /// Condition.
        /// </param>
        /// <param name="successMessage">
        /// Success message.
        /// </param>
        /// <param name="errorMessage">
        /// Error message.
        /// </param>
        /// <param name="repairAction1">
        /// Repair action.
        /// </param>
        /// <param name="repairAction2">
        /// Second repair action, if the first repair action doesn't work.
        /// </param>
        /// <returns>
        /// <c>True</c>, if the condition is met or the repair has been performed successfully.
        /// </returns>
        private static bool checkItem<T>(T item, System.Predicate<T> condition, string successMessage, string errorMessage, System.Action<T> repairAction1, System.Action<T> repairAction2 = null)
            where T : IProjectEntity
        {
            // A rule that holds returns true at once and logs nothing. Its message strings were
            // still built by the caller before the call.
            if (!condition(item))
            {
                bool successRepaired = false;
                // Outside repair mode, successRepaired stays false, so every failed rule logs its
                // error message and returns false.
                if (_tryToRepair) // repair errors
                {
                    // The condition is evaluated again after each repair action. The second action
                    // runs only if the first did not satisfy the condition and a second action was
                    // supplied.
                    repairAction1(item);

                    successRepaired = condition(item);
                    if (!successRepaired && repairAction2 != null)
                    {
                        repairAction2(item);
                        successRepaired = condition(item);
                    }

                    // Entities go into the repaired or unrepaired group only in repair mode. These
                    // groups exist only after CheckCompleteGeometryValidity has run with repair
                    // enabled.
                    if (successRepaired)
                        _repairedEntities.AddItem(item);
                    else
                        _unrepairedEntities.AddItem(item);
                }

                // A successful repair logs the success text; any failure that remains logs the
                // error text. Exactly one message is written per failed rule.
                if (successRepaired)
                    MessageLoggingCenter.Instance.SuccessMessage(successMessage);
                else
                    MessageLoggingCenter.Instance.ErrorMessage(errorMessage);

                // False means the rule failed and stayed failed. Callers return at their first
                // false, so later rules for the same entity are not evaluated.
                return successRepaired;
            }

            // The condition held on its first test, so no message is logged and no group is
            // changed.
            return true;
        }

        #endregion
    }
}
