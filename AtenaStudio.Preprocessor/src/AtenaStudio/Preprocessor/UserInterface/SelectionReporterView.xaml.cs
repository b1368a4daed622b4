/*
 * Keeps a selection summary panel in step with the selection held by DataCenter.Instance. The
 * constructor hooks one refresh method, updateText, to four selection-change events, and each of
 * them triggers a full rebuild rather than an incremental change. updateText adds up a total count
 * for a short badge and a labelled heading. It then fills a count block and an id-list block for
 * each category of selectable object through the shared helper setupTextBlocks.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface;

public partial class SelectionReporterView : UserControl
{
	public SelectionReporterView()
	{
		// Must run before the subscriptions and the first refresh, because it creates the named
		// text blocks that updateText writes to.
		InitializeComponent();
		ModelViewControl.SelectionWasDone += updateText;
		DataCenter.SelectOrUnselectAllWasDone += updateText;
		CollectionUserControl.SelectedRowsChanged += CollectionUserControl_SelectedRowsChanged;
		CollectionViewModel.StaticSelectAllSwitchChanged += updateText;
		// Fills the panel once at construction so that it reflects any selection that existed
		// before one of the events fires.
		updateText();
	}

	/// <summary>
	/// Adapts the row-list event to the parameterless refresh; the passed rows are ignored and
	/// everything is re-read from DataCenter.
	/// </summary>
	private void CollectionUserControl_SelectedRowsChanged(IList obj)
	{
		updateText();
	}

	/// <summary>
	/// Writes the count in the form "(n) :", for example ids {3, 7, 9} give "(3) :", and passes the
	/// ids with fixed arguments to the comma-joining helper. An empty selection gives "(0) :".
	/// </summary>
	private void setupTextBlocks(TextBlock countBlock, TextBlock idsBlock, int[] ids)
	{
		countBlock.Text = "(" + ids.Length + ") :";
		idsBlock.Text = ids.ToStringSeparatedByComma(null, null, true, 50, null);
	}

	private void updateText()
	{
		// Layers are counted separately and added, because the first property's name says it
		// excludes them. For example, 120 entities plus 2 layers gives 122.
		int num = DataCenter.Instance.SelectedObjectsExceptLayersCount + DataCenter.Instance.SelectedLayers.Count();
		// The badge is capped at two digits, so 122 shows ">99" while 99 shows "99". The heading
		// on the next lines still shows the full number.
		string text = ((num >= 100) ? ">99" : num.ToString());
		SelectionReporterTextBlock.Text = "(" + text + ")";
		selectedEntitiesLabel.Text = $"Selected entities ({num}):";
		// Every category below follows the same pattern: project the selected objects to their Id
		// values, then fill one count block and one id block.
		setupTextBlocks(SelectedGlobalParametersCountBox, SelectedGlobalParameterIdsBox, DataCenter.Instance.SelectedGlobalParameters.Select((GlobalParameters.GlobalParameter p) => p.Id).ToArray());
		setupTextBlocks(SelectedPointsCountBox, SelectedPointIdsBox, DataCenter.Instance.SelectedGmPoints.Select((Data.GeometricModel.GmPoint p) => p.Id).ToArray());
		setupTextBlocks(SelectedCurvesCountBox, SelectedCurveIdsBox, DataCenter.Instance.SelectedGmCurves.Select((Data.GeometricModel.GmCurve p) => p.Id).ToArray());
		setupTextBlocks(SelectedSurfacesCountBox, SelectedSurfaceIdsBox, DataCenter.Instance.SelectedGmSurfaces.Select((Data.GeometricModel.GmSurface p) => p.Id).ToArray());
		setupTextBlocks(SelectedSolidsCountBox, SelectedSolidIdsBox, DataCenter.Instance.SelectedGmSolids.Select((Data.GeometricModel.GmSolid p) => p.Id).ToArray());
		setupTextBlocks(SelectedInterfaces2dCountBox, SelectedInterfaces2dIdsBox, DataCenter.Instance.SelectedGmInterfaces2d.Select((Data.GeometricModel.GmInterface2d p) => p.Id).ToArray());
		setupTextBlocks(SelectedInterfaces3dCountBox, SelectedInterfaces3dIdsBox, DataCenter.Instance.SelectedGmInterfaces3d.Select((Data.GeometricModel.GmInterface3d p) => p.Id).ToArray());
		setupTextBlocks(SelectedMaterialsCountBox, SelectedMaterialIdsBox, DataCenter.Instance.SelectedMaterials.Select((Data.Materials.Material p) => p.Id).ToArray());
		setupTextBlocks(SelectedElementTypesCountBox, SelectedElementTypesIdsBox, DataCenter.Instance.SelectedElementTypes.Select((Data.ElementTypes.ElementType p) => p.Id).ToArray());
		setupTextBlocks(SelectedFEMeshSizeParamsCountBox, SelectedFEMeshSizeParamIdsBox, DataCenter.Instance.SelectedFEMeshSizeParams.Select((Data.T3d.FEMeshSizeParams p) => p.Id).ToArray());
		setupTextBlocks(SelectedFEMeshTypeParamsCountBox, SelectedFEMeshTypeParamIdsBox, DataCenter.Instance.SelectedFEMeshTypeParams.Select((Data.T3d.FEMeshTypeParams p) => p.Id).ToArray());
		setupTextBlocks(SelectedFEMeshAdvancedParamsCountBox, SelectedFEMeshAdvancedParamIdsBox, DataCenter.Instance.SelectedFEMeshAdvancedParams.Select((Data.T3d.FEMeshAdvancedParams p) => p.Id).ToArray());
		setupTextBlocks(SelectedFEMeshExtrusionParamsCountBox, SelectedFEMeshExtrusionParamIdsBox, DataCenter.Instance.SelectedFEMeshExtrusionParams.Select((Data.T3d.FEMeshExtrusionParams p) => p.Id).ToArray());
		setupTextBlocks(SelectedLoadCasesCountBox, SelectedLoadCaseIdsBox, DataCenter.Instance.SelectedAmLoadCases.Select((Data.AnalyticModel.AmLoadCase p) => p.Id).ToArray());
		setupTextBlocks(SelectedBoundaryConditionsCountBox, SelectedBoundaryConditionIdsBox, DataCenter.Instance.SelectedAmConditions.Select((Data.AnalyticModel.AmCondition p) => p.Id).ToArray());
		setupTextBlocks(SelectedMonitorsCountBox, SelectedMonitorIdsBox, DataCenter.Instance.SelectedAmMonitors.Select((Data.AnalyticModel.AmMonitor p) => p.Id).ToArray());
		setupTextBlocks(SelectedTasksCountBox, SelectedTaskIdsBox, DataCenter.Instance.SelectedAmTasks.Select((Data.AnalyticModel.AmTask p) => p.Id).ToArray());
		setupTextBlocks(SelectedSolutionParametersCountBox, SelectedSolutionParameterIdsBox, DataCenter.Instance.SelectedAmParameters.Select((Data.AnalyticModel.AmParameters p) => p.Id).ToArray());
		setupTextBlocks(SelectedFunctionsCountBox, SelectedFunctionIdsBox, DataCenter.Instance.SelectedAmFunctions.Select((Data.AnalyticModel.AmFunction p) => p.Id).ToArray());
		// Layers get their own list here even though they are already part of the combined total
		// above.
		setupTextBlocks(SelectedLayersCountBox, SelectedLayerIdsBox, DataCenter.Instance.SelectedLayers.Select((Data.Layer p) => p.Id).ToArray());
	}
}
