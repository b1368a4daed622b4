using System.IO;
using System.Windows;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.UnitTests.Project
{
    [TestClass]
    public class ProjectNew
    {
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Clearing the project resets the window manager's views, so the main window is built
            // as the program builds it.
            if (Application.Current == null) new App();
            if (PreWindowManager.Instance == null) new MainWindow();
        }

        [TestMethod]
        public void NewProjectKeepsWhatTheDialogSet()
        {
            // What the new-project dialog writes before ProjectNewCommand clears the old project.
            var units = UnitsConverter.GetDefaultUnitsBaseSystem(AnalysisType.Transport);
            ProjectSettings.Instance.ProjectName = "NewProjectTest";
            ProjectSettings.Instance.ProjectDirectoryPath = Path.GetTempPath();
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
            ProjectSettings.Instance.UnitsBaseSystem = units;

            ProjectHelper.ClearAll(false, false);

            Assert.AreEqual("NewProjectTest", ProjectSettings.Instance.ProjectName);
            Assert.AreEqual(Path.GetTempPath(), ProjectSettings.Instance.ProjectDirectoryPath);
            Assert.AreEqual(AnalysisType.Transport, ProjectSettings.Instance.AnalysisType);
            Assert.AreEqual(SpaceType.Atena2D, ProjectSettings.Instance.SpaceType);
            Assert.AreEqual(units, ProjectSettings.Instance.UnitsBaseSystem);
            // The analysis type survived, so the project starts with its default contents.
            Assert.IsTrue(DataCenter.Instance.Layers.Count > 0);
        }
    }
}
