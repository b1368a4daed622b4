using AtenaStudio.Graphics.ColorScale;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RennoVex;
using System;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
    /// <summary>
    /// Files the studio writes and reads again: colour scales (.acs).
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
    }
}
