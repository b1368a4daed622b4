/*
 * Wraps one insulating layer of a moisture/temperature boundary for editing and validation in the
 * view. Each setter writes the layer, records a layer-edit script keyed by the owning boundary,
 * the layer Id and the property name, and then raises a notification. Because the constructor
 * subscribes its own handler to PropertyChanged, each such notification validates that property.
 * Validation uses rules and labels taken from the layer, with ActiveState.ValidatedObject pointing
 * at the layer only while the check runs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel;

public class InsulatingLayerViewModel : ValidatedObject
{
    #region constructors

    public InsulatingLayerViewModel(InsulatingLayer layer)
    {
        _layer = layer;
        // Subscribed before any setter can run, so each later notification triggers validation of
        // the named property.
        PropertyChanged += InsulatingLayerViewModel_PropertyChanged;
        SetRules();
        SetLabels();
    }

    #endregion constructors

    #region properties

    public InsulatingLayer Layer => _layer;

    public int Id => _layer.Id;
    public string Material
    {
        get => _layer.Material;
        set
        {
            // The value is applied only when it changes the material. Picking the current material
            // again records no script.
            if (_layer.Material == value)
            {
                return;
            }
            _layer.Material = value;
            // The script carries the owning boundary (Layer.Condition) and this layer's Id, so the
            // recorded edit identifies the layer within its boundary.
            var script = BoundaryConditionsLayerEditCommand.Instance.ToScript(new Tuple<AmMoistureTemperatureBoundary, int, string, object>(Layer.Condition, Id, nameof(Layer.Material), value));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
            RaisePropertyChanged(nameof(Material));
            // Conductivity is re-announced after a material change so its binding reads the
            // layer's current value again.
            RaisePropertyChanged(nameof(Conductivity));
        }
    }
    public double Conductivity
    {
        get => _layer.Conductivity;
        set
        {
            if (_layer.Conductivity != value)
            {
                _layer.Conductivity = value;
                var script = BoundaryConditionsLayerEditCommand.Instance.ToScript(new Tuple<AmMoistureTemperatureBoundary, int, string, object>(Layer.Condition, Id, nameof(Layer.Conductivity), value));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                RaisePropertyChanged(nameof(Conductivity));
            }
        }
    }

    public double Thickness
    {
        get => _layer.Thickness;
        set
        {
            if (_layer.Thickness != value)
            {
                _layer.Thickness = value;
                var script = BoundaryConditionsLayerEditCommand.Instance.ToScript(new Tuple<AmMoistureTemperatureBoundary, int, string, object>(Layer.Condition, Id, nameof(Layer.Thickness), value));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                RaisePropertyChanged(nameof(Thickness));
            }
        }
    }

    public bool Enabled
    {
        get => _layer.Enabled;
        set
        {
            if (_layer.Enabled != value)
            {
                _layer.Enabled = value;
                var script = BoundaryConditionsLayerEditCommand.Instance.ToScript(new Tuple<AmMoistureTemperatureBoundary, int, string, object>(Layer.Condition, Id, nameof(Layer.Enabled), value));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                RaisePropertyChanged(nameof(Enabled));
            }
        }
    }

    #endregion properties

    protected override void SetLabels()
    {
        // Labels and rules are the layer's own collections, so validation follows whatever the
        // layer defines.
        _propertyLabels = _layer.PropertyLabels;
    }

    protected override void SetRules()
    {
        _rules = _layer.Rules;
    }

    public override bool ValidateAll()
    {
        // The layer is exposed through ActiveState only for the duration of the base pass and
        // cleared afterwards, the same bracket the property handler uses.
        ActiveState.ValidatedObject = Layer;
        var b = base.ValidateAll();
        ActiveState.ValidatedObject = null;
        return b;
    }

    private void InsulatingLayerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // HasErrors notifications are skipped so that a change in error state does not start
        // another validation pass.
        if (e.PropertyName == nameof(HasErrors))
        {
            return;
        }
        ActiveState.ValidatedObject = Layer;
        Validate(e.PropertyName);
        ActiveState.ValidatedObject = null;
    }

    private InsulatingLayer _layer;
}
