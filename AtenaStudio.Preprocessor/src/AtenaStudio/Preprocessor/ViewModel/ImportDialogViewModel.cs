/*
 * Backs the import dialog. Each layer read for import is wrapped in an editable LayerViewModel
 * row, and a Scale value is checked against the import rules as it changes. ToLayer turns an
 * edited row back into a new Layer that carries the file layer's imported id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class LayerViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Copies the layer's values into editable properties; of the source layer only its
        /// ImportedId is kept. Every row starts marked as imported.
        /// </summary>
        public LayerViewModel(Layer layer)
        {
            IsImported = true;
            _importedId = layer.ImportedId;
            Name = layer.Name;
            Color = layer.Color;
            IsVisible = layer.IsVisible;
            IsLocked = layer.IsLocked;
            IsTransparent = layer.IsTransparent;
        }

        /// <summary>
        /// Kept only so that ToLayer can carry the file layer's id into the new Layer.
        /// </summary>
        private readonly int _importedId;

        public bool IsImported { get; set; }
        public string Name { get; set; }
        public System.Windows.Media.Color Color { get; set; }
        /// <summary>
        /// Shared palette for the color picker, read from ColorScale.
        /// </summary>
        public ObservableCollection<Xceed.Wpf.Toolkit.ColorItem> StandardColors => AtenaStudio.Graphics.ColorScale.ColorScale.StandardColors;
        public bool IsVisible { get; set; }
        public bool IsLocked { get; set; }
        public bool IsTransparent { get; set; }

        public Layer ToLayer()
        {
            // Builds a new Layer object from the edited values and leaves the source layer
            // untouched. It keeps the file layer's place, by which the importer finds its
            // entities under an edited name.
            return new Layer(null, true, null)
            {
                ImportedId = _importedId,
                Name = Name,
                Color = Color,
                IsVisible = IsVisible,
                IsLocked = IsLocked,
                IsTransparent = IsTransparent
            };
        }
    }

    public class ImportDialogViewModel : PreDialogViewModel
    {
        /// <summary>
        /// One row for each layer passed to the constructor, in the same order.
        /// </summary>
        private ObservableCollection<LayerViewModel> _layers = new();
        /// <summary>
        /// Scale starts at 1.
        /// </summary>
        private double _scale = 1;

        public ImportDialogViewModel(List<Layer> layers)
        {
            foreach (Layer layer in layers)
            {
                _layers.Add(new LayerViewModel(layer));
            }

            // Subscribed before validation, so later changes such as a new Scale are validated as
            // they happen.
            PropertyChanged += OnPropertyChanged;

            // Labels and rules are set before ValidateAll so that validation has rules to check.
            SetLabels();
            SetRules();
            ValidateAll();
        }

        #region Layers

        public ObservableCollection<LayerViewModel> Layers
        {
            get => _layers;
            set => SetProperty(ref _layers, value);
        }

        public double Scale
        {
            get => _scale;
            set
            {
                if (_scale != value)
                {
                    _scale = value;
                    RaisePropertyChanged(() => Scale);
                }
            }
        }

        #endregion
        /// <summary>
        /// A Scale outside ±1e9 is an error, and one outside ±1e6 is only a warning; both bounds
        /// are inclusive. Example: 5e6 gives a warning, 2e9 gives an error, and 0 or a negative
        /// value inside the range passes both rules.
        /// </summary>
        public static readonly RulesCollection RulesImport = new()
        {
            {
                nameof(Scale),[
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-1e9, 1e9)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(-1e6, 1e6))
                ]
            }

        };

        public override bool ValidateAll()
        {
            return base.ValidateAll();
        }

        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(Scale)] = AtenaStudio.Localization.General.Scale;

        }

        protected override void SetRules()
        {
            base.SetRules();
            // The import rules are added to whatever rules the base defines.
            _rules.Append(RulesImport);
        }
        protected override void OKExecute()
        {
            base.OKExecute();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes of HasErrors are skipped so that a change in error state does not start
            // another validation, and nothing runs before rules exist.
            if (_rules is null || e.PropertyName == nameof(HasErrors))
                return;

            Validate(e.PropertyName);
        }
    }
}
