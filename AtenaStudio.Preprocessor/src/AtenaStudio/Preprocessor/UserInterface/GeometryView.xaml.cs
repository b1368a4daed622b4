/*
 * Lists the geometric model's points, curves, surfaces and solids in a grid, and keeps the
 * selection flag of each stored entity in step with the rows selected there. On each selection
 * change, every added and removed row is matched by Id to its entity in the DataCenter, which is
 * marked selected or unselected. Listeners are told only if a flag actually changed. The
 * constructor subscribes to static change events on the entity types, and Dispose must remove
 * those same subscriptions.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for GeometryView.xaml
	/// </summary>
	public partial class GeometryView : CollectionUserControl
	{
		#region Constructors

		public GeometryView()
			: base(Collections.EntityDataTypes.GmObject)
		{
			InitializeComponent();
			// Deletion starts disabled because no row is selected yet.
			deleteButton.IsEnabled = false;

			// These are static events, so the view stays referenced by them until Dispose
			// unsubscribes; only simple curves and surfaces report local coordinate system
			// visibility.
			GmPoint.IsVisibleChanged += Item_IsVisibleChanged;
			GmPoint.IsShownLabelChanged += Item_IsShownLabelChanged;
			GmCurve.IsVisibleChanged += Item_IsVisibleChanged;
			GmCurve.IsShownLabelChanged += Item_IsShownLabelChanged;
			GmSimpleCurve.IsShownLCSsChanged += Item_IsShownLCSsChanged;
			GmSurface.IsVisibleChanged += Item_IsVisibleChanged;
			GmSurface.IsShownLabelChanged += Item_IsShownLabelChanged;
			GmSurface.IsShownLCSsChanged += Item_IsShownLCSsChanged;
			GmSolid.IsVisibleChanged += Item_IsVisibleChanged;
			GmSolid.IsShownLabelChanged += Item_IsShownLabelChanged;
		}

		#endregion Constructors

		#region Events handlers

		public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selection changes raised while the control is being torn down are ignored, so the
			// DataCenter is not touched then.
			if (IsDisposing)
				return;
			WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, null, null, deleteButton, null);

			// The non-short-circuit | makes both calls run, so removed rows are deselected even
			// when added rows already require the notification.
			if (processAddedOrRemovedItems(e.AddedItems, true) | processAddedOrRemovedItems(e.RemovedItems, false))
				RaiseSelectedRowsChanged(e.AddedItems);
		}

		private bool processAddedOrRemovedItems(IList items, bool selectStatus) // Returns true if we need to call RaiseSelectedRowsChanged(e.AddedItems).
		{
			bool raiseSelectedRowsChanged = false;
			foreach (var addedItem in items)
			{
				// A row may be checked against all four entity kinds; each match is looked up by
				// Id so the stored DataCenter instance, not the row object, gets the flag, and
				// rows whose Id is absent are skipped.
				if (addedItem is IProjectEntity)
				{
					GmPoint gmPoint = addedItem as GmPoint;
					if (gmPoint != null && DataCenter.Instance.GmPoints.ContainsKey(gmPoint.Id))
						raiseSelectedRowsChanged |= DataCenter.Instance.GmPoints[gmPoint.Id].SetSelected(selectStatus);

					GmCurve gmCurve = addedItem as GmCurve;
					if (gmCurve != null && DataCenter.Instance.GmCurves.ContainsKey(gmCurve.Id))
						raiseSelectedRowsChanged |= DataCenter.Instance.GmCurves[gmCurve.Id].SetSelected(selectStatus);

					GmSurface gmSurface = addedItem as GmSurface;
					if (gmSurface != null && DataCenter.Instance.GmSurfaces.ContainsKey(gmSurface.Id))
						raiseSelectedRowsChanged |= DataCenter.Instance.GmSurfaces[gmSurface.Id].SetSelected(selectStatus);

					GmSolid gmSolid = addedItem as GmSolid;
					if (gmSolid != null && DataCenter.Instance.GmSolids.ContainsKey(gmSolid.Id))
						raiseSelectedRowsChanged |= DataCenter.Instance.GmSolids[gmSolid.Id].SetSelected(selectStatus);
				}
			}
			// True when at least one SetSelected call reported a change; an empty list gives
			// false.
			return raiseSelectedRowsChanged;
		}

		public override void Dispose()
		{
			base.Dispose();

			// Must mirror the constructor's subscriptions exactly, otherwise the static events
			// keep this disposed view alive and keep calling it.
			GmPoint.IsVisibleChanged -= Item_IsVisibleChanged;
			GmPoint.IsShownLabelChanged -= Item_IsShownLabelChanged;
			GmCurve.IsVisibleChanged -= Item_IsVisibleChanged;
			GmCurve.IsShownLabelChanged -= Item_IsShownLabelChanged;
			GmSimpleCurve.IsShownLCSsChanged -= Item_IsShownLCSsChanged;
			GmSurface.IsVisibleChanged -= Item_IsVisibleChanged;
			GmSurface.IsShownLabelChanged -= Item_IsShownLabelChanged;
			GmSurface.IsShownLCSsChanged -= Item_IsShownLCSsChanged;
			GmSolid.IsVisibleChanged -= Item_IsVisibleChanged;
			GmSolid.IsShownLabelChanged -= Item_IsShownLabelChanged;
		}

		#endregion Events handlers
	}
}
