using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    /// <summary>
    /// Parts of the ATENA 2D import (.cc2) and 3D import, on records written in the test.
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

        /// <summary>
        /// A record tagged "TExtendedList" (one item of 10 bytes) is read whole, so the stream
        /// stands at the next record.
        /// </summary>
        [TestMethod]
        public void ObjectStream_ExtendedList_IsReadToItsEnd()
        {
            var ms = new MemoryStream();
            using (var writer = new BinaryWriter(ms, Encoding.ASCII, true))
            {
                writer.Write("TExtendedList".Length);
                writer.Write(Encoding.ASCII.GetBytes("TExtendedList"));
                writer.Write(0u);               // object version
                writer.Write(0u);               // vector version
                writer.Write(1);                // count
                writer.Write(1);                // capacity
                writer.Write(10);               // item size
                writer.Write(0);                // base index
                writer.Write(new byte[10]);     // the item
                writer.Write(0u);               // list version
            }
            ms.Position = 0;

            Assert.IsTrue(new TFineObjectStream().Read(new FineBinaryReader(ms)));
            Assert.AreEqual(ms.Length, ms.Position);
        }

        /// <summary>
        /// A 3D plane reinforcement record with one attribute is read with its own property block,
        /// so the stream stands at the record's end.
        /// </summary>
        [TestMethod]
        public void PlaneReinforcement_WithOneAttribute_IsReadToItsEnd()
        {
            var ms = new MemoryStream(new byte[] {
                0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0,   // TATBase: object header, version, index, number 1, selected, CCID
                0,                                              // TA3Base version
                0, 0, 0, 0,                                     // property: object header, version
                0, 0, 0, 0, 1,                                  // attribute list: object header, version, count 1
                0, 0, 0, 0, 1, 0,                               // the attribute: object header, version, used, own version
                0, 0, 0, 0, 0, 0 });                            // property version, trailing integer, record version

            Assert.IsTrue(new TA3PlaneReinforcement().Read(new FineBinaryReader(ms)));
            Assert.AreEqual(ms.Length, ms.Position);
        }

        /// <summary>
        /// A 3D integer vector of two 4-byte items is read by its stored item size, so the stream
        /// stands at its end.
        /// </summary>
        [TestMethod]
        public void IntegerVector_OfTwoItems_IsReadToItsEnd()
        {
            var ms = new MemoryStream(new byte[] {
                0, 0, 0,                    // object header and version
                0, 0, 4, 2,                 // stored flag, item version, item size 4, count 2
                1, 0, 0, 0, 2, 0, 0, 0 });  // the items

            Assert.IsTrue(new TBsFastIntegerVector().Read(new FineBinaryReader(ms)));
            Assert.AreEqual(ms.Length, ms.Position);
        }

        /// <summary>
        /// A line settlement read from a settlement load case's line loads is added to that load
        /// case as a displacement of the curve.
        /// </summary>
        [TestMethod]
        public void LineSettlement_AddedToALoadCase_IsTaken()
        {
            CommonUnitTestsClass.TestClassInitialize();
            CommonUnitTestsClass.TestInitialize(true);
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])\n" +
                "loadCase(name = \"Settlement\", loadType = \"PrescribedDeformation\", loadCategory = \"Undefined\")");
            var ms = new MemoryStream();
            using (var writer = new BinaryWriter(ms, Encoding.ASCII, true))
            {
                writer.Write("TATLiniePokles".Length);
                writer.Write(Encoding.ASCII.GetBytes("TATLiniePokles"));
                writer.Write(new byte[20]);     // versions, reference and the index 0 of curve 1
                writer.Write(1);                // fixed in X
                writer.Write(1);                // fixed in Y
                writer.Write(new byte[24]);     // direction, rotation and version
                writer.Write(0.0);              // settlement in X
                writer.Write(-0.01);            // settlement in Y
            }
            ms.Position = 0;
            var stream = new TFineObjectStream();
            stream.Read(new FineBinaryReader(ms));
            var loadCase = DataCenter.Instance.AmLoadCases.Single(lc => lc.Name == "Settlement");

            Assert.IsTrue(stream.Add(loadCase.Id));
            Assert.AreEqual(-0.01, loadCase.AllConditions.OfType<AmDisplacement>().Single().DisplacementY);
            CommonUnitTestsClass.TestCleanup();
        }
    }
}
