/*
 * Builds INP text sections for the project's used materials, its analysis functions, its spring
 * types and its element types with their geometry, each method returning its section as a string.
 * Material blocks come from material.InpString calls, each made after the shared
 * ActiveState.Idealisation and ActiveState.TemplatedObject are set, and Idealisation is reset to
 * null at the end. Materials whose idealisations depend on their element types are first run
 * through those idealisations with the output discarded, then written in a second pass that also
 * adds geometry-less ScriptIdealisations entries. Beam and shell element types go through helpers
 * that fill instance fields before the matching Append method reads them. Other element types
 * stamp their geometry id onto their own entities.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections;
using System.Text;
using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.INP
{
    public sealed partial class InpGenerator : ObservableObject
    {
        #region Materials / Element / Objects / Storage

        /// <summary>
        /// Writes the material section in two passes. The first pass writes most materials directly
        /// and collects, in ideals, the idealisation set of each material whose blocks depend on
        /// its beams, shells or other building element types. The second pass writes those
        /// collected materials, one block per idealisation. Progress goes to the optional worker.
        /// </summary>
        private string CreateMaterials(BackgroundWorker worker)
        {
            var procName = "Creating material definitions";
            worker?.ReportProgress(0, procName);
            var sb = new StringBuilder();
            sb.AppendLine(InsertTitle("Material definitions"));
            // Only materials flagged IsUsed are written. The array is taken once, so both passes
            // below walk the same materials.
            Material[] mats = DataCenter.Instance.Materials.ToArray().Where(m => m.IsUsed).ToArray();
            var totalCount = mats.Length;
            var currCount = 0;
            // Holds the materials whose blocks are deferred to the final loop, each with the set
            // of idealisations it must be written under.
            Dictionary<Material, HashSet<IdealisationType>> ideals =
                new Dictionary<Material, HashSet<IdealisationType>>();
            foreach (var material in mats)
            {
                // In 3D every material gets exactly one block: ONE_D for reinforcement and spring
                // materials (the id their element groups name), THREE_D otherwise. An interface
                // material (plane stress for 2D interfaces) and a material of a beam, shell, 2D or
                // reinforcement type (the blocks of its fibres, bars, layers, idealisations and
                // reinforcement) are written below.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D && material.Type != MaterialType.Interface
                    && !material.ElementTypes.Any(e => e.Geometry is GeometryBeam || e.Geometry is GeometryShell || e.Geometry is Geometry2D || e is REType))
                {
                    if (material.Type == MaterialType.Reinforcement || material.Type == MaterialType.Spring)
                    {
                        ActiveState.Idealisation = IdealisationType.ONE_D;
                    }
                    else
                    {
                        ActiveState.Idealisation = IdealisationType.THREE_D;
                    }

                    ActiveState.TemplatedObject = material;
                    sb.AppendLine(material.InpString());
                }
                else
                {
                    // Outside the single-block 3D case, a reinforcement material is still written
                    // once, under ONE_D.
                    if (material.Type == MaterialType.Reinforcement)
                    {
                        ActiveState.Idealisation = IdealisationType.ONE_D;
                        ActiveState.TemplatedObject = material;
                        sb.AppendLine(material.InpString());
                    }
                    else if (material.Type == MaterialType.Spring)
                    {
                        // A spring material becomes AXISYMMETRIC in an axisymmetric project and
                        // ONE_D in any other.
                        ActiveState.Idealisation = PreProject.Instance.SpaceType == SpaceType.Axisymmetric ? IdealisationType.AXISYMMETRIC : IdealisationType.ONE_D;
                        ActiveState.TemplatedObject = material;
                        sb.AppendLine(material.InpString());
                    }
                    else if (material.Type == MaterialType.Interface)
                    {
                        ActiveState.TemplatedObject = material;
                        // Written under each idealisation the groups of its assigned interface
                        // types name (their geometry's); with none assigned, in THREE_D.
                        var idealisations = material.ElementTypes.Where(b => b.GeometryEntities.Count() > 0).OfType<InterfaceType>()
                            .Select(b => b.Geometry.Idealisation).DefaultIfEmpty(IdealisationType.THREE_D).Distinct();
                        foreach (var idealisation in idealisations)
                        {
                            ActiveState.Idealisation = idealisation;
                            sb.AppendLine(material.InpString());
                        }
                    }
                    else
                    {
                        // A set, so one idealisation reached from several element types gives one
                        // block. For example, two 3D beam types using the same concrete both add
                        // THREE_D, but it is kept once.
                        var idealisations = new HashSet<IdealisationType>();
                        var elementTypes = material.ElementTypes.Where(b => b.GeometryEntities.Count() >= 0);
                        foreach (var elementType in elementTypes.OfType<BEType>())
                        {
                            if (elementType.Geometry is GeometryBeam)
                            {
                                var beam = elementType.Geometry as GeometryBeam;
                                // Bars made of this material make it a reinforcement material for
                                // this beam, so ONE_D is added before the solid check.
                                if (beam.ReinforcementBars.Any(m => m.Material == material))
                                {
                                    idealisations.Add(IdealisationType.ONE_D);
                                }

                                // A beam whose cells and solid material ids both miss this
                                // material adds no solid idealisation, and continue moves to the
                                // next type. Any ONE_D added above is kept.
                                if (!beam.SolidCell.Any(m => m.Material == material))
                                {
                                    if (!beam.SolidMaterialIds.Any(m => m == material.Id))
                                    {
                                        continue;
                                    }
                                }

                                // The solid part of a 1D beam is written as BEAM_3D, and that of
                                // any other beam as THREE_D.
                                if (elementType.Geometry is GeometryBeam1D)
                                {
                                    idealisations.Add(IdealisationType.BEAM_3D);
                                }
                                else
                                {
                                    idealisations.Add(IdealisationType.THREE_D);
                                }
                            }
                            else if (elementType.Geometry is GeometryShell)
                            {
                                var shell = elementType.Geometry as GeometryShell;
                                // As for beams, layers of this material add ONE_D whatever the
                                // solid check below finds.
                                if (shell.ReinforcementLayers.Any(m => m.Material == material))
                                {
                                    idealisations.Add(IdealisationType.ONE_D);
                                }

                                // A shell only adds a solid idealisation when this material is one
                                // of its solid ids: SHELL for a 2D shell, THREE_D for any other.
                                if (shell.SolidMaterialIds.Any(m => m == material.Id))
                                {
                                    if (elementType.Geometry is GeometryShell2D)
                                    {
                                        idealisations.Add(IdealisationType.SHELL);
                                    }
                                    else
                                    {
                                        idealisations.Add(IdealisationType.THREE_D);
                                    }
                                }
                            }
                            else
                            {
                                // Any other building element geometry adds its own idealisation
                                // unchanged.
                                idealisations.Add(elementType.Geometry.Idealisation);
                            }
                        }

                        // Each reinforcement element type using the material adds ONE_D; the set
                        // keeps it once.
                        foreach (var elementType in elementTypes.OfType<REType>())
                        {
                            idealisations.Add(IdealisationType.ONE_D);
                        }

                        // ScriptIdealisations is emptied before the dry run below, so the loop
                        // after the first pass reads only entries from this run.
                        material.ClearScriptIdealisations();
                        foreach (var idealisation in idealisations)
                        {
                            ActiveState.Idealisation = idealisation;
                            ActiveState.TemplatedObject = material;
                            // The text is discarded; this call runs only for its side effects
                            // under each idealisation. Nothing is appended here, and the blocks
                            // are written in the final loop.
                            var _ = material.InpString();
                        }

                        // Stores the set itself, so idealisations added to ideals[m] in the next
                        // loop also reach the final write.
                        ideals[material] = idealisations;
                    }

                    currCount++;
                    // Percentage of materials handled so far, truncated. For example, 3 of 8 gives
                    // 100 * 0.375 = 37.5, written as 37.
                    worker?.ReportProgress((int) (100 * (currCount / (double) totalCount)), procName);
                }
            }

            foreach (var m in mats)
            {
                // Entries with a null geometry add their idealisation to the material's deferred
                // set. Entries with a geometry are not written here.
                if (m.ScriptIdealisations.Count > 0)
                {
                    foreach (var (idealisationType, geom) in m.ScriptIdealisations)
                    {
                        if (geom == null)
                        {
                            ideals[m].Add(idealisationType);
                        }
                    }
                }
            }

            // Second pass: every deferred material is written once per idealisation, after all the
            // blocks written directly in the first pass.
            foreach (var kvp in ideals)
            {
                foreach (var idealisation in kvp.Value)
                {
                    ActiveState.Idealisation = idealisation;
                    ActiveState.TemplatedObject = kvp.Key;
                    sb.AppendLine(kvp.Key.InpString());
                }
            }

            // Clears the idealisation so later output does not run under the last material's
            // value.
            ActiveState.Idealisation = null;
            return sb.ToString();
        }

        /// <summary>
        /// Selects the functions to write. A function is kept if it has parent reinforcement types
        /// and at least one of them is assigned to geometry, or if any analytic model condition
        /// uses it. The &amp;&amp; binds before ||. It then writes them with the section title. The
        /// text goes into sb, and CreateOtherFunctions' return value is not used here.
        /// </summary>
        private string CreateFunctions()
        {
            StringBuilder sb = new StringBuilder();
            var functions = DataCenter.Instance.AmFunctions
                .Where(f => f.ParentRETypes.Count() > 0 && f.ParentRETypes.Any(r => r.IsAssignedToGeometry) || f.ParentAmConditions.Count() > 0);

            CreateOtherFunctions(functions, sb, false);
            return sb.ToString();
        }

        /// <summary>
        /// Appends one FUNCTION block per function to sb and returns the whole builder's text,
        /// including anything sb already held. With no functions, nothing is appended, not even the
        /// title. When constructionProcess is true, the title is left out.
        /// </summary>
        private string CreateOtherFunctions(IEnumerable<AmFunction> functions, StringBuilder sb, bool constructionProcess = false)
        {
            if (functions.Count() > 0)
            {
                if (!constructionProcess)
                {
                    sb.AppendLine(InsertTitle("Analysis functions"));
                }

                foreach (var f in functions)
                {
                    // The header line is left open. The TYPE text appended next completes it
                    // before the line break.
                    sb.FormatInvariantAppend("FUNCTION ID {0} NAME \"{1}\"", f.Id, f.Name);

                    if (f.IsDefinedByListOfCoords)
                    {
                        sb.FormatInvariantAppendLine(" TYPE \"CCMultiLinearFunction\"");
                        var sbx = new StringBuilder();
                        var sby = new StringBuilder();

                        sb.FormatInvariantAppendLine("   REMOVE_ALL");

                        sbx.Append("   xvalues ");
                        sby.Append("   yvalues ");
                        // Each vertical series is paired index by index with the one horizontal
                        // series, so the horizontal series must hold at least as many values as
                        // each vertical series. With several vertical series, every pair goes onto
                        // the same two rows.
                        foreach (var verticalSeries in f.VerticalSeries)
                        {
                            for (var i = 0; i < verticalSeries.Values.Count; i++)
                            {
                                // A point with NaN on either axis is dropped from both rows, so
                                // the rows keep the same number of values.
                                if (double.IsNaN(f.HorizontalSeries.Values[i])
                                    || double.IsNaN(verticalSeries.Values[i]))
                                {
                                    continue;
                                }

                                // The x value goes from the series unit to default units, then to
                                // the INP unit.
                                var x = UnitsConverter.ConvertToInp(f.HorizontalSeries.Quantity,
                                    UnitsConverter.ConvertToDefaultUnits(f.HorizontalSeries.Unit,
                                        f.HorizontalSeries.Values[i], f.HorizontalSeries.Quantity));
                                // Every value is formatted with the project's INP number format
                                // under invariant culture, so the decimal separator does not
                                // depend on the machine locale.
                                string iv = ProjectSettings.Instance.InpValuesFormat;
                                sbx.FormatInvariantAppend("  {0:" + iv + "}", x);
                                // A function multiplied by a constant converts its y value to the
                                // INP unit of the constant's quantity, then scales it by the
                                // constant.
                                if (f.IsMultipliedByConstant)
                                {
                                    var q = UnitsConverter.GetQuantityFor(f.FunctionConstantUnit);
                                    sby.FormatInvariantAppend("  {0:" + iv + "}",
                                        UnitsConverter.ConvertToInp(q, verticalSeries.Values[i]) * f.FunctionConstant);

                                }
                                else
                                {
                                    // Without a constant, y is converted from the series unit into
                                    // the project's base unit system.
                                    sby.FormatInvariantAppend("  {0:" + iv + "}",
                                        UnitsConverter.Convert(verticalSeries.Quantity, verticalSeries.Unit,
                                            verticalSeries.Values[i], PreProject.Instance.UnitsBaseSystem));
                                }

                                // Pads the shorter row with spaces so each x value sits above its
                                // y value. For example, "   xvalues " plus "  0.5" is 16
                                // characters and "   yvalues " plus "  10.25" is 18, so res = -2
                                // and two spaces go onto the x row.
                                var res = sbx.Length - sby.Length;
                                if (res > 0)
                                {
                                    for (var ij = 0; ij < res; ij++)
                                    {
                                        sby.FormatInvariantAppend(" ");
                                    }
                                }

                                if (res < 0)
                                {
                                    for (var jik = res; jik < 0; jik++)
                                    {
                                        sbx.FormatInvariantAppend(" ");
                                    }
                                }
                            }
                        }

                        sb.AppendLine(sbx.ToString());
                        sb.AppendLine(sby.ToString());
                    }
                    else
                    {
                        // A function not defined by coordinates is written as an equation in y.
                        sb.FormatInvariantAppendLine(" TYPE \"CCAnalyticFunction\"");
                        sb.FormatInvariantAppendLine("   REMOVE_ALL");
                        sb.FormatInvariantAppendLine("   Y_EQN \"{0}\"", f.Equation);
                    }

                    // The terminator line, followed by a blank line from the embedded newline.
                    sb.AppendLine("   ;\n");
                }
            }

            return sb.ToString();
        }
        #endregion

        #region Springs

        /// <summary>
        /// Writes every spring type's generated text under a title. With no spring types, it
        /// returns an empty string with no title and reports no progress.
        /// </summary>
        private string CreateSprings(BackgroundWorker worker)
        {
            StringBuilder sb = new StringBuilder();
            var springs = DataCenter.Instance.ElementTypes.SpringTypes;
            if (springs.Count > 0)
            {
                sb.AppendLine(InsertTitle("Springs definitions"));
                var procName = "Creating spring definitions";
                worker?.ReportProgress(0, procName);
                var currCount = 0;
                foreach (var spring in DataCenter.Instance.ElementTypes.SpringTypes)
                {
                    sb.AppendLine(spring.InpStringGeneration());
                    currCount++;
                    // Progress is the share of spring types written so far, measured against the
                    // count taken before the loop.
                    worker?.ReportProgress((int)(100 * (currCount / (double)springs.Count)), procName);
                }
            }

            return sb.ToString();
        }

        #endregion

        #region S2D/3D Element Types CALMENO.GeometryLibrary

        /// <summary>
        /// Writes the element type section for every element type assigned to geometry, except
        /// reinforcement types. Through WriteElementTypes, this also stamps geometry ids onto
        /// entities and may raise the mesh element degree.
        /// </summary>
        private string ProcessElementTypes(BackgroundWorker worker)
        {
            var procName = "Creating element types section";
            worker?.ReportProgress(0, procName);
            StringBuilder sb = new StringBuilder();
            // The section title is written only when a full INP is being generated.
            if (_fullInp)
            {
                sb.AppendLine(InsertTitle("Element type, geometry and group definitions"));
            }

            IEnumerable<ElementType> assignedElementTypes = DataCenter.Instance.ElementTypes
                .Where(e => !(e is REType) && e.IsAssignedToGeometry);
            WriteElementTypes(assignedElementTypes, sb);
            worker?.ReportProgress(100, procName);
            return sb.ToString();
        }

        /// <summary>
        /// Appends each element type with its geometry and group. Beam and shell types are handed
        /// to their helpers. All other types write their geometry under GeometryInpId, stamp that
        /// id on their points, curves, surfaces, solids and 2D and 3D interfaces, and then write
        /// their group.
        /// </summary>
        public void WriteElementTypes(IEnumerable<ElementType> assignedElementTypes, StringBuilder sb)
        {
            foreach (ElementType elementType in assignedElementTypes)
            {
                if (elementType.FEMeshQuadratic &&
                    T3dGlobalOptions.Instance.ElementDegree.Value ==
                    1) //Pokud je v modelu alespon jeden BE typ s kvadratickymi prvky zmeni se stupen na kvadraticky
                {
                    //Opravi se i nastaveni a GUI, ktere reprezentuje T3dGenrator parametry pro ruzne nastaveni site
                    T3dGlobalOptions.Instance.ElementDegree.IsEnabled = true;
                    T3dGlobalOptions.Instance.ElementDegree = new IntegerOption(2, T3dGlobalOptions.Instance.ElementDegree);
                    T3dGlobalOptions.Instance.MidNodesConflict.IsEnabled = true;
                    RegularMessages.MessageToMLCenterOrShowBox("Incorrect degree of finite elements",
                        "The degree element has been changed to quadratic since the model contains BE types with quadratic elements.",
                        MessageDisplayType.Box, MessageType.Information);
                    // The view model is optional, so with no options window open only the option
                    // values change. The notifications let an open window show the new degree and
                    // enabled states.
                    PreWindowManager.Instance.T3dGlobalOptionsVM?.RaisePropertyChanged("ElementDegree");
                    PreWindowManager.Instance.T3dGlobalOptionsVM?.RaisePropertyChanged("IsEnabledElementDegree");
                    PreWindowManager.Instance.T3dGlobalOptionsVM?.RaisePropertyChanged("BoundaryConforming");
                    PreWindowManager.Instance.T3dGlobalOptionsVM?.RaisePropertyChanged("IsEnabledBoundaryConforming");
                    PreWindowManager.Instance.T3dGlobalOptionsVM?.RaisePropertyChanged("MidNodesConflict");
                    PreWindowManager.Instance.T3dGlobalOptionsVM?.RaisePropertyChanged("IsEnabledMidNodesConflict");
                }

                // Building element, spring and interface types get a comment line with id and name
                // before their own text. Any other type writes only its geometry and group below.
                if (elementType is BEType)
                {
                    sb.AppendLine(
                        $"// Building element type #{elementType.Id} {elementType.Name}\n");
                    sb.Append(elementType.InpString());
                }
                else if (elementType is SpringType)
                {
                    sb.AppendLine(
                        $"// Spring type #{elementType.Id} {elementType.Name}\n");
                    sb.Append(elementType.InpString());
                }
                else if (elementType is InterfaceType)
                {
                    sb.AppendLine(
                        $"// Interface type #{elementType.Id} {elementType.Name}\n");
                    sb.Append(elementType.InpString());
                }

                #region Beam 1d
                // The four beam and shell branches each end with continue, so the default geometry
                // and group writing below runs only for other geometries.
                if (elementType.Geometry is GeometryBeam1D)
                {
                    // The helper fills the shared _beam1dGeometries field, which is overwritten by
                    // every 1D beam type, before the append call for this type.
                    InpGeneratorHelper.CollectBeam1dGeometries(elementType, out _beam1dGeometries);
                    AppendBeam1dGeometriesAndGroups(sb, elementType);
                    continue;
                }
                #endregion

                #region Shell 2D
                if (elementType.Geometry is GeometryShell2D)
                {
                    InpGeneratorHelper.CollectShell2DGeometries(elementType, out _shell2DGeometries);
                    AppendShell2dGeometriesAndGroups(sb, elementType);
                    continue;
                }
                #endregion

                #region Beam 3D
                if (elementType.Geometry is GeometryBeam3D)
                {
                    InpGeneratorHelper.CollectBeam3dGeometries(elementType, out _beam3DGeometries,
                        out _rightTopBeamCurves, out _rightBottomBeamCurves);
                    // The curves are also kept per element type id, because the shared fields are
                    // overwritten by the next 3D beam type.
                    _beamCurvesOfTypes[elementType.Id] = (_rightTopBeamCurves, _rightBottomBeamCurves);
                    AppendBeam3dGeometriesAndGroups(sb, elementType);
                    continue;
                }
                #endregion

                #region Shell 3D
                if (elementType.Geometry is GeometryShell3D)
                {
                    InpGeneratorHelper.CollectShell3DGeometries(elementType, out _shell3DGeometries, out _topShellSurfaces);
                    // Top surfaces are kept per element type id for the same reason as the beam
                    // curves above.
                    _shellTopsOfTypes[elementType.Id] = _topShellSurfaces;
                    AppendShell3dGeometriesAndGroups(sb, elementType);
                    continue;
                }
                #endregion

                #region Default
                // Every geometry entity of this type is stamped with this id, so the entities and
                // the group written at the end share one geometry id.
                var elementId = elementType.GeometryInpId;
                sb.AppendLine(elementType.Geometry.InpString(elementId));
                foreach (GmPoint point in elementType.Points)
                {
                    point.ElementGeometryId = elementId;
                }

                // A curve or surface keeps the id of its own element type, not of a spring type on
                // it, for its mesh line names its element type's group.
                foreach (GmCurve curve in elementType.Curves.Where(c => c.ElementType == elementType))
                {
                    curve.ElementGeometryId = elementId;
                }

                foreach (GmSurface surf in elementType.Surfaces.Where(s => s.ElementType == elementType))
                {
                    surf.ElementGeometryId = elementId;
                }

                // Solids and interfaces are stamped without the ownership filter used for curves
                // and surfaces.
                foreach (GmSolid soli in elementType.Solids)
                {
                    soli.ElementGeometryId = elementId;
                }

                foreach (GmInterface2d int2d in elementType.Interfaces2d)
                {
                    int2d.ElementGeometryId = elementId;
                }

                foreach (GmInterface3d intf3 in elementType.Interfaces3d)
                {
                    intf3.ElementGeometryId = elementId;
                }

                // The group string is written last, with the same geometry id used above.
                sb.AppendLine(
                    elementType.InpGroupString(
                        elementType.GeometryInpId));
                #endregion
            }
        }
        #endregion

    }
}
