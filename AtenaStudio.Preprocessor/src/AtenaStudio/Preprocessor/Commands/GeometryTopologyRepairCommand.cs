using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command class for a repair topology operation on the geometry.
    /// </summary>
    public sealed class GeometryTopologyRepairCommand : BaseCommand
    {
        #region Singleton

        /// <summary>
        /// The instance of this singleton command.
        /// </summary>
        private static readonly GeometryTopologyRepairCommand _instance;

        /// <summary>
        /// Creates the static instance of the command.
        /// </summary>
        static GeometryTopologyRepairCommand()
        {
            _instance = new GeometryTopologyRepairCommand();
        }

        /// <summary>
        /// Hidden default constructor to prevent the creation of an instance from outside.
        /// </summary>
        private GeometryTopologyRepairCommand()
        {
        }

        /// <summary>
        /// The unique public instance object of this singleton command class.
        /// Note: thread-safe due to the static constructor level instantiation.
        /// </summary>
        /// <value>The instance of the command.</value>
        public static GeometryTopologyRepairCommand Instance
        {
            get
            {
                return GeometryTopologyRepairCommand._instance;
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
            // The command runs only without a parameter; any non-null parameter makes it do
            // nothing.
            if (parameter == null)
                this.repairGeometry();
        }

        /// <summary>
        /// Repairs the topology errors of the geometry.
        /// </summary>
        private void repairGeometry()
        {
            Log log = LoggingCenter.Instance.CreateLog(LogType.GeometryRepair);
            // The log is made active before any message is written so that everything during the
            // run lands in this one log.
            ActiveState.Log = log;

            MessageCenter.Instance.StartEventMessage("Start repair data topology...");
            log.StartEvent("Start repairing data topology...");

            // The wait cursor is disposed when the block ends, even if the validator throws.
            using (new WaitCursor())
            {
                // Passing true makes the validator repair as it checks; it writes its findings
                // into ActiveState.Log, which is why the log is assigned before this call.
                TopologyValidator.CheckCompleteGeometryValidity(true);
            }

            // The validator logs a Success record for each repaired item and an Error record for
            // each item it could not repair.
            int repaired = log.Records.Count(r => r.MessageType == MessageType.Success);
            int unrepaired = log.Records.Count(r => r.MessageType == MessageType.Error);
            // Any single FatalError record marks the whole run as fatal; repaired and unrepaired
            // counts are still reported alongside it.
            string fatal = log.Records.Count(r => r.MessageType == MessageType.FatalError) > 0 ? " with fatal error" : string.Empty;

            string resultMessage =
                string.Format("Repairing data topology finished{0}. {1} repaired, {2} unrepaired.", fatal, repaired, unrepaired);

            MessageType resultMessageType = log.ResultMessageType;

            MessageCenter.Instance.EndEventMessage(resultMessage, messageType: resultMessageType, seeLog: log);
            log.EndEvent(resultMessage, messageType: resultMessageType);

            // Clearing the active log stops later operations from writing into a log whose event
            // has already ended.
            ActiveState.Log = null;
            this.RaiseForceToRedraw();
        }

        #endregion BaseCommand overrides
    }
}
