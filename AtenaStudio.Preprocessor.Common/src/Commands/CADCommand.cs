/*
 * A base for interactive CAD commands that holds lists of drawn objects, temporary objects and
 * text, coordinate systems and highlights while the command runs. Exit runs the base exit first
 * and then empties the object and text lists and the coordinate systems. It then resets the
 * cursor-related active-state flags, turns off fast mode and asks for a redraw.
 */
using AtenaStudio.Preprocessor.Messaging;
using System.Collections.Generic;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public abstract class CADCommand : InteractiveCommand
    {
        /// <summary>
        /// Objects the command draws; ClearDBOsAndTempDBOs calls Clear on each one and then empties
        /// the list.
        /// </summary>
        public List<DBO> DBOs = new List<DBO>();
        public List<DBO> TempDBOs = new List<DBO>();
        /// <summary>
        /// Text labels, each anchored at a 3D point; they are emptied together with the temporary
        /// objects.
        /// </summary>
        public List<(CcPoint3d point, string text)> TempText = new List<(CcPoint3d point, string text)>();
        /// <summary>
        /// These are cleared directly in Exit, so an override of ClearDBOsAndTempDBOs does not
        /// change what happens to them.
        /// </summary>
        public List<CcCoordinateSystem> TempCoordinateSystems = new List<CcCoordinateSystem>();
        public List<HighlightedDBO> HighlightedDBOs = new List<HighlightedDBO>();

        protected CADCommand(string undoRedoText) : base(undoRedoText) { }


        protected override void StartCommand(object param)
        {
            base.StartCommand(param);
        }

        public override void Exit()
        {
            base.Exit();

            // Clearing comes after base.Exit, so the base exit still sees the lists filled.
            ClearDBOsAndTempDBOs();
            TempCoordinateSystems.Clear();

            //Clear active state
            ActiveState.DrawPointUnderCursor = false;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ActiveState.LastSelectedEntity = null;

            CcGlobals.DisableFastMode();
            // When a script is running, the unmark-all event is skipped; the redraw is raised
            // either way so the view drops the cleared objects.
            if (!ActiveState.Scripting)
                RaiseUnmarkedAll(null);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Each item's Clear runs before its list is emptied. An override that does not call base
        /// must empty DBOs, TempDBOs and TempText itself.
        /// </summary>
        protected virtual void ClearDBOsAndTempDBOs()
        {
            foreach (var item in DBOs)
            {
                item.Clear();
            }

            DBOs.Clear();

            foreach (var item in TempDBOs)
            {
                item.Clear();
            }

            TempDBOs.Clear();
            TempText.Clear();
        }

        /// <summary>
        /// Does nothing here; subclasses can override it.
        /// </summary>
        public virtual void Update()
        {
        }
    }
}
