/*
 * Tests the CcPoint.Create overloads that take two coordinates, a CcPoint3d, or an existing point.
 * Valid input must give a point object that is valid, has a negative id and has no parents. NaN,
 * infinite, Unset or the large negative coordinate must make Create return null.
 */
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;

namespace CALMENO.GeometryLibrary.UnitTests.Points
{
    [TestClass()]
    public class CcPointTest
    {
        [TestInitialize()]
        public void TestInitialize()
        {
        }

        [TestMethod()]
        public void StaticConstructors()
        {
            // Message logging is switched on before any Create call, so the rejected inputs below
            // run with logging active.
            CcMessageLog.Active = true;
            Assert.IsTrue(CcMessageLog.Active);
            var test1 = CcPoint.Create(0, 0);
            Assert.IsNotNull(test1);
            if (test1 != null)
            {
                Assert.AreEqual(test1.ObjectType, CcObjectType.Point);
                Assert.IsTrue(test1.IsValid);
                Assert.IsTrue(test1.Id < 0);
                Assert.AreEqual(test1.Parents.Count, 0);
            }
            // Each bad value sits in one coordinate while the other stays 0, so X and Y rejection
            // are checked separately.
            var test2 = CcPoint.Create(-1.23432101234321e+308, 0);
            Assert.IsNull(test2);
            var test3 = CcPoint.Create(0, -1.23432101234321e+308);
            Assert.IsNull(test3);
            var test4 = CcPoint.Create(double.NaN, 0);
            Assert.IsNull(test4);
            var test5 = CcPoint.Create(0, double.NaN);
            Assert.IsNull(test5);
            var test6 = CcPoint.Create(double.NegativeInfinity, 0);
            Assert.IsNull(test6);
            var test7 = CcPoint.Create(0, double.NegativeInfinity);
            Assert.IsNull(test7);
            var test8 = CcPoint.Create(double.PositiveInfinity, 0);
            Assert.IsNull(test8);
            var test9 = CcPoint.Create(0, double.PositiveInfinity);
            Assert.IsNull(test9);
            
            var test10 = CcPoint.Create(CcPoint3d.Zero);
            Assert.IsNotNull(test10);
            if (test10 != null)
            {
                Assert.AreEqual(test10.ObjectType, CcObjectType.Point);
                Assert.IsTrue(test10.IsValid);
                Assert.IsTrue(test10.Id < 0);
                Assert.AreEqual(test10.Parents.Count, 0);
            }
            // Unset must be rejected just like the NaN and infinite coordinates.
            var test11 = CcPoint.Create(CcPoint3d.Unset);
            Assert.IsNull(test11);

            var test20 = CcPoint.Create(CcPoint3d.Zero);
            var test21 = CcPoint.Create(test20);
            Assert.IsNotNull(test21);
            if (test21 != null)
            {
                Assert.AreEqual(test21.ObjectType, CcObjectType.Point);
                Assert.IsTrue(test21.IsValid);
                Assert.IsTrue(test21.Id < 0);
                Assert.AreEqual(test21.Parents.Count, 0);
                // A copy gets an id one below its source's, with no other point created between
                // the two calls. For example, a source id of -5 gives the copy -6.
                Assert.IsTrue(test21.Id == test20.Id - 1);
            }
        }
    }
}
