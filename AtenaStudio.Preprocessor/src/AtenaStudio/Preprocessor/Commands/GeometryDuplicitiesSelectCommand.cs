/*
 * Runs an interactive mode in which only geometry can be picked, and after each selection change
 * refills a map from selected gm-objects to their duplicities. startInteraction sets the
 * geometry-only criterion, opens the command settings panel and starts with an empty map.
 * ReactOnSelectionChange then refills the map through DataCenter. The DontReactOnSelectionChange
 * flag is raised around that call and around Escape's clearing, so selection changes raised
 * meanwhile do not re-enter. Exit restores the "no entity type" criterion before leaving.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Provide a command that find and select duplicities in the geometry
    /// </summary>
    public sealed class GeometryDuplicitiesSelectCommand : InteractiveCommand
    {
        #region Singleton Initialization

        private static readonly GeometryDuplicitiesSelectCommand _instance;

        /// <summary>
        /// Class constructor.
        /// </summary>
        static GeometryDuplicitiesSelectCommand()
        {
            _instance = new GeometryDuplicitiesSelectCommand();
        }

        /// <summary>
        /// Access point to singleton instance.
        /// </summary>
        public static GeometryDuplicitiesSelectCommand Instance { get => _instance; }

        #endregion

		/// <summary>
		/// Contains the duplicities for the selected gm-objects.
		/// </summary>
		public Dictionary<GmObject, List<GmObject>> SelectedDuplicitiesMap = new Dictionary<GmObject, List<GmObject>>();

		private GeometryDuplicitiesSelectCommand() : base("Select duplicities")
        {
        }

        /// <summary>
        /// Command operation.
        /// </summary>
        /// <param name="parameter">ICommand parameter.</param>
        protected override void DoExecute(object parameter)
        {
            startInteraction();
        }

        protected override void startInteraction()
        {
            base.startInteraction();

            //select criterium
            SelectionManager.Instance.SelectOnlyGeometry(); //gm criterium
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.GeometryDuplicitiesSelect);

			// A new dictionary is assigned rather than clearing the old one, so any caller still
			// holding the previous map keeps its contents.
			SelectedDuplicitiesMap = new Dictionary<GmObject, List<GmObject>>();

            RaiseUnmarkedAll();
		}

        public override void ReactOnSelectionChange()
        {
            if (DontReactOnSelectionChange) return;

			// The map is emptied before refilling, so each selection change rebuilds it from
			// scratch and never keeps entries from the previous selection.
			SelectedDuplicitiesMap.Clear(); //clear

			DontReactOnSelectionChange = true;
			// The flag is set only around the filter call, so any selection change it triggers is
			// ignored instead of recursing into this method.
			DataCenter.Instance.FilterOnlySelectedGmDuplicities(SelectedDuplicitiesMap);
			DontReactOnSelectionChange = false;

			RaiseGeometrySelectionWasChanged();
        }

        public override void Escape()
        {
            // With something selected, Escape only clears the map and raises the unmark, redraw
            // and escaped notifications, and the command stays active; with nothing selected,
            // Escape exits.
            if (DataCenter.Instance.SelectedGmObjectsCount > 0)
            {
                DontReactOnSelectionChange = true;

                SelectedDuplicitiesMap.Clear();

                RaiseUnmarkedAll();
                RaiseForceToRedraw();
                
                RaiseWasEscaped();

                DontReactOnSelectionChange = false;
                return;
            }
            else
                Exit();
        }

        public override void Exit()
        {
            // This undoes the geometry-only criterion set in startInteraction before the base exit
            // runs.
            SelectionManager.Instance.SelectNoEntityType();

            base.Exit();
        }

		//----- MEMORABLE INTERFACE -----

		public override void Undo(CommandStamp stamp)
        {
            throw new NotImplementedException();
        }

        public override void Redo(CommandStamp stamp)
        {
            throw new NotImplementedException();
        }
    }
}
