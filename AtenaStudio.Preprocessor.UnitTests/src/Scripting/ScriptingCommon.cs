/*
 * Shared test helper that optionally clears the data center layers, checks geometry topology,
 * undoes the last command, and then asserts that the data center and the script history are both
 * empty.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UnitTests.Serialization;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    public static class ScriptingCommon
    {
        #region Public methods

        /// <summary>
        /// Calls undo on the last command and asserts the data center is empty.
        /// </summary>
        /// <param name="clearLayers"></param>
        public static void UndoLastAndAsserts(bool clearLayers = true)
        {
            if (clearLayers)
                DataCenter.Instance.Layers.Clear();

            DeserializeHelper.CheckGeometryTopology();

            // Undo runs after the topology check, so the check sees the state the test produced;
            // the command parameter is null.
            UndoCommand.Instance.Execute(null);

            Assert.IsTrue(DataCenter.Instance.IsEmpty);
            Assert.IsTrue(ScriptManager.Instance.ScriptHistory.History.Count == 0);
        }

        #endregion
    }
}
