using AtenaStudio.ObjectModel;
using AtenaStudio.ViewModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.IO;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
    /// <summary>
    /// Studio projects (.ccs) made by File > New project.
    /// </summary>
    [TestClass]
    public class StudioProjects {
        private static string tempFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// New project's OK with an input file chosen in the project's location saves the project with that input file.
        /// </summary>
        [STATestMethod]
        public void NewProjectWithInputFileInItsLocationSavesTheInputFile() {
            string folder = tempFolder();
            string inpFile = Path.Combine(folder, "model.inp");
            File.WriteAllText(inpFile, string.Empty);
            var viewModel = new NewProjectViewModel { Location = folder, ProjectName = "model", InputFile = inpFile };

            viewModel.OnOKExecute();
            Assert.AreEqual(inpFile, Project.LoadFromFile(Path.Combine(folder, "model" + Project.ProjectFileExtension)).InpFileFullPath);
        }
    }
}
