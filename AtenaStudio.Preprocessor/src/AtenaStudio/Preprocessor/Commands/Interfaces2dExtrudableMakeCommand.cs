/*
 * Single shared instance of the command, created once by the static constructor and reached
 * through Instance. Construction passes the undo/redo description to the base class and sets the
 * start and end message formats used by startInteraction and Exit.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    #region Main body

    public sealed partial class Interfaces2dExtrudableMakeCommand : CADCommand, IScriptable
    {

        #region Singleton

        private static readonly Interfaces2dExtrudableMakeCommand _instance;

        /// <summary>
        /// Explicit static constructor to tell C# compiler 
        /// not to mark type as before field init.
        /// </summary>
        static Interfaces2dExtrudableMakeCommand()
        {
            _instance = new Interfaces2dExtrudableMakeCommand();
        }

        /// <summary>
        /// Private constructor with undo/redo description.
        /// </summary>
        private Interfaces2dExtrudableMakeCommand() : base(AtenaStudio.Localization.Commands.Interfaces2dExtrudableMakeUndoRedo)
        {
            // The start format receives the key hints; the end format receives the fixed, unfixed
            // and already-extrudable totals in that order.
            _startInformation = AtenaStudio.Localization.Commands.Interfaces2dExtrudableMakeStartInfoFmt;
            _endInformation = AtenaStudio.Localization.Commands.Interfaces2dExtrudableMakeEndInfoFmt;
        }

        /// <summary>
        /// Every caller shares this one object, so the counters and prompt state are shared as
        /// well.
        /// </summary>
        public static Interfaces2dExtrudableMakeCommand Instance
        {
            get { return _instance; }
        }

        #endregion
    }

    #endregion

}
