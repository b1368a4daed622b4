using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.ViewModel;

/// <summary>
/// Command shelf view model which allows user to select duplicities in currently edited CAD
/// </summary>
public class GeometryDuplicitiesSelectCSViewModel : PreDialogViewModel
{
    #region Private members
    /// <summary>
    /// Instance of interactive command this shell is shown for
    /// </summary>
    private GeometryDuplicitiesSelectCommand _cadCommand;
    #endregion

    public GeometryDuplicitiesSelectCSViewModel()
    {
        _cadCommand = GeometryDuplicitiesSelectCommand.Instance;

        // Both selection changes and escape refresh the texts, because either can change the
        // duplicities map the labels are built from.
        InteractiveCommand.GeometrySelectionWasChanged += GeometryDuplicitiesSelectCommand_GeometrySelectionWasChanged;
        InteractiveCommand.WasEscaped += GeometryDuplicitiesSelectCommand_WasEscaped;
    }

    private void GeometryDuplicitiesSelectCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
    {
        updateDuplicitiesText();
    }

    private void GeometryDuplicitiesSelectCommand_WasEscaped(object sender, EventArgs e)
    {
        updateDuplicitiesText();
    }

    /// <summary>
    /// Update text properties represetning points, curves, surfaces, solids and interfaces ids and duplicities text
    /// </summary>
    private void updateDuplicitiesText()
    {
        // Every label and duplicity property is computed on read, so raising change notifications
        // is the only way the view picks up a new map.
        RaisePropertyChanged("PointsLabel", true);
        RaisePropertyChanged("CurvesLabel", true);
        RaisePropertyChanged("SurfacesLabel", true);
        RaisePropertyChanged("SolidsLabel", true);
        RaisePropertyChanged("Interfaces2dLabel", true);
        RaisePropertyChanged("Interfaces3dLabel", true);
        RaisePropertyChanged("PointDuplicities", true);
        RaisePropertyChanged("CurveDuplicities", true);
        RaisePropertyChanged("SurfaceDuplicities", true);
        RaisePropertyChanged("SolidDuplicities", true);
        RaisePropertyChanged("Interface2dDuplicities", true);
        RaisePropertyChanged("Interface3dDuplicities", true);
    }

    /// <summary>
    /// Setup duplicity text by indexes
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    private String setupDuplicityText<T>()
        where T : GmObject
    {
        // With no map this returns null, while setupGeometryLabel returns an empty string.
        if (_cadCommand.SelectedDuplicitiesMap == null)
            return null;

        StringBuilder sb = new StringBuilder();

        bool textAdded = false;

        // Each entry maps one object to its duplicates and gives "(keyId, ids), ", for example key
        // 3 with duplicates 7 and 9 gives "(3, 7, 9), ".
        foreach (var kvp in _cadCommand.SelectedDuplicitiesMap.Where(p => p.Key is T))
        {
            sb.FormatAppend("({0}, {1}), ", kvp.Key.Id, ConvertHelper.ToStringSeparatedByComma(kvp.Value.Select(p => p.Id).ToArray()));
            textAdded = true;
        }

        // Removes the trailing ", " left by the last entry; with no matching entries nothing is
        // removed and the result is empty.
        if (textAdded)
            sb.Remove(sb.Length - 2, 2);

        return sb.ToString();
    }

