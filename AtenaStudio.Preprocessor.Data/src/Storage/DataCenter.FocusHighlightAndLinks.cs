/*
 * Bulk-sets the focus and highlight flags of the geometric, mesh-parameter, element-type, material
 * and analytic collections, counts focused entities, and runs the link and link-id passes over the
 * collections. Focus handling also reaches into the active edited entity when it implements
 * IHasInteractiveParts, so that its parts, such as NURBS control points, are unfocused along with
 * the top-level objects. The link methods, the expression refresh and the focus and highlight
 * methods leave the real work to each collection or entity and only choose which ones are visited
 * and in what order. GetClassVersion reads the version number from the ClassVersionAttribute on
 * this type.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Storage;

public sealed partial class DataCenter : ObservableObject
{
    /// <summary>
    /// Calls SetFocused on every item of the listed collections, selections included. Only when
    /// status is false are the edited entity's interactive parts also unfocused. Focusing
    /// everything with true leaves those parts as they are.
    /// </summary>
    public void SetFocusedAll(bool status)
    {
        // All points.
        foreach (GmPoint p in GmPoints)
        {
            // The collections are walked in a fixed order: geometry first, then mesh parameters,
            // element types, materials and the analytic collections.
            p.SetFocused(status);
        }

        // Curves.
        foreach (GmCurve c in GmCurves)
        {
            c.SetFocused(status);
        }

        // Surfaces
        foreach (GmSurface s in GmSurfaces)
        {
            s.SetFocused(status);
        }

        // Solids
        foreach (GmSolid so in GmSolids)
        {
            so.SetFocused(status);
        }

        // 2D Interfaces.
        foreach (GmInterface2d gmI in GmInterfaces2d)
        {
            gmI.SetFocused(status);
        }

        // 3D Interfaces.
        foreach (GmInterface3d gmI in GmInterfaces3d)
        {
            gmI.SetFocused(status);
        }

        // Mesh Size Parameters.
        foreach (FEMeshSizeParams meshSizeParams in FEMeshSizeParams)
        {
            meshSizeParams.SetFocused(status);
        }

        // Mesh Type Parameters.
        foreach (FEMeshTypeParams meshTypeParams in FEMeshTypeParams)
        {
            meshTypeParams.SetFocused(status);
        }

        // Mesh Advanced Parameters.
        foreach (FEMeshAdvancedParams meshAdvancedParams in FEMeshAdvancedParams)
        {
            meshAdvancedParams.SetFocused(status);
        }

        // Mesh Extrusion Parameters.
        foreach (FEMeshExtrusionParams meshExtrusionParams in FEMeshExtrusionParams)
        {
            meshExtrusionParams.SetFocused(status);
        }

        // Element Types.
        foreach (ElementType elementType in ElementTypes)
        {
            elementType.SetFocused(status);
        }

        // Materials.
        foreach (Material material in Materials)
        {
            material.SetFocused(status);
        }

        // Load Cases.
        foreach (AmLoadCase loadCase in AmLoadCases)
        {
            loadCase.SetFocused(status);
        }

        // Conditions.
        foreach (AmCondition condition in AmConditions)
        {
            condition.SetFocused(status);
        }

        // Monitors.
        foreach (AmMonitor monitor in AmMonitors)
        {
            monitor.SetFocused(status);
        }

        // Selections.
        foreach (AmSelection selection in AmSelections)
        {
            selection.SetFocused(status);
        }

        // If active entity is interactive, unfocus parts.
        if (ActiveState.EditedEntity is not null
            && ActiveState.EditedEntity is IHasInteractiveParts
            && !status)
        {
            (ActiveState.EditedEntity as IHasInteractiveParts).UnfocusAllParts();
        }
    }

    /// <summary>
    /// Applies a selection change to the focused geometry and then drops its focus. true selects
    /// and false deselects. null toggles each item, so a selected focused curve becomes unselected
    /// and an unselected one becomes selected. Focused control points of an edited NURBS curve or
    /// surface get the same treatment.
    /// </summary>
    public void ChangeSelectionStatusOfFocusedGeometryAndUnfocus(bool? select)
    {
        // Unfocus all first, because while selection finding aligned entities may change selection status of not focused objects.
        foreach (var item in FocusedGmObjects.ToArray())
        {
            // The loop walks the copy made by ToArray, so changes that SetSelected or Unfocus make
            // to FocusedGmObjects do not disturb the enumeration. Each item is unfocused right
            // after its selection changes.
            if (select is not null)
                item.SetSelected(select.Value);
            else
                item.SetSelected(!item.IsSelected);
            // Unfocusing inside the same pass keeps items that a later selection step touches from
            // being handled twice as focused.
            item.Unfocus();
        }

        // Unfocus control points or number strings.
        if (ActiveState.EditedEntity is not null
            && ActiveState.EditedEntity is IHasInteractiveParts)
        {
            // Only NURBS curves and surfaces have their focused control points reselected. Other
            // interactive entities skip both branches, and their parts are only unfocused by the
            // UnfocusAllParts call after these checks.
            if (ActiveState.EditedEntity is GmNurbsCurve)
            {
                var activeEditedEntity = ActiveState.EditedEntity as GmNurbsCurve;
                // The Where filter is lazy and reads IsFocused on each control point as the loop
                // reaches it. SetSelectedStatus changes selection, not focus, so the filter's
                // result stays the same during the loop.
                foreach (GmControlPoint focusedCp in activeEditedEntity.ControlPoints.Where(cp => cp.IsFocused))
                {
                    if (select is not null)
                        focusedCp.SetSelectedStatus(select.Value);
                    else
                        focusedCp.SetSelectedStatus(!focusedCp.IsSelected);
                }
            }
            // This is a separate if, not an else-if. The surface check runs even after the curve
            // branch has run.
            if (ActiveState.EditedEntity is GmNurbsSurface)
            {
                var activeEditedEntity = ActiveState.EditedEntity as GmNurbsSurface;
                foreach (GmControlPoint focusedCp in activeEditedEntity.ControlPoints.Where(cp => cp.IsFocused))
                {
                    if (select is not null)
                        focusedCp.SetSelectedStatus(select.Value);
                    else
                        focusedCp.SetSelectedStatus(!focusedCp.IsSelected);
                }
            }

            (ActiveState.EditedEntity as IHasInteractiveParts).UnfocusAllParts();
        }
    }

    /// <summary>
    /// Same as SetFocusedAll(false), which also clears the focus on parts of an interactive edited
    /// entity.
    /// </summary>
    public void UnfocusAll()
    {
        SetFocusedAll(false);
    }

    /// <summary>
    /// Same as SetFocusedAll(true), which leaves the edited entity's parts untouched.
    /// </summary>
    public void FocusAll()
    {
        SetFocusedAll(true);
    }

    /// <summary>
    /// Sums the focused items of each listed collection. AmSelections is not part of this sum. An
    /// interactive edited entity with any focused part adds exactly one, however many of its parts
    /// are focused.
    /// </summary>
    public int GetTotalCountOfFocusedEntities()
    {
        int count = 0;

        // All points.
        count += GmPoints.Where(p => p.IsFocused).Count();

        // Curves.
        count += GmCurves.Where(c => c.IsFocused).Count();

        // Surfaces.
        count += GmSurfaces.Where(s => s.IsFocused).Count();

        // Solids
        count += GmSolids.Where(so => so.IsFocused).Count();

        // 2D Interfaces.
        count += GmInterfaces2d.Where(gI2d => gI2d.IsFocused).Count();

        // 3D Interfaces.
        count += GmInterfaces3d.Where(gI3d => gI3d.IsFocused).Count();

        // Mesh size params.
        count += FEMeshSizeParams.Where(mp => mp.IsFocused).Count();

        // Mesh type params.
        count += FEMeshTypeParams.Where(mp => mp.IsFocused).Count();

        // Mesh advanced params.
        count += FEMeshAdvancedParams.Where(mp => mp.IsFocused).Count();

        // Mesh extrusion params.
        count += FEMeshExtrusionParams.Where(mp => mp.IsFocused).Count();

        // Element types.
        count += ElementTypes.Where(et => et.IsFocused).Count();

        // Materials.
        count += Materials.Where(m => m.IsFocused).Count();

        // Load cases.
        count += AmLoadCases.Where(l => l.IsFocused).Count();

        // Conditions.
        count += AmConditions.Where(c => c.IsFocused).Count();

        // Monitors.
        count += AmMonitors.Where(m => m.IsFocused).Count();

        // Count edited entity's parts.
        if (ActiveState.EditedEntity is not null && ActiveState.EditedEntity is IHasInteractiveParts && (ActiveState.EditedEntity as IHasInteractiveParts).HasFocusedPart())
        {
            // Worked example: two focused points plus an edited NURBS surface with five focused
            // control points gives 2 + 1 = 3.
            ++count;
        }

        return count;
    }

    /// <summary>
    /// Mirrors SetFocusedAll but for the highlight flag. It has no step for the edited entity's
    /// interactive parts.
    /// </summary>
    public void SetHighlightedAll(bool status)
    {
        // All points.
        foreach (GmPoint p in GmPoints)
        {
            p.SetHighlighted(status);
        }

        // Curves.
        foreach (GmCurve c in GmCurves)
        {
            c.SetHighlighted(status);
        }

        // Surfaces
        foreach (GmSurface s in GmSurfaces)
        {
            s.SetHighlighted(status);
        }

        // Solids
        foreach (GmSolid so in GmSolids)
        {
            so.SetHighlighted(status);
        }

        // 2D Interfaces.
        foreach (GmInterface2d gmI in GmInterfaces2d)
        {
            gmI.SetHighlighted(status);
        }

        // 3D Interfaces.
        foreach (GmInterface3d gmI in GmInterfaces3d)
        {
            gmI.SetHighlighted(status);
        }

        // Mesh Size Parameters.
        foreach (FEMeshSizeParams meshSizeParams in FEMeshSizeParams)
        {
            meshSizeParams.SetHighlighted(status);
        }

        // Mesh Type Parameters.
        foreach (FEMeshTypeParams meshTypeParams in FEMeshTypeParams)
        {
            meshTypeParams.SetHighlighted(status);
        }

        // Mesh Advanced Parameters.
        foreach (FEMeshAdvancedParams meshAdvancedParams in FEMeshAdvancedParams)
        {
            meshAdvancedParams.SetHighlighted(status);
        }

        // Mesh Extrusion Parameters.
        foreach (FEMeshExtrusionParams meshExtrusionParams in FEMeshExtrusionParams)
        {
            meshExtrusionParams.SetHighlighted(status);
        }

        // Element Types.
        foreach (ElementType elementType in ElementTypes)
        {
            elementType.SetHighlighted(status);
        }

        // Materials.
        foreach (Material material in Materials)
        {
            material.SetHighlighted(status);
        }

        // Load Cases.
        foreach (AmLoadCase loadCase in AmLoadCases)
        {
            loadCase.SetHighlighted(status);
        }

        // Conditions.
        foreach (AmCondition condition in AmConditions)
        {
            condition.SetHighlighted(status);
        }

        // Monitors.
        foreach (AmMonitor monitor in AmMonitors)
        {
            monitor.SetHighlighted(status);
        }

        // Selections.
        foreach (AmSelection selection in AmSelections)
        {
            selection.SetHighlighted(status);
        }
    }

    /// <summary>
    /// Sets the highlight flag on every entity covered by SetHighlightedAll.
    /// </summary>
    public void HighlightAll()
    {
        SetHighlightedAll(true);
    }

    /// <summary>
    /// Clears the highlight flag on the same entities that SetHighlightedAll covers.
    /// </summary>
    public void UnhighlightAll()
    {
        SetHighlightedAll(false);
    }

    /// <summary>
    /// Link all collections together.
    /// </summary>
    public void LinkAll()
    {
        // Collections are linked one after another in the order of _collections. Each collection's
        // Link runs while the ones after it in that order are still unlinked.
        foreach (IPreprocessorCollection collection in _collections)
        {
            collection.Link();
        }
    }

    /// <summary>
    /// Link specific collections together.
    /// </summary>
    /// <param name="collections"></param>
    public void Link(params IPreprocessorCollection[] collections)
    {
        // Only the given collections are linked, in argument order. An empty argument list does
        // nothing, and an explicit null array makes the foreach throw a NullReferenceException.
        foreach (IPreprocessorCollection collection in collections)
        {
            collection.Link();
        }
    }

    /// <summary>
    /// Update link Ids for all collections.
    /// </summary>
    public void UpdateAllLinkIds()
    {
        // Runs UpdateLinkIds on each registered collection, in the order of _collections.
        foreach (IPreprocessorCollection collection in _collections)
        {
            collection.UpdateLinkIds();
        }
    }

    /// <summary>
    /// Update link Ids for specific collections.
    /// </summary>
    /// <param name="collections"></param>
    public void UpdateLinkIds(params IPreprocessorCollection[] collections)
    {
        // Refreshes link ids only for the given collections, in argument order. An empty list does
        // nothing, and a null array throws as in Link.
        foreach (IPreprocessorCollection collection in collections)
        {
            collection.UpdateLinkIds();
        }
    }

    public void UpdateAllExpressionResults()
    {
        // OfType keeps only the collections that implement IGlobalParametricCollection, so all
        // other collections are skipped without error.
        foreach (IGlobalParametricCollection collection in _collections.OfType<IGlobalParametricCollection>())
        {
            collection.UpdateExpressionResults();
        }
    }

    /// <summary>
    /// GetType() returns the runtime type, which for this sealed class is always DataCenter. The
    /// attribute is therefore read from DataCenter itself.
    /// </summary>
    private double GetClassVersion()
    {
        // Attribute.GetCustomAttribute returns null when the attribute is absent. The next check
        // turns that case into an exception rather than returning a default version.
        var versionAttribute = (ClassVersionAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ClassVersionAttribute));
        if (versionAttribute == null)
            throw new NotImplementedException("ClassVersionAttribute must be implemented!");
        // The version is returned as the attribute declares it.
        return versionAttribute.Version;
    }
}
