/*
 * Holds point-selection settings as public fields. A new instance starts not Initialized, with
 * SelectionEntityType None, MaxNumberOfSelectedEntities -1, SelectPre control mode, and both flags
 * off.
 */
using AtenaStudio.Preprocessor.Graphics;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class SelectPointProperties
	{
        public SelectionEntityType SelectionEntityType;
		public int MaxNumberOfSelectedEntities;
		public global::AtenaStudio.Graphics.SceneControlMode ControlMode;
		public bool AutoSwitchPlaceAndSelect;
		public bool DrawPointUnderCursor;
		public bool Initialized;

        public SelectPointProperties()
		{
			Initialized = false;
			SelectionEntityType = SelectionEntityType.None;
			MaxNumberOfSelectedEntities = -1;
			ControlMode = AtenaStudio.Graphics.SceneControlMode.SelectPre;
			AutoSwitchPlaceAndSelect = false;
			DrawPointUnderCursor = false;
        }
    }
}
