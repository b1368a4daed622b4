using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    /// <summary>
    /// Parts of the ATENA 2D import (.cc2) that need no model.
    /// </summary>
    [TestClass]
    public class ImportingAtena
    {
        /// <summary>
        /// A step with load case 0 followed by a step with load cases 0 and 1 does not merge
        /// into one interval.
        /// </summary>
        [TestMethod]
        public void CalculationStep_NextStepWithMoreLoadCases_IsDifferent()
        {
            var step = new TATVypKrok { ch_zatstavy = new TFineObjectStream { LongintList = new TLongintList { FCount = 1, FItems = new[] { 0 } } } };
            var nextLoadCases = new TLongintList { FCount = 2, FItems = new[] { 0, 1 } };

            Assert.IsFalse(step.CompareA2Load(nextLoadCases));
        }
    }
}
