/*
 * Presents one ShellReinfLayer to data binding and follows the same edit path as the beam cell
 * view model. A setter writes the layer only when the value differs, usually records the change
 * through the reinforcement layer edit command, and raises PropertyChanged. The handler turns that
 * notification into validation of the property, with ActiveState.ValidatedObject set to the layer.
 * Inputs such as Diameter, Cover, NumberOfProfiles and IsCalculator also raise Distance and
 * CrossSectionArea, so those dependent fields refresh and revalidate. Only Material,
 * CrossSectionArea, Location and Enabled fire the static NeedToRender event.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.ComponentModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ShellReinfLayerViewModel : ValidatedObject
    {
        public ShellReinfLayerViewModel(ShellReinfLayer layer)
        {
            // Layer is get-only and set once here; every property reads and writes through it.
            Layer = layer;

            SetRules();
            SetLabels();
            // The whole layer is validated before the handler is attached, so notifications raised
            // during this first pass do not trigger per-property validation.
            ValidateAll();

            PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        public ShellReinfLayer Layer { get; }

        #region FIELDS

        public int Id { get => Layer.Id; }
 
        public Material Material
        {
            get
            {
                return Layer.Material;
            }
            set
            {
                // As with the other fields, the setter records and redraws only when the material
                // changes.
                if (Layer.Material != value)
                {
                    Layer.Material = value;
                    writeScript("Material", value);
                    NeedToRender?.Invoke();
                    RaisePropertyChanged("Material");
                }
            }
        }
        /// <summary>
        /// Distance is also raised by IsCalculator, NumberOfProfiles, Diameter and Cover, so it is
        /// revalidated after each of those edits.
        /// </summary>
        public double Distance
        {
            get => Layer.Distance;
            set
            {
                if (Layer.Distance != value)
                {
                    Layer.Distance = value;
                    writeScript("Distance", value);

                    RaisePropertyChanged("Distance");
                }
            }
        }

        public double CrossSectionArea
        {
            get => Layer.CrossSectionArea;
            set
            {
                if (Layer.CrossSectionArea != value)
                {
                    Layer.CrossSectionArea = value;
                    writeScript("CrossSectionArea", value);
                    NeedToRender?.Invoke();

                    RaisePropertyChanged("CrossSectionArea");
                }
            }
        }

        public string CrossSectionAreaUnit
        {
            get => Layer.CrossSectionAreaUnit;

            set
            {
                if (Layer.CrossSectionAreaUnit != value)
                {
                    Layer.CrossSectionAreaUnit = value;
                    writeScript("CrossSectionAreaUnit", value);

                    RaisePropertyChanged("CrossSectionAreaUnit");
                }
            }
        }

        public bool IsCalculator
        {
            get => Layer.IsCalculator;
            set
            {
                if (Layer.IsCalculator != value)
                {
                    Layer.IsCalculator = value;
                    writeScript("IsCalculator", value);

                    // Distance and CrossSectionArea are raised together with the switch, so views
                    // reread them and the handler revalidates them under the new mode.
                    RaisePropertyChanged("Distance");
                    RaisePropertyChanged("CrossSectionArea");
                    RaisePropertyChanged("IsCalculator");
                }
            }
        }

        public int NumberOfProfiles
        {
            get => Layer.NumberOfProfiles;
            set
            {
                if (Layer.NumberOfProfiles != value)
                {
                    Layer.NumberOfProfiles = value;
                    writeScript("NumberOfProfiles", value);

                    // A new profile count raises Distance and CrossSectionArea as well, the same
                    // pair every calculator input raises.
                    RaisePropertyChanged("Distance");
                    RaisePropertyChanged("CrossSectionArea");
                    RaisePropertyChanged("NumberOfProfiles");
                }
            }
        }

        public double Diameter
        {
            get => Layer.Diameter;
            set
            {
                if (Layer.Diameter != value)
                {
                    Layer.Diameter = value;
                    writeScript("Diameter", value);

                    RaisePropertyChanged("Distance");
                    RaisePropertyChanged("CrossSectionArea");
                    RaisePropertyChanged("Diameter");
                }
            }
        }

        public string ReferenceUnit
        {
            get => Layer.ReferenceUnit;
            set
            {
                if (Layer.ReferenceUnit != value)
                {
                    Layer.ReferenceUnit = value;
                    writeScript("ReferenceUnit", value);

                    RaisePropertyChanged("ReferenceUnit");
                }
            }
        }
        public double Cover
        {
            get => Layer.Cover;
            set
            {
                if (Layer.Cover != value)
                {
                    Layer.Cover = value;
                    writeScript("Cover", value);

                    RaisePropertyChanged("Distance");
                    RaisePropertyChanged("CrossSectionArea");
                    RaisePropertyChanged("Cover");
                }
            }
        }

        public bool ActiveInCompression
        {
            get => Layer.ActiveInCompression;
            set
            {
                if (Layer.ActiveInCompression != value)
                {
                    Layer.ActiveInCompression = value;
                    writeScript("ActiveInCompression", value);

                    RaisePropertyChanged("ActiveInCompression");
                }
            }
        }

        public CcVector3d Vector
        {
            get => Layer.Vector;
            set
            {
                if (Layer.Vector != value)
                {
                    Layer.Vector = value;

                    RaisePropertyChanged("Vector");
                }
            }
        }
        public ReinforcementLocation Location
        {
            get => Layer.Location;

            set
            {
                if (Layer.Location != value)
                {
                    Layer.Location = value;
                    writeScript("Location", value);
                    NeedToRender?.Invoke();

                    RaisePropertyChanged("Location");
                }
            }
        }
       
        public bool Enabled
        {
            get => Layer.Enabled;
            set
            {
                if (Layer.Enabled != value)
                {
                    Layer.Enabled = value;
                    writeScript("Enabled", value);
                    NeedToRender?.Invoke();
                    // ValidateAll runs before the notifications, so every rule is rechecked under
                    // the new Enabled state, not only the fields raised next. Vector is raised as
                    // well so views bound to it refresh.
                    ValidateAll();

                    RaisePropertyChanged("Enabled");
                    RaisePropertyChanged("Vector");
                }
            }
        }

        #region EVENTS

        /// <summary>
        /// This static event is separate from the beam cell event, so a listener hears layer edits
        /// only if it subscribes here too. It carries no argument naming the layer.
        /// </summary>
        public static event Action NeedToRender;

        #endregion
        private void writeScript(string propertyName, object value)
        {
            // Unlike the beam cell, one command serializes every layer edit; the tuple carries the
            // shell geometry, layer Id, property name and value.
            var commandScript = ElementGeometryReinfLayerEditCommand.Instance
                .ToScript(new Tuple<GeometryShell, int, string, object>(Layer.Geometry, Id, propertyName, value));
            ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);
        }
        protected override void SetLabels()
        {
            _propertyLabels = Layer.PropertyLabels;
        }
        /// <summary>
        /// Labels and rules come from the layer, so validation here uses the layer's own rule set.
        /// </summary>
        protected override void SetRules()
        {
            _rules = Layer.Rules;
        }
        #endregion
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasErrors is skipped because it is a status rather than an edited field. Every other
            // raised name, including dependents such as Distance, is validated against the layer.
            if (e.PropertyName == "HasErrors")
            {
                return;
            }

            // Podesi se ActiveState.ValidatedObject na Layer
            ActiveState.ValidatedObject = Layer;

            Validate(e.PropertyName);

            // Reset ActiveState.ValidatedObject
            ActiveState.ValidatedObject = null;
        }
        /// <summary>
        /// Also called from the constructor and the Enabled setter; ActiveState.ValidatedObject
        /// points at the layer only for the base call.
        /// </summary>
        public override bool ValidateAll()
        {
            // Podesi se ActiveState.ValidatedObject na Layer
            ActiveState.ValidatedObject = Layer;

            var a = base.ValidateAll();

            // Reset ActiveState.ValidatedObject
            ActiveState.ValidatedObject = null;

            return a;
        }
        protected override void Dispose(bool disposing)
        {
            // A new delegate for the same method and instance compares equal, so this removes the
            // handler attached in the constructor.
            PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            base.Dispose(disposing);
        }
    }
}
