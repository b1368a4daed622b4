using System;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command class for a check topology operation on the geometry.
    /// </summary>
    public sealed class GeometryTopologyCheckCommand : BaseCommand
    {
        #region Singleton

        /// <summary>
        /// The instance of this singleton command.
        /// </summary>
        private static readonly GeometryTopologyCheckCommand _instance;

        /// <summary>
        /// Creates the static instance of the command.
        /// </summary>
        static GeometryTopologyCheckCommand()
        {
            _instance = new GeometryTopologyCheckCommand();
        }

        /// <summary>
        /// Hidden default constructor to prevent the creation of an instance from outside.
        /// </summary>
        private GeometryTopologyCheckCommand()
        {
        }

        /// <summary>
        /// The unique public instance object of this singleton command class.
        /// Note: thread-safe due to the static constructor level instantiation.
        /// </summary>
        /// <value>The instance of the command.</value>
        public static GeometryTopologyCheckCommand Instance
        {
            get
            {
                return GeometryTopologyCheckCommand._instance;
            }
        }

        #endregion Singleton
        #region BaseCommand overrides

        /// <summary>
        /// Actually executes the command functionality.
        /// </summary>
        /// <param name="parameter">A parameter usually passed by the command source.</param>
        protected override void DoExecute(object parameter)
        {
            // The check runs only when no parameter is passed.
            if (parameter == null)
                this.validateGeometry();
        }

        /// <summary>
        /// Validates the topology errors of the geometry.
        /// </summary>
        private void validateGeometry()
        {
            Log log = LoggingCenter.Instance.CreateLog(LogType.GeometryControl);
            // The validator reports through ActiveState.Log, so the log must be set before the
            // check starts and is cleared once the event is closed.
            ActiveState.Log = log;

            MessageCenter.Instance.StartEventMessage("Start validating data topology...");
            log.StartEvent("Start validating data topology...");

            using (new WaitCursor())
            {
                // Passing false asks only for a check, so the geometry is left unchanged and the
                // findings go into the active log.
                TopologyValidator.CheckCompleteGeometryValidity(false);
            }

            // The summary text is built by the log from the records it collected during the check.
            string resultMessage = log.GetResultMessage("Validating data topology");
            MessageType resultMessageType = log.ResultMessageType;

            // The message center and the log both receive the same result text and type, so the
            // on-screen report matches the stored log.
            MessageCenter.Instance.EndEventMessage(resultMessage, messageType: resultMessageType, seeLog: log);
            log.EndEvent(resultMessage, messageType: resultMessageType);

            ActiveState.Log = null;
            // The view is redrawn after the log is released so that any highlighting based on the
            // check is shown.
            this.RaiseForceToRedraw();
        }

        #endregion BaseCommand overrides
    }
}
