/*
 * Lets the user edit snap settings on a working copy before committing them to the shared settings
 * object. setupProperties copies the snap length and five snap flags from _settingsObject into
 * bindable properties, and the UI edits only those properties. ApplyChanges then snapshots the
 * stored values, writes the properties back, and passes the property names and old values to
 * writeScriptForChangedValues, so the snapshot must come before the writes.
 */
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Settings;

using AtenaStudio.ObjectModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class ModellingSnapsUSViewModel : SharedSettingsAbstractViewModel
	{
		public ModellingSnapsUSViewModel(bool isUserPreferences) : base(isUserPreferences)
		{
			// Fills the bound properties from the stored settings so the view opens showing the
			// current values.
			setupProperties();
		}

		protected override void setupProperties()
		{
			SnapAroundCursorLength = _settingsObject.SnapLength;
			// Each flag is tested on its own, e.g. a stored SnapType of Grid|Points makes
			// SnapToGrid and SnapToPoints true and the other three false.
			SnapToGrid = _settingsObject.SnapType.HasFlag(SnapTypes.Grid);
			SnapToPoints = _settingsObject.SnapType.HasFlag(SnapTypes.Points);
			SnapToCurveMidPoints = _settingsObject.SnapType.HasFlag(SnapTypes.CurveMidPoints);
			SnapToSurfaceCenters = _settingsObject.SnapType.HasFlag(SnapTypes.SurfaceCenters);
			SnapToSolidCenters = _settingsObject.SnapType.HasFlag(SnapTypes.SolidCenters);
		}

		public override void ApplyChanges()
		{
			// The same names drive both the snapshot and the change script, so they must match the
			// settings assigned below.
			var propertyNames = new string[] { nameof(_settingsObject.SnapLength), nameof(_settingsObject.SnapType) };
			// Must run before any assignment, or the captured old values would already be the new
			// ones.
			saveValues(propertyNames, out object[] oldValues);

			_settingsObject.SnapLength = SnapAroundCursorLength;


			// Rebuilt from None so that unchecked boxes drop their flags; e.g. stored Grid|Points
			// with only SnapToPoints checked yields Points.
			_settingsObject.SnapType = SnapTypes.None;
			if (SnapToGrid) _settingsObject.SnapType |= SnapTypes.Grid;
			if (SnapToPoints) _settingsObject.SnapType |= SnapTypes.Points;
			if (SnapToCurveMidPoints) _settingsObject.SnapType |= SnapTypes.CurveMidPoints;
			if (SnapToSurfaceCenters) _settingsObject.SnapType |= SnapTypes.SurfaceCenters;
			if (SnapToSolidCenters) _settingsObject.SnapType |= SnapTypes.SolidCenters;

			// Runs after both the length and the flags have been written, so it sees the old and
			// new values.
			writeScriptForChangedValues(propertyNames, oldValues);
		}

		private int _snapAroundCursorLength;
		public int SnapAroundCursorLength
		{
			get => _snapAroundCursorLength;
			set
			{
				// The guard raises PropertyChanged only on a real change, including when
				// setupProperties loads values.
				if (_snapAroundCursorLength != value)
				{
					_snapAroundCursorLength = value;
					RaisePropertyChanged(() => SnapAroundCursorLength);
				}
			}
		}

		private bool _snapToGrid;
		public bool SnapToGrid
		{
			get => _snapToGrid;
			set
			{
				if (_snapToGrid != value)
				{
					_snapToGrid = value;
					RaisePropertyChanged(() => SnapToGrid);
				}
			}
		}

		private bool _snapToPoints;
		public bool SnapToPoints
		{
			get => _snapToPoints;
			set
			{
				if (_snapToPoints != value)
				{
					_snapToPoints = value;
					RaisePropertyChanged(() => SnapToPoints);
				}
			}
		}

		private bool _snapToCurveMidPoints;
		public bool SnapToCurveMidPoints
		{
			get => _snapToCurveMidPoints;
			set
			{
				if (_snapToCurveMidPoints != value)
				{
					_snapToCurveMidPoints = value;
					RaisePropertyChanged(() => SnapToCurveMidPoints);
				}
			}
		}

		private bool _snapToSurfaceCenters;
		public bool SnapToSurfaceCenters
		{
			get => _snapToSurfaceCenters;
			set
			{
				if (_snapToSurfaceCenters != value)
				{
					_snapToSurfaceCenters = value;
					RaisePropertyChanged(() => SnapToSurfaceCenters);
				}
			}
		}

		private bool _snapToSolidCenters;
		public bool SnapToSolidCenters
		{
			get => _snapToSolidCenters;
			set 
			{
				if (_snapToSolidCenters != value)
				{
					_snapToSolidCenters = value;
					RaisePropertyChanged(() => SnapToSolidCenters);
				}
			} 
		}
	}
}
