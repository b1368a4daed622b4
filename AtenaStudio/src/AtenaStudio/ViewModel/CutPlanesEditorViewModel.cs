/*
 * Backs the cut planes editor. It holds the list of cut planes and mirrors the selected plane's
 * coordinates, generator, legend annotation and 1D evolution into bindable properties, writing
 * edits straight back into those objects. Planes, generators, annotations and evolutions live in
 * dictionaries fetched from PostProcess, and their entries are created lazily when a plane is
 * selected. applyChanges validates planes and generators, recomputes only what carries a changed
 * flag, pushes the planes to PostProcess and then clears the flags. Node picking and legend
 * dragging run through checkable commands that switch the scene control mode, and a static helper
 * formats an evolution's results as a text table.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Graphics.ColorScale;
using Xceed.Wpf.Toolkit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using RennoVex;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using Swordfish.WPF.Charts;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// View model for cut planes editor.
    /// </summary>
    public class CutPlanesEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Messages that showCutPlaneErrors writes into the plane tool tip fields; an empty tool
        /// tip string means the field has no error.
        /// </summary>
        private readonly string PointsIdentityErrorText = "Points cannot be identical.";
        private readonly string PointsOnLineErrorText = "Points cannot lie on the straight line.";
        private readonly string ZeroNormalVectorErrorText = "Normal vector cannot be zero.";
        private readonly string ZeroTangentVectorErrorText = "Tangent vector cannot be zero or parallel with normal.";
        private readonly string NormalParallelToTangentErrorToolTip = "Normal vector cannot be same or parallel with tangent vector.";

        /// <summary>
        /// Generator messages, written into the two generator tool tip fields by
        /// findAndProcessNotValidGenerator and checkPlanesGenerator.
        /// </summary>
        private readonly string ZeroGenerateDirectionErrorText = "\"Generate direction\" vector cannot be zero.";
        private readonly string GenerateFromToIdentityErrorText = "Point \"Generate from\" cannot be identical as point \"Generate to\".";

        /// <summary>
        /// Builds a table with one header row and one row per plane annotation. The first column
        /// holds each plane's distance and the next six hold the integrated quantities, formatted
        /// to four significant digits. With a null separator, columns are padded to fixed widths
        /// for display. With a separator (the clipboard uses ";"), cells are joined by it without
        /// padding. The row count equals positions.Count, because every column list gets exactly
        /// one header and one value per annotation.
        /// </summary>
        public static string ConvertEvolution1DToSpreadsheetText(string structureWindowTitle, string separator, Planes1DEvolution selected1DEvolution, PlaneDefinition selectedPlane)
        {
            List<PlaneAnnotation> annotations = selected1DEvolution.PlaneAnnotations;
            // Null is returned when the evolution has no annotations; the copy and write commands
            // enable only when at least one annotation exists, so their CanExecute checks keep
            // them off this branch.
            if (annotations.Count == 0)
            {
                return null;
            }

            // A quantity counts as changing sign when at least one annotation value is strictly
            // positive and at least one is strictly negative; zeros count as neither. For example,
            // values 3, 0 and -1 give true, while 3 and 0 give false. Only columns marked true
            // receive the extra leading space in the padded layout.
            Dictionary<IntegratedQuantitiesOnCutPlane, bool> doesIntegratedQuantityHaveSignChanged = new Dictionary<IntegratedQuantitiesOnCutPlane, bool>();
            foreach (IntegratedQuantitiesOnCutPlane item in Enum.GetValues(typeof(IntegratedQuantitiesOnCutPlane)))
            {
                doesIntegratedQuantityHaveSignChanged[item] = (annotations.Select(a => a.GetValue(item)).Count(v => v > 0) > 0)
                    && (annotations.Select(a => a.GetValue(item)).Count(v => v < 0) > 0);
            }

            // For each quantity this holds a column whose element 0 is the header and whose
            // element i is the value from annotation i-1, so the indices line up with the
            // positions list.
            Dictionary<IntegratedQuantitiesOnCutPlane, List<string>> annotationRowValues = new Dictionary<IntegratedQuantitiesOnCutPlane, List<string>>();

            // The distance column follows the same layout: its header comes first, then one entry
            // per annotation.
            List<string> positions = new List<string>();
            positions.Add("Distance to Ref. Plane");
            string forceUnits = PostProcess.BaseForceUnits;
            string lengthUnits = PostProcess.BaseLengthUnits;

            // Keys are created only for the quantities listed in the evolution, yet later loops
            // index the dictionary by every enum value. The evolution's Quantities must therefore
            // cover all enum values, or the lookup throws KeyNotFoundException.
            foreach (IntegratedQuantityOnCutPlane quantity in selected1DEvolution.Quantities)
            {
                annotationRowValues[quantity.Quantity] = new List<string>();

                string units = string.Empty;
                // Force components take the base force units and moment components take the force
                // and length units joined; any other value leaves the brackets empty.
                switch (quantity.Quantity)
                {
                    case IntegratedQuantitiesOnCutPlane.NormalForce:
                    case IntegratedQuantitiesOnCutPlane.ShearForceY:
                    case IntegratedQuantitiesOnCutPlane.ShearForceZ:
                        units = forceUnits;
                        break;

                    case IntegratedQuantitiesOnCutPlane.MomentX:
                    case IntegratedQuantitiesOnCutPlane.MomentY:
                    case IntegratedQuantitiesOnCutPlane.MomentZ:
                        // The units are concatenated without a separator: for example, force units
                        // "N" and length units "m" give "Nm".
                        units = forceUnits + lengthUnits;
                        break;
                }
                // Header cell: the enum value's display text followed by its units in square
                // brackets.
                string evName = string.Format("{0} [{1}]", EnumToStringConverter.ConvertValue(quantity.Quantity), units);
                annotationRowValues[quantity.Quantity].Add(evName);
            }

            // foundReferencePlanePosition becomes true at the reference plane's own annotation and
            // stays true. The other two flags record whether both signs occur among the distances,
            // which decides whether the distance column gets sign padding.
            bool foundReferencePlanePosition = false;
            bool atLeastOnePositionSmallerZero = false;
            bool atLeastOnePositionEqualOrBiggerZero = false;
            foreach (PlaneAnnotation plane in annotations)
            {
                // The flag is raised before the distance is computed, so the reference plane
                // itself is never negated and shows a distance of 0.
                if (plane.Plane == selectedPlane)
                {
                    foundReferencePlanePosition = true;
                }

                var position = getPositionInEvolution1D(plane, selectedPlane, selected1DEvolution);
                // When the reference plane is included, planes listed before it get negative
                // distances. Example: annotations A, B, Ref and C at center distances 2, 1, 0 and
                // 1.5 produce -2, -1, 0 and 1.5.
                if (selected1DEvolution.IncludeReferencePlane && !foundReferencePlanePosition)
                {
                    position = -position;
                }

                // A distance of zero counts as non-negative.
                if (position < 0)
                {
                    atLeastOnePositionSmallerZero = true;
                }
                else
                {
                    atLeastOnePositionEqualOrBiggerZero = true;
                }

                // G4 keeps four significant digits: 12.3456 becomes "12.35" and 0.000123456
                // becomes "0.0001235".
                positions.Add(position.ToString("G4"));

                // Every enum value is appended here, whether or not the quantity is enabled in the
                // evolution, so disabled quantities still get a column.
                foreach (IntegratedQuantitiesOnCutPlane tag in Enum.GetValues(typeof(IntegratedQuantitiesOnCutPlane)))
                {
                    annotationRowValues[tag].Add(plane.GetValue(tag).ToString("G4"));
                }
            }

            StringBuilder text = new StringBuilder();
            // The title starts with a newline, so the text opens with an empty line. The underline
            // loop counts that newline too, giving one dash more than the visible title.
            string title = string.Format("\nEvolution 1D of Forces & Moments (\"{0}\" - Plane {1})", structureWindowTitle, selectedPlane.ID);
            text.AppendLine(title);
            for (int i = 0; i < title.Length; i++)
            {
                text.Append("-");
            }
            text.AppendLine();

            // calculate width of columns
            int positionWidth = positions.Max(p => p.Length) + 2;
            // Each column width is the longest cell in that column, header included, plus two.
            // Widths are measured before the sign padding below, which adds at most one character,
            // so padded cells still leave at least one space before the next column.
            Dictionary<IntegratedQuantitiesOnCutPlane, int> columnWidths = new Dictionary<IntegratedQuantitiesOnCutPlane, int>();
            foreach (KeyValuePair<IntegratedQuantitiesOnCutPlane, List<string>> kvp in annotationRowValues)
            {
                // Example: a header of 18 characters and values of up to 6 characters give a width
                // of 20.
                int width = kvp.Value.Max(t => t.Length) + 2;

                columnWidths[kvp.Key] = width;
            }

            // Row 0 writes the headers ("Distance to Ref. Plane" and the quantity names); each
            // later row writes one annotation.
            for (int r = 0; r < positions.Count; r++)
            {
                // Slots 0 to 6 hold the distance and the six quantity cells, and slot 7 holds the
                // separator; each row ends with "\n".
                string arFormat = "{0}{7}{1}{7}{2}{7}{3}{7}{4}{7}{5}{7}{6}\n";

                List<string> annotationRowValuesPerRow = new List<string>();
                foreach (IntegratedQuantitiesOnCutPlane tag in Enum.GetValues(typeof(IntegratedQuantitiesOnCutPlane)))
                {
                    // r stays in range because every column has as many entries as the positions
                    // list.
                    string lineValue = annotationRowValues[tag].ElementAt(r);

                    if (separator == null)
                    {
                        // In a column whose values change sign, non-negative values get one
                        // leading space so their digits align with values that start with '-'.
                        // Example: "-1.5" stays as it is, while "2.25" becomes " 2.25". The header
                        // row is excluded.
                        if (r != 0 && lineValue[0] != '-' && doesIntegratedQuantityHaveSignChanged[tag]) // do not perform padding for first position
                        {
                            lineValue = lineValue.PadLeft(lineValue.Length + 1);
                        }
                        // PadRight only lengthens a string, so a cell that already reaches the
                        // column width is left unchanged.
                        lineValue = lineValue.PadRight(columnWidths[tag]);
                    }
                    annotationRowValuesPerRow.Add(lineValue);
                }
                string position = positions.ElementAt(r);
                if (separator == null)
                {
                    // The distance column follows the same alignment rule, but only when both
                    // negative and non-negative distances occur. That can happen only when the
                    // reference plane is included.
                    if (r != 0 & atLeastOnePositionEqualOrBiggerZero & atLeastOnePositionSmallerZero && position[0] != '-') // do not perform padding for first position
                    {
                        position = position.PadLeft(position.Length + 1);
                    }
                    position = position.PadRight(positionWidth);
                }
                // A null separator is written as an empty string, so the padded layout relies on
                // the padding alone to separate columns.
                text.AppendFormat(arFormat, position, annotationRowValuesPerRow[0], annotationRowValuesPerRow[1], annotationRowValuesPerRow[2],
                    annotationRowValuesPerRow[3], annotationRowValuesPerRow[4], annotationRowValuesPerRow[5], separator ?? string.Empty);
            }
            return text.ToString();
        }

        public CutPlanesEditorViewModel(PostProcessScene scene)
        {
            // Order matters here. The commands, AvailableQuantities and the three dictionaries
            // must exist before setupCutPlanes, because selecting the first plane runs
            // updateSelectedPlanesGenerator, updateSelectedPlane1DEvolution and
            // uncheckAllCommands, and these read all of them.
            this.scene = scene;
            postProcess = this.scene.PostProcessObject;

            // Only the structure window that is active at construction is hooked for node picking.
            // If no window is active, structureWindow stays null and area selections never reach
            // this view model.
            var activeWindow = WindowManager.CurrentInstance.StructureWindows.FirstOrDefault(sw => sw.IsActiveDocument);
            if (activeWindow != null)
            {
                structureWindow = activeWindow;
                structureWindow.structureView.SceneControl.SelectAreaFinished += sceneControl_SelectedArea;
            }
            // This is a static event, so Dispose removes the subscription; otherwise the static
            // delegate would keep this instance reachable.
            CutClippingPropertiesViewModel.PlanesDeltaChanged += CutClippingPropertiesViewModel_PlanesDeltaChanged;

            // RelayCommand instances take an optional CanExecute predicate. The RichCommand
            // instances are toggles whose IsChecked state drives the picking and dragging modes.
            addNewPlaneCommand = new RelayCommand(addNewPlaneExecute);
            removeSelectedPlaneCommand = new RelayCommand(removeSelectedPlaneExecute, removeSelectedPlaneCanExecute);

            selectFirstNodeCommand = new RichCommand(selectFirstNodeOnPlaneExecute) { Title = "Select" };
            selectSecondNodeCommand = new RichCommand(selectSecondNodeOnPlaneExecute) { Title = "Select" };
            selectThirdNodeCommand = new RichCommand(selectThirdNodeOnPlaneExecute) { Title = "Select" };
            selectTangentOriginCommand = new RichCommand(selectTangentOriginExecute) { Title = "Select" };
            selectTangentDirectionCommand = new RichCommand(selectTangentDirectionExecute) { Title = "Select" };

            predefinedNormalVectorCommand = new RelayCommand(predefinedNormalVectorExecute);
            predefinedTangentVectorCommand = new RelayCommand(predefinedTangentVectorExecute);

            applyCommand = new RelayCommand(applyExecute, applyCanExecute);

            selectGenerateStartCommand = new RichCommand(selectGenerateStartExecute) { Title = "Select" };
            selectGenerateEndCommand = new RichCommand(selectGenerateEndExecute) { Title = "Select" };
            selectGenerateDirectionCommand = new RichCommand(selectGenerateDirectionExecute) { Title = "Select" };

            resetLegendLocationCommand = new RelayCommand(resetLegendLocationExecute);
            dragAnnotationCommand = new RichCommand(dragAnnotationExecute) { Title = "Drag legend" };

            structurePropertiesCommand = new RelayCommand(structurePropertiesExecute, structurePropertiesCanExecute);
            copyToClipboardCommand = new RelayCommand(copyToClipboardExecute, copyToClipboardCanExecute);
            writeToOutputFileCommand = new RelayCommand(writeToOutputFileExecute, writeToOutputFileCanExecute);

            // Lists every PlaneDefinitionTypes value for the definition type selector.
            AvailablePlaneDefinitionTypes = HelperFunctions.GetValuesOfEnum<PlaneDefinitionTypes>();

            // Created before setupCutPlanes because updateSelectedPlane1DEvolution clears and
            // refills it when the first plane is selected.
            AvailableQuantities = new ObservableCollection<Quantity>();

            // Later lookups, additions and removals work on the dictionary instances returned
            // here.
            planesGenerators = postProcess.GetCutPlanesGenerators();
            planeAnnotations = postProcess.GetCutPlaneAnnotations();
            plane1DEvolutions = postProcess.GetCutPlanes1DEvolutions();

            setupCutPlanes();

            // PostProcess stores the axis scale as a fraction, while the editor shows percent:
            // 0.35 becomes 35.
            setLocalAxisScale(100 * postProcess.CutPlaneAxisScale);
        }

        #region Commands

        /// <summary>
        /// Handles what happens if area in structure was selected.
        /// </summary>
        private void sceneControl_SelectedArea()
        {
            // Area selections made while no pick command is checked are ignored.
            if (!selectFirstNodeCommand.IsChecked && !selectSecondNodeCommand.IsChecked && !selectThirdNodeCommand.IsChecked && !selectTangentOriginCommand.IsChecked && !selectTangentDirectionCommand.IsChecked
                && !selectGenerateStartCommand.IsChecked && !selectGenerateEndCommand.IsChecked && !selectGenerateDirectionCommand.IsChecked)
            {
                return;
            }

            // Automatic update is switched off while coordinates are written, because each
            // coordinate setter would otherwise call applyChanges, three times per point. The
            // saved state is restored and a single apply runs at the end.
            bool automaticUpdate = AutomaticUpdate;
            AutomaticUpdate = false;
            // getSelectedNodeCoordinates returns false when nothing is selected, and the fields
            // then stay unchanged. Each pick handler unchecks all other toggles, so normally only
            // one of these branches runs.
            if (selectFirstNodeCommand.IsChecked && getSelectedNodeCoordinates(out double x, out double y, out double z))
            {
                FirstNodeX = x;
                FirstNodeY = y;
                FirstNodeZ = z;
            }
            if (selectSecondNodeCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                SecondNodeX = x;
                SecondNodeY = y;
                SecondNodeZ = z;
            }
            if (selectThirdNodeCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                ThirdNodeX = x;
                ThirdNodeY = y;
                ThirdNodeZ = z;
            }
            if (selectTangentOriginCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                TangentOriginX = x;
                TangentOriginY = y;
                TangentOriginZ = z;
            }
            if (selectTangentDirectionCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                TangentDirectionX = x;
                TangentDirectionY = y;
                TangentDirectionZ = z;
            }

            if (selectGenerateDirectionCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                GenerateDirectionX = x;
                GenerateDirectionY = y;
                GenerateDirectionZ = z;
            }
            if (selectGenerateStartCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                GenerateStartX = x;
                GenerateStartY = y;
                GenerateStartZ = z;
            }
            if (selectGenerateEndCommand.IsChecked && getSelectedNodeCoordinates(out x, out y, out z))
            {
                GenerateEndX = x;
                GenerateEndY = y;
                GenerateEndZ = z;
            }

            // Automatic update is restored only after all fields are written, so one applyChanges
            // call covers the whole pick.
            AutomaticUpdate = automaticUpdate;
            if (AutomaticUpdate)
            {
                applyChanges();
            }
        }

        /// <summary>
        /// The deltas are read from PostProcess on demand, so a change only needs these
        /// notifications to make bindings read them again.
        /// </summary>
        private void CutClippingPropertiesViewModel_PlanesDeltaChanged()
        {
            OnPropertyChanged(() => DeltaX);
            OnPropertyChanged(() => DeltaY);
            OnPropertyChanged(() => DeltaZ);
        }

        /// <summary>
        /// Setups cut planes if loaded before.
        /// </summary>
        private void setupCutPlanes()
        {
            // GetCutPlanes may return null; an empty collection keeps the later Count, Max and
            // IndexOf calls working.
            var planes = postProcess.GetCutPlanes();
            if (planes == null)
            {
                AvailablePlanes = new ObservableCollection<PlaneDefinition>();
            }
            else
            {
                AvailablePlanes = new ObservableCollection<PlaneDefinition>(planes);
            }
            
            // Assigning the first plane (or null for an empty list) runs the SelectedPlane setter,
            // which loads that plane's coordinates, annotation, generator and evolution into the
            // editor.
            SelectedPlane = AvailablePlanes.FirstOrDefault();

            // Refreshes the labels, clears the tool tips and leaves picking or dragging mode.
            updateInputAccordingToPlaneDefinitionType();
        }

        /// <summary>
        /// Adds new cut plane item.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void addNewPlaneExecute(object param)
        {
            // A new ID is one above the largest existing ID, not the count: IDs 1 and 4 give 5,
            // and an empty list gives 1. Gaps left by removed planes are not reused.
            int maxID = 0;
            if (AvailablePlanes.Count > 0)
            {
                maxID = AvailablePlanes.Max(plane => plane.ID);
            }

            var newPlan = new PlaneDefinition(maxID + 1);
            AvailablePlanes.Add(newPlan);

            // Selecting the new plane creates its annotation, generator and evolution entries
            // through the setter chain.
            SelectedPlane = newPlan;
        }

        /// <summary>
        /// Removes selected cut plane.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void removeSelectedPlaneExecute(object param)
        {
            if (SelectedPlane != null)
            {
                // If the selected plane is not in the list, removal does nothing.
                int selectedIndex = AvailablePlanes.IndexOf(SelectedPlane);
                if (selectedIndex < 0)
                {
                    return;
                }

                // The evolution dictionary is keyed by generator, and SelectedGenerator is the
                // generator the SelectedPlane setter loaded for this plane. The generator and
                // annotation entries are keyed by the plane itself.
                if (SelectedGenerator != null && plane1DEvolutions.TryGetValue(SelectedGenerator, out _))
                {
                    plane1DEvolutions.Remove(SelectedGenerator);
                }
                if (planesGenerators.TryGetValue(SelectedPlane, out _))
                {
                    planesGenerators.Remove(SelectedPlane);
                }
                if (planeAnnotations.TryGetValue(SelectedPlane, out _))
                {
                    planeAnnotations.Remove(SelectedPlane);
                }

                AvailablePlanes.Remove(SelectedPlane);

                // The next selection keeps the same index. Removing index 0 of three planes
                // selects the former index 1. Removing the last item (whose index now equals the
                // new count) selects the new last item, or null once the list is empty.
                SelectedPlane = selectedIndex == AvailablePlanes.Count ? AvailablePlanes.LastOrDefault() : AvailablePlanes[selectedIndex];
                // Tab 0 is the one used for plane definition errors.
                SelectedTabIndex = 0;

                // Runs a full apply so the removal reaches PostProcess and the scene. Once
                // validation passes, an empty list always meets the SetCutPlanes condition in
                // applyChanges.
                applyExecute(null);
            }
        }

        /// <summary>
        /// Determines if removing of plane can be performed.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private bool removeSelectedPlaneCanExecute(object param) => SelectedPlane != null;

        /// <summary>
        /// Applies changes.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void applyExecute(object param)
        {
            // Unchecks every pick and drag toggle and resets the scene control mode before
            // applying.
            uncheckAllCommands();

            recoverFromSelectAndDrag();

            applyChanges();
        }

        /// <summary>
        /// Determines if apply action can be performed.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private bool applyCanExecute(object param)
        {
            return SelectedPlane != null;
        }

        /// <summary>
        /// Applies changed planes or generators.
        /// </summary>
        private void applyChanges()
        {
            // The wait cursor is disposed at the end of the using block, including on the early
            // return paths.
            using (new WaitCursor())
            {
                // Clears any node selection made in plane selection mode before recomputing.
                postProcess.ClearSelection(SelectionMode.Plane);

                // Validation runs before any computation. The first invalid plane or generator
                // stops the apply, and nothing is recomputed or pushed to PostProcess.
                if (findAndProcessNotValidPlane())
                {
                    // need to un-togle editor from automatic update
                    OnPropertyChanged(() => SelectedPlane);
                    return;
                }

                if (findAndProcessNotValidGenerator())
                {
                    // need to un-togle editor from automatic update
                    OnPropertyChanged(() => SelectedGenerator);
                    return;
                }

                // The steps run in this order: plane centers are refreshed, annotations are
                // integrated, planes are generated and evolutions are computed. Each step is gated
                // by WasDefinitionChanged flags that setAllAsNotChanged clears afterwards, so
                // clearing them earlier would make these steps skip the edits.
                forceUpdatePlaneCenters();

                computePlaneAnnotations();

                generatePlanes();

                compute1DEvolutions();

                // Planes are pushed to PostProcess only when the list is empty or some plane or
                // generator has a definition or visibility change. An apply with nothing changed
                // leaves PostProcess's plane list as it is.
                if (AvailablePlanes.Count == 0 || AvailablePlanes.FirstOrDefault(plane => plane.WasDefinitionChanged || plane.WasVisibilityChanged) != null ||
                    planesGenerators.Values.FirstOrDefault(generator => generator.WasDefinitionChanged || generator.WasVisibilityChanged) != null)
                {
                    List<PlaneDefinition> availablePlanes = AvailablePlanes.ToList();
                    postProcess.SetCutPlanes(availablePlanes, planesGenerators);
                }

                // The flags are cleared only after every step of this apply has read them.
                setAllAsNotChanged();
                // Every apply that gets past validation marks the project as needing to be saved,
                // even when nothing was recomputed.
                Analysis.Current.ParentProject.NeedToSave = true;
                scene.InvokeRedraw();

                // These notifications let bindings pick up state changed during the apply, such as
                // IsValid and IsShown.
                OnPropertyChanged(() => SelectedPlane);
                OnPropertyChanged(() => SelectedGenerator);
                OnPropertyChanged(() => SelectedAnnotation);
            }
        }

        private void setAllAsNotChanged()
        {
            // Only enabled items are reset. Disabled planes, generators whose reference plane is
            // disabled and disabled evolutions keep their flags, so the next apply after enabling
            // them still treats them as changed.
            foreach (PlaneDefinition plane in AvailablePlanes)
            {
                if (plane.IsEnabled)
                {
                    plane.WasDefinitionChanged = false;
                    plane.WasVisibilityChanged = false;
                }
            }

            foreach (PlanesGenerator generator in planesGenerators.Values)
            {
                if (generator.IsEnabled && generator.ReferencePlane.IsEnabled)
                {
                    generator.WasDefinitionChanged = false;
                    generator.WasVisibilityChanged = false;
                }
            }

            foreach (KeyValuePair<PlanesGenerator, Planes1DEvolution> kvp in plane1DEvolutions)
            {
                PlanesGenerator generator = kvp.Key;
                Planes1DEvolution ev = kvp.Value;

                if (ev.IsEnabled && generator.ReferencePlane.IsEnabled)
                {
                    ev.WasChanged = false;
                }
            }
        }

        private void forceUpdatePlaneCenters()
        {
            // For each enabled plane whose definition changed and that has an annotation entry,
            // the center is recomputed when that annotation is disabled or already shown. The
            // intersection info for the plane's ID is cleared first.
            foreach (PlaneDefinition plane in AvailablePlanes)
            {
                if (plane.IsEnabled && plane.WasDefinitionChanged && planeAnnotations.TryGetValue(plane, out PlaneAnnotation annotation))
                {
                    if (!annotation.IsEnabled || annotation.IsShown)
                    {
                        postProcess.ClearIntersectionInfo(plane.ID);
                        postProcess.UpdatePlaneCenter(plane, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Updates data in editor according to selected plane.
        /// </summary>
        private void updateSelectedPlane()
        {
            // Loads the selected plane into the editor fields. Automatic update is held off so the
            // many coordinate writes do not each trigger an apply; it is restored at the end
            // without applying.
            bool automaticUpdate = AutomaticUpdate;
            AutomaticUpdate = false;

            if (SelectedPlane != null)
            {
                // When the type differs, the PlaneDefinitionType setter refreshes the labels and
                // calls updateSelectedPlane again. In that nested call the type already matches,
                // so the recursion stops after one level, and because automatic update is off no
                // apply runs.
                PlaneDefinitionType = SelectedPlane.PlaneDefinitionType;
                // The three editor points mean different things for each type. ByOriginAndNormal
                // uses the point on the plane, the normal origin and the normal end; any other
                // type uses three points on the plane. The coordinate setters use the same mapping
                // when they write back.
                if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                {
                    FirstNodeX = SelectedPlane.PointOnPlaneX;
                    FirstNodeY = SelectedPlane.PointOnPlaneY;
                    FirstNodeZ = SelectedPlane.PointOnPlaneZ;

                    SecondNodeX = SelectedPlane.NormalOriginX;
                    SecondNodeY = SelectedPlane.NormalOriginY;
                    SecondNodeZ = SelectedPlane.NormalOriginZ;

                    ThirdNodeX = SelectedPlane.NormalDirectionX;
                    ThirdNodeY = SelectedPlane.NormalDirectionY;
                    ThirdNodeZ = SelectedPlane.NormalDirectionZ;
                }
                else
                {
                    FirstNodeX = SelectedPlane.Point1X;
                    FirstNodeY = SelectedPlane.Point1Y;
                    FirstNodeZ = SelectedPlane.Point1Z;

                    SecondNodeX = SelectedPlane.Point2X;
                    SecondNodeY = SelectedPlane.Point2Y;
                    SecondNodeZ = SelectedPlane.Point2Z;

                    ThirdNodeX = SelectedPlane.Point3X;
                    ThirdNodeY = SelectedPlane.Point3Y;
                    ThirdNodeZ = SelectedPlane.Point3Z;
                }

                // The tangent origin and end are used by both definition types.
                TangentOriginX = SelectedPlane.TangentOriginX;
                TangentOriginY = SelectedPlane.TangentOriginY;
                TangentOriginZ = SelectedPlane.TangentOriginZ;

                TangentDirectionX = SelectedPlane.TangentDirectionX;
                TangentDirectionY = SelectedPlane.TangentDirectionY;
                TangentDirectionZ = SelectedPlane.TangentDirectionZ;
                IsShownPlane = SelectedPlane.IsShown;
            }
            else
            {
                // With no plane selected, the editor shows zeros and the origin-and-normal layout;
                // the setters skip the write-back because SelectedPlane is null.
                FirstNodeX = FirstNodeY = FirstNodeZ = 0;
                SecondNodeX = SecondNodeY = SecondNodeZ = 0;
                ThirdNodeX = ThirdNodeY = ThirdNodeZ = 0;
                TangentOriginX = TangentOriginY = TangentOriginZ = 0;
                TangentDirectionX = TangentDirectionY = TangentDirectionZ = 0;
                PlaneDefinitionType = PlaneDefinitionTypes.ByOriginAndNormal;
                IsShownPlane = false;
            }

            // Publishes the selection to PostProcess, including null.
            postProcess.SelectedPlane = SelectedPlane;

            AutomaticUpdate = automaticUpdate;
            // Visibility, labels and the null check depend on the new selection, so they are
            // refreshed here.
            OnPropertyChanged(() => AvailablePlanesBoxVisibility);
            OnPropertyChanged(() => SelectedPlaneIsNotNull);
            OnPropertyChanged(() => FirstNodeLabel);
            OnPropertyChanged(() => SecondNodeLabel);
            OnPropertyChanged(() => ThirdNodeLabel);
            OnPropertyChanged(() => SelectedPlane);
        }

        /// <summary>
        /// Selects first node of plane.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectFirstNodeOnPlaneExecute(object param)
        {
            // uncheckAllCommands(except) keeps this command's IsChecked state while clearing every
            // other toggle and resetting the scene mode. The branch then enters or leaves node
            // picking to match that state.
            uncheckAllCommands(selectFirstNodeCommand);
            if (selectFirstNodeCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Selects second node of plane.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectSecondNodeOnPlaneExecute(object param)
        {
            // Same toggle pattern, for the second point or the normal origin.
            uncheckAllCommands(selectSecondNodeCommand);
            if (selectSecondNodeCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Selects third node of plane.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectThirdNodeOnPlaneExecute(object param)
        {
            // Same toggle pattern, for the third point or the normal end.
            uncheckAllCommands(selectThirdNodeCommand);
            if (selectThirdNodeCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Selects the origin of the tangent.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectTangentOriginExecute(object param)
        {
            // Same toggle pattern, for the tangent origin.
            uncheckAllCommands(selectTangentOriginCommand);
            if (selectTangentOriginCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Selects the end of the tangent.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectTangentDirectionExecute(object param)
        {
            // Same toggle pattern, for the tangent end point.
            uncheckAllCommands(selectTangentDirectionCommand);
            if (selectTangentDirectionCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Determines if plane is valid if drawn in local coordinate system (checks also if normal of tangent is zero).
        /// </summary>
        private bool isValidPlane(PlaneDefinition plane, out CutPlaneErrorTypes errorType, out ThreePointsIdentity identityError)
        {
            // PostProcess decides validity. errorType is PlaneOK for a valid plane, and
            // identityError tells which points coincide when the error is PlanePointsIdentity.
            postProcess.CheckCutPlaneErrors(plane, out errorType, out identityError);
            return errorType == CutPlaneErrorTypes.PlaneOK;
        }

        /// <summary>
        /// Tries to find not valid plane, returns true if found one. Also visualize restrictions.
        /// </summary>
        /// <returns>True if there are not valid planes.</returns>
        private bool findAndProcessNotValidPlane()
        {
            // All plane tool tips are cleared first, so only the plane found in this pass shows
            // errors.
            collapsePlaneDefinitionsErrors();

            // Enabled planes are checked in list order, and the search stops at the first invalid
            // one. Planes after it keep the IsValid value from an earlier check, and disabled
            // planes are not touched.
            foreach (PlaneDefinition plane in AvailablePlanes.Where(s => s.IsEnabled))
            {
                bool isPlaneValid = isValidPlane(plane, out CutPlaneErrorTypes errorType, out ThreePointsIdentity identityError);
                if (!isPlaneValid)
                {
                    plane.IsValid = false;
                    // Selecting the plane runs the SelectedPlane setter, which clears the tool
                    // tips. showCutPlaneErrors must therefore come after this assignment, or its
                    // messages would be wiped.
                    SelectedPlane = plane;
                    SelectedTabIndex = 0;
                    showCutPlaneErrors(errorType, identityError);
                    return true;
                }

                plane.IsValid = true;
            }

            return false;
        }

        /// <summary>
        /// Tries to find not valid generator that belong to plane, returns true if found one.
        /// Also visualizes restrictions.
        /// </summary>
        /// <returns>True if there are generators not valid.</returns>
        private bool findAndProcessNotValidGenerator()
        {
            // Only the generator tool tips are cleared; this check runs after the plane check has
            // passed.
            collapsePlanesGeneratorsErrors();

            foreach (KeyValuePair<PlaneDefinition, PlanesGenerator> kvp in planesGenerators)
            {
                var plane = kvp.Key;
                var generator = kvp.Value;

                // Disabled generators are skipped and keep their previous IsValid value.
                if (!generator.IsEnabled)
                {
                    continue;
                }

                // In whole-model mode the planes follow a direction, so an exactly zero vector is
                // invalid; the start and end points are not checked in this mode.
                if (generator.GenerateOverWholeModel && generator.GenerateDirectionX == 0 && generator.GenerateDirectionY == 0 && generator.GenerateDirectionZ == 0)
                {
                    generator.IsValid = false;
                    SelectedPlane = plane;
                    // Tab 1 is the generator tab. As with planes, the plane is selected before the
                    // tool tip text is set, because the setter clears the generator tool tips.
                    SelectedTabIndex = 1;
                    generateDirectionErrorToolTip = ZeroGenerateDirectionErrorText;
                    OnPropertyChanged("GenerateDirectionErrorToolTip");
                    return true;
                }

                // In from-to mode the two points must differ in at least one coordinate; exact
                // equality of all three, such as (1,2,3) to (1,2,3), is the error. The direction
                // is not checked in this mode.
                if (!generator.GenerateOverWholeModel && generator.GenerateStartX == generator.GenerateEndX && generator.GenerateStartY == generator.GenerateEndY && generator.GenerateStartZ == generator.GenerateEndZ)
                {
                    generator.IsValid = false;
                    SelectedPlane = plane;
                    SelectedTabIndex = 1;
                    generateFromToErrorToolTip = GenerateFromToIdentityErrorText;
                    OnPropertyChanged("GenerateFromToErrorToolTip");
                    return true;
                }

                // Reached only when the generator has passed both checks.
                generator.IsValid = true;
            }

            return false;
        }

        /// <summary>
        /// Shows issues in cut plane definition.
        /// </summary>
        /// <param name="error">Cut plane error type.</param>
        /// <param name="pointsIdentityType">Points identity.</param>
        private void showCutPlaneErrors(CutPlaneErrorTypes error, ThreePointsIdentity pointsIdentityType)
        {
            // Writes the error text into the backing fields, then notifies all five tool tip
            // properties. Fields not written keep the empty value set earlier by
            // collapsePlaneDefinitionsErrors.
            switch (error)
            {
                case CutPlaneErrorTypes.PlanePointsIdentity:
                    switch (pointsIdentityType)
                    {
                        // NotIdentical writes no message.
                        case ThreePointsIdentity.NotIdentical:
                            break;
                        case ThreePointsIdentity.IdentityOfFirstAndSecond:
                            firstNodeErrorToolTip = PointsIdentityErrorText;
                            secondNodeErrorToolTip = PointsIdentityErrorText;
                            break;
                        case ThreePointsIdentity.IdentityOfSecondAndThird:
                            secondNodeErrorToolTip = PointsIdentityErrorText;
                            thirdNodeErrorToolTip = PointsIdentityErrorText;
                            break;
                        case ThreePointsIdentity.IdentityOfFirstAndThird:
                            firstNodeErrorToolTip = PointsIdentityErrorText;
                            thirdNodeErrorToolTip = PointsIdentityErrorText;
                            break;
                        case ThreePointsIdentity.IdentityOfAll:
                            firstNodeErrorToolTip = PointsIdentityErrorText;
                            secondNodeErrorToolTip = PointsIdentityErrorText;
                            thirdNodeErrorToolTip = PointsIdentityErrorText;
                            break;
                        default:
                            // Any identity value not listed throws NotImplementedException.
                            throw new NotImplementedException();
                    }
                    break;

                // Collinear points mark all three point fields.
                case CutPlaneErrorTypes.PointsOnTheLine:
                    firstNodeErrorToolTip = PointsOnLineErrorText;
                    secondNodeErrorToolTip = PointsOnLineErrorText;
                    thirdNodeErrorToolTip = PointsOnLineErrorText;
                    break;

                // A zero normal is marked on the normal origin and end fields, which are the
                // second and third points.
                case CutPlaneErrorTypes.NormalVectorIsZero:
                    secondNodeErrorToolTip = ZeroNormalVectorErrorText;
                    thirdNodeErrorToolTip = ZeroNormalVectorErrorText;
                    break;

                // Tangent errors are shown on the tangent origin and end fields.
                case CutPlaneErrorTypes.TangentVectorIsZero:
                    tangentOriginErrorToolTip = ZeroTangentVectorErrorText;
                    tangentDirectionErrorToolTip = ZeroTangentVectorErrorText;
                    break;

                case CutPlaneErrorTypes.NormalAndTangent:
                    // Uses the editor's current definition type, which matches the invalid plane
                    // because selecting that plane loaded its type. Origin-and-normal marks the
                    // normal fields and three-points marks all three points, and both also mark
                    // the tangent fields; any other type throws.
                    if (planeDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                    {
                        secondNodeErrorToolTip = NormalParallelToTangentErrorToolTip;
                        thirdNodeErrorToolTip = NormalParallelToTangentErrorToolTip;
                        tangentOriginErrorToolTip = NormalParallelToTangentErrorToolTip;
                        tangentDirectionErrorToolTip = NormalParallelToTangentErrorToolTip;
                    }
                    else if (planeDefinitionType == PlaneDefinitionTypes.ByThreePoints)
                    {
                        firstNodeErrorToolTip = NormalParallelToTangentErrorToolTip;
                        secondNodeErrorToolTip = NormalParallelToTangentErrorToolTip;
                        thirdNodeErrorToolTip = NormalParallelToTangentErrorToolTip;
                        tangentOriginErrorToolTip = NormalParallelToTangentErrorToolTip;
                        tangentDirectionErrorToolTip = NormalParallelToTangentErrorToolTip;
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    break;

                case CutPlaneErrorTypes.PlaneOK:
                    // no need to show error tool tip
                    break;
            }

            // The notifications are raised by property name, so bindings re-read every tool tip
            // whether or not it changed.
            OnPropertyChanged("FirstNodeErrorToolTip");
            OnPropertyChanged("SecondNodeErrorToolTip");
            OnPropertyChanged("ThirdNodeErrorToolTip");
            OnPropertyChanged("TangentOriginErrorToolTip");
            OnPropertyChanged("TangentDirectionErrorToolTip");
        }

        /// <summary>
        /// Makes all tool tips invisible.
        /// </summary>
        private void collapsePlaneDefinitionsErrors()
        {
            // Empty strings mean no error; the notifications below make bindings hide the tool
            // tips.
            firstNodeErrorToolTip = string.Empty;
            secondNodeErrorToolTip = string.Empty;
            thirdNodeErrorToolTip = string.Empty;
            tangentOriginErrorToolTip = string.Empty;
            tangentDirectionErrorToolTip = string.Empty;

            OnPropertyChanged("FirstNodeErrorToolTip");
            OnPropertyChanged("SecondNodeErrorToolTip");
            OnPropertyChanged("ThirdNodeErrorToolTip");
            OnPropertyChanged("TangentOriginErrorToolTip");
            OnPropertyChanged("TangentDirectionErrorToolTip");
        }

        /// <summary>
        /// Changes node coordinates if predefined normal is selected.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void predefinedNormalVectorExecute(object param)
        {
            // param is the direction name passed by the view. If parsing fails, direction keeps
            // the enum's default value.
            Enum.TryParse(param.ToString(), out PredefinedVectorDirections direction);

            bool automaticUpdate = AutomaticUpdate;
            AutomaticUpdate = false;

            uncheckAllCommands();
            // The normal runs from the origin (0,0,0) to the chosen unit point; for example,
            // NegativeY gives an end of (0,-1,0). The second and third points are the normal
            // fields in origin-and-normal mode, the only mode in which PredefinedNormalsVisibility
            // shows these buttons.
            SecondNodeX = SecondNodeY = SecondNodeZ = 0;
            getPredefinedDirectionVector(direction, out double x, out double y, out double z);
            ThirdNodeX = x;
            ThirdNodeY = y;
            ThirdNodeZ = z;

            // The coordinates are written with automatic update off, and one apply runs
            // afterwards, as in sceneControl_SelectedArea.
            AutomaticUpdate = automaticUpdate;
            if (AutomaticUpdate)
            {
                applyChanges();
            }
        }

        /// <summary>
        /// Changes node coordinates if predefined tangent is selected.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void predefinedTangentVectorExecute(object param)
        {
            // Works like the normal preset but applies to the tangent, which both definition types
            // use.
            Enum.TryParse(param.ToString(), out PredefinedVectorDirections direction);

            bool automaticUpdate = AutomaticUpdate;
            AutomaticUpdate = false;

            uncheckAllCommands();
            // The tangent origin is placed at (0,0,0) and its end at the unit vector; for example,
            // PositiveZ gives (0,0,1).
            TangentOriginX = TangentOriginY = TangentOriginZ = 0;
            getPredefinedDirectionVector(direction, out double x, out double y, out double z);
            TangentDirectionX = x;
            TangentDirectionY = y;
            TangentDirectionZ = z;

            AutomaticUpdate = automaticUpdate;
            if (AutomaticUpdate)
            {
                applyChanges();
            }
        }

        private void updateSelectedPlanesGenerator()
        {
            // Loads the generator of the selected plane, creating and registering a new
            // PlanesGenerator for that plane on first access. The backing field is assigned
            // directly because SelectedGenerator has no setter.
            if (SelectedPlane != null)
            {
                if (planesGenerators.TryGetValue(SelectedPlane, out PlanesGenerator generator))
                {
                    selectedGenerator = generator;
                }
                else
                {
                    planesGenerators[SelectedPlane] = new PlanesGenerator(SelectedPlane);
                    selectedGenerator = planesGenerators[SelectedPlane];
                }

                // These setters also write the values back into selectedGenerator, so the field
                // must be set before them.
                GenerateDirectionX = selectedGenerator.GenerateDirectionX;
                GenerateDirectionY = selectedGenerator.GenerateDirectionY;
                GenerateDirectionZ = selectedGenerator.GenerateDirectionZ;

                GenerateStartX = selectedGenerator.GenerateStartX;
                GenerateStartY = selectedGenerator.GenerateStartY;
                GenerateStartZ = selectedGenerator.GenerateStartZ;

                GenerateEndX = selectedGenerator.GenerateEndX;
                GenerateEndY = selectedGenerator.GenerateEndY;
                GenerateEndZ = selectedGenerator.GenerateEndZ;

                GenerateOverWholeModel = selectedGenerator.GenerateOverWholeModel;

                PlanesToGenerate = selectedGenerator.PlanesToGenerate;

                AreShownGeneratedPlanes = selectedGenerator.AreShownGeneratedPlanes;
            }
            else
            {
                // With no plane selected, the generator fields fall back to defaults: whole-model
                // mode, a zero direction and 10 planes.
                GenerateDirectionX = 0;
                GenerateDirectionY = 0;
                GenerateDirectionZ = 0;

                GenerateStartX = 0;
                GenerateStartY = 0;
                GenerateStartZ = 0;

                GenerateEndX = 0;
                GenerateEndY = 0;
                GenerateEndZ = 0;

                GenerateOverWholeModel = true;

                PlanesToGenerate = 10;

                areShownGeneratedPlanes = false;
            }
            // Box visibilities are recomputed here because GenerateOverWholeModel's setter
            // recomputes them only when the value changes.
            updateGeneratorBoxVisibilities();

            OnPropertyChanged(() => SelectedGenerator);
        }

        private void updateGeneratorBoxVisibilities()
        {
            // Exactly one of the two boxes is visible: whole-model mode shows the direction box,
            // and from-to mode shows the start and end points.
            GenerateDirectionVisibility = GenerateOverWholeModel ? Visibility.Visible : Visibility.Collapsed;
            GenerateFromToVisibility = GenerateOverWholeModel ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Selects "generate direction".
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectGenerateDirectionExecute(object param)
        {
            // Same toggle pattern, for picking the generate direction.
            uncheckAllCommands(selectGenerateDirectionCommand);
            if (selectGenerateDirectionCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Selects generator start point.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectGenerateStartExecute(object param)
        {
            // Same toggle pattern, for picking the generator start point.
            uncheckAllCommands(selectGenerateStartCommand);
            if (selectGenerateStartCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        /// <summary>
        /// Selects generator end point.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void selectGenerateEndExecute(object param)
        {
            // Same toggle pattern, for picking the generator end point.
            uncheckAllCommands(selectGenerateEndCommand);
            if (selectGenerateEndCommand.IsChecked)
            {
                prepareToSelect();
            }
            else
            {
                recoverFromSelect();
            }
        }

        private void generatePlanes()
        {
            // Regenerates planes for every enabled plane with an enabled generator when either the
            // reference plane or the generator definition changed. The model bounding box and
            // minimum offset come from PostProcess.
            foreach (KeyValuePair<PlaneDefinition, PlanesGenerator> generatorDefinition in planesGenerators)
            {
                PlaneDefinition plane = generatorDefinition.Key;
                PlanesGenerator generator = generatorDefinition.Value;

                if (plane.IsEnabled && generator.IsEnabled)
                {
                    if (plane.WasDefinitionChanged || generator.WasDefinitionChanged)
                    {
                        generator.GeneratePlanes(postProcess.XMin, postProcess.XMax, postProcess.YMin, postProcess.YMax, postProcess.ZMin, postProcess.ZMax, postProcess.MinOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if cut planes generator is valid - sets data tool tip visibility.
        /// </summary>
        /// <param name="generator">Generator to be checked.</param>
        /// <returns>True if generator valid.</returns>
        private bool checkPlanesGenerator(PlanesGenerator generator)
        {
            // Performs the same two checks as findAndProcessNotValidGenerator on a single
            // generator, but only sets the tool tips and returns the result; it changes neither
            // the selection nor IsValid.
            collapsePlanesGeneratorsErrors();

            if (generator.GenerateOverWholeModel && generator.GenerateDirectionX == 0 && generator.GenerateDirectionY == 0 && generator.GenerateDirectionZ == 0)
            {
                generateDirectionErrorToolTip = ZeroGenerateDirectionErrorText;
                OnPropertyChanged("GenerateDirectionErrorToolTip");
                return false;
            }

            if (!generator.GenerateOverWholeModel && generator.GenerateStartX == generator.GenerateEndX && generator.GenerateStartY == generator.GenerateEndY && generator.GenerateStartZ == generator.GenerateEndZ)
            {
                generateFromToErrorToolTip = GenerateFromToIdentityErrorText;
                OnPropertyChanged("GenerateFromToErrorToolTip");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes invisible all tool tips that belong to planes generator.
        /// </summary>
        private void collapsePlanesGeneratorsErrors()
        {
            // Only the two generator tool tips are cleared; the plane tool tips are left as they
            // are.
            generateDirectionErrorToolTip = string.Empty;
            generateFromToErrorToolTip = string.Empty;

            OnPropertyChanged(() => GenerateDirectionErrorToolTip);
            OnPropertyChanged(() => GenerateFromToErrorToolTip);
        }

        /// <summary>
        /// Updates labels and visibility command's according to plane definition type.
        /// </summary>
        private void updateInputAccordingToPlaneDefinitionType()
        {
            // The label texts depend on PlaneDefinitionType, so they are re-read. Errors and pick
            // modes from the previous layout are cleared.
            OnPropertyChanged("FirstNodeLabel");
            OnPropertyChanged("SecondNodeLabel");
            OnPropertyChanged("ThirdNodeLabel");
            collapsePlaneDefinitionsErrors();
            uncheckAllCommands();
        }

        #endregion

        #region Legend

        /// <summary>
        /// Updates display for selected plane to show annotation data.
        /// </summary>
        private void updateSelectedPlaneAnnotation()
        {
            // Looks up the selected plane's annotation, creating and registering one on first
            // access. isEnabledAnnotation is set through the field rather than the property, so
            // loading does not run the setter's hide-and-redraw branch.
            if (SelectedPlane != null)
            {
                if (planeAnnotations.TryGetValue(SelectedPlane, out PlaneAnnotation annotation))
                {
                    selectedAnnotation = annotation;
                }
                else
                {
                    selectedAnnotation = new PlaneAnnotation(SelectedPlane);
                    planeAnnotations[SelectedPlane] = selectedAnnotation;
                }
                isEnabledAnnotation = selectedAnnotation.IsEnabled;
            }
            else
            {
                selectedAnnotation = null;
                isEnabledAnnotation = false;
            }
            OnPropertyChanged(() => IsEnabledAnnotation);
            OnPropertyChanged(() => SelectedAnnotation);
        }

        /// <summary>
        /// Sets factor for scaling of local axis.
        /// </summary>
        private void setLocalAxisScale(double value)
        {
            // The value is clamped to 0..100 before storing: 150 becomes 100 and is stored in
            // PostProcess as 1.0, while -5 becomes 0.
            localAxisScale = Math.Max(0, Math.Min(value, 100));
            postProcess.CutPlaneAxisScale = localAxisScale / 100;
            // Flags PostProcess to recompute the cut plane font sizes.
            postProcess.UpdateCutPlanesFontSizeNeeded = true;
            OnPropertyChanged("LocalAxisScale");
        }

        /// <summary>
        /// Computes plane annotations for each enabled plane and planes need to be updated.
        /// </summary>
        private void computePlaneAnnotations()
        {
            // For every enabled plane with an enabled annotation, stress is integrated when the
            // annotation is not yet shown or the plane definition changed.
            foreach (KeyValuePair<PlaneDefinition, PlaneAnnotation> planeAnnotation in planeAnnotations)
            {
                PlaneDefinition definition = planeAnnotation.Key;
                PlaneAnnotation annotation = planeAnnotation.Value;

                if (definition.IsEnabled && annotation.IsEnabled)
                {
                    if (!annotation.IsShown || definition.WasDefinitionChanged)
                    {
                        // On the first failure a message is shown and the loop stops, so later
                        // annotations are not processed in this apply; applyChanges still
                        // continues with its next steps.
                        if (!postProcess.IntegrateStressOnCutPlane(definition, ref annotation))
                        {
                            WindowManager.ReportMessage("Can not perform operation.", "Stress integration", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                            return;
                        }
                        // Marking the annotation as shown means it is not integrated again until
                        // its plane definition changes.
                        annotation.IsShown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Restore legend to original location.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void resetLegendLocationExecute(object param)
        {
            uncheckAllCommands();
            // Expects a selected annotation, which exists whenever a plane is selected. The
            // restore flag is set on the annotation and a redraw is requested.
            SelectedAnnotation.NeedToRestoreLegendPosition = true;
            scene.InvokeRedraw(false);
        }

        /// <summary>
        /// Drags legend in the model.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void dragAnnotationExecute(object param)
        {
            // Same toggle pattern as node picking, but it switches the scene into drag mode.
            uncheckAllCommands(dragAnnotationCommand);

            if (dragAnnotationCommand.IsChecked)
            {
                prepareToDrag();
            }
            else
            {
                recoverFromDrag();
            }
        }

        /// <summary>
        /// Raises a change notification for CopyToClipboardCommand so bindings re-read it; the
        /// method is public so code outside this view model can request the refresh.
        /// </summary>
        public void UpdateCopyToClipboardCommand() => OnPropertyChanged(nameof(CopyToClipboardCommand));

        #endregion

        #region 1D evolution

        /// <summary>
        /// Updates evolution for selected plane.
        /// </summary>
        private void updateSelectedPlane1DEvolution()
        {
            // Without a plane or a generator, the previous evolution selection is kept.
            if (SelectedPlane == null || SelectedGenerator == null)
            {
                return;
            }

            // The evolutions are fetched from PostProcess here. A missing entry is created for the
            // generator and stored in that dictionary.
            Dictionary<PlanesGenerator, Planes1DEvolution> planeEvolutions = postProcess.GetCutPlanes1DEvolutions();
            if (planeEvolutions.TryGetValue(SelectedGenerator, out Planes1DEvolution evolution))
            {
                selected1DEvolution = evolution;
            }
            else
            {
                selected1DEvolution = new Planes1DEvolution(SelectedGenerator, postProcess);
                planeEvolutions[SelectedGenerator] = selected1DEvolution;
            }

            // Assigning the field skips the IsEnabled1DEvolution setter, so loading neither clears
            // annotations nor marks the evolution as changed.
            isEnabled1DEvolution = selected1DEvolution.IsEnabled;

            OnPropertyChanged(() => IsEnabled1DEvolution);

            // The list is rebuilt with one Quantity wrapper for each quantity of the evolution,
            // and each wrapper receives this view model.
            AvailableQuantities.Clear();
            foreach (IntegratedQuantityOnCutPlane quantity in selected1DEvolution.Quantities)
            {
                AvailableQuantities.Add(new Quantity(selected1DEvolution, quantity, this));
            }

            // This write goes through the setter, which marks the evolution as changed when the
            // editor's previous value differed.
            IncludeReferencePlane = selected1DEvolution.IncludeReferencePlane;

            OnPropertyChanged(() => Selected1DEvolution);
        }

        /// <summary>
        /// Computes evolution for each enabled plane and planes need to be updated.
        /// </summary>
        /// <returns>True if there are no errors.</returns>
        private bool compute1DEvolutions()
        {
            // Evolutions are not computed when there is no current analysis or when its execution
            // state is Win32Core; the method then returns true without doing any work.
            if (Analysis.Current != null && Analysis.Current.ExecutionState != ExecutionState.Win32Core)
            {
                foreach (KeyValuePair<PlanesGenerator, Planes1DEvolution> evolution in plane1DEvolutions)
                {
                    Planes1DEvolution planeEvolution = evolution.Value;
                    PlanesGenerator generator = evolution.Key;
                    PlaneDefinition plane = generator.ReferencePlane;

                    // An evolution is stale when its generator, its reference plane or its own
                    // settings have changed.
                    bool evolutionChanged = generator.WasDefinitionChanged || generator.ReferencePlane.WasDefinitionChanged ||
                        planeEvolution.WasChanged;

                    if (plane.IsEnabled && planeEvolution.IsEnabled)
                    {
                        // An evolution is recomputed when it is not yet shown, or when it is shown
                        // and stale.
                        if (!planeEvolution.IsShown || ((planeEvolution.IsShown && evolutionChanged)))
                        {
                            // The first failure shows a message and returns false, skipping the
                            // remaining evolutions and the displacement update.
                            if (!planeEvolution.ComputePlaneAnnotations())
                            {
                                WindowManager.ReportMessage("Can not perform operation.", "Show Evolution 1D", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                                return false;
                            }
                            planeEvolution.IsShown = true;
                        }
                    }
                }

                // Runs once, after all evolutions have been computed.
                postProcess.Update1DEvolutionDisplacementsAbovePlanes();
            }
            return true;
        }

        /// <summary>
        /// Opens structure properties dialog.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void structurePropertiesExecute(object param)
        {
            // param carries the index of the properties page to open; null opens index 0.
            int defaultDescriptionItemIndex = 0;
            if (param != null)
            {
                defaultDescriptionItemIndex = Convert.ToInt32(param);
            }

            WindowManager.CurrentInstance.OpenPropertiesDialog(defaultDescriptionItemIndex);
        }

        /// <summary>
        /// Determines if structure properties can be opened.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private bool structurePropertiesCanExecute(object param)
        {
            // Enabled only while a structure window is the active document.
            var doc = WindowManager.CurrentInstance.ActiveDocument;
            return doc is StructureWindow;
        }

        /// <summary>
        /// Copies evolution 1D data to clipboard.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void copyToClipboardExecute(object param)
        {
            // Two renderings go on the clipboard: padded plain text for the Text format, and a
            // ";"-separated copy for CommaSeparatedValue.
            var text = ConvertEvolution1DToSpreadsheetText(structureWindow.Title, null, Selected1DEvolution, SelectedPlane);
            
            // The CSV format is supplied as a stream of UTF-8 bytes rather than as a string.
            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(ConvertEvolution1DToSpreadsheetText(structureWindow.Title, ";", Selected1DEvolution, SelectedPlane)));

            var dataObject = new DataObject();
            dataObject.SetData(DataFormats.Text, text);
            dataObject.SetData(DataFormats.CommaSeparatedValue, stream);

            // Passing true for copy keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(dataObject, true);
            ChartUtilities.CloseClipboard();
        }

        /// <summary>
        /// Determines if copy to clipboard action can be performed.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private bool copyToClipboardCanExecute(object param)
        {
            // Enabled when the evolution is enabled, has at least one annotation and has at least
            // one enabled quantity. This also keeps ConvertEvolution1DToSpreadsheetText from
            // returning null.
            if (IsEnabled1DEvolution && Selected1DEvolution.PlaneAnnotations.Count > 0)
            {
                return Selected1DEvolution.Quantities.Count(q => q.IsEnabled) > 0;
            }

            return false;
        }

        /// <summary>
        /// Writes text to output file.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private void writeToOutputFileExecute(object param)
        {
            // Writes the padded layout (null separator) to the output.
            WindowManager.CurrentInstance.WriteOutput(ConvertEvolution1DToSpreadsheetText(structureWindow.Title, null, Selected1DEvolution, SelectedPlane), true);
        }

        /// <summary>
        /// Determines if write to output action can be performed.
        /// </summary>
        /// <param name="param">Additional parameters.</param>
        private bool writeToOutputFileCanExecute(object param)
        {
            // Uses the same conditions as copy to clipboard.
            if (IsEnabled1DEvolution && Selected1DEvolution.PlaneAnnotations.Count > 0)
            {
                return Selected1DEvolution.Quantities.Count(q => q.IsEnabled) > 0;
            }

            return false;
        }

        /// <summary>
        /// Determines distance of annotation from reference plane or from the first annotation if reference plane is not included in evolution (distances between cut planes).
        /// </summary>
        /// <param name="annotation">Annotation in evolution.</param>
        /// <param name="selectedPlane">Selected plane (reference).</param>
        /// <param name="selected1DEvolution">Evolution 1D.</param>
        /// <returns>Distance between annotation and reference plane.</returns>
        private static double getPositionInEvolution1D(PlaneAnnotation annotation, PlaneDefinition selectedPlane, Planes1DEvolution selected1DEvolution)
        {
            // With the reference plane included, distance is measured from the reference plane's
            // center; otherwise it is measured from the center of the evolution's first
            // annotation, which itself gets 0. The result is never negative;
            // ConvertEvolution1DToSpreadsheetText adds the sign.
            if (selected1DEvolution.IncludeReferencePlane)
            {
                return getLength(selectedPlane.PlaneCenterX, selectedPlane.PlaneCenterY, selectedPlane.PlaneCenterZ,
                    annotation.Plane.PlaneCenterX, annotation.Plane.PlaneCenterY, annotation.Plane.PlaneCenterZ);
            }

            PlaneAnnotation first = selected1DEvolution.PlaneAnnotations.First();
            return getLength(annotation.Plane.PlaneCenterX, annotation.Plane.PlaneCenterY, annotation.Plane.PlaneCenterZ,
                first.Plane.PlaneCenterX, first.Plane.PlaneCenterY, first.Plane.PlaneCenterZ);
        }

        private static double getLength(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Euclidean distance between two points: centers (0,0,0) and (3,4,0) give 5.
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) + (z2 - z1) * (z2 - z1));
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Gets coordinates of direction vector based on selected predefined direction.
        /// </summary>
        /// <param name="direction">Predefined direction.</param>
        /// <param name="x">X coordinate of the direction.</param>
        /// <param name="y">Y coordinate of the direction.</param>
        /// <param name="z">Z coordinate of the direction.</param>
        private void getPredefinedDirectionVector(PredefinedVectorDirections direction, out double x, out double y, out double z)
        {
            x = y = z = 0;
            // Each case returns a unit vector along one axis; an unknown direction throws
            // NotImplementedException.
            switch (direction)
            {
                case PredefinedVectorDirections.PositiveX:
                    x = 1;
                    y = 0;
                    z = 0;
                    break;
                case PredefinedVectorDirections.NegativeX:
                    x = -1;
                    y = 0;
                    z = 0;
                    break;
                case PredefinedVectorDirections.PositiveY:
                    x = 0;
                    y = 1;
                    z = 0;
                    break;
                case PredefinedVectorDirections.NegativeY:
                    x = 0;
                    y = -1;
                    z = 0;
                    break;
                case PredefinedVectorDirections.PositiveZ:
                    x = 0;
                    y = 0;
                    z = 1;
                    break;
                case PredefinedVectorDirections.NegativeZ:
                    x = 0;
                    y = 0;
                    z = -1;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Unchecks ALL "Select" buttons in GUI.
        /// </summary>
        private void uncheckAllCommands(RichCommand except = null)
        {
            // The except command's IsChecked state is saved first because the checks below uncheck
            // it as well, and it is restored afterwards. This leaves at most that one toggle
            // checked.
            bool selectedState = false;
            if (except != null)
            {
                selectedState = except.IsChecked;
            }

            if (selectFirstNodeCommand.IsChecked)
            {
                uncheckCommand(selectFirstNodeCommand);
            }

            if (selectSecondNodeCommand.IsChecked)
            {
                uncheckCommand(selectSecondNodeCommand);
            }

            if (selectThirdNodeCommand.IsChecked)
            {
                uncheckCommand(selectThirdNodeCommand);
            }

            if (selectTangentOriginCommand.IsChecked)
            {
                uncheckCommand(selectTangentOriginCommand);
            }

            if (selectTangentDirectionCommand.IsChecked)
            {
                uncheckCommand(selectTangentDirectionCommand);
            }

            if (selectGenerateDirectionCommand.IsChecked)
            {
                uncheckCommand(selectGenerateDirectionCommand);
            }

            if (selectGenerateStartCommand.IsChecked)
            {
                uncheckCommand(selectGenerateStartCommand);
            }

            if (selectGenerateEndCommand.IsChecked)
            {
                uncheckCommand(selectGenerateEndCommand);
            }

            if (dragAnnotationCommand.IsChecked)
            {
                uncheckCommand(dragAnnotationCommand);
            }

            // Only the command's flag is restored. recoverFromSelectAndDrag below resets the scene
            // mode regardless, and the caller re-enters picking or dragging if the command is
            // checked.
            if (except != null)
            {
                except.IsChecked = selectedState;
                OnPropertyChanged(() => except);
            }

            recoverFromSelectAndDrag();
        }

        private void uncheckCommand(RichCommand command)
        {
            // Unchecks the command and notifies, so the view updates the toggle.
            command.IsChecked = false;
            OnPropertyChanged(() => command);
        }

        /// <summary>
        /// Prepares control to select node.
        /// </summary>
        private void prepareToSelect()
        {
            // SelectionEnabled and ControlMode are static members, while SelectionMode is set on
            // this view model's scene. Picking uses plane selection mode, which applyChanges
            // clears with ClearSelection.
            PostProcessScene.SelectionEnabled = true;
            Graphics.Scene.ControlMode = SceneControlMode.SelectPost;
            scene.SelectionMode = SelectionMode.Plane;
        }

        /// <summary>
        /// Recovers control from selecting node.
        /// </summary>
        private void recoverFromSelect()
        {
            // Leaves picking by resetting the control mode and disabling selection; the drag state
            // is not touched.
            Graphics.Scene.ControlMode = SceneControlMode.None;
            PostProcessScene.SelectionEnabled = false;
        }

        /// <summary>
        /// Prepares control to drag.
        /// </summary>
        private void prepareToDrag()
        {
            // Enables dragging and switches the control mode; the selection state is not touched.
            PostProcessScene.DragEnabled = true;
            Graphics.Scene.ControlMode = SceneControlMode.Drag;
        }

        /// <summary>
        /// Recovers control from drag.
        /// </summary>
        private void recoverFromDrag()
        {
            PostProcessScene.DragEnabled = false;
            Graphics.Scene.ControlMode = SceneControlMode.None;
        }

        /// <summary>
        /// Recovers control from drag or selection.
        /// </summary>
        private void recoverFromSelectAndDrag()
        {
            // Resets both selection and dragging, for use when either toggle may have been active.
            PostProcessScene.DragEnabled = false;
            PostProcessScene.SelectionEnabled = false;
            Graphics.Scene.ControlMode = SceneControlMode.None;
        }

        /// <summary>
        /// Updates node coordinates if node of model is selected (only node on one position is selected).
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="z">Z coordinate.</param>
        /// <returns>True if only one node is selected.</returns>
        private bool getSelectedNodeCoordinates(out double x, out double y, out double z)
        {
            // Only the first selected node is used, and any other selected nodes are ignored.
            // DrawDeformedModel is passed on to the coordinate lookup.
            var selectedNodes = postProcess.GetSelectedNodes();
            if (selectedNodes.Count > 0)
            {
                // A redraw is requested before the coordinates are read.
                scene.InvokeRedraw(true);
                postProcess.GetNodeCoordinates(selectedNodes[0], postProcess.DrawDeformedModel, out x, out y, out z);
                return true;
            }

            // With no selection the method returns false and zeros, and callers then keep their
            // fields.
            x = y = z = 0;
            return false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Determines if there is some model loaded.
        /// </summary>
        public bool HasModel => true;

        /// <summary>
        /// Determines if current project is Post Processor.
        /// </summary>
        public bool IsPostProcessor => WindowManager.CurrentInstance.ProgramMode == ProgramMode.Postprocessor;

        /// <summary>
        /// Determines if current project is not Transport.
        /// </summary>
        public bool IsNotTransportAnalysis => WindowManager.CurrentInstance.CurrentProject.ProjectType != AtenaModule.Transport;
        
        /// <summary>
        /// Selected tab in Cut Planes Editor.
        /// </summary>
        public int SelectedTabIndex
        {
            // Index 0 is selected for plane errors and index 1 for generator errors.
            get => selectedTabIndex;
            set
            {
                if (selectedTabIndex != value)
                {
                    selectedTabIndex = value;
                    OnPropertyChanged(nameof(SelectedTabIndex));
                }
            }
        }

        /// <summary>
        /// Current post process scene.
        /// </summary>
        public PostProcessScene Scene => scene;

        /// <summary>
        /// Gets or sets selected cut plane from available planes.
        /// </summary>
        public PlaneDefinition SelectedPlane
        {
            get => selectedPlane;
            set
            {
                // Setting the same plane again does nothing; a different plane runs the full
                // reload chain.
                if (selectedPlane != value)
                {
                    selectedPlane = value;

                    if (selectedPlane != null)
                    {
                        // A disabled or invalid plane opens tab 0.
                        if (!selectedPlane.IsEnabled || !selectedPlane.IsValid)
                        {
                            SelectedTabIndex = 0;
                        }
                    }

                    // can be different plane
                    updateSelectedPlane();

                    // The plane's fields load first, then its annotation, then its generator. The
                    // evolution comes after the generator because it is looked up by
                    // SelectedGenerator.
                    updateSelectedPlaneAnnotation();

                    // can be other generator
                    updateSelectedPlanesGenerator();

                    // can be other evolution
                    updateSelectedPlane1DEvolution();

                    // Tool tips and pick modes belong to the previous plane, so they are cleared.
                    collapsePlaneDefinitionsErrors();

                    collapsePlanesGeneratorsErrors();

                    uncheckAllCommands();

                    OnPropertyChanged(nameof(SelectedPlane));
                }
            }
        }

        /// <summary>
        /// Determines if selected plane shown in scene.
        /// </summary>
        public bool IsShownPlane
        {
            get => isShownPlane;
            set
            {
                // Writes the visibility to the plane and sets WasVisibilityChanged, which makes
                // the next apply push planes to PostProcess; no apply runs here.
                if (isShownPlane != value)
                {
                    isShownPlane = value;

                    if (SelectedPlane != null)
                    {
                        SelectedPlane.IsShown = value;
                        SelectedPlane.WasVisibilityChanged = true;
                    }

                    OnPropertyChanged(nameof(IsShownPlane));
                }
            }
        }

        /// <summary>
        /// Determines if selected plane is not null.
        /// </summary>
        public bool SelectedPlaneIsNotNull => SelectedPlane != null;

        /// <summary>
        /// Available planes to be showed.
        /// </summary>
        public ObservableCollection<PlaneDefinition> AvailablePlanes
        {
            get => availablePlanes;
            set
            {
                // Replacing the collection notifies bindings; items added or removed later rely on
                // ObservableCollection's own notifications.
                if (availablePlanes != value)
                {
                    availablePlanes = value;
                    OnPropertyChanged(nameof(AvailablePlanes));
                }
            }
        }

        /// <summary>
        /// Available types of cut plane definition.
        /// </summary>
        public PlaneDefinitionTypes[] AvailablePlaneDefinitionTypes { get; private set; }

        /// <summary>
        /// Determines type of current plane definition.
        /// </summary>
        public PlaneDefinitionTypes PlaneDefinitionType
        {
            get => planeDefinitionType;
            set
            {
                // On a real change, the type is stored on the plane, the labels refresh and the
                // editor reloads the plane's fields under the new mapping. An apply follows only
                // when automatic update is on.
                if (planeDefinitionType != value)
                {
                    planeDefinitionType = value;
                    if (SelectedPlane != null)
                    {
                        SelectedPlane.PlaneDefinitionType = planeDefinitionType;
                    }
                    updateInputAccordingToPlaneDefinitionType();
                    updateSelectedPlane();

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }
                }

                // These two notifications are raised on every set, whether the value changed or
                // not.
                OnPropertyChanged("PredefinedNormalsVisibility");
                OnPropertyChanged(nameof(PlaneDefinitionType));
            }
        }

        /// <summary>
        /// Determines if change of values should cause automatic update of cut planes.
        /// </summary>
        public bool AutomaticUpdate
        {
            // Stored on PostProcess rather than in this view model. nameof on the member access
            // yields only "CutsAutomaticUpdatePosition" as the notified name.
            get => postProcess.CutsAutomaticUpdatePosition;
            set
            {
                if (postProcess.CutsAutomaticUpdatePosition != value)
                {
                    postProcess.CutsAutomaticUpdatePosition = value;
                    OnPropertyChanged(nameof(postProcess.CutsAutomaticUpdatePosition));
                }
            }
        }

        /// <summary>
        /// X coordinate of the first node on plane.
        /// </summary>
        public double FirstNodeX
        {
            get => firstNodeX;
            set
            {
                // The nine point setters share this pattern. The editor field is updated, then the
                // value is written into the plane field that the current type maps it to. The
                // plane is marked as needing an update and as changed, and with automatic update
                // on the whole apply runs at once.
                if (firstNodeX != value)
                {
                    firstNodeX = value;

                    if (SelectedPlane != null)
                    {
                        // ByOriginAndNormal maps the first point to PointOnPlane; every other type
                        // writes Point1.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.PointOnPlaneX = value;
                        }
                        else
                        {
                            SelectedPlane.Point1X = value;
                        }

                        // applyChanges uses WasDefinitionChanged to decide which centers,
                        // annotations, generated planes and evolutions to recompute.
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    // applyChanges runs before the notification for this field, after the new
                    // value has already been written into the plane.
                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(FirstNodeX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of the first node on plane.
        /// </summary>
        public double FirstNodeY
        {
            get => firstNodeY;
            set
            {
                if (firstNodeY != value)
                {
                    firstNodeY = value;

                    if (SelectedPlane != null)
                    {
                        // Y of the point on the plane, or of Point1.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.PointOnPlaneY = value;
                        }
                        else
                        {
                            SelectedPlane.Point1Y = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(FirstNodeY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of the first node on plane.
        /// </summary>
        public double FirstNodeZ
        {
            get => firstNodeZ;
            set
            {
                if (firstNodeZ != value)
                {
                    firstNodeZ = value;

                    if (SelectedPlane != null)
                    {
                        // Z of the point on the plane, or of Point1.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.PointOnPlaneZ = value;
                        }
                        else
                        {
                            SelectedPlane.Point1Z = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(FirstNodeZ));
                }
            }
        }

        /// <summary>
        /// X coordinate of the second node on plane.
        /// </summary>
        public double SecondNodeX
        {
            get => secondNodeX;
            set
            {
                if (secondNodeX != value)
                {
                    secondNodeX = value;

                    if (SelectedPlane != null)
                    {
                        // The second point is the normal origin in origin-and-normal mode and
                        // Point2 otherwise.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.NormalOriginX = value;
                        }
                        else
                        {
                            SelectedPlane.Point2X = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(SecondNodeX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of the second node on plane.
        /// </summary>
        public double SecondNodeY
        {
            get => secondNodeY;
            set
            {
                if (secondNodeY != value)
                {
                    secondNodeY = value;

                    if (SelectedPlane != null)
                    {
                        // Normal origin Y, or Point2Y.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.NormalOriginY = value;
                        }
                        else
                        {
                            SelectedPlane.Point2Y = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }
                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(SecondNodeY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of the second node on plane.
        /// </summary>
        public double SecondNodeZ
        {
            get => secondNodeZ;
            set
            {
                if (secondNodeZ != value)
                {
                    secondNodeZ = value;

                    if (SelectedPlane != null)
                    {
                        // Normal origin Z, or Point2Z.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.NormalOriginZ = value;
                        }
                        else
                        {
                            SelectedPlane.Point2Z = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(SecondNodeZ));
                }
            }
        }

        /// <summary>
        /// X coordinate of the third node on plane.
        /// </summary>
        public double ThirdNodeX
        {
            get => thirdNodeX;
            set
            {
                if (thirdNodeX != value)
                {
                    thirdNodeX = value;

                    if (SelectedPlane != null)
                    {
                        // The third point is the normal end in origin-and-normal mode and Point3
                        // otherwise.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.NormalDirectionX = value;
                        }
                        else
                        {
                            SelectedPlane.Point3X = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(ThirdNodeX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of the third node on plane.
        /// </summary>
        public double ThirdNodeY
        {
            get => thirdNodeY;
            set
            {
                if (thirdNodeY != value)
                {
                    thirdNodeY = value;

                    if (SelectedPlane != null)
                    {
                        // Normal end Y, or Point3Y.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.NormalDirectionY = value;
                        }
                        else
                        {
                            SelectedPlane.Point3Y = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(ThirdNodeY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of the third node on plane.
        /// </summary>
        public double ThirdNodeZ
        {
            get => thirdNodeZ;
            set
            {
                if (thirdNodeZ != value)
                {
                    thirdNodeZ = value;

                    if (SelectedPlane != null)
                    {
                        // Normal end Z, or Point3Z.
                        if (PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal)
                        {
                            SelectedPlane.NormalDirectionZ = value;
                        }
                        else
                        {
                            SelectedPlane.Point3Z = value;
                        }

                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(ThirdNodeZ));
                }
            }
        }

        /// <summary>
        /// X coordinate of the tangent origin.
        /// </summary>
        public double TangentOriginX
        {
            get => tangentOriginX;
            set
            {
                if (tangentOriginX != value)
                {
                    tangentOriginX = value;

                    // Tangent coordinates map one-to-one for both definition types; otherwise the
                    // pattern matches the point setters.
                    if (SelectedPlane != null)
                    {
                        SelectedPlane.TangentOriginX = value;
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(TangentOriginX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of the tangent origin.
        /// </summary>
        public double TangentOriginY
        {
            get => tangentOriginY;
            set
            {
                if (tangentOriginY != value)
                {
                    tangentOriginY = value;

                    if (SelectedPlane != null)
                    {
                        SelectedPlane.TangentOriginY = value;
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(TangentOriginY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of the tangent origin.
        /// </summary>
        public double TangentOriginZ
        {
            get => tangentOriginZ;
            set
            {
                if (tangentOriginZ != value)
                {
                    tangentOriginZ = value;

                    if (SelectedPlane != null)
                    {
                        SelectedPlane.TangentOriginZ = value;
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(TangentOriginZ));
                }
            }
        }

        /// <summary>
        /// X coordinate of the tangent end.
        /// </summary>
        public double TangentDirectionX
        {
            get => tangentDirectionX;
            set
            {
                if (tangentDirectionX != value)
                {
                    tangentDirectionX = value;

                    // Tangent end coordinates, with the same write-back and apply rules.
                    if (SelectedPlane != null)
                    {
                        SelectedPlane.TangentDirectionX = value;
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(TangentDirectionX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of the tangent end.
        /// </summary>
        public double TangentDirectionY
        {
            get => tangentDirectionY;
            set
            {
                if (tangentDirectionY != value)
                {
                    tangentDirectionY = value;

                    if (SelectedPlane != null)
                    {
                        SelectedPlane.TangentDirectionY = value;
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(TangentDirectionY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of the tangent end.
        /// </summary>
        public double TangentDirectionZ
        {
            get => tangentDirectionZ;
            set
            {
                if (tangentDirectionZ != value)
                {
                    tangentDirectionZ = value;

                    if (SelectedPlane != null)
                    {
                        SelectedPlane.TangentDirectionZ = value;
                        SelectedPlane.UpdateNeeded = true;
                        SelectedPlane.WasDefinitionChanged = true;
                    }

                    if (AutomaticUpdate)
                    {
                        applyChanges();
                    }

                    OnPropertyChanged(nameof(TangentDirectionZ));
                }
            }
        }

        /// <summary>
        /// Label for first plane node based on plane definition selection.
        /// </summary>
        public string FirstNodeLabel => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? "Point on plane" : "Point 1";
        
        /// <summary>
        /// Label for second plane node based on plane definition selection.
        /// </summary>
        public string SecondNodeLabel => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? "Normal (X') origin" : "Point 2";
        
        /// <summary>
        /// Label for third plane node based on plane definition selection.
        /// </summary>
        public string ThirdNodeLabel => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? "Normal (X') end" : "Point 3";

        /// <summary>
        /// Tool tip for first node select button.
        /// </summary>
        public string FirstNodeCursorToolTip => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? "Select node in structure that will represent point on cut plane." : "Select node in structure that will represent first point on cut plane.";

        /// <summary>
        /// Tool tip for second node select button.
        /// </summary>
        public string SecondNodeCursorToolTip => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? "Select node in structure that will represent normal origin of cut plane" : "Select node in structure that will represent second point on cut plane.";

        /// <summary>
        /// Tool tip for third node select button.
        /// </summary>
        public string ThirdNodeCursorToolTip => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? "Select node in structure that will represent normal end of cut plane" : "Select node in structure that will represent third point on cut plane.";
        
        /// <summary>
        /// Tool tip for text box of coordinates of first plane node.
        /// </summary>
        public string FirstNodeErrorToolTip => firstNodeErrorToolTip;
        
        /// <summary>
        /// Tool tip for text box of coordinates of second plane node.
        /// </summary>
        public string SecondNodeErrorToolTip => secondNodeErrorToolTip;
        
        /// <summary>
        /// Tool tip for text box of coordinates of third plane node.
        /// </summary>
        public string ThirdNodeErrorToolTip => thirdNodeErrorToolTip;

        /// <summary>
        /// Tool tip for text box of coordinates of tangent origin.
        /// </summary>
        public string TangentOriginErrorToolTip => tangentOriginErrorToolTip;
        
        /// <summary>
        /// Tool tip for text box of coordinates of tangent direction.
        /// </summary>
        public string TangentDirectionErrorToolTip => tangentDirectionErrorToolTip;

        /// <summary>
        /// Plane spacing read from PostProcess; the PlanesDeltaChanged handler raises the
        /// notification for it.
        /// </summary>
        public double DeltaX => postProcess.PlanesDeltaX;

        public double DeltaY => postProcess.PlanesDeltaY;

        public double DeltaZ => postProcess.PlanesDeltaZ;
        #endregion

        #region Commands

        /// <summary>
        /// Applies changes.
        /// </summary>
        public ICommand ApplyCommand => applyCommand;

        /// <summary>
        /// Adds new cut plane.
        /// </summary>
        public ICommand AddNewPlaneCommand => addNewPlaneCommand;

        /// <summary>
        /// Removes selected cut plane.
        /// </summary>
        public ICommand RemoveSelectedPlaneCommand => removeSelectedPlaneCommand;

        /// <summary>
        /// Visibility of available planes combo box.
        /// </summary>
        public Visibility AvailablePlanesBoxVisibility => AvailablePlanes != null && AvailablePlanes.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visibility of predefined normals radio buttons.
        /// </summary>
        public Visibility PredefinedNormalsVisibility => PlaneDefinitionType == PlaneDefinitionTypes.ByOriginAndNormal ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visibility of switch to outline option, hidden for wire frame view style.
        /// </summary>
        public Visibility SwitchToOutlineVisibility => postProcess.GetModelViewStyle() == ModelViewStyle.Wireframe ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Command of "Select first node" button.
        /// </summary>
        public ICommand SelectFirstNodeCommand => selectFirstNodeCommand;
        
        /// <summary>
        /// Command of "Select second node" button.
        /// </summary>
        public ICommand SelectSecondNodeCommand => selectSecondNodeCommand;
        
        /// <summary>
        /// Command of "Select third node" button.
        /// </summary>
        public ICommand SelectThirdNodeCommand => selectThirdNodeCommand;

        /// <summary>
        /// Command of "Select tangent origin" button.
        /// </summary>
        public ICommand SelectTangentOriginCommand => selectTangentOriginCommand;
        
        /// <summary>
        /// Command of "Select tangent end" button.
        /// </summary>
        public ICommand SelectTangentDirectionCommand => selectTangentDirectionCommand;
        
        /// <summary>
        /// Command of "Predefined normal" button.
        /// </summary>
        public ICommand PredefinedNormalVectorCommand => predefinedNormalVectorCommand;

        /// <summary>
        /// Command of "Predefined tangent" button.
        /// </summary>
        public ICommand PredefinedTangentVectorCommand => predefinedTangentVectorCommand;

        #endregion

        #region Generator

        /// <summary>
        /// Current generator.
        /// </summary>
        public PlanesGenerator SelectedGenerator => selectedGenerator;

        /// <summary>
        /// Command of "Select generate direction" button.
        /// </summary>
        public ICommand SelectGenerateDirectionCommand => selectGenerateDirectionCommand;

        /// <summary>
        /// Command of "Select generate start" button.
        /// </summary>
        public ICommand SelectGenerateStartCommand => selectGenerateStartCommand;

        /// <summary>
        /// Command of "Select generate end" button.
        /// </summary>
        public ICommand SelectGenerateEndCommand => selectGenerateEndCommand;

        /// <summary>
        /// X coordinate of point within generated planes.
        /// </summary>
        public double GenerateStartX
        {
            get => generateStartX;
            set
            {
                if (generateStartX != value)
                {
                    generateStartX = value;
                    // Generator setters write into the selected generator and set
                    // WasDefinitionChanged, but unlike the plane setters they never call
                    // applyChanges, so generated planes update on the next apply.
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateStartX = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateStartX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of point within generated planes.
        /// </summary>
        public double GenerateStartY
        {
            get => generateStartY;
            set
            {
                if (generateStartY != value)
                {
                    generateStartY = value;
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateStartY = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateStartY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of point within generated planes.
        /// </summary>
        public double GenerateStartZ
        {
            get => generateStartZ;
            set
            {
                if (generateStartZ != value)
                {
                    generateStartZ = value;
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateStartZ = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateStartZ));
                }
            }
        }

        /// <summary>
        /// X coordinate of point within generated planes.
        /// </summary>
        public double GenerateEndX
        {
            get => generateEndX;
            set
            {
                if (generateEndX != value)
                {
                    generateEndX = value;
                    // The end point matters only when GenerateOverWholeModel is false.
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateEndX = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateEndX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of point within generated planes.
        /// </summary>
        public double GenerateEndY
        {
            get => generateEndY;
            set
            {
                if (generateEndY != value)
                {
                    generateEndY = value;
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateEndY = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateEndY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of point within generated planes.
        /// </summary>
        public double GenerateEndZ
        {
            get => generateEndZ;
            set
            {
                if (generateEndZ != value)
                {
                    generateEndZ = value;
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateEndZ = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateEndZ));
                }
            }
        }

        /// <summary>
        /// Determines if planes should be generated within the whole model.
        /// </summary>
        public bool GenerateOverWholeModel
        {
            get => generateOverWholeModel;
            set
            {
                // Switching the mode changes which of the direction or the from-to points is
                // validated and shown.
                if (generateOverWholeModel != value)
                {
                    generateOverWholeModel = value;
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateOverWholeModel = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    // The box visibilities follow the new value immediately.
                    updateGeneratorBoxVisibilities();
                    OnPropertyChanged(nameof(GenerateOverWholeModel));
                }
            }
        }

        /// <summary>
        /// Number of planes to be generated.
        /// </summary>
        public int PlanesToGenerate
        {
            get => planesToGenerate;
            set
            {
                if (planesToGenerate != value)
                {
                    planesToGenerate = value;
                    // Setting WasDefinitionChanged makes generatePlanes regenerate this
                    // generator's planes on the next apply.
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.PlanesToGenerate = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(PlanesToGenerate));
                }
            }
        }

        /// <summary>
        /// X coordinate of the direction in which planes will be generated.
        /// </summary>
        public double GenerateDirectionX
        {
            get => generateDirectionX;
            set
            {
                if (generateDirectionX != value)
                {
                    generateDirectionX = value;

                    // The direction matters only when GenerateOverWholeModel is true, and a zero
                    // vector fails validation.
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateDirectionX = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateDirectionX));
                }
            }
        }

        /// <summary>
        /// Y coordinate of the direction in which planes will be generated.
        /// </summary>
        public double GenerateDirectionY
        {
            get => generateDirectionY;
            set
            {
                if (generateDirectionY != value)
                {
                    generateDirectionY = value;

                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateDirectionY = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateDirectionY));
                }
            }
        }

        /// <summary>
        /// Z coordinate of the direction in which planes will be generated.
        /// </summary>
        public double GenerateDirectionZ
        {
            get => generateDirectionZ;
            set
            {
                if (generateDirectionZ != value)
                {
                    generateDirectionZ = value;

                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.GenerateDirectionZ = value;
                        SelectedGenerator.WasDefinitionChanged = true;
                    }

                    OnPropertyChanged(nameof(GenerateDirectionZ));
                }
            }
        }

        /// <summary>
        /// Visibility of direction in which planes will be generated box.
        /// </summary>
        public Visibility GenerateDirectionVisibility
        {
            get => generateDirectionVisibility;
            set
            {
                // Set only from updateGeneratorBoxVisibilities.
                if (generateDirectionVisibility != value)
                {
                    generateDirectionVisibility = value;
                    OnPropertyChanged(nameof(GenerateDirectionVisibility));
                }
            }
        }

        /// <summary>
        /// Visibility of "between (generate from) points" box.
        /// </summary>
        public Visibility GenerateFromToVisibility
        {
            get => generateFromToVisibility;
            set
            {
                if (generateFromToVisibility != value)
                {
                    generateFromToVisibility = value;
                    OnPropertyChanged(nameof(GenerateFromToVisibility));
                }
            }
        }

        /// <summary>
        /// Tool tip for visibility of generated from - to error of geometrical tools edit view.
        /// </summary>
        public string GenerateFromToErrorToolTip => generateFromToErrorToolTip;

        /// <summary>
        /// Tool tip for visibility of generated direction error of geometrical tools edit view.
        /// </summary>
        public string GenerateDirectionErrorToolTip => generateDirectionErrorToolTip;

        /// <summary>
        /// Determines if other generated planes should be displayed in post-processor.
        /// </summary>
        public bool AreShownGeneratedPlanes
        {
            get => areShownGeneratedPlanes;
            set
            {
                if (areShownGeneratedPlanes != value)
                {
                    areShownGeneratedPlanes = value;

                    // This is a visibility change, not a definition change: WasVisibilityChanged
                    // makes the next apply push planes to PostProcess without regenerating them.
                    if (SelectedGenerator != null)
                    {
                        SelectedGenerator.AreShownGeneratedPlanes = value;
                        SelectedGenerator.WasVisibilityChanged = true;
                    }

                    OnPropertyChanged(nameof(AreShownGeneratedPlanes));
                }
            }
        }
        #endregion

        #region Annotated planes

        /// <summary>
        /// Annotated plane chosen in editor.
        /// </summary>
        public PlaneAnnotation SelectedAnnotation => selectedAnnotation;

        /// <summary>
        /// Command of drag legend button.
        /// </summary>
        public ICommand DragAnnotationCommand => dragAnnotationCommand;

        /// <summary>
        /// Command of reset legend location button.
        /// </summary>
        public ICommand ResetLegendLocationCommand => resetLegendLocationCommand;

        /// <summary>
        /// Scale for axis on planes within separate cut.
        /// </summary>
        public double LocalAxisScale
        {
            get => localAxisScale;
            set
            {
                if (localAxisScale != value)
                {
                    // setLocalAxisScale clamps the value, so the stored value can differ from the
                    // one entered; entering 150 leaves 100.
                    setLocalAxisScale(value);

                    // An immediate redraw happens only when an enabled, shown annotation belongs
                    // to a valid selected plane.
                    if (SelectedAnnotation != null && SelectedAnnotation.IsEnabled && SelectedAnnotation.IsShown && SelectedPlane != null && SelectedPlane.IsValid)
                    {
                        scene.InvokeRedraw(false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Determines if legend of plane annotations is enabled.
        /// </summary>
        public bool IsEnabledAnnotation
        {
            get => isEnabledAnnotation;
            set
            {
                if (isEnabledAnnotation != value)
                {
                    isEnabledAnnotation = value;
                    if (SelectedAnnotation != null)
                    {
                        SelectedAnnotation.IsEnabled = value;
                        // Disabling hides a shown annotation at once and redraws. Enabling only
                        // sets the flag, and the next apply integrates the annotation because it
                        // is not shown.
                        if (!isEnabledAnnotation && SelectedAnnotation.IsShown)
                        {
                            SelectedAnnotation.IsShown = false;
                            uncheckAllCommands();
                            scene.InvokeRedraw(false, true);
                            OnPropertyChanged(() => SelectedAnnotation); // refresh annotation info
                        }
                    }

                    OnPropertyChanged(nameof(IsEnabledAnnotation));
                }
            }
        }
        #endregion

        #region 1D evolution

        /// <summary>
        /// Evolution 1D for plane selected in editor.
        /// </summary>
        public Planes1DEvolution Selected1DEvolution => selected1DEvolution;

        /// <summary>
        /// Standard colors.
        /// </summary>
        public ObservableCollection<ColorItem> StandardColors => ColorScale.StandardColors;

        /// <summary>
        /// Determines if 1D evolution is enabled.
        /// </summary>
        public bool IsEnabled1DEvolution
        {
            get => isEnabled1DEvolution;
            set
            {
                if (isEnabled1DEvolution != value)
                {
                    isEnabled1DEvolution = value;
                    if (Selected1DEvolution != null)
                    {
                        Selected1DEvolution.IsEnabled = value;
                        // Disabling hides the evolution and drops its annotations, which also
                        // disables the copy and write commands. Enabling marks the evolution as
                        // changed so the next apply computes it.
                        if (!isEnabled1DEvolution)
                        {
                            Selected1DEvolution.IsShown = false;
                            Selected1DEvolution.PlaneAnnotations.Clear();
                            scene.InvokeRedraw(false, true);
                        }
                        else
                        {
                            Selected1DEvolution.WasChanged = true;
                        }
                    }

                    // disable button
                    OnPropertyChanged(nameof(CopyToClipboardCommand));

                    OnPropertyChanged(nameof(IsEnabled1DEvolution));
                }
            }
        }

        /// <summary>
        /// Determines if reference plane will be included in evolution.
        /// </summary>
        public bool IncludeReferencePlane
        {
            get => includeReferencePlane;
            set
            {
                if (includeReferencePlane != value)
                {
                    includeReferencePlane = value;
                    if (Selected1DEvolution != null)
                    {
                        // Marks the evolution as changed so the next apply recomputes it; the flag
                        // also changes how distances are signed in the exported table.
                        Selected1DEvolution.IncludeReferencePlane = value;
                        Selected1DEvolution.WasChanged = true;
                    }
                    OnPropertyChanged(nameof(IncludeReferencePlane));
                }
            }
        }

        /// <summary>
        /// List of available quantities (resultants) to be displayed in 1D evolution.
        /// </summary>
        public ObservableCollection<Quantity> AvailableQuantities { get; set; }

        /// <summary>
        /// Structure properties command.
        /// </summary>
        public ICommand StructurePropertiesCommand => structurePropertiesCommand;

        /// <summary>
        /// Copy to clipboard command.
        /// </summary>
        public ICommand CopyToClipboardCommand => copyToClipboardCommand;

        /// <summary>
        /// Write to output file command.
        /// </summary>
        public ICommand WriteToOutputFileCommand => writeToOutputFileCommand;
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Detaches both handlers added in the constructor; the area selection handler is
            // removed only if a structure window was hooked.
            if (structureWindow != null)
            {
                structureWindow.structureView.SceneControl.SelectAreaFinished -= sceneControl_SelectedArea;
            }

            CutClippingPropertiesViewModel.PlanesDeltaChanged -= CutClippingPropertiesViewModel_PlanesDeltaChanged;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The scene this editor redraws and sets the selection mode on; postProcess holds the
        /// plane data and results.
        /// </summary>
        private PostProcessScene scene;
        private PostProcess postProcess;

        /// <summary>
        /// Structure window hooked for area selection, or null if none was active at construction;
        /// its Title heads the exported table.
        /// </summary>
        private StructureWindow structureWindow;

        /// <summary>
        /// Index of the editor tab; validation switches it to show the failing part.
        /// </summary>
        private int selectedTabIndex;

        private ObservableCollection<PlaneDefinition> availablePlanes;

        /// <summary>
        /// Editor copy of the selected plane's definition type, which decides how the nine point
        /// fields map onto the plane.
        /// </summary>
        private PlaneDefinitionTypes planeDefinitionType;

        /// <summary>
        /// Editor copies of the three points; their meaning depends on planeDefinitionType.
        /// </summary>
        private double firstNodeX;
        private double firstNodeY;
        private double firstNodeZ;
        private double secondNodeX;
        private double secondNodeY;
        private double secondNodeZ;
        private double thirdNodeX;
        private double thirdNodeY;
        private double thirdNodeZ;

        /// <summary>
        /// Editor copies of the tangent origin and end, used by both definition types.
        /// </summary>
        private double tangentOriginX;
        private double tangentOriginY;
        private double tangentOriginZ;
        private double tangentDirectionX;
        private double tangentDirectionY;
        private double tangentDirectionZ;

        /// <summary>
        /// An empty string means no error; these are set by showCutPlaneErrors and cleared by
        /// collapsePlaneDefinitionsErrors.
        /// </summary>
        private string firstNodeErrorToolTip;
        private string secondNodeErrorToolTip;
        private string thirdNodeErrorToolTip;
        private string tangentOriginErrorToolTip;
        private string tangentDirectionErrorToolTip;

        /// <summary>
        /// Checkable pick toggles; uncheckAllCommands leaves at most one of them, or the drag
        /// toggle, checked.
        /// </summary>
        private RichCommand selectFirstNodeCommand;
        private RichCommand selectSecondNodeCommand;
        private RichCommand selectThirdNodeCommand;
        private RichCommand selectTangentOriginCommand;
        private RichCommand selectTangentDirectionCommand;

        private RelayCommand predefinedNormalVectorCommand;
        private RelayCommand predefinedTangentVectorCommand;

        private RelayCommand addNewPlaneCommand;
        private RelayCommand removeSelectedPlaneCommand;
        private RelayCommand applyCommand;

        /// <summary>
        /// Backing field of SelectedPlane; assign through the property so the reload chain runs.
        /// </summary>
        private PlaneDefinition selectedPlane;
        private bool isShownPlane;

        /// <summary>
        /// Generators keyed by their reference plane, one for each plane once it has been selected.
        /// </summary>
        private Dictionary<PlaneDefinition, PlanesGenerator> planesGenerators;
        private RichCommand selectGenerateDirectionCommand;
        private RichCommand selectGenerateStartCommand;
        private RichCommand selectGenerateEndCommand;
        private int planesToGenerate;
        private double generateDirectionX;
        private double generateDirectionY;
        private double generateDirectionZ;
        private double generateStartX;
        private double generateStartY;
        private double generateStartZ;
        private double generateEndX;
        private double generateEndY;
        private double generateEndZ;
        /// <summary>
        /// True selects direction mode and false selects from-to mode.
        /// </summary>
        private bool generateOverWholeModel;
        private Visibility generateDirectionVisibility;
        private Visibility generateFromToVisibility;
        private string generateDirectionErrorToolTip;
        private string generateFromToErrorToolTip;
        /// <summary>
        /// Generator of the selected plane, set by updateSelectedPlanesGenerator.
        /// </summary>
        private PlanesGenerator selectedGenerator;
        private bool areShownGeneratedPlanes;

        /// <summary>
        /// Annotations keyed by plane, created when a plane is selected.
        /// </summary>
        private Dictionary<PlaneDefinition, PlaneAnnotation> planeAnnotations;
        private RelayCommand resetLegendLocationCommand;
        private RichCommand dragAnnotationCommand;
        /// <summary>
        /// Axis scale in percent, from 0 to 100; PostProcess stores it divided by 100.
        /// </summary>
        private double localAxisScale;
        private PlaneAnnotation selectedAnnotation;
        private bool isEnabledAnnotation;

        /// <summary>
        /// Evolutions keyed by generator; removing a plane also removes its generator's entry.
        /// </summary>
        private Dictionary<PlanesGenerator, Planes1DEvolution> plane1DEvolutions;
        /// <summary>
        /// Evolution of the selected plane's generator; it is kept when no plane is selected.
        /// </summary>
        private Planes1DEvolution selected1DEvolution;
        private bool includeReferencePlane;
        private bool isEnabled1DEvolution;
        private RelayCommand structurePropertiesCommand;
        private RelayCommand copyToClipboardCommand;
        private RelayCommand writeToOutputFileCommand;
    }
}