    /// <summary>
    /// Setup label, which represents count and type of geometry in string
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    private string setupGeometryLabel<T>()
        where T : GmObject
    {
        // With no map the label is empty rather than showing a zero count.
        if (_cadCommand.SelectedDuplicitiesMap == null)
            return String.Empty;

        string label = String.Empty;

        // Any other GmObject type leaves the label empty but still gets a count.
        if (typeof(T) == typeof(GmPoint))
            label = "Points";
        else if (typeof(T) == typeof(GmCurve))
            label = "Curves";
        else if (typeof(T) == typeof(GmSurface))
            label = "Surfaces";
        else if (typeof(T) == typeof(GmSolid))
            label = "Solids";
        else if (typeof(T) == typeof(GmInterface2d))
            label = "Interfaces 2d";
        else if (typeof(T) == typeof(GmInterface3d))
            label = "Interfaces 3d";

        int count = 0;

        foreach (var kvp in _cadCommand.SelectedDuplicitiesMap)
        {
            // The "is" test also matches subclasses of T, so derived types are counted under their
            // base label.
            if (kvp.Key is T)
            {
                // Counts the key object plus each of its duplicates, for example key 3 with
                // duplicates 7 and 9 adds 3.
                count += kvp.Value.Count + 1;
            }
        }

        return String.Format("{0} ({1}):", label, count);
    }

    #region View model data part
    /// <summary>
    /// Gets label with count of duplicate points
    /// </summary>
    public string PointsLabel => setupGeometryLabel<GmPoint>();

    /// <summary>
    /// Gets label with count of duplicate curves
    /// </summary>
    public string CurvesLabel => setupGeometryLabel<GmCurve>();

    /// <summary>
    /// Gets label with count of duplicate surfaces
    /// </summary>
    public string SurfacesLabel => setupGeometryLabel<GmSurface>();

    /// <summary>
    /// Gets label with count of duplicate solids
    /// </summary>
    public string SolidsLabel => setupGeometryLabel<GmSolid>();

    /// <summary>
    /// Gets label with count of duplicate interfaces 2d
    /// </summary>
    public string Interfaces2dLabel => setupGeometryLabel<GmInterface2d>();

    /// <summary>
    /// Gets label with count of duplicate interfaces 3d
    /// </summary>
    public string Interfaces3dLabel => setupGeometryLabel<GmInterface3d>();

    /// <summary>
    /// Gets duplicity text for points, the text is in form (key, value.1, value.2, ...)
    /// </summary>
    public string PointDuplicities => setupDuplicityText<GmPoint>();

    /// <summary>
    /// Gets duplicity text for curves, the text is in form (key, value.1, value.2, ...)
    /// </summary>
    public string CurveDuplicities => setupDuplicityText<GmCurve>();

    /// <summary>
    /// Gets duplicity text for surfaces, the text is in form (key, value.1, value.2, ...)
    /// </summary>
    public string SurfaceDuplicities => setupDuplicityText<GmSurface>();

    /// <summary>
    /// Gets duplicity text for solids, the text is in form (key, value.1, value.2, ...)
    /// </summary>
    public string SolidDuplicities => setupDuplicityText<GmSolid>();

    /// <summary>
    /// Gets duplicity text for interfaces 2d, the text is in form (key, value.1, value.2, ...)
    /// </summary>
    public string Interface2dDuplicities => setupDuplicityText<GmInterface2d>();

    /// <summary>
    /// Gets duplicity text for interfaces 3d, the text is in form (key, value.1, value.2, ...)
    /// </summary>
    public string Interface3dDuplicities => setupDuplicityText<GmInterface3d>();
    #endregion

    protected override void OKExecute()
    {
        // OK applies the selection first and only then exits the command.
        _cadCommand.Apply();
        _cadCommand.Exit();
        base.OKExecute();
    }

    protected override void ApplyExecute()
    {
        _cadCommand.Apply();
        base.ApplyExecute();
    }

    protected override void CancelExecute()
    {
        // Cancel exits without applying.
        _cadCommand.Exit();
        base.CancelExecute();
    }

    protected override void Dispose(bool dispose)
    {
        // Detaches the static event handlers attached in the constructor; this shelf has no
        // selector template to dispose.
        InteractiveCommand.GeometrySelectionWasChanged -= GeometryDuplicitiesSelectCommand_GeometrySelectionWasChanged;
        InteractiveCommand.WasEscaped -= GeometryDuplicitiesSelectCommand_WasEscaped;

        base.Dispose(dispose);
    }
}
