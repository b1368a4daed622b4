/*
 * Fills the generator's id lists with the T3d entities that pass the given geometry filter,
 * working bottom-up: solids become regions and holes, then come surfaces, 3D interfaces, fixed
 * surfaces, simple curves, fixed curves, 2D interfaces, points and fixed points. Later stages look
 * up the lists filled by earlier ones, and the collected parent ids let a child pass the filter
 * through an accepted parent even when its own flags fail. The order of the stages therefore
 * matters: moving one stage ahead of another changes what is accepted. Each stage reports its
 * progress through the worker, which may be null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.T3d;

namespace AtenaStudio.Preprocessor.INP;

public sealed partial class InpGenerator : ObservableObject
{
	#region Fill-in internal t3d sets
	
    /// <summary>
	/// Metoda prima zadano geometrijsko sito i u internim poljima vraca set t3d entiteta koji prolaze sito.
    /// Setove provjerava u nekoliko iteracija
	/// </summary>
	private void CreateT3dLists(T3dGeometryFilter geometryFilter, BackgroundWorker worker) 
	{
		// Every list is cleared first because later stages test membership in these lists, so ids
		// left over from an earlier call would let entities pass wrongly.
		_verticesIds.Clear();
		_verticesFixedOnVerticesIds.Clear();
		_verticesFixedOnCurvesIds.Clear();
		_verticesFixedOnSurfacesIds.Clear();
		_verticesFixedOnPatchesShellsIds.Clear();
		_verticesVirtualIds.Clear();
		_verticesFixedOnRegionsIds.Clear();

		_curvesIds.Clear();
		_curvesPostVerticesIds.Clear();
		_curvesFixedOnCurvesIds.Clear();
		_curvesFixedOnSurfacesIds.Clear();
		_curvesFixedOnPatchesShellsIds.Clear();
		_curvesVirtualIds.Clear();

		_facesIds.Clear();
		_facesVirtualIds.Clear();
		_facesFixedIds.Clear();
		_facesHoleIds.Clear();

		_interfaces2dIds.Clear();
		_interfaces3dIds.Clear();

		_regionsIds.Clear();
		_regionsHoleIds.Clear();

		// korisceno u nekoliko navrata
		// iterira id-jeve 
		Predicate<(GmObject geometry, List<int> allParentIds)> geometryFilterPredicate = delegate ((GmObject geometry, List<int> allParentIds) pair)
		{
            // With All, every entity passes, and its own flags and parent ids are ignored.
            if (geometryFilter == T3dGeometryFilter.All)
                return true; // all 

            GmObject geometry = pair.geometry;
            List<int> allParentIds = pair.allParentIds; 

            // True when a direct parent is in allParentIds: parent solids for a surface, parent
            // surfaces for a simple curve, parent curves for a point. It reads the geometry and
            // list of the enclosing call, which is the same pair it is passed.
            Predicate<(GmObject geometry, List<int> allParentIds)> passesThroughParent = delegate ((GmObject geometry, List<int> allParentIds) funcPair)
			{
				// Solids and interfaces are filtered with a null list, so they can only pass on
				// their own flags.
				if (allParentIds == null || allParentIds.Count == 0)
                    return false;

                IEnumerable<int> parentSolidsIds = null;
                if (geometry is GmSurface)
					parentSolidsIds = ((geometry as GmSurface).ParentSolids.Select(s => s.Id));
				else if (geometry is GmSimpleCurve)
					parentSolidsIds = ((geometry as GmSimpleCurve).ParentSurfaces.Select(s => s.Id));
				else if (geometry is GmPoint)
					parentSolidsIds = ((geometry as GmPoint).ParentCurves.Select(c => c.Id));


                // Other geometry types leave the parent ids null, and entities without parents
                // also fall here, so both fail the parent route.
                if (parentSolidsIds is null || parentSolidsIds.Count() == 0)
                    return false;

                // petlja, ako ijedna solid id prolazi sito ovo vraca true (kaze da prolazi datu geometriju)
                foreach (int solidId in parentSolidsIds)
                    if (allParentIds.Contains(solidId))
                        return true; 

                return false; 
			};

            // A visible entity on a visible, unfrozen layer passes. A null layer fails this test
            // but can still pass through a parent.
            if (geometryFilter == T3dGeometryFilter.OnlyVisible)
			{
				if (geometry.IsVisible && 
					geometry.Layer != null && 
					geometry.Layer.IsVisible && 
					!geometry.Layer.IsFrozen)
                    return true;

                // ili
                return passesThroughParent(pair); 
            }
			else if (geometryFilter == T3dGeometryFilter.OnlyFrozenVisible)
			{
                // Same as OnlyVisible, except that the layer must be frozen.
                if (geometry.IsVisible && 
					geometry.Layer != null && 
					geometry.Layer.IsVisible && 
					geometry.Layer.IsFrozen)
                    return true;

                // ili
                return passesThroughParent(pair);
			}
			else if (geometryFilter == T3dGeometryFilter.OnlySelectedVisible)
			{
				// Selection replaces the frozen test here; a selected visible entity passes
				// whether or not its layer is frozen.
				if (geometry.IsVisible && 
					geometry.IsSelected && 
					geometry.Layer != null && 
					geometry.Layer.IsVisible)
                    return true;

                // ili
                return passesThroughParent(pair);
			}

            // All_Not_Frozen
            if (geometryFilter == T3dGeometryFilter.AllExceptFrozen)
            {
                // The entity's own IsVisible flag is not checked; only a non-null, unfrozen layer
                // is needed.
                if (geometry.Layer != null &&
                 !geometry.Layer.IsFrozen)
                    return true;

                // ili
                return passesThroughParent(pair);
            }

            // cisto radi detachovanja
            return false;
		};
		// ~  korisceno u nekoliko navrata ~ 



		#region Solids + regions & holes
		IEnumerable<GmSolid> solids = DataCenter.Instance.GmSolids.Where((s) => geometryFilterPredicate((s, null)) && !s.IsHoleSolid && !(s is GmMacroElementSolid));

        // The query is not materialized, so this Count and the later foreach each run the filter.
        // The count is the denominator for the progress percentage.
        int T3dGeometrySolids = Enumerable.Count(solids); 

        if(T3dGeometrySolids > 0)
		{
			string text = "Gathering T3d regions + holes"; 
			// Each stage resets progress to 0 and labels it with its own text.
			worker?.ReportProgress(percentProgress: 0, userState: text) ;

			int countSolids = 0;
			foreach (GmSolid solid in solids)
			{
				// Outside 3D space every filtered solid is logged as an error and skipped. The
				// region lists then stay empty, so surfaces can only pass on their own flags.
				if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
				{
					ActiveState.Log.Error($"Solid id={solid.Id} found in 2D space.", $" ****************** ");
					continue;
				}
				else if (solid.ElementType == null)
				{
					// A solid without an element type is always skipped, but the warning is logged
					// only when AmSelection is null.
					if (solid.AmSelection == null)
						ActiveState.Log.Warning($"Solid id={solid.Id} hasn't element type assigned.", $"Element type not found on solid id={solid.Id}. It will not be included in the mesh generation and analysis.");
					continue;
				}
				else if (solid.ElementType.AllMaterials.All((m) => m == null))
				{
					// All is true when every material is null, and also when AllMaterials is
					// empty, so both cases skip the solid.
					ActiveState.Log.Warning($"Solid id={solid.Id} hasn't material defined in element type.", $"Material not found on element type id={solid.ElementType.Id}. It will not be included in the mesh generation and analysis.");
					continue;
				}
				else if (solid.ElementType.Geometry is GeometryBeam3D && solid.CcSolid.HasBeamProperties &&
						 solid.CcSolid.BeamProperties.SolidTopologyStatus == CcSolidTopologyStatus.Invalid)
				{
					// This branch and the next three skip beam or shell solids whose topology is
					// invalid or whose LCSs are missing. Each is checked only when CcSolid has the
					// matching properties.
					ActiveState.Log.Warning($"Solid id={solid.Id} has invalid beam topology.", $" ****************** ");
					continue;
				}
				else if (solid.ElementType.Geometry is GeometryBeam3D && solid.CcSolid.HasBeamProperties &&
						 solid.CcSolid.BeamProperties.LCSs == null)
				{
					ActiveState.Log.Warning($"Solid id={solid.Id} has invalid beam parameters.", $" ****************** ");
					continue;
				}
				else if (solid.ElementType.Geometry is GeometryShell3D && solid.CcSolid.HasShellProperties &&
						 solid.CcSolid.ShellProperties.SolidTopologyStatus == CcSolidTopologyStatus.Invalid)
				{
					ActiveState.Log.Warning($"Solid id={solid.Id} has invalid shell topology.", $" ****************** ");
					continue;
				}
				else if (solid.ElementType.Geometry is GeometryShell3D && solid.CcSolid.HasShellProperties &&
						 solid.CcSolid.ShellProperties.LCSs == null)
				{
					ActiveState.Log.Warning($"Solid id={solid.Id} has invalid shell parameters.", $" ****************** ");
					continue;
				}

				// Finding holes first
				if (solid.HasHoleSolids)
				{
					// Hole solids are added without a duplicate check, so a hole shared by two
					// accepted solids appears twice.
					foreach (GmSolid holeSubdomainsSolids in solid.HoleSolids)
						_regionsHoleIds.Add(holeSubdomainsSolids.Id);
				}
				// Only solids that pass every check above become regions, and only these
				// contribute holes.
				_regionsIds.Add(solid.Id);

				countSolids++;
				// For example, the 3rd of 8 solids gives 100 * 0.375 = 37.5, which the cast
				// truncates to 37. Skipped solids do not advance the counter.
				worker?.ReportProgress(percentProgress: (Int32)((100 * ((Double)(countSolids) / (Double)(T3dGeometrySolids))))
					, userState: text); 
			}
		}
		#endregion

        #region Surfaces + virtual + holes 
        // iterira id-jeve onih gm geometrija koje su T3d  
        List<Int32> allRegionIds = new List<Int32>(); 
		// Hole regions are included so that surfaces bounding hole solids can pass the filter
		// through their parents.
		allRegionIds.AddRange(_regionsIds);
		allRegionIds.AddRange(_regionsHoleIds);
        IEnumerable<GmSurface> surfaces = DataCenter.Instance.GmSurfaces.Where(delegate (GmSurface s)
		{
			// Hole surfaces, surfaces fixed to another mesh, surfaces without CcSurface and
			// T3d-virtual surfaces are left to other stages or dropped.
			return geometryFilterPredicate((s, allRegionIds)) && !s.IsHoleSurface && s.FixedToGeometryMesh == null && s.CcSurface != null && s.CcSurface.IsT3dVirtual == false;
		});

        int T3dGeometrySurfaces = Enumerable.Count(surfaces);
        

		if (T3dGeometrySurfaces > 0)
		{
			string text = "Gathering T3d faces + virtual + holes";
			worker?.ReportProgress(percentProgress: 0, userState: text);

            int countSurfaces = 0;
            foreach (GmSurface surface in surfaces)
            {
                // True when any parent solid of the surface is an accepted region or hole region.
                bool isInSolidRegion = (Enumerable.Any<int>(_regionsIds, delegate (int rId)
                {

                    return (from s in surface.ParentSolids
                            select s.Id).Contains(rId);
                })) || Enumerable.Any<int>(_regionsHoleIds, delegate (int rId)
                {
                    return (from s in surface.ParentSolids
                            select s.Id).Contains(rId);
                });

                // In 3D, a surface without its own element type is still kept when it bounds an
                // accepted region.
                bool haveProperties = surface.ElementType != null || isInSolidRegion;


                // In 2D and axisymmetric space the surface itself carries the elements, so it
                // needs an element type and at least one non-null material.
                if (ProjectSettings.Instance.SpaceType == SpaceType.Atena2D
                    || ProjectSettings.Instance.SpaceType == SpaceType.Axisymmetric)
                {
                    if (surface.ElementType == null)
                    {
                        ActiveState.Log.Warning($"Surface id={surface.Id} hasn't element type assigned.", $"Element type not found on surface id={surface.Id}. It will not be included in the mesh generation and analysis.");
                        continue;
                    }
                    else if (surface.ElementType.AllMaterials.All(m => m == null))
                    {
                        ActiveState.Log.Warning($"Surface id={surface.Id} hasn't material defined in element type.", $"Material not found on element type id={surface.ElementType.Id}. It will not be included in the mesh generation and analysis.");
                        continue;
                    }
                }

                if (haveProperties)
                {
                    // A 2D shell surface whose LCSs are missing is logged. If it bounds a solid
                    // region it is kept as geometry only; otherwise it is skipped.
                    if (surface.ElementType != null && surface.ElementType.Geometry is GeometryShell2D
                                                    && surface.CcSurface.ShellProperties != null
                                                    && surface.CcSurface.ShellProperties.LCSs == null)
                    {
                        ActiveState.Log.Warning($"Surface id={surface.Id} has invalid shell parameters.",
                            isInSolidRegion == true ? "Geometry only ****************" : "Skipped ***************");
                        if (isInSolidRegion == false)
                            continue;
                    }

                    // Surfaces with no element type that bound no accepted region are not added
                    // here.
                    _facesIds.Add(surface.Id);


                    if (surface is GmTrimSurface)
                    {
                        // The background of a trimmed surface becomes a virtual face once,
                        // deduplicated, even though that background never went through the filter.
                        Int32 backgroundId = (((surface as GmTrimSurface).BackgroundSurface)).Id;
                        if (_facesVirtualIds.Contains(backgroundId) == false)
                            _facesVirtualIds.Add(backgroundId);
                    }


                    // Hole surfaces are added here without a duplicate check, unlike the interface
                    // stage below.
                    if (surface.HasHoleSurfaces)
                    {
                        foreach (GmSurface holeSurface in surface.HoleSurfaces)
                            _facesHoleIds.Add(holeSurface.Id);
                    }
                }


                // Surfaces skipped by continue do not advance the counter, so the last report can
                // be below 100.
                countSurfaces++;
                worker?.ReportProgress(percentProgress: (Int32)((100 * ((Double)(countSurfaces) / (Double)(T3dGeometrySurfaces))))
                    , userState: text); 
            }
        }
        #endregion

        // iterira id-jeve onih gm interfaces 3d koje su T3d  
        IEnumerable<GmInterface3d> interfaces3d = DataCenter.Instance.GmInterfaces3d.Where((i) => geometryFilterPredicate((i, null)) && i.ElementType != null);

        // 3D interfaces pass on their own flags only and need an element type.
        int T3dGeometryInterfaces3d = Enumerable.Count(interfaces3d);

        //Dodavanje faces za interfejse
        if (T3dGeometryInterfaces3d > 0)
        {
            string text = "Gathering T3d intefaces 3d";

			worker?.ReportProgress(percentProgress: 0, userState: text);

            int countInterfaces3d = 0; 

            foreach (GmInterface3d interface3d in interfaces3d)
            {
                // Both surfaces of an interface become faces even if the surface stage rejected
                // them. The Contains checks avoid duplicate faces and hole faces.
                GmSurface surface1 = interface3d.FirstSurface;
                if (!_facesIds.Contains(surface1.Id))
                {
                    _facesIds.Add(surface1.Id);
                    if (surface1.HasHoleSurfaces)
                    {
                        foreach (GmSurface holeSurface in surface1.HoleSurfaces)
                        {
                            if (!_facesHoleIds.Contains(holeSurface.Id))
                                _facesHoleIds.Add(holeSurface.Id);
                        }
                    }
                }

                GmSurface surface2 = interface3d.SecondSurface;
                if (!_facesIds.Contains(surface2.Id))
                {
                    _facesIds.Add(surface2.Id);
                    if (surface2.HasHoleSurfaces)
                    {
                        foreach (GmSurface holeSurface in surface2.HoleSurfaces)
                        {
                            if (!_facesHoleIds.Contains(holeSurface.Id))
                                _facesHoleIds.Add(holeSurface.Id);
                        }
                    }
                }

                // Interfaces are not deduplicated; each filtered interface is added once per pass
                // of the loop.
                _interfaces3dIds.Add(interface3d.Id);


                countInterfaces3d++;
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countInterfaces3d) / (double)(T3dGeometryInterfaces3d))))
                    , userState: text); 
            }
        }

        #region Fixed Surfaces

        // iterira id-jeve onih gm surface fixed geometrija koje su T3d  
        IEnumerable<GmSurface> surfacesFixed = DataCenter.Instance.GmSurfaces.Where(s => geometryFilterPredicate((s, allRegionIds)) && s.FixedToGeometryMesh != null).ToArray();
        // ToArray takes a snapshot, so the count and the loop see the same set and the filter runs
        // once.
        int T3dGeometryFixedSurfaces = Enumerable.Count(surfacesFixed);

        if (T3dGeometryFixedSurfaces > 0)
        {
            string text = "Gathering T3d fixed faces";

			worker?.ReportProgress(percentProgress: 0, userState: text);


            int countFixedSurfaces = 0;
            foreach (GmSurface surface in surfacesFixed)
            {
                // A fixed surface is kept only when its target is a normal or hole face. A target
                // that is itself fixed or virtual does not qualify.
                if ((_facesIds.Contains(surface.FixedToGeometryMesh.Id))
                    || (_facesHoleIds.Contains(surface.FixedToGeometryMesh.Id)))
                    _facesFixedIds.Add(surface.Id);


                countFixedSurfaces++;
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countFixedSurfaces) / (double)(T3dGeometryFixedSurfaces))))
                    , userState: text); 
            }
        }

        #endregion 

        

        // The combined list is used only for Contains lookups in the curve filters, so duplicates
        // do no harm.
        List<Int32> allFacesIds = new List<int>(); 
		allFacesIds.AddRange(_facesIds);
		allFacesIds.AddRange(_facesFixedIds);
		allFacesIds.AddRange(_facesHoleIds);
		allFacesIds.AddRange(_facesVirtualIds);


        #region Simple Curves 

        // Only unfixed simple curves are gathered here; fixed curves of any kind come in the next
        // stage.
        IEnumerable<GmSimpleCurve> simpleCurves = DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>().Where((c) => geometryFilterPredicate((c, allFacesIds)) && c.FixedToGeometryMesh == null); 
        int T3dGeometrySimpleCurves = Enumerable.Count(simpleCurves);

        if (T3dGeometrySimpleCurves > 0)
        {
            string text = "Gathering T3d curves + virtual";

			worker?.ReportProgress(percentProgress: 0, userState: text);

            int countSimpleCurves = 0;
            foreach (GmSimpleCurve simpleCurve in simpleCurves)
            {
                FEMeshAdvancedParams femap = simpleCurve.FEMeshAdvancedParams; 

                // A curve with no advanced mesh parameters counts as not slave.
                bool isSlave = femap is null ? false : femap.SlaveMasterDef == FEMeshSlaveMasterDefinition.Slave;

                bool faceNormal = simpleCurve.ParentSurfaces.Any(s => _facesIds.Contains(s.Id));
                bool faceHole = simpleCurve.ParentSurfaces.Any(s => _facesHoleIds.Contains(s.Id));
                bool faceVirtual = simpleCurve.ParentSurfaces.Any(s => _facesVirtualIds.Contains(s.Id));
                // True when any parent surface is in any of the four face lists. The fixed-face
                // list is searched only when the other three give no match.
                bool faceFixed = (faceNormal || faceHole || faceVirtual) is false ? simpleCurve.ParentSurfaces.Any(s => _facesFixedIds.Contains(s.Id)) : true; 

                // A curve whose element type is a spring type is not kept for that reason; it
                // needs to be slave or lie on an accepted face.
                bool haveProperties = (simpleCurve.ElementType != null && !(simpleCurve.ElementType.ElementMainType == ElementMainType.SpringType)) || isSlave || faceFixed;

                if (haveProperties)
                {
                    CcSimpleCurve ccCurve = simpleCurve.CcCurve as CcSimpleCurve;
                    // A 1D beam curve whose LCSs are missing is logged. It is kept as geometry
                    // only when it lies on an accepted face; otherwise it is skipped.
                    if (simpleCurve.ElementType != null && simpleCurve.ElementType.Geometry is GeometryBeam1D
                                                        && ccCurve != null && ccCurve.BeamProperties != null
                                                        && ccCurve.BeamProperties.LCSs == null)
                    {
                        ActiveState.Log.Warning($"Curve id={simpleCurve.Id} has invalid beam parameters.",
                            faceFixed ? "Geometry only ****************" : "Skipped ***************");
                        if (faceFixed == false)
                            continue;
                    }


                    _curvesIds.Add(simpleCurve.Id);
                }
                else if (simpleCurve.StartPoint.FixedToGeometryMesh != null && simpleCurve.EndPoint.FixedToGeometryMesh != null)
                {
                    // A curve without properties whose two end points are both fixed to some mesh
                    // goes to the post-vertices list, which the vertex stage below does not use to
                    // accept points.
                    _curvesPostVerticesIds.Add(simpleCurve.Id);
                }
                else if (simpleCurve.ParentSurfaces.Any(s => _facesVirtualIds.Contains(s.Id)))
                {
                    _curvesVirtualIds.Add(simpleCurve.Id);
                }
           


                countSimpleCurves++;
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countSimpleCurves) / (double)(T3dGeometrySimpleCurves))))
                    , userState: text); 
            }
        }

        #endregion

        #region Fixed Curves 

        // Unlike the simple-curve stage, this takes every GmCurve type that is fixed to a mesh.
        IEnumerable<GmCurve> curvesFixed = DataCenter.Instance.GmCurves.Where((c) => geometryFilterPredicate((c, allFacesIds)) && c.FixedToGeometryMesh != null).ToArray();
        int T3dGeometryFixedCurves = Enumerable.Count(curvesFixed);

        if (T3dGeometryFixedCurves > 0)
        {
            string text = "Gathering T3d fixed curves";

			worker?.ReportProgress(percentProgress: 0, userState: text);

            int countFixedCurves = 0;
            foreach (GmCurve curve in curvesFixed)
            {
                Int32 fixedMeshId = curve.FixedToGeometryMesh.Id; 
                // Only targets that are curves or surfaces are handled; curves fixed to any other
                // type are dropped.
                switch (curve.FixedToGeometryMesh.GmObjectType)
                {
                    case GmObjectType.Curve:
                        // The target must be in the main curve list; curves fixed onto
                        // post-vertex, virtual or other fixed curves are not accepted.
                        if (_curvesIds.Contains(fixedMeshId))
                            _curvesFixedOnCurvesIds.Add(curve.Id);
                        break;
                    case GmObjectType.Surface:
                        if (_facesIds.Contains(fixedMeshId) ||
                            _facesFixedIds.Contains(fixedMeshId) ||
                            _facesHoleIds.Contains(fixedMeshId) ||
                            _facesVirtualIds.Contains(fixedMeshId))
                        {
                            // The target's T3dFaceType decides the list: Surface faces in one,
                            // every other face type in the patches and shells list.
                            if ((curve.FixedToGeometryMesh as GmSurface).CcSurface.T3dFaceType == T3dFaceType.Surface)
                            {
                                _curvesFixedOnSurfacesIds.Add(curve.Id);
                            }
                            else
                            {
                                _curvesFixedOnPatchesShellsIds.Add(curve.Id);
                            }
                        }
                        break;
                }


                countFixedCurves++;
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countFixedCurves) / (double)(T3dGeometryFixedCurves))))
                    , userState: text); 
            }
        }

        #endregion 


        
        #region Interfaces 2d 

        #region Interfaces 2d 

        // 2D interfaces pass on their own flags only and need an element type.
        IEnumerable<GmInterface2d> interfaces2d = DataCenter.Instance.GmInterfaces2d.Where(i => geometryFilterPredicate((i, null)) && i.ElementType != null);
        int T3dGeometryInterfaces2d = Enumerable.Count(interfaces2d);

        if (T3dGeometryInterfaces2d > 0)
        {
            string text = "Gathering T3d interfaces 2d";

			worker?.ReportProgress(percentProgress: 0, userState: text);

            int countInterfaces2d = 0;
            foreach (GmInterface2d interfacee in interfaces2d)
            {
                // Both curves of an interface become curves even if the curve stage rejected them.
                // This runs after the fixed-curve stage, so a curve fixed onto a curve that enters
                // the list only here is not accepted.
                GmSimpleCurve curve1 = interfacee.FirstCurve;
                if (!_curvesIds.Contains(curve1.Id))
                    _curvesIds.Add(curve1.Id);

                GmSimpleCurve curve2 = interfacee.SecondCurve;
                if (!_curvesIds.Contains(curve2.Id))
                    _curvesIds.Add(curve2.Id);

                // Interface ids are added without a duplicate check.
                _interfaces2dIds.Add(interfacee.Id);



                countInterfaces2d++;
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countInterfaces2d) / (double)(T3dGeometryInterfaces2d))))
                    , userState: text);               
            }
        }

        #endregion 
        #endregion


        // Every curve category, post-vertex curves included, counts as a parent when points are
        // filtered.
        List<Int32> allCurveIds = new List<Int32>(); 
		allCurveIds.AddRange(_curvesIds);
		allCurveIds.AddRange(_curvesPostVerticesIds);
		allCurveIds.AddRange(_curvesFixedOnCurvesIds);
		allCurveIds.AddRange(_curvesFixedOnSurfacesIds);
		allCurveIds.AddRange(_curvesFixedOnPatchesShellsIds);
		allCurveIds.AddRange(_curvesVirtualIds);

        #region Vertices 

        // Only unfixed points are gathered here; fixed points come in the next stage.
        IEnumerable<GmPoint> points = DataCenter.Instance.GmPoints.Where((p) => geometryFilterPredicate((p, allCurveIds)) && p.FixedToGeometryMesh == null);
        int T3dGeometryPoints = Enumerable.Count(points);

        if (T3dGeometryPoints > 0)
        {
            string text = "Gathering T3d vertices";

			worker?.ReportProgress(percentProgress: 0, userState: text); 

            int countPoints = 0; 
            foreach (GmPoint point in points)
            {
                // A point with its own element type is always kept, whatever its parent curves
                // are.
                if (point.ElementType != null)
		        {
		            _verticesIds.Add(point.Id);
		        }
		        else
                {
			        // Otherwise the first parent curve that falls in a real or fixed curve list
			        // makes the point a vertex, and the first in the virtual list makes it a
			        // virtual vertex. Post-vertex curves do neither, so points touching only those
			        // are dropped.
			        foreach (GmCurve curve in point.ParentCurves)
			        {
				        if (_curvesIds.Contains(curve.Id) || _curvesFixedOnCurvesIds.Contains(curve.Id) || _curvesFixedOnSurfacesIds.Contains(curve.Id) ||
					        _curvesFixedOnPatchesShellsIds.Contains(curve.Id))
				        {
					        _verticesIds.Add(point.Id);
					        break;
				        }
                        else if (_curvesVirtualIds.Contains(curve.Id ))
                        {
					        _verticesVirtualIds.Add(point.Id);
					        break;
				        }
			        }
		        }

                countPoints ++; 
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countPoints) / (double)(T3dGeometryPoints))))
                    , userState: text); 
            }
		}

        #endregion

        #region Fixed Vertices 


        IEnumerable<GmPoint> pointsFixed = DataCenter.Instance.GmPoints.Where((p) => geometryFilterPredicate((p, allCurveIds)) && p.FixedToGeometryMesh != null);
        int T3dGeometryFixedPoints = Enumerable.Count(pointsFixed); 

        if (T3dGeometryFixedPoints > 0)
        {
            string text = "Gathering T3d fixed vertices";

			worker?.ReportProgress(percentProgress: 0, userState: text);

            int countFixedPoints = 0;
            foreach (GmPoint point in pointsFixed)
            {
                // The switch handles point, curve, surface and solid targets; points fixed to any
                // other type are dropped.
                Int32 fixedMeshId = point.FixedToGeometryMesh.Id; 
                switch (point.FixedToGeometryMesh.GmObjectType)
                {
                    case GmObjectType.Point:
                        // The target point must already be a vertex or a virtual vertex; a point
                        // fixed onto another fixed point does not qualify.
                        if (_verticesIds.Contains(fixedMeshId) || _verticesVirtualIds.Contains(fixedMeshId))
                            _verticesFixedOnVerticesIds.Add(point.Id);
                        break;
                    case GmObjectType.Curve:
                        // Curves fixed on patches or shells and post-vertex curves are not
                        // accepted as targets here.
                        if (_curvesIds.Contains(fixedMeshId)
                            || _curvesVirtualIds.Contains(fixedMeshId)
                            || _curvesFixedOnCurvesIds.Contains(fixedMeshId)
                            || _curvesFixedOnSurfacesIds.Contains(fixedMeshId))
                            _verticesFixedOnCurvesIds.Add(point.Id);
                        break;
                    case GmObjectType.Surface:
                        // The face type is read from the target's CcGeometry, and only Shell,
                        // Patch and Surface are considered.
                        T3dFaceType t3dFaceType = ((point.FixedToGeometryMesh.CcGeometry as CcSurface).T3dFaceType);
                        if (t3dFaceType == T3dFaceType.Shell
                            || t3dFaceType == T3dFaceType.Patch
                            || t3dFaceType == T3dFaceType.Surface)
                        {
                            if (_facesIds.Contains(fixedMeshId)
                                || _facesVirtualIds.Contains(fixedMeshId)
                                || _facesFixedIds.Contains(fixedMeshId)
                                || _facesHoleIds.Contains(fixedMeshId))
                            {
                                // Surface faces go to one list; shells and patches go to the
                                // other.
                                if (t3dFaceType == T3dFaceType.Surface)
                                {
                                    _verticesFixedOnSurfacesIds.Add(point.Id);
                                }
                                else
                                {
                                    _verticesFixedOnPatchesShellsIds.Add(point.Id);
                                }
                            }
                        }
                        break;
                    case GmObjectType.Solid:
                        // A point fixed inside a solid is kept when that solid is an accepted
                        // region or hole region.
                        if (_regionsIds.Contains(fixedMeshId) || _regionsHoleIds.Contains(fixedMeshId))
                            _verticesFixedOnRegionsIds.Add(point.Id);
                        break;
                }



                // Every fixed point advances the counter, whether or not it was accepted.
                countFixedPoints ++; 
                worker?.ReportProgress(percentProgress: (int)((100 * ((double)(countFixedPoints) / (double)(T3dGeometryFixedPoints))))
                    , userState: text); 
            }
        }

        #endregion

    }
	#endregion
}
