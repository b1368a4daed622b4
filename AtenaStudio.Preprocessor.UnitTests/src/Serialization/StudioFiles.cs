using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RennoVex;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
    /// <summary>
    /// Files the studio writes and reads again: colour scales (.acs), diagrams and projects (.ccs).
    /// </summary>
    [TestClass]
    public class StudioFiles {
        private static string tempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);

        /// <summary>
        /// A standard scale stores no threshold values: they are interpolated on load, and its labels must show them.
        /// </summary>
        [TestMethod]
        public void StandardColorScaleSavedAndLoadedShowsItsThresholdValues() {
            string file = tempFile(".acs");
            new ColorScale(new ColorScaleSettings(5, 1, ResultType.Scalar) { ValueTrueMax = 10 }).SaveToFile(file);

            Assert.IsTrue(ColorScale.LoadFromFile(file, out ColorScale loaded, ResultType.Scalar));
            Assert.AreEqual("10", loaded.ColorScaleItems.First().ScaleValueString);
            Assert.AreEqual(">10", loaded.RichColorScaleItems.First().ScaleValueString);
        }

        /// <summary>
        /// A user scale saved before version 3 holds its colours in linear layout: with iso areas its last colour moves up one item.
        /// </summary>
        [TestMethod]
        public void OldUserColorScaleWithIsoAreasLoadsInIsoAreaLayout() {
            var element = new XElement("ColorScale", new XAttribute("VersionId", 2), new XAttribute("ColorScaleType", "User_defined"),
                new XAttribute("ThresholdNumber", 3), new XAttribute("DrawIsoAreas", true),
                new XElement("ColorScaleItem", new XAttribute("IsCheckedColor", true), new XAttribute("Color", "#FFFF0000")),
                new XElement("ColorScaleItem", new XAttribute("IsCheckedColor", true), new XAttribute("Color", "#FF00FF00")),
                new XElement("ColorScaleItem", new XAttribute("IsCheckedColor", true), new XAttribute("Color", "#FF0000FF")));

            ColorScale loaded = ColorScale.DeserializeFrom(element, null, ResultType.Scalar);
            Assert.AreEqual(System.Windows.Media.Colors.Blue, loaded.ColorScaleItems[1].ScaleColor);
        }

        /// <summary>
        /// With a single fixed colour at the top, a new threshold count gives every item below it that colour.
        /// </summary>
        [TestMethod]
        public void UserColorScaleWithOneFixedColourFillsItsNewItems() {
            var element = new XElement("ColorScale", new XAttribute("VersionId", 3), new XAttribute("ColorScaleType", "User_defined"),
                new XAttribute("ThresholdNumber", 3), new XAttribute("DrawIsoAreas", false),
                new XElement("ColorScaleItem", new XAttribute("IsCheckedColor", true), new XAttribute("Color", "#FFFF0000")),
                new XElement("ColorScaleItem", new XAttribute("IsCheckedColor", false), new XAttribute("Color", "#FFFF0000")),
                new XElement("ColorScaleItem", new XAttribute("IsCheckedColor", false), new XAttribute("Color", "#FFFF0000")));

            ColorScale loaded = ColorScale.DeserializeFrom(element, null, ResultType.Scalar);
            loaded.ThresholdNumber = 5;
            Assert.AreEqual(System.Windows.Media.Colors.Red, loaded.ColorScaleItems.Last().ScaleColor);
        }

        /// <summary>
        /// Diagram properties' Cancel copies the state saved at open back onto the diagram (DiagramPropertiesViewModel.SaveState/RestoreState).
        /// </summary>
        [TestMethod]
        public void DiagramPropertiesCancelKeepsTheSeries() {
            var diagram = new Diagram();
            diagram.DiagramSeries.Add(new DiagramSeries("S1"));
            var backupDiagram = new Diagram();
            ObjectMirror.CopyProperties(diagram, backupDiagram);
            diagram.DiagramSeries.Clear();

            ObjectMirror.CopyProperties(backupDiagram, diagram);
            Assert.AreEqual("S1", diagram.DiagramSeries.Single().Label);
        }

        /// <summary>
        /// A project with a diagram is saved and opened under a culture whose decimal separator is a comma.
        /// </summary>
        [TestMethod]
        public void DiagramNumbersReadBackUnderCommaDecimalCulture() {
            var culture = CultureInfo.CurrentCulture;
            try {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var diagram = new Diagram { PointSize = 1.5, UseXAutoMinValue = false, XMinValue = 0.25 };
                var document = new XDocument();
                using (var writer = document.CreateWriter()) {
                    diagram.Serialize(writer);
                }

                var opened = new Diagram();
                opened.DeserializeFrom(document.Root);
                Assert.AreEqual(1.5, opened.PointSize);
                Assert.AreEqual(0.25, opened.XMinValue);
            }
            finally {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The animation settings saved with a project under a comma decimal culture are read again when it is opened.
        /// </summary>
        [TestMethod]
        public void AnimationFpsReadBackUnderCommaDecimalCulture() {
            var culture = CultureInfo.CurrentCulture;
            try {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                AtenaStudio.ViewModel.AnimationCreatorViewModel.DeserializeFrom(new XElement("AnimationSettings", new XAttribute("FpsValue", "12.5")), null);
                var document = new XDocument();
                using (var writer = document.CreateWriter()) {
                    AtenaStudio.ViewModel.AnimationCreatorViewModel.Serialize(writer);
                }

                AtenaStudio.ViewModel.AnimationCreatorViewModel.DeserializeFrom(document.Root, null);
                Assert.AreEqual("12.5", (string)document.Root.Attribute("FpsValue"));
            }
            finally {
                CultureInfo.CurrentCulture = culture;
                AtenaStudio.ViewModel.AnimationCreatorViewModel.DeserializeFrom(new XElement("AnimationSettings", new XAttribute("FpsValue", "10")), null);
            }
        }

        /// <summary>
        /// Save As into another folder keeps the input file that the project named relative to its own folder.
        /// </summary>
        [TestMethod]
        public void SaveAsIntoAnotherFolderKeepsTheInputFile() {
            string inpFolder = Directory.CreateDirectory(tempFile(string.Empty)).FullName;
            string otherFolder = Directory.CreateDirectory(tempFile(string.Empty)).FullName;
            string inpFile = Path.Combine(inpFolder, "model.inp");
            File.WriteAllText(inpFile, string.Empty);
            var project = Project.CreateFromINP(inpFile, AtenaModule.Statics);
            // As the New project dialog names an input file in the project folder.
            project.InpFileName = Path.GetFileName(inpFile);

            string projectFile = Path.Combine(otherFolder, "model.ccs");
            project.SaveToFile(projectFile);
            Assert.AreEqual(inpFile, project.InpFileFullPath);
            Assert.AreEqual(inpFile, Project.LoadFromFile(projectFile).InpFileFullPath);
        }
    }
}
