/*
 * Draws two groups of scene symbols with OpenGL: 2D interfaces (interior triangles, mesh lines,
 * selection lines and id labels) and boundary-condition symbols. Each top-level draw method first
 * checks whether the entity type may be drawn and whether the matching Settings visibility flag is
 * on. It then filters the shared DataCenter collections and sets GL state around the actual
 * drawing. In selection mode the per-item drawers encode entity type and id, either as a GL name
 * pair or as a picking colour from SelectionManager, so a picked pixel or hit maps back to an
 * entity. For conditions, isDrawableCondition decides visibility, and drawBoundaryCondition
 * expands each assigned geometry's vector into symbol directions before handing them to
 * drawGraphicsSymbols.
 */
using CALMENO.GeometryLibrary;
using OpenTK.Graphics.OpenGL;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using QuickFont;
using System;
using System.Collections.Generic;
using System.Linq;
using Color = System.Drawing.Color;
using Color4 = OpenTK.Graphics.Color4;
using Vector3 = OpenTK.Vector3;
using System.Windows.Forms;
using AtenaStudio.Preprocessor.Extensions;
using System.Windows.Input;
using System.Windows;
using static CC.Base.Misc.CcTimer;
using DataCenter = AtenaStudio.Preprocessor.Data.Storage.DataCenter;
using Xceed.Wpf.Toolkit.Primitives;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {

        #region graphics symbols

        #region interfaces 2d

        /// <summary>
        /// Draws the filled triangles of every drawable 2D interface; returns early when the entity
        /// type is blocked, interfaces are hidden, or nothing passes the geometry filter.
        /// </summary>
        private void drawInterfaces2dInterior()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) || !Settings.ShowInterfaces2d)
                return;

            // The query is deferred, so Any() and each later draw pass run the filter again over
            // the current collection.
            var interfaces2d = DataCenter.Instance.GmInterfaces2d
                .Where(s => isDrawableGeometry(s, withSize: true));
            if (!interfaces2d.Any())
                return;

            // Only these three display styles get the two-pass culling below; Standard, Wireframe
            // and selection mode draw in a single pass.
            var useBackfaceCulling =
                Settings.DisplayStyle == ViewportDisplayStyle.HiddenSurfaces ||
                Settings.DisplayStyle == ViewportDisplayStyle.SurfaceFeatures ||
                Settings.DisplayStyle == ViewportDisplayStyle.WireframeSurfaceFeatures;
            if (!IsSelectionMode && useBackfaceCulling)
            {
                // With culling on, the first pass (front faces culled) draws only back-facing
                // triangles and the second pass draws only front-facing ones, so front faces are
                // always drawn after back faces.
                GL.Enable(EnableCap.CullFace);

                GL.CullFace(CullFaceMode.Front);
                drawInterfaces2dInteriorCore(interfaces2d);

                GL.CullFace(CullFaceMode.Back);
                drawInterfaces2dInteriorCore(interfaces2d);

                // Culling is switched off again so that drawing which follows this method is not
                // culled.
                GL.Disable(EnableCap.CullFace);
            }
            else
            {
                drawInterfaces2dInteriorCore(interfaces2d);
            }
        }

        /// <summary>
        /// Draws triangle mesh edges only in the two wireframe styles and never in selection mode;
        /// items without a render buffer (RBO) are skipped by the filter.
        /// </summary>
        private void drawInterfaces2dMesh()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) || IsSelectionMode ||
                !Settings.ShowInterfaces2d)
                return;

            if (Settings.DisplayStyle != ViewportDisplayStyle.WireframeSurfaceFeatures &&
                Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
                return;

            var interfaces2d = DataCenter.Instance.GmInterfaces2d
                .Where(s => isDrawableGeometry(s, withSize: true) && s.RBO != null);
            if (!interfaces2d.Any())
                return;

            // The colour is set once for all items because DrawMeshLines is called with no colour
            // of its own here.
            GL.Color4(Settings.SurfaceMeshColor);

            foreach (var item in interfaces2d)
            {
                item.RBO.DrawMeshLines();
            }
        }

        /// <summary>
        /// Selection lines are drawn by this method only in the Standard display style.
        /// </summary>
        private void drawInterfaces2dSelectionLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) ||
                Settings.DisplayStyle != ViewportDisplayStyle.Standard ||
                !Settings.ShowInterfaces2d)
                return;

            var interfaces2d = DataCenter.Instance.GmInterfaces2d
                .Where(s => isDrawableGeometry(s, withSize: true));
            if (!interfaces2d.Any())
                return;

            // Uses the interface-specific selection line colour and widths, unlike the interior
            // pass, which uses the general LineWidth and SelectedLineWidth.
            drawGeometryBatch
                <GmInterface2d, GmInterface2d>
                (interfaces2d, null, SelectionEntityType.Interfaces2d,
                Settings.Interface2dSelectionLineColor, Settings.PointSize,
                Settings.Interface2dSelectionLineWidth, Settings.SelectedPointSize,
                Settings.SelectedInterface2dSelectionLineWidth);
        }

        /// <summary>
        /// Shared by the single-pass and two-pass paths of drawInterfaces2dInterior so both use
        /// identical batch arguments.
        /// </summary>
        private void drawInterfaces2dInteriorCore(IEnumerable<GmInterface2d> visibleInterfaces2d)
        {
            drawGeometryBatch
                <GmInterface2d, GmInterface2d>
                (visibleInterfaces2d, null, SelectionEntityType.Interfaces2d,
                Settings.Interface2dColor, Settings.PointSize,
                Settings.LineWidth, Settings.SelectedPointSize, Settings.SelectedLineWidth);
        }

        /// <summary>
        /// Per-item interior drawer with three modes: normal rendering with normals bound, GL name
        /// picking, and colour picking. Any other SelectionMethod draws nothing.
        /// </summary>
        private void drawInterfaces2dInterior(IEnumerable<GmInterface2d> interfaces2d, int parentEntityId, SelectionEntityType entityType)
        {
            if (!IsSelectionMode)
            {
                foreach (var item in interfaces2d)
                {
                    drawInterface2dInterior(item, bindNormals: true);
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Name)
            {
                foreach (var item in interfaces2d)
                {
                    // A positive parentEntityId replaces the item's own id, so a pick reports the
                    // parent: with parentEntityId 7 and item Id 3, the name pushed is 7; with
                    // parentEntityId 0 it is 3.
                    var id = parentEntityId > 0 ? parentEntityId : item.Id;

                    // Two names are pushed, entity type first and id second, and both are popped
                    // after the draw so the name stack is left as it was found.
                    GL.PushName((int)entityType);
                    GL.PushName(id);

                    // Normals are not bound in either picking path; only the name or colour of the
                    // triangles matters there.
                    drawInterface2dInterior(item, false);

                    GL.PopName();
                    GL.PopName();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Color)
            {
                // When the current selection does not include this entity type and the style is a
                // shaded one, the method returns without drawing any item in colour-picking mode.
                if (!SelectionManager.Instance.SelectionEntityType.HasFlag(entityType))
                {
                    if (Settings.DisplayStyle == ViewportDisplayStyle.Standard ||
                        Settings.DisplayStyle == ViewportDisplayStyle.HiddenSurfaces ||
                        Settings.DisplayStyle == ViewportDisplayStyle.SurfaceFeatures)
                        return;
                }

                foreach (var item in interfaces2d)
                {
                    var id = parentEntityId > 0 ? parentEntityId : item.Id;

                    // The id and entity type are encoded into an RGBA colour, which becomes the
                    // flat colour of this item's triangles in the picking buffer.
                    SelectionManager.GetColorFromId(id, entityType, out float R, out float G, out float B, out float A);
                    GL.Color4(R, G, B, A);

                    drawInterface2dInterior(item, bindNormals: false);
                }
            }
        }

        /// <summary>
        /// Same three-mode structure as the interior drawer, but it draws each item's selection
        /// lines; items without an RBO are filtered out in every mode.
        /// </summary>
        private void drawInterfaces2dSelectionLines(IEnumerable<GmInterface2d> interfaces2d, int parentEntityId, SelectionEntityType entityType)
        {
            if (!IsSelectionMode)
            {
                foreach (var item in interfaces2d.Where(s => s.RBO != null))
                {
                    item.RBO.DrawSelectionLines();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Name)
            {
                foreach (var item in interfaces2d.Where(s => s.RBO != null))
                {
                    // A positive parentEntityId again stands in for the item id, as in the
                    // interior drawer.
                    var id = parentEntityId > 0 ? parentEntityId : item.Id;

                    GL.PushName((int)entityType);
                    GL.PushName(id);

                    item.RBO.DrawSelectionLines();

                    GL.PopName();
                    GL.PopName();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Color)
            {
                // Same early return as in the interior drawer: an unselected entity type in a
                // shaded style contributes no picking lines.
                if (!SelectionManager.Instance.SelectionEntityType.HasFlag(entityType))
                {
                    if (Settings.DisplayStyle == ViewportDisplayStyle.Standard ||
                        Settings.DisplayStyle == ViewportDisplayStyle.HiddenSurfaces ||
                        Settings.DisplayStyle == ViewportDisplayStyle.SurfaceFeatures)
                        return;
                }

                foreach (var item in interfaces2d.Where(s => s.RBO != null))
                {
                    var id = parentEntityId > 0 ? parentEntityId : item.Id;

                    SelectionManager.GetColorFromId(id, entityType, out float R, out float G, out float B, out float A);
                    GL.Color4(R, G, B, A);

                    item.RBO.DrawSelectionLines();
                }
            }
        }

        /// <summary>
        /// Items without an RBO are skipped silently, so callers need not filter them.
        /// </summary>
        private void drawInterface2dInterior(GmInterface2d interface2d, bool bindNormals)
        {
            if (interface2d.RBO != null)
                interface2d.RBO.DrawTrias(bindNormals);
        }

        /// <summary>
        /// Draws an id label at the centre point of each visible interface whose IsShownLabel is
        /// set; the geometry filter here ignores size.
        /// </summary>
        private void drawInterfaces2dLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces2d) ||
                !Settings.ShowInterfaces2d)
                return;

            var interfaces2d = DataCenter.Instance.GmInterfaces2d
                .Where(s => isDrawableGeometry(s, withSize: false) && s.IsShownLabel);
            if (!interfaces2d.Any())
                return;


            // The font Begin/End pair brackets all labels, and depth testing is off in between so
            // labels are not hidden behind geometry.
            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);
            foreach (var item in interfaces2d)
            {
                // With a name the text is "Id - Name", for example "12 - Top" for Id 12 and Name
                // "Top"; a null or empty name gives just "12".
                var text = !string.IsNullOrEmpty(item.Name) ? $"{item.Id} - {item.Name}" : item.Id.ToString();
                drawText(text, Settings.Font, item.CenterPoint, xDistance: 0, yDistance: 0);
            }
            // Depth testing is turned back on before the font is ended so later scene drawing is
            // depth-tested again.
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
        }

        #endregion interfaces 2d

        #region boundary conditions

        /// <summary>
        /// Draws symbols for every drawable condition; returns early if either conditions or load
        /// cases are blocked as entity types, or ShowConditions is off.
        /// </summary>
        private void drawBoundaryConditions()
        {
            if (cannotDrawEntityType(SelectionEntityType.BoundaryConditions) ||
                cannotDrawEntityType(SelectionEntityType.LoadCases) ||
                !Settings.ShowConditions)
                return;

            // isDrawableCondition runs again for each loop below because the query is deferred.
            var conditions = DataCenter.Instance.AmConditions.Where(c => isDrawableCondition(c));
            // Unmarked conditions are drawn first and marked ones in the second loop, so marked
            // symbols always come later in draw order.
            foreach (var condition in conditions.Where(c => getUnmarkedAllPredicate<AmCondition>().Invoke(c)))
            {
                drawBoundaryCondition(condition, false);
            }

            foreach (var condition in conditions.Where(c => getIsMarkedPredicate<AmCondition>().Invoke(c)))
            {
                drawBoundaryCondition(condition, false);
            }
        }

        /// <summary>
        /// True only in selection mode when boundary conditions are being selected and load cases
        /// are not.
        /// </summary>
        private bool canSelectBoundaryCondition()
        {
            return IsSelectionMode &&
                SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.BoundaryConditions) &&
                !SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.LoadCases);
        }

        /// <summary>
        /// Builds one axis-aligned vector per allowed axis, in X, Y, Z order, carrying the signed
        /// component: allowed X and Z with values 5, 0, -2 give (5,0,0) and (0,0,-2). An allowed
        /// axis with value 0 still adds a zero vector.
        /// </summary>
        private List<CcVector3d> getSymbolDirectionsFrom(bool allowedX, bool allowedY, bool allowedZ,
            double x, double y, double z)
        {
            var result = new List<CcVector3d>();

            if (allowedX)
                result.Add(new CcVector3d(x, 0, 0));

            if (allowedY)
                result.Add(new CcVector3d(0, y, 0));

            if (allowedZ)
                result.Add(new CcVector3d(0, 0, z));

            return result;
        }

        /// <summary>
        /// Unit-length variant: each allowed axis gives the positive unit vector of that axis, and
        /// none allowed gives an empty list.
        /// </summary>
        private List<CcVector3d> getSymbolDirectionsFrom(bool allowedX, bool allowedY, bool allowedZ)
        {
            var result = new List<CcVector3d>();

            if (allowedX)
                result.Add(new CcVector3d(1, 0, 0));

            if (allowedY)
                result.Add(new CcVector3d(0, 1, 0));

            if (allowedZ)
                result.Add(new CcVector3d(0, 0, 1));

            return result;
        }

        private CcVector3d getSymbolDirectionFrom(double x, double y, double z)
        {
            return new CcVector3d(x, y, z);
        }

        /// <summary>
        /// Maps a condition's type to its symbol directions: per-axis vectors for activated
        /// components, a fixed +Z for InitialTemperature, and a single combined vector for
        /// LumpedMass and Velocity.
        /// </summary>
        [Obsolete]
        private List<CcVector3d> getSymbolDirectionsFromCondition(AmCondition condition)
        {
            var result = new List<CcVector3d>();
            switch (condition.ConditionType)
            {
                // Constraint and rotation constraint use unit vectors, since only which axes are
                // fixed matters, not a magnitude.
                case ConditionType.Constraint:
                    var amConstraint = condition as AmConstraint;

                    result.AddRange(getSymbolDirectionsFrom(amConstraint.ActivateConstraintX, amConstraint.ActivateConstraintY, amConstraint.ActivateConstraintZ));
                    break;

                case ConditionType.RotationConstraint:
                    var amRotationConstraint = condition as AmRotationConstraint;

                    result.AddRange(getSymbolDirectionsFrom(amRotationConstraint.ActivateRotationConstraintX, amRotationConstraint.ActivateRotationConstraintY, amRotationConstraint.ActivateRotationConstraintZ));
                    break;

                case ConditionType.Displacement:
                    var amDisplacement = condition as AmDisplacement;
                    result.AddRange(getSymbolDirectionsFrom(amDisplacement.ActivateDisplacementX, amDisplacement.ActivateDisplacementY, amDisplacement.ActivateDisplacementZ,
                        amDisplacement.DisplacementX, amDisplacement.DisplacementY, amDisplacement.DisplacementZ));
                    break;

                case ConditionType.Rotation:
                    var amRotation = condition as AmRotation;
                    result.AddRange(getSymbolDirectionsFrom(amRotation.ActivateRotationX, amRotation.ActivateRotationY, amRotation.ActivateRotationZ,
                        amRotation.RotationX, amRotation.RotationY, amRotation.RotationZ));
                    break;

                case ConditionType.LoadForce:
                    var amLoadForce = condition as AmLoadForce;

                    result.AddRange(getSymbolDirectionsFrom(amLoadForce.ActivateForceX, amLoadForce.ActivateForceY, amLoadForce.ActivateForceZ,
                        amLoadForce.ForceX, amLoadForce.ForceY, amLoadForce.ForceZ));
                    break;

                case ConditionType.LoadMoment:
                    var amLoadMoment = condition as AmLoadMoment;

                    result.AddRange(getSymbolDirectionsFrom(amLoadMoment.ActivateMomentX, amLoadMoment.ActivateMomentY, amLoadMoment.ActivateMomentZ,
                        amLoadMoment.MomentX, amLoadMoment.MomentY, amLoadMoment.MomentZ));
                    break;

                case ConditionType.Weight:
                    var amWeight = condition as AmWeight;

                    result.AddRange(getSymbolDirectionsFrom(amWeight.ActivateWeightX, amWeight.ActivateWeightY, amWeight.ActivateWeightZ,
                        amWeight.WeightX, amWeight.WeightY, amWeight.WeightZ));
                    break;

                case ConditionType.InitialTemperature:
                    result.Add(new CcVector3d(0, 0, 1));
                    break;

                case ConditionType.InitialStrain:
                    var amInitialStrain = condition as AmInitialStrain;
                    result.AddRange(getSymbolDirectionsFrom(amInitialStrain.ActivateInitialStrainX, amInitialStrain.ActivateInitialStrainY, amInitialStrain.ActivateInitialStrainZ,
                        amInitialStrain.InitialStrainX, amInitialStrain.InitialStrainY, amInitialStrain.InitialStrainZ));
                    break;

                case ConditionType.InitialStress:
                    var amInitialStress = condition as AmInitialStress;
                    result.AddRange(getSymbolDirectionsFrom(amInitialStress.ActivateInitialStressX, amInitialStress.ActivateInitialStressY, amInitialStress.ActivateInitialStressZ,
                        amInitialStress.InitialStressX, amInitialStress.InitialStressY, amInitialStress.InitialStressZ));
                    break;

                case ConditionType.LumpedMass:
                    var amLumpedMass = condition as AmLumpedMass;
                    result.Add(getSymbolDirectionFrom(amLumpedMass.LumpedMassX, amLumpedMass.LumpedMassY, amLumpedMass.LumpedMassZ));
                    break;

                case ConditionType.Velocity:
                    var amVelocity = condition as AmVelocity;
                    result.Add(getSymbolDirectionFrom(amVelocity.VelocityX, amVelocity.VelocityY, amVelocity.VelocityZ));
                    break;

                // The types from here down, and any type not listed, add nothing, so the method
                // returns an empty list for them.
                case ConditionType.Mass:
                    break;

                case ConditionType.BuckleFirstStrain:
                    break;

                case ConditionType.BuckleFirstStress:
                    break;

                case ConditionType.BuckleSecondStrain:
                    break;

                case ConditionType.BuckleSecondStress:
                    break;

                case ConditionType.BuckleThirdStrain:
                    break;

                case ConditionType.BuckleThirdStress:
                    break;

                case ConditionType.CembuckleCfConstant:
                    break;

                case ConditionType.CembuckleCfLinear:
                    break;

                case ConditionType.CembuckleRCrossSection:
                    break;

                case ConditionType.CembuckleSpringconstant:
                    break;

                case ConditionType.Prestrain:
                    break;

                case ConditionType.FiniteBoundary:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Draws the symbols of one condition on each assigned geometry. Nothing is drawn when
        /// SymbolType is NoSymbol.
        /// </summary>
        private void drawBoundaryCondition(AmCondition condition, bool selectingLoadCase)
        {
            if (condition.SymbolType == GraphicsSymbolType.NoSymbol)
                return;

            var index = 0;
            // index pairs the n-th assigned geometry with the n-th entry of VectorDirections, so
            // the two lists are read in step.
            foreach (var assignedGeo in condition.AssignedGeometry)
            {
                var directions = new List<CcVector3d>();
                // Scalar conditions ignore VectorDirections and always point along +Z.
                var currentDirection = condition.IsScalar ? CcVector3d.ZAxis : condition.VectorDirections[index];

                #region directions

                // Split mode draws one symbol per non-zero component: (2,0,-3) becomes (2,0,0) and
                // (0,0,-3). A zero vector yields no directions, so that geometry gets no symbol.
                if (condition.RepresentVectorDirectionWithMoreSymbols)
                {
                    if (currentDirection.X != 0)
                        directions.Add(new CcVector3d(currentDirection.X, 0, 0));

                    if (currentDirection.Y != 0)
                        directions.Add(new CcVector3d(0, currentDirection.Y, 0));

                    if (currentDirection.Z != 0)
                        directions.Add(new CcVector3d(0, 0, currentDirection.Z));
                }
                else
                {
                    directions.Add(currentDirection);
                }

                #endregion directions

                Color4 colorOriginal;
                // When selecting load cases the colour is created for the condition's load case
                // rather than for the condition itself; both start from the load case's colour.
                if (selectingLoadCase)
                {
                    colorOriginal = createColorForEntity(condition.LoadCase, ColorsHelper.Color4FromMediaColor(condition.LoadCase.Color));
                }
                else
                {
                    colorOriginal = createColorForEntity(condition, ColorsHelper.Color4FromMediaColor(condition.LoadCase.Color));
                }

                // The line colour scales RGB by colorCoeffOfGraphicSymbolLines and keeps alpha:
                // with a coefficient of 0.5, R 0.8 becomes 0.4.
                var color = new Color4(colorOriginal.R * colorCoeffOfGraphicSymbolLines, colorOriginal.G * colorCoeffOfGraphicSymbolLines, colorOriginal.B * colorCoeffOfGraphicSymbolLines, colorOriginal.A);

                // The spread depends only on the geometry and scalar flag, so it is computed once
                // and shared by every direction drawn on that geometry.
                var spread = getSymbolSpread(assignedGeo, condition.IsScalar);
                foreach (var direction in directions)
                {
                    drawGraphicsSymbols(assignedGeo, condition, direction, spread, colorOriginal, color);
                }
                index++;
            }
        }

        /// <summary>
        /// Decides whether a condition is shown: its subject kind must be visible (trusses follow
        /// ShowCurves), the condition and its load case must be visible, and it needs at least one
        /// drawable assigned geometry.
        /// </summary>
        private bool isDrawableCondition(AmCondition condition)
        {
            if (condition.SubjectType == (ConditionSubject.Point) && !Settings.ShowPoints)
                return false;
            if (condition.SubjectType == ConditionSubject.Curve && !Settings.ShowCurves)
                return false;
            if (condition.SubjectType == ConditionSubject.Surface && !Settings.ShowSurfaces)
                return false;
            if (condition.SubjectType == ConditionSubject.Solid && !Settings.ShowSolids)
                return false;
            if (condition.SubjectType == ConditionSubject.Truss && !Settings.ShowCurves)
                return false;
            if (!condition.IsVisible || !condition.LoadCase.IsVisible)
                return false;

            var hasAssignedGeometry = condition.AssignedGeometry.Any(s => isDrawableGeometry(s, withSize: false));

            // Without drawable geometry this returns false; with ShowAllConditions on it returns
            // true and skips the interval filter below.
            if (Settings.ShowAllConditions || !hasAssignedGeometry)
                return hasAssignedGeometry;

            // Each ShownConditionsInIntervals entry maps a task key to interval ids. The condition
            // is shown only if some load case of a listed interval holds this exact instance,
            // compared by reference. Tasks and intervals that left the model are dropped first.
            Settings.DropShownConditionsInIntervalsNotInModel();
            foreach (var part in Settings.ShownConditionsInIntervals)
            {
                // The dictionary key indexes AmTasks directly, and First below takes the interval
                // with that id inside the task.
                var task = DataCenter.Instance.AmTasks[part.Key];
                foreach (var intervalId in part.Value)
                {
                    var intervalLoadCases = task.Intervals.First(i => i.Id == intervalId).IntervalLoadCases;
                    foreach (var intervalLoadCase in intervalLoadCases)
                    {
                        foreach (var amCondition in intervalLoadCase.LoadCase.AllConditions)
                        {
                            if (amCondition == condition)
                                return true;
                        }
                    }
                }
            }

            // Reached when no listed interval holds this condition, so it stays hidden even though
            // it has drawable geometry.
            return false;
        }

        #endregion boundary conditions
        #endregion graphics symbols
    }
}
