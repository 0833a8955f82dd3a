/*
 * Uses JustMock to make the listProp getter of every SUT, not only the arranged instance, return
 * one prepared list, then checks that adding through a second SUT grows that list.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Telerik.JustMock;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace PT829486
{
    [TestClass]
    public class JustMockTest
    {
        private TestContext testContextInstance;

        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }


        [TestMethod]
        public void TestMethod()
        {
            var listPropToAssign = new List<Foo>(); //or whatever you need to assign to the property instead
            listPropToAssign.Add(new Foo()); //To make the point

            SUT sut = new SUT();
            // IgnoreInstance extends the arrangement beyond sut; otherwise resultSUT.listProp
            // stays null and addToList throws.
            Mock.Arrange(() => sut.listProp).IgnoreInstance().ReturnsCollection(listPropToAssign);

            var resultSUT = new SUT();
            resultSUT.addToList();

            var count1 = resultSUT.listProp.Count;
            var count2 = listPropToAssign.Count;

            // 2 is the Foo added above plus the one addToList adds through the arranged list.
            Assert.AreEqual(2, count1);
            Assert.AreEqual(2, count2);
        }
    }

    public class SUT
    {
        public List<Foo> listProp { get; set; }

        public void addToList()
        {
            listProp.Add(new Foo());
    }
    }

    public class Foo { }
}
