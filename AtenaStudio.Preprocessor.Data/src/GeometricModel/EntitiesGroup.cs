/*
 * Groups the entities of one project group by kind, in one list per kind of geometry, profile,
 * element type, material, analytic item, global parameter and mesh parameter, plus two task-keyed
 * dictionaries for intervals and interval load cases. Lists come from the constructors, from a
 * bulk setter that replaces whole lists out of a mixed sequence, or from add methods that create a
 * list on first use and append to it. The readers (counts, geometry views, lookup, selection and
 * text output) treat a null list as empty. The fields are public, so callers can also swap or edit
 * the lists directly, and nothing here ties the lists to one another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.GlobalParameters;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.GeometricModel;

/// <summary>
/// Holds the entities of one project group, one nullable list per kind; a null list and an empty
/// list both count as "no entities of that kind", so every reader here checks for null first.
/// </summary>
public class EntitiesGroup
{
    /// <summary>
    /// Points are first in every geometry walk here: GmObjects, AllGeometry, GetFirstNonEmptyList
    /// and ToStringAppend all start with this list.
    /// </summary>
    public List<GmPoint>? Points;

    /// <summary>
    /// Curves come second in the geometry order, after points and before surfaces.
    /// </summary>
    public List<GmCurve>? Curves;

    /// <summary>
    /// Surfaces are filled by type test in the ccGeometry constructor and by GmObjectType in
    /// AddGmObject and AddGmObjects.
    /// </summary>
    public List<GmSurface>? Surfaces;

    /// <summary>
    /// Solids are the last plain geometry kind before the two interface kinds in the geometry
    /// views.
    /// </summary>
    public List<GmSolid>? Solids;

    /// <summary>
    /// Two-dimensional interfaces are geometry here: they are included in GmObjects and
    /// AllGeometry, and RemoveAllGmObjects clears them.
    /// </summary>
    public List<GmInterface2d>? Interfaces2d;

    /// <summary>
    /// Three-dimensional interfaces close the geometry order, so they are the last items of
    /// GmObjects and AllGeometry.
    /// </summary>
    public List<GmInterface3d>? Interfaces3d;

    /// <summary>
    /// Profiles are filled only by SetIProjectEntities, the copy constructor or direct assignment
    /// of this field.
    /// </summary>
    public List<Profile>? Profiles;
    /// <summary>
    /// Element types can be added one at a time through AddItem, or set in bulk by
    /// SetIProjectEntities.
    /// </summary>
    public List<ElementType>? ElementTypes;
    /// <summary>
    /// Materials are filled only by SetIProjectEntities, the copy constructor or direct assignment
    /// of this field.
    /// </summary>
    public List<Material>? Materials;

    /// <summary>
    /// Holds AmCondition entities; Contains maps the AmCondition kind to this list, and
    /// ToStringAppend labels it "Boundary conditions".
    /// </summary>
    public List<AmCondition>? BoundaryConditions;
    /// <summary>
    /// Load cases kept here are separate from the per-interval load cases held in
    /// IntervalLoadCases.
    /// </summary>
    public List<AmLoadCase>? LoadCases;
    public List<AmFunction>? Functions;
    public List<AmConstructionProcess>? ConstructionProcesses;
    public List<AmMonitor>? Monitors;
    public List<AmSelection>? Selections;
    /// <summary>
    /// Tasks appear both here and as keys of Intervals and IntervalLoadCases; nothing in this class
    /// keeps the list and the keys in step.
    /// </summary>
    public List<AmTask>? Tasks;
    /// <summary>
    /// Intervals are keyed by task, so they are reached per task and only counted, never copied,
    /// added, selected or searched by this class.
    /// </summary>
    public Dictionary<AmTask, List<AmInterval>>? Intervals;
    /// <summary>
    /// Two levels deep: task, then interval, then the load cases of that interval; a null list at
    /// any level counts as zero.
    /// </summary>
    public Dictionary<AmTask, Dictionary<AmInterval, List<AmIntervalLoadCase>>>? IntervalLoadCases;
    /// <summary>
    /// Holds AmParameters; the list is counted, searched and written out under the name solution
    /// parameters.
    /// </summary>
    public List<AmParameters>? SolutionParameters;

    /// <summary>
    /// Global parameters are filled by SetIProjectEntities or by AddItem, which creates this list
    /// on first use.
    /// </summary>
    public List<GlobalParameter>? GlobalParameters;

    /// <summary>
    /// The four mesh parameter lists keep each kind apart; each has its own count, and all four are
    /// summed in EntitiesCount.
    /// </summary>
    public List<FEMeshSizeParams>? FEMeshSizeParameters;
    public List<FEMeshTypeParams>? FEMeshTypeParameters;
    public List<FEMeshAdvancedParams>? FEMeshAdvancedParameters;
    public List<FEMeshExtrusionParams>? FEMeshExtrusionParameters;

    /// <summary>
    /// Each count property reads 0 for a null list, so counts can be summed or compared without
    /// null checks; EntitiesCount depends on this.
    /// </summary>
    public int PointsCount => (Points == null ? 0 : Points.Count);

    public int CurvesCount => (Curves == null ? 0 : Curves.Count);

    public int SurfacesCount => (Surfaces == null ? 0 : Surfaces.Count);

    public int SolidsCount => (Solids == null ? 0 : Solids.Count);

    /// <summary>
    /// Builds a new list on each read in the order points, curves, surfaces, solids, 2d interfaces,
    /// 3d interfaces; adding to the result does not change the group.
    /// </summary>
    public IEnumerable<GmObject> GmObjects
    {
        // Each read allocates a fresh list, so a caller that walks the result several times should
        // keep one reference instead of reading the property again.
        get
        {
            // Starting from an empty list means a group whose geometry lists are all null yields
            // an empty sequence, never null.
            List<GmObject> list = new List<GmObject>();
            // AddRange copies the current references, so points added to the group after this read
            // are not seen in the returned sequence.
            if (Points != null)
            {
                list.AddRange(Points);
            }
            if (Curves != null)
            {
                list.AddRange(Curves);
            }
            if (Surfaces != null)
            {
                list.AddRange(Surfaces);
            }
            if (Solids != null)
            {
                list.AddRange(Solids);
            }
            // Interfaces come after solids, so every point, curve, surface and solid precedes any
            // interface in the result; for example 2 points and 1 interface give the points at
            // positions 0 and 1.
            if (Interfaces2d != null)
            {
                list.AddRange(Interfaces2d);
            }
            if (Interfaces3d != null)
            {
                list.AddRange(Interfaces3d);
            }

            
            // The object returned is a List typed as IEnumerable; editing it after a cast changes
            // only this copy, not the group.
            return list;
        }
    }

    public int Interfaces2dCount => (Interfaces2d == null ? 0 : Interfaces2d.Count);

    public int Interfaces3dCount => (Interfaces3d == null ? 0 : Interfaces3d.Count);

    /// <summary>
    /// Profiles count toward EntitiesCount like every other kind, even though ToStringAppend writes
    /// no line for them.
    /// </summary>
    public int ProfilesCount => Profiles == null ? 0 : Profiles.Count;
    public int ElementTypesCount => ElementTypes == null ? 0 : ElementTypes.Count;
    public int MaterialsCount => Materials == null ? 0 : Materials.Count;

    public int BoundaryConditionsCount => (BoundaryConditions == null ? 0 : BoundaryConditions.Count);

    public int LoadCasesCount => (LoadCases == null ? 0 : LoadCases.Count);

    public int FunctionsCount => (Functions == null ? 0 : Functions.Count);

    public int ConstructionProcessesCount => (ConstructionProcesses == null ? 0 : ConstructionProcesses.Count);

    public int MonitorsCount => (Monitors == null ? 0 : Monitors.Count);

    public int SelectionsCount => (Selections == null ? 0 : Selections.Count);

    /// <summary>
    /// Counts only the Tasks list; tasks that appear only as dictionary keys in Intervals are not
    /// included.
    /// </summary>
    public int TasksCount => (Tasks == null ? 0 : Tasks.Count);

    /// <summary>
    /// Sums interval lists over all tasks; a task mapped to a null list adds nothing. Example: task
    /// A with 3 intervals and task B with null gives 3.
    /// </summary>
    public int IntervalsCount
    {
        get
        {
            // A null dictionary counts as no intervals at all, the same rule the list counts
            // follow.
            if (Intervals == null)
            {
                return 0;
            }
            int count = 0;
            // Keys are not checked against Tasks; a key mapped to an empty list adds 0, just as a
            // null list does.
            foreach (KeyValuePair<AmTask, List<AmInterval>> interval in Intervals)
            {
                if (interval.Value != null)
                {
                    count += interval.Value.Count;
                }
            }
            // The total covers every key in the dictionary, whether or not that task is also in
            // the Tasks list.
            return count;
        }
    }

    /// <summary>
    /// Sums across both dictionary levels, skipping null inner dictionaries and null lists.
    /// Example: task A with intervals holding 2 and 1 load cases, task B null, gives 3.
    /// </summary>
    public int IntervalLoadCasesCount
    {
        get
        {
            // A null outer dictionary short-circuits to 0 before any walk.
            if (IntervalLoadCases == null)
            {
                return 0;
            }
            int count = 0;
            foreach (KeyValuePair<AmTask, Dictionary<AmInterval, List<AmIntervalLoadCase>>> intervalLoadCase in IntervalLoadCases)
            {
                // A task whose inner dictionary is null is passed over instead of throwing on the
                // inner foreach.
                if (intervalLoadCase.Value != null)
                {
                    foreach (KeyValuePair<AmInterval, List<AmIntervalLoadCase>> item in intervalLoadCase.Value)
                    {
                        // Each interval's list adds its own Count; an interval mapped to an empty
                        // list adds 0.
                        if (item.Value != null)
                        {
                            count += item.Value.Count;
                        }
                    }
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Counts the AmParameters held in SolutionParameters.
    /// </summary>
    public int SolutionParametersCount => (SolutionParameters == null ? 0 : SolutionParameters.Count);

    public int GlobalParametersCount => GlobalParameters == null ? 0 : GlobalParameters.Count;

    /// <summary>
    /// The four mesh counts read their lists separately, so a group holding only extrusion
    /// parameters reports 0 for size, type and advanced.
    /// </summary>
    public int FEMeshSizeParametersCount => (FEMeshSizeParameters == null ? 0 : FEMeshSizeParameters.Count);

    public int FEMeshTypeParametersCount => (FEMeshTypeParameters == null ? 0 : FEMeshTypeParameters.Count);

    public int FEMeshAdvancedParametersCount => (FEMeshAdvancedParameters == null ? 0 : FEMeshAdvancedParameters.Count);

    public int FEMeshExtrusionParametersCount => (FEMeshExtrusionParameters == null ? 0 : FEMeshExtrusionParameters.Count);

    /// <summary>
    /// Total over every kind, including intervals and interval load cases, although those two kinds
    /// are not copied, set, selected or listed by the rest of this class.
    /// </summary>
    public int EntitiesCount => 0
                          + FEMeshSizeParametersCount
                          + FEMeshTypeParametersCount
                          + FEMeshAdvancedParametersCount
                          + FEMeshExtrusionParametersCount
                          + IntervalsCount
                          + IntervalLoadCasesCount
                          + GlobalParametersCount
                          + SolutionParametersCount
                          + TasksCount
                          + LoadCasesCount
                          + BoundaryConditionsCount
                          + SelectionsCount
                          + MonitorsCount
                          + MaterialsCount
                          + ProfilesCount
                          + FunctionsCount
                          + ElementTypesCount
                          + Interfaces2dCount
                          + Interfaces3dCount
                          + SolidsCount
                          + SurfacesCount
                          + CurvesCount
                          + PointsCount
                          + ConstructionProcessesCount;

    /// <summary>
    /// Projects each geometry object to its geometry-library counterpart, lazily over a fresh list
    /// from AllGeometry.
    /// </summary>
    public IEnumerable<CcGeometryBase> AllCcGeometry => AllGeometry.Select((GmObject g) => g.CcGeometry);

    /// <summary>
    /// Returns the same items in the same order as GmObjects, again as a new list on each read.
    /// </summary>
    public IEnumerable<GmObject> AllGeometry
    {
        // Each read builds a separate list, so two reads return two different objects holding the
        // same items.
        get
        {
            // An empty start means the result is empty, not null, when no geometry list exists.
            List<GmObject> list = new List<GmObject>();
            if (Points != null)
            {
                list.AddRange(Points);
            }
            if (Curves != null)
            {
                list.AddRange(Curves);
            }
            if (Surfaces != null)
            {
                list.AddRange(Surfaces);
            }
            if (Solids != null)
            {
                list.AddRange(Solids);
            }
            if (Interfaces2d != null)
            {
                list.AddRange(Interfaces2d);
            }
            if (Interfaces3d != null)
            {
                list.AddRange(Interfaces3d);
            }
            // AllCcGeometry projects over this list, so the geometry-library view follows the same
            // order as the geometry lists.
            return list;
        }
    }

    /// <summary>
    /// Leaves every list and both dictionaries null, so each count reads 0 and GetFirstNonEmptyList
    /// returns null until something is added.
    /// </summary>
    public EntitiesGroup()
    {
    }

    /// <summary>
    /// Only the kinds found among the entities get a list; every other kind stays null.
    /// </summary>
    public EntitiesGroup(IEnumerable<IProjectEntity> entities)
    {
        // Intervals and interval load cases are never set on this path, so IntervalsCount and
        // IntervalLoadCasesCount stay 0 until the dictionaries are assigned directly.
        SetIProjectEntities(entities);
    }

    /// <summary>
    /// Every geometry list is created, even if empty, so callers may add without null checks. Items
    /// whose id is not found in the matching data-center collection, and items of other geometry
    /// types, are skipped.
    /// </summary>
    public EntitiesGroup(IEnumerable<CcGeometryBase> ccGeometry)
    {
        // The non-geometry lists and both dictionaries are not created here and stay null.
        Points = new List<GmPoint>();
        Curves = new List<GmCurve>();
        Surfaces = new List<GmSurface>();
        Solids = new List<GmSolid>();
        Interfaces2d = new List<GmInterface2d>();
        Interfaces3d = new List<GmInterface3d>();
        // Each item is looked up in the shared DataCenter singleton, so the result depends on what
        // the data center holds at the time of the call.
        foreach (CcGeometryBase item in ccGeometry)
        {
            // The checks run in this order and the first match wins, so an item is added to at
            // most one list.
            if (item is CcPoint && item.Id.TryFindEntity(DataCenter.Instance.GmPoints, out GmPoint de))
            {
                // The stored object is the GmPoint found in the data center, not the CcPoint
                // passed in; the same id given twice adds that point twice.
                Points.Add(de);
            }
            else if (item is CcCurve && item.Id.TryFindEntity(DataCenter.Instance.GmCurves, out GmCurve de2))
            {
                // A curve whose id lookup fails is skipped without trying the later branches,
                // because those need a different runtime type.
                Curves.Add(de2);
            }
            else if (item is CcSurface && item.Id.TryFindEntity(DataCenter.Instance.GmSurfaces, out GmSurface de3))
            {
                Surfaces.Add(de3);
            }
            else if (item is CcSolid && item.Id.TryFindEntity(DataCenter.Instance.GmSolids, out GmSolid de4))
            {
                Solids.Add(de4);
            }
            else if (item is CcInterface2d && item.Id.TryFindEntity(DataCenter.Instance.GmInterfaces2d, out GmInterface2d de5))
            {
                Interfaces2d.Add(de5);
            }
            else if (item is CcInterface3d && item.Id.TryFindEntity(DataCenter.Instance.GmInterfaces3d, out GmInterface3d de6))
            {
                // An item of none of the six geometry types passes every test and is dropped
                // without error.
                Interfaces3d.Add(de6);
            }
        }
    }

    /// <summary>
    /// Copies each list into a new list, so adding to or removing from the copy leaves the source
    /// lists untouched; the entities themselves are shared. A null list in the source stays null
    /// here. Intervals and interval load cases are not copied.
    /// </summary>
    public EntitiesGroup(EntitiesGroup group)
    {
        // Each source list is copied only when it is non-null, and the new field stays null
        // otherwise, so a null source list and an empty source list stay different in the copy.
        if (group.Points != null)
        {
            // The List copy constructor copies the references into a new list of equal length; for
            // example a source holding 4 points gives a copy holding the same 4 point objects.
            Points = new List<GmPoint>(group.Points);
        }

        if (group.Curves != null)
        {
            Curves = new List<GmCurve>(group.Curves);
        }

        if (group.Surfaces != null)
        {
            Surfaces = new List<GmSurface>(group.Surfaces);
        }

        if (group.Solids != null)
        {
            Solids = new List<GmSolid>(group.Solids);
        }

        if (group.Interfaces2d != null)
        {
            Interfaces2d = new List<GmInterface2d>(group.Interfaces2d);
        }

        if (group.Interfaces3d != null)
        {
            Interfaces3d = new List<GmInterface3d>(group.Interfaces3d);
        }

        // Profiles are copied even though AddItem cannot add them, so a copy keeps any profiles
        // that were set in bulk.
        if (group.Profiles != null)
        {
            Profiles = new List<Profile>(group.Profiles);
        }

        if (group.ElementTypes != null)
        {
            ElementTypes = new List<ElementType>(group.ElementTypes);
        }


        if (group.Materials != null)
        {
            Materials = new List<Material>(group.Materials);
        }

        // The copy steps write independent fields, so their order has no effect on the result.
        if (group.Functions != null)
        {
            Functions = new List<AmFunction>(group.Functions);
        }

        if (group.BoundaryConditions != null)
        {
            BoundaryConditions = new List<AmCondition>(group.BoundaryConditions);
        }

        if (group.LoadCases != null)
        {
            LoadCases = new List<AmLoadCase>(group.LoadCases);
        }

        if (group.Monitors != null)
        {
            Monitors = new List<AmMonitor>(group.Monitors);
        }

        if (group.Selections != null)
        {
            Selections = new List<AmSelection>(group.Selections);
        }

        if (group.Tasks != null)
        {
            Tasks = new List<AmTask>(group.Tasks);
        }

        if (group.SolutionParameters != null)
        {
            SolutionParameters = new List<AmParameters>(group.SolutionParameters);
        }

        if (group.GlobalParameters != null)
        {
            GlobalParameters = new List<GlobalParameter>(group.GlobalParameters);
        }

        if (group.FEMeshSizeParameters != null)
        {
            FEMeshSizeParameters = new List<FEMeshSizeParams>(group.FEMeshSizeParameters);
        }

        if (group.FEMeshTypeParameters != null)
        {
            FEMeshTypeParameters = new List<FEMeshTypeParams>(group.FEMeshTypeParameters);
        }

        if (group.FEMeshAdvancedParameters != null)
        {
            FEMeshAdvancedParameters = new List<FEMeshAdvancedParams>(group.FEMeshAdvancedParameters);
        }

        if (group.FEMeshExtrusionParameters != null)
        {
            FEMeshExtrusionParameters = new List<FEMeshExtrusionParams>(group.FEMeshExtrusionParameters);
        }

        // Construction processes are the last list copied; the two interval dictionaries are left
        // null in the copy.
        if (group.ConstructionProcesses != null)
        {
            ConstructionProcesses = new List<AmConstructionProcess>(group.ConstructionProcesses);
        }
    }

    /// <summary>
    /// Returns the first non-empty list in the fixed order geometry, profiles, element types,
    /// materials, functions, conditions, load cases, monitors, selections, tasks, solution
    /// parameters, global parameters, mesh parameters, construction processes; returns null, not an
    /// empty sequence, when every list is empty or null.
    /// </summary>
    public IEnumerable<IProjectEntity> GetFirstNonEmptyList()
    {
        // Count is tested as well as null, so a list that exists but is empty, for example after
        // RemoveAllGmObjects, is passed over.
        if (Points != null && Points.Count > 0)
        {
            // The group's own list is returned, not a copy, so later adds or removals on the group
            // show through the returned sequence.
            return Points;
        }

        if (Curves != null && Curves.Count > 0)
        {
            return Curves;
        }

        if (Surfaces != null && Surfaces.Count > 0)
        {
            return Surfaces;
        }

        if (Solids != null && Solids.Count > 0)
        {
            return Solids;
        }

        if (Interfaces2d != null && Interfaces2d.Count > 0)
        {
            return Interfaces2d;
        }

        if (Interfaces3d != null && Interfaces3d.Count > 0)
        {
            return Interfaces3d;
        }


        // The property pattern { Count: > 0 } is the same null-and-non-empty test written in
        // shorter form.
        if (Profiles is { Count: > 0 })
        {
            return Profiles;
        }

        if (ElementTypes is { Count: > 0 })
        {
            return ElementTypes;
        }

        if (Materials is { Count: > 0 })
        {
            return Materials;
        }

        // Functions are tried before conditions here, unlike the field order; for example a group
        // holding 1 function and 2 conditions returns the function list.
        if (Functions != null && Functions.Count > 0)
        {
            return Functions;
        }

        if (BoundaryConditions != null && BoundaryConditions.Count > 0)
        {
            return BoundaryConditions;
        }

        if (LoadCases != null && LoadCases.Count > 0)
        {
            return LoadCases;
        }

        if (Monitors != null && Monitors.Count > 0)
        {
            return Monitors;
        }

        if (Selections != null && Selections.Count > 0)
        {
            return Selections;
        }

        if (Tasks != null && Tasks.Count > 0)
        {
            return Tasks;
        }

        if (SolutionParameters != null && SolutionParameters.Count > 0)
        {
            return SolutionParameters;
        }

        // Global parameters come after the analytic kinds and before the mesh parameters in this
        // search.
        if (GlobalParameters is { Count: > 0 })
        {
            return GlobalParameters;
        }

        if (FEMeshSizeParameters != null && FEMeshSizeParameters.Count > 0)
        {
            return FEMeshSizeParameters;
        }

        if (FEMeshTypeParameters != null && FEMeshTypeParameters.Count > 0)
        {
            return FEMeshTypeParameters;
        }

        if (FEMeshAdvancedParameters != null && FEMeshAdvancedParameters.Count > 0)
        {
            return FEMeshAdvancedParameters;
        }

        if (FEMeshExtrusionParameters != null && FEMeshExtrusionParameters.Count > 0)
        {
            return FEMeshExtrusionParameters;
        }

        if (ConstructionProcesses != null && ConstructionProcesses.Count > 0)
        {
            return ConstructionProcesses;
        }

        // Null is also returned for a group that has only intervals or interval load cases, since
        // the dictionaries are not checked.
        return null;
    }

    /// <summary>
    /// Replaces a list only when the input holds at least one entity of that kind; kinds with no
    /// match keep their current list, so existing entries of those kinds are not cleared. The input
    /// is enumerated about twice per kind, so a lazy or one-shot sequence is walked many times.
    /// </summary>
    public void SetIProjectEntities(IEnumerable<IProjectEntity> entities)
    {
        // OfType filters by runtime type and does nothing until Count() walks it.
        IEnumerable<GmPoint> enumerable = entities.OfType<GmPoint>();
        // Count() walks the filtered sequence once here and the list constructor walks it again.
        if (enumerable.Count() > 0)
        {
            // The old list is replaced, not appended to; for example a group holding 3 points,
            // given input with 1 point, ends with that 1 point.
            Points = new List<GmPoint>(enumerable);
        }

        // If one entity's class derives from more than one of the types tested here, OfType puts
        // it in each matching list.
        IEnumerable<GmCurve> enumerable2 = entities.OfType<GmCurve>();
        if (enumerable2.Count() > 0)
        {
            Curves = new List<GmCurve>(enumerable2);
        }

        IEnumerable<GmSurface> enumerable3 = entities.OfType<GmSurface>();
        if (enumerable3.Count() > 0)
        {
            Surfaces = new List<GmSurface>(enumerable3);
        }

        IEnumerable<GmSolid> enumerable4 = entities.OfType<GmSolid>();
        if (enumerable4.Count() > 0)
        {
            Solids = new List<GmSolid>(enumerable4);
        }

        IEnumerable<GmInterface2d> enumerable5 = entities.OfType<GmInterface2d>();
        if (enumerable5.Count() > 0)
        {
            Interfaces2d = new List<GmInterface2d>(enumerable5);
        }

        IEnumerable<GmInterface3d> enumerable6 = entities.OfType<GmInterface3d>();
        if (enumerable6.Count() > 0)
        {
            Interfaces3d = new List<GmInterface3d>(enumerable6);
        }

        // A mixed input, such as 2 profiles and 5 materials, replaces both of those lists in the
        // same call and leaves the other kinds as they were.
        IEnumerable<Profile> enumerable7 = entities.OfType<Profile>();
        if (enumerable7.Count() > 0)
        {
            Profiles = new List<Profile>(enumerable7);
        }

        IEnumerable<ElementType> enumerable8 = entities.OfType<ElementType>();
        if (enumerable8.Count() > 0)
        {
            ElementTypes = new List<ElementType>(enumerable8);
        }

        IEnumerable<Material> enumerable9 = entities.OfType<Material>();
        if (enumerable9.Count() > 0)
        {
            Materials = new List<Material>(enumerable9);
        }

        IEnumerable<AmFunction> enumerable10 = entities.OfType<AmFunction>();
        if (enumerable10.Count() > 0)
        {
            Functions = new List<AmFunction>(enumerable10);
        }

        // Load cases are set before conditions here, unlike the field order; each kind writes only
        // its own field, so the order does not change the result.
        IEnumerable<AmLoadCase> enumerable11 = entities.OfType<AmLoadCase>();
        if (enumerable11.Count() > 0)
        {
            LoadCases = new List<AmLoadCase>(enumerable11);
        }

        IEnumerable<AmCondition> enumerable12 = entities.OfType<AmCondition>();
        if (enumerable12.Count() > 0)
        {
            BoundaryConditions = new List<AmCondition>(enumerable12);
        }

        IEnumerable<AmMonitor> enumerable13 = entities.OfType<AmMonitor>();
        if (enumerable13.Count() > 0)
        {
            Monitors = new List<AmMonitor>(enumerable13);
        }

        IEnumerable<AmSelection> enumerable14 = entities.OfType<AmSelection>();
        if (enumerable14.Count() > 0)
        {
            Selections = new List<AmSelection>(enumerable14);
        }

        IEnumerable<AmParameters> enumerable15 = entities.OfType<AmParameters>();
        if (enumerable15.Count() > 0)
        {
            SolutionParameters = new List<AmParameters>(enumerable15);
        }

        // The tasks are set without touching Intervals or IntervalLoadCases, so dictionary keys
        // can name tasks that are no longer in this list.
        IEnumerable<AmTask> enumerable16 = entities.OfType<AmTask>();
        if (enumerable16.Count() > 0)
        {
            Tasks = new List<AmTask>(enumerable16);
        }

        IEnumerable<GlobalParameter> enumerable17 = entities.OfType<GlobalParameter>();
        if (enumerable17.Count() > 0)
        {
            GlobalParameters = new List<GlobalParameter>(enumerable17);
        }

        // Mesh parameters are sorted here by runtime class, whereas AddFEMeshParams sorts them by
        // their FEMeshParamsType value.
        IEnumerable<FEMeshSizeParams> enumerable18 = entities.OfType<FEMeshSizeParams>();
        if (enumerable18.Count() > 0)
        {
            FEMeshSizeParameters = new List<FEMeshSizeParams>(enumerable18);
        }

        IEnumerable<FEMeshTypeParams> enumerable19 = entities.OfType<FEMeshTypeParams>();
        if (enumerable19.Count() > 0)
        {
            FEMeshTypeParameters = new List<FEMeshTypeParams>(enumerable19);
        }

        IEnumerable<FEMeshAdvancedParams> enumerable20 = entities.OfType<FEMeshAdvancedParams>();
        if (enumerable20.Count() > 0)
        {
            FEMeshAdvancedParameters = new List<FEMeshAdvancedParams>(enumerable20);
        }

        IEnumerable<FEMeshExtrusionParams> enumerable21 = entities.OfType<FEMeshExtrusionParams>();
        if (enumerable21.Count() > 0)
        {
            FEMeshExtrusionParameters = new List<FEMeshExtrusionParams>(enumerable21);
        }

        // Construction processes are checked last; after this the input has been walked once for
        // each of the kinds tested.
        IEnumerable<AmConstructionProcess> enumerable22 = entities.OfType<AmConstructionProcess>();
        if (enumerable22.Count() > 0)
        {
            ConstructionProcesses = new List<AmConstructionProcess>(enumerable22);
        }
    }

    /// <summary>
    /// Calls Select on every entity in every non-null list; null lists are skipped.
    /// </summary>
    public void SelectAllEntities()
    {
        // Select is called once for each stored entry, so an entity held twice in a list gets two
        // calls.
        if (Points != null)
        {
            foreach (GmPoint point in Points)
            {
                point.Select();
            }
        }

        if (Curves != null)
        {
            foreach (GmCurve curve in Curves)
            {
                curve.Select();
            }
        }

        if (Surfaces != null)
        {
            foreach (GmSurface surface in Surfaces)
            {
                surface.Select();
            }
        }

        if (Solids != null)
        {
            foreach (GmSolid solid in Solids)
            {
                solid.Select();
            }
        }

        if (Interfaces2d != null)
        {
            foreach (GmInterface2d interfaces in Interfaces2d)
            {
                interfaces.Select();
            }
        }

        if (Interfaces3d != null)
        {
            foreach (GmInterface3d interfaces2 in Interfaces3d)
            {
                interfaces2.Select();
            }
        }


        // Profiles, element types and materials follow the geometry; a null list here does not
        // stop later kinds from being selected.
        if (Profiles != null)
        {
            foreach (Profile profile in Profiles)
            {
                profile.Select();
            }
        }

        if (ElementTypes != null)
        {
            foreach (ElementType elementType in ElementTypes)
            {
                elementType.Select();
            }
        }

        if (Materials != null)
        {
            foreach (Material item in Materials)
            {
                item.Select();
            }
        }

        // If any Select call throws, the walk stops there, and the entities already visited stay
        // selected.
        if (BoundaryConditions != null)
        {
            foreach (AmCondition boundaryCondition in BoundaryConditions)
            {
                boundaryCondition.Select();
            }
        }

        if (LoadCases != null)
        {
            foreach (AmLoadCase loadCase in LoadCases)
            {
                loadCase.Select();
            }
        }

        if (Functions != null)
        {
            foreach (AmFunction function in Functions)
            {
                function.Select();
            }
        }

        if (Monitors != null)
        {
            foreach (AmMonitor monitor in Monitors)
            {
                monitor.Select();
            }
        }

        if (Selections != null)
        {
            foreach (AmSelection selection in Selections)
            {
                selection.Select();
            }
        }

        if (Tasks != null)
        {
            foreach (AmTask task in Tasks)
            {
                task.Select();
            }
        }

        if (SolutionParameters != null)
        {
            foreach (AmParameters solutionParameter in SolutionParameters)
            {
                solutionParameter.Select();
            }
        }

        // Global parameters are selected after the analytic kinds, in the same position they hold
        // in GetFirstNonEmptyList.
        if (GlobalParameters != null)
        {
            foreach (GlobalParameter globalParameter in GlobalParameters)
            {
                globalParameter.Select();
            }
        }

        // The four mesh lists are walked one after another in the order size, type, advanced,
        // extrusion.
        if (FEMeshSizeParameters != null)
        {
            foreach (FEMeshSizeParams feMeshSizeParameter in FEMeshSizeParameters)
            {
                feMeshSizeParameter.Select();
            }
        }

        if (FEMeshTypeParameters != null)
        {
            foreach (FEMeshTypeParams feMeshTypeParameter in FEMeshTypeParameters)
            {
                feMeshTypeParameter.Select();
            }
        }

        if (FEMeshAdvancedParameters != null)
        {
            foreach (FEMeshAdvancedParams feMeshAdvancedParameter in FEMeshAdvancedParameters)
            {
                feMeshAdvancedParameter.Select();
            }
        }

        if (FEMeshExtrusionParameters != null)
        {
            foreach (FEMeshExtrusionParams feMeshExtrusionParameter in FEMeshExtrusionParameters)
            {
                feMeshExtrusionParameter.Select();
            }
        }

        // Construction processes come last, so an early return here skips nothing else.
        if (ConstructionProcesses == null) return;

        // No dictionary is walked, so intervals and interval load cases are never selected here.
        foreach (AmConstructionProcess constructionProcess in ConstructionProcesses)
        {
            constructionProcess.Select();
        }
    }

    /// <summary>
    /// Maps the entity to one or more collection kinds and checks the list of the first kind whose
    /// list is not null; a kind with a null list is passed over and the next mapped kind is tried.
    /// Returns false when no mapped kind has a list.
    /// </summary>
    public bool Contains(IProjectEntity entity)
    {
        // ToArray runs the mapping once before the loop; the array order decides which kind's list
        // is searched first.
        CollectionDataTypes[] collectionTypes = CollectionDataTypesMap.Convert(entity).ToArray();
        // Only the first mapped kind that has a list is searched; if that list lacks the entity,
        // false is returned even when a later mapped kind's list holds it.
        foreach (CollectionDataTypes collectionDataTypes in collectionTypes)
        {
            switch (collectionDataTypes)
            {
                case CollectionDataTypes.GmPoint:
                    if (Points != null)
                    {
                        // Contains uses the list's equality for the entity, so the result depends
                        // on how these types compare.
                        return Points.Contains(entity);
                    }
                    // This break leaves the switch, not the loop, so the next mapped kind is
                    // tried.
                    break;
                case CollectionDataTypes.GmCurve:
                    if (Curves != null)
                    {
                        return Curves.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.GmSurface:
                    if (Surfaces != null)
                    {
                        return Surfaces.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.GmSolid:
                    if (Solids != null)
                    {
                        return Solids.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.GmInterface2d:
                    if (Interfaces2d != null)
                    {
                        return Interfaces2d.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.GmInterface3d:
                    if (Interfaces3d != null)
                    {
                        return Interfaces3d.Contains(entity);
                    }
                    break;
                // Each mesh parameter kind is checked against its own list, the same split
                // AddFEMeshParams uses when adding.
                case CollectionDataTypes.FEMeshSizeParams:
                    if (FEMeshSizeParameters != null)
                    {
                        return FEMeshSizeParameters.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.FEMeshTypeParams:
                    if (FEMeshTypeParameters != null)
                    {
                        return FEMeshTypeParameters.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.FEMeshAdvancedParams:
                    if (FEMeshAdvancedParameters != null)
                    {
                        return FEMeshAdvancedParameters.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.FEMeshExtrusionParams:
                    if (FEMeshExtrusionParameters != null)
                    {
                        return FEMeshExtrusionParameters.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.Profile:
                    if (Profiles != null)
                    {
                        return Profiles.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.ElementType:
                    if (ElementTypes != null)
                    {
                        return ElementTypes.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.Material:
                    if (Materials != null)
                    {
                        return Materials.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmCondition:
                    if (BoundaryConditions != null)
                    {
                        return BoundaryConditions.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmLoadCase:
                    if (LoadCases != null)
                    {
                        return LoadCases.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmMonitor:
                    if (Monitors != null)
                    {
                        return Monitors.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmSelection:
                    if (Selections != null)
                    {
                        return Selections.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmParameters:
                    if (SolutionParameters != null)
                    {
                        return SolutionParameters.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmTask:
                    if (Tasks != null)
                    {
                        return Tasks.Contains(entity);
                    }
                    break;
                // Functions are looked up by their own kind, independent of where they fall in
                // GetFirstNonEmptyList.
                case CollectionDataTypes.AmFunction:
                    if (Functions != null)
                    {
                        return Functions.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.AmConstructionProcess:
                    if (ConstructionProcesses != null)
                    {
                        return ConstructionProcesses.Contains(entity);
                    }
                    break;
                case CollectionDataTypes.GlobalParameter:
                    if (GlobalParameters != null)
                    {
                        return GlobalParameters.Contains(entity);
                    }
                    break;
                // The All kind has no single list to search, so it throws rather than returning a
                // result.
                case CollectionDataTypes.None:
                    throw new NotImplementedException();
            }
        }
        // Reached when the mapping gives no kinds or when every mapped kind's list is null; a kind
        // with no case in this switch falls through without effect.
        return false;
    }

    /// <summary>
    /// Sorts each parameter into the list for its reported type, creating the list on first use.
    /// The cast is taken from FEMeshParamsType, so an object whose reported type does not match its
    /// class is added as null. Types not listed in the switch are ignored.
    /// </summary>
    public void AddFEMeshParams(IEnumerable<FEMeshParams> feMeshParams)
    {
        // A null feMeshParams throws from the foreach, and a null element throws when its
        // FEMeshParamsType is read.
        foreach (FEMeshParams feMeshParam in feMeshParams)
        {
            switch (feMeshParam.FEMeshParamsType)
            {
                case FEMeshParamsType.Size:
                    // The list is created only when the first parameter of its kind arrives, so a
                    // group that never receives one keeps a null field and a count of 0.
                    if (FEMeshSizeParameters == null)
                    {
                        FEMeshSizeParameters = new List<FEMeshSizeParams>();
                    }
                    // No duplicate check: the same object passed twice is stored twice and counted
                    // twice.
                    FEMeshSizeParameters.Add(feMeshParam as FEMeshSizeParams);
                    break;
                case FEMeshParamsType.Type:
                    if (FEMeshTypeParameters == null)
                    {
                        FEMeshTypeParameters = new List<FEMeshTypeParams>();
                    }
                    FEMeshTypeParameters.Add(feMeshParam as FEMeshTypeParams);
                    break;
                case FEMeshParamsType.Advanced:
                    if (FEMeshAdvancedParameters == null)
                    {
                        FEMeshAdvancedParameters = new List<FEMeshAdvancedParams>();
                    }
                    FEMeshAdvancedParameters.Add(feMeshParam as FEMeshAdvancedParams);
                    break;
                case FEMeshParamsType.Extrusion:
                    if (FEMeshExtrusionParameters == null)
                    {
                        FEMeshExtrusionParameters = new List<FEMeshExtrusionParams>();
                    }
                    FEMeshExtrusionParameters.Add(feMeshParam as FEMeshExtrusionParams);
                    // A FEMeshParamsType value with no case here is skipped without error.
                    break;
            }
        }
    }

    /// <summary>
    /// Dispatches on the runtime type; the order matters when a type derives from another listed
    /// one, since the first match wins. Profiles and materials are not handled here and reach the
    /// final branch, which throws for anything that is not a construction process.
    /// </summary>
    public void AddItem(IProjectEntity item)
    {
        // GmObject is tested first, so any geometry subtype is routed to AddGmObject before the
        // other branches are tried.
        if (item is GmObject)
        {
            // Geometry goes through AddGmObject so its subtype picks the list.
            AddGmObject(item as GmObject);
        }
        else if (item is FEMeshParams)
        {
            // Wrapped in a one-item array to reuse the bulk routine and its type switch.
            AddFEMeshParams(new FEMeshParams[] { item as FEMeshParams });
        }
        else if (item is ElementType)
        {
            // Each branch creates its list on first use, as AddGmObject does, and appends without
            // checking for duplicates.
            if (ElementTypes == null)
            {
                ElementTypes = new List<ElementType>();
            }
            ElementTypes.Add(item as ElementType);
        }
        else if (item is AmCondition)
        {
            if (BoundaryConditions == null)
            {
                BoundaryConditions = new List<AmCondition>();
            }
            BoundaryConditions.Add(item as AmCondition);
        }
        else if (item is AmMonitor)
        {
            if (Monitors == null)
            {
                Monitors = new List<AmMonitor>();
            }
            Monitors.Add(item as AmMonitor);
        }
        else if (item is AmSelection)
        {
            if (Selections == null)
            {
                Selections = new List<AmSelection>();
            }
            Selections.Add(item as AmSelection);
        }
        else if (item is AmLoadCase)
        {
            // AmLoadCase is tested after the condition, monitor and selection types; if it derived
            // from one of them, the earlier branch would take it.
            if (LoadCases == null)
            {
                LoadCases = new List<AmLoadCase>();
            }
            LoadCases.Add(item as AmLoadCase);
        }
        else if (item is AmParameters)
        {
            if (SolutionParameters == null)
            {
                SolutionParameters = new List<AmParameters>();
            }
            SolutionParameters.Add(item as AmParameters);
        }
        else if (item is AmTask)
        {
            if (Tasks == null)
            {
                Tasks = new List<AmTask>();
            }
            Tasks.Add(item as AmTask);
        }
        else if (item is AmFunction)
        {
            if (Functions == null)
            {
                Functions = new List<AmFunction>();
            }
            Functions.Add(item as AmFunction);
        }
        else if (item is GlobalParameter)
        {
            if (GlobalParameters == null)
            {
                GlobalParameters = new List<GlobalParameter>();
            }
            // A global parameter added here is appended even if an equal one is already present.
            GlobalParameters.Add(item as GlobalParameter);
        }
        else
        {
            // Any item type not matched above ends here and throws.
            if (!(item is AmConstructionProcess))
            {
                throw new NotImplementedException();
            }
            // Once the type test passes, a construction process is appended like the other kinds.
            if (ConstructionProcesses == null)
            {
                ConstructionProcesses = new List<AmConstructionProcess>();
            }
            ConstructionProcesses.Add(item as AmConstructionProcess);
        }
    }

    /// <summary>
    /// Creates the target list on first use. The list is picked by GmObjectType and the cast can
    /// yield null if that value disagrees with the runtime class; an unlisted type adds nothing.
    /// Duplicates are not checked, so adding twice stores the entity twice.
    /// </summary>
    public void AddGmObject(GmObject entity)
    {
        // An entity whose GmObjectType has no case here is dropped without error; a null entity
        // throws when its type is read.
        switch (entity.GmObjectType)
        {
            case GmObjectType.Point:
                if (Points == null)
                {
                    Points = new List<GmPoint>();
                }
                // For example, a point added when Points is null first creates an empty list and
                // then holds 1 item, so PointsCount goes from 0 to 1.
                Points.Add(entity as GmPoint);
                break;
            case GmObjectType.Curve:
                if (Curves == null)
                {
                    Curves = new List<GmCurve>();
                }
                Curves.Add(entity as GmCurve);
                break;
            case GmObjectType.Surface:
                if (Surfaces == null)
                {
                    Surfaces = new List<GmSurface>();
                }
                Surfaces.Add(entity as GmSurface);
                break;
            case GmObjectType.Solid:
                if (Solids == null)
                {
                    Solids = new List<GmSolid>();
                }
                Solids.Add(entity as GmSolid);
                break;
            case GmObjectType.Interface2d:
                if (Interfaces2d == null)
                {
                    Interfaces2d = new List<GmInterface2d>();
                }
                Interfaces2d.Add(entity as GmInterface2d);
                break;
            case GmObjectType.Interface3d:
                if (Interfaces3d == null)
                {
                    Interfaces3d = new List<GmInterface3d>();
                }
                Interfaces3d.Add(entity as GmInterface3d);
                break;
        }
    }

    /// <summary>
    /// Same rules as AddGmObject applied to each entity in turn.
    /// </summary>
    public void AddGmObjects<T>(IEnumerable<T> entities) where T : GmObject
    {
        // The switch repeats AddGmObject's body inline, so a change to one must be mirrored in the
        // other to keep both paths adding to the same lists.
        foreach (T entity in entities)
        {
            // GmObjectType, not the generic type T, picks the list, so a sequence typed as
            // GmObject can still hold several kinds at once.
            switch (entity.GmObjectType)
            {
                case GmObjectType.Point:
                    if (Points == null)
                    {
                        Points = new List<GmPoint>();
                    }
                    Points.Add(entity as GmPoint);
                    break;
                case GmObjectType.Curve:
                    if (Curves == null)
                    {
                        Curves = new List<GmCurve>();
                    }
                    Curves.Add(entity as GmCurve);
                    break;
                case GmObjectType.Surface:
                    if (Surfaces == null)
                    {
                        Surfaces = new List<GmSurface>();
                    }
                    Surfaces.Add(entity as GmSurface);
                    break;
                case GmObjectType.Solid:
                    if (Solids == null)
                    {
                        Solids = new List<GmSolid>();
                    }
                    Solids.Add(entity as GmSolid);
                    break;
                case GmObjectType.Interface2d:
                    if (Interfaces2d == null)
                    {
                        Interfaces2d = new List<GmInterface2d>();
                    }
                    Interfaces2d.Add(entity as GmInterface2d);
                    break;
                case GmObjectType.Interface3d:
                    if (Interfaces3d == null)
                    {
                        Interfaces3d = new List<GmInterface3d>();
                    }
                    Interfaces3d.Add(entity as GmInterface3d);
                    break;
            }
        }
    }

    /// <summary>
    /// Removes one occurrence of each entity from the list picked by its GmObjectType; a null list
    /// or a missing entity is skipped without error.
    /// </summary>
    public void RemoveGmObjects<T>(IEnumerable<T> entities) where T : GmObject
    {
        // Remove takes out only the first matching entry, so an entity added twice needs two
        // removals; for example Points [a, b, a] less a leaves [b, a].
        foreach (T entity in entities)
        {
            switch (entity.GmObjectType)
            {
                case GmObjectType.Point:
                    // The null-conditional skips kinds whose list was never created; a list
                    // emptied by removal stays allocated.
                    Points?.Remove(entity as GmPoint);
                    break;
                case GmObjectType.Curve:
                    Curves?.Remove(entity as GmCurve);
                    break;
                case GmObjectType.Surface:
                    Surfaces?.Remove(entity as GmSurface);
                    break;
                case GmObjectType.Solid:
                    Solids?.Remove(entity as GmSolid);
                    break;
                case GmObjectType.Interface2d:
                    Interfaces2d?.Remove(entity as GmInterface2d);
                    break;
                case GmObjectType.Interface3d:
                    Interfaces3d?.Remove(entity as GmInterface3d);
                    break;
            }
        }
    }

    /// <summary>
    /// Empties the geometry lists but keeps them allocated, so counts become 0 and later adds need
    /// no new list; other kinds are left as they are.
    /// </summary>
    public void RemoveAllGmObjects()
    {
        // Clear keeps the list objects, so sequences handed out earlier by GetFirstNonEmptyList
        // now read empty, and later calls of that method move on to the non-geometry kinds.
        Points?.Clear();
        Curves?.Clear();
        Surfaces?.Clear();
        Solids?.Clear();
        Interfaces2d?.Clear();
        Interfaces3d?.Clear();
    }

    /// <summary>
    /// Appends one line per non-empty kind as "Name (count): ids"; empty or null kinds write
    /// nothing. maxValuesLength is passed on to limit the length of the id text, while the count in
    /// brackets is always the full count. Profiles, intervals and interval load cases are not
    /// listed.
    /// </summary>
    public void ToStringAppend(StringBuilder message, int maxValuesLength = 100)
    {
        // The Count > 0 test keeps empty kinds out of the text; the count in brackets comes from
        // PointsCount, which equals the list's Count here.
        if (Points != null && Points.Count > 0)
        {
            // Ids are collected in list order into an array and handed to ConvertHelper, which
            // receives maxValuesLength as its last argument.
            string value = ConvertHelper.ToStringSeparatedByComma(Points.Select((GmPoint p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            // Each line ends with a space and "\n", not Environment.NewLine, so the line breaks do
            // not depend on the platform; for example 3 points give "Points (3): " followed by the
            // id text.
            message.AppendFormat("Points ({0}): {1} \n", PointsCount, value);
        }
        if (Curves != null && Curves.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Curves.Select((GmCurve p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Curves ({0}): {1} \n", CurvesCount, value);
        }
        if (Surfaces != null && Surfaces.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Surfaces.Select((GmSurface p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Surfaces ({0}): {1} \n", SurfacesCount, value);
        }
        if (Solids != null && Solids.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Solids.Select((GmSolid p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Solids ({0}): {1} \n", SolidsCount, value);
        }
        if (Interfaces2d != null && Interfaces2d.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Interfaces2d.Select((GmInterface2d p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Interfaces 2d ({0}): {1} \n", Interfaces2dCount, value);
        }
        if (Interfaces3d != null && Interfaces3d.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Interfaces3d.Select((GmInterface3d p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Interfaces 3d ({0}): {1} \n", Interfaces3dCount, value);
        }
        // Materials and element types come right after the geometry and before the mesh
        // parameters, unlike the field order.
        if (Materials is { Count: > 0 })
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Materials.Select(p => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Materials ({0}): {1} \n", MaterialsCount, value);
        }
        if (ElementTypes is { Count: > 0 })
        {
            string value = ConvertHelper.ToStringSeparatedByComma(ElementTypes.Select(p => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Element types ({0}): {1} \n", ElementTypesCount, value);
        }
        // Each mesh parameter kind gets its own line, in the order size, type, advanced,
        // extrusion.
        if (FEMeshSizeParameters != null && FEMeshSizeParameters.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(FEMeshSizeParameters.Select((FEMeshSizeParams p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("FEMesh size parameters ({0}): {1} \n", FEMeshSizeParametersCount, value);
        }
        if (FEMeshTypeParameters != null && FEMeshTypeParameters.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(FEMeshTypeParameters.Select((FEMeshTypeParams p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("FEMesh type parameters ({0}): {1} \n", FEMeshTypeParametersCount, value);
        }
        if (FEMeshAdvancedParameters != null && FEMeshAdvancedParameters.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(FEMeshAdvancedParameters.Select((FEMeshAdvancedParams p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("FEMesh advanced parameters ({0}): {1} \n", FEMeshAdvancedParametersCount, value);
        }
        if (FEMeshExtrusionParameters != null && FEMeshExtrusionParameters.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(FEMeshExtrusionParameters.Select((FEMeshExtrusionParams p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("FEMesh extrusion parameters ({0}): {1} \n", FEMeshExtrusionParametersCount, value);
        }
        // The analytic kinds come next; the label, not the field name, heads each line, so the
        // "Boundary conditions" line lists AmCondition ids.
        if (LoadCases != null && LoadCases.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(LoadCases.Select((AmLoadCase p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Load cases ({0}): {1} \n", LoadCasesCount, value);
        }
        if (BoundaryConditions != null && BoundaryConditions.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(BoundaryConditions.Select((AmCondition p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Boundary conditions ({0}): {1} \n", BoundaryConditionsCount, value);
        }
        if (Monitors != null && Monitors.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Monitors.Select((AmMonitor p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Monitors ({0}): {1} \n", MonitorsCount, value);
        }
        if (Selections != null && Selections.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Selections.Select((AmSelection p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Selections ({0}): {1} \n", SelectionsCount, value);
        }
        if (SolutionParameters != null && SolutionParameters.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(SolutionParameters.Select((AmParameters p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Solution parameters ({0}): {1} \n", SolutionParametersCount, value);
        }
        if (Tasks != null && Tasks.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Tasks.Select((AmTask p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Tasks ({0}): {1} \n", TasksCount, value);
        }
        if (Functions != null && Functions.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(Functions.Select((AmFunction p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Functions ({0}): {1} \n", FunctionsCount, value);
        }
        // Global parameters use the property pattern for the same null-and-non-empty test as the
        // other blocks.
        if (GlobalParameters is { Count: > 0 })
        {
            string value = ConvertHelper.ToStringSeparatedByComma(GlobalParameters.Select(p => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Global parameters ({0}): {1} \n", GlobalParametersCount, value);
        }
        // Construction processes are written last; when every kind is empty nothing is appended,
        // and message is left as it was.
        if (ConstructionProcesses != null && ConstructionProcesses.Count > 0)
        {
            string value = ConvertHelper.ToStringSeparatedByComma(ConstructionProcesses.Select((AmConstructionProcess p) => p.Id).ToArray(), null, null, true, maxValuesLength);
            message.AppendFormat("Construction processes ({0}): {1} \n", ConstructionProcessesCount, value);
        }
    }
}
