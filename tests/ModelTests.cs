/*
 * Checks the element table, Element.Find and the Atom properties derived from proton and electron
 * counts.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

// One test reloads the element table, which the others read.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests {
    public class ModelTests {
        [Fact]
        public void ElementTableHoldsEveryElementAtItsAtomicNumber() {
            // The table holds 118 elements at indexes 1 to 118; the loop skips index 0.
            Assert.Equal(119, Element.Elements.Length);
            for (int i = 1; i < Element.Elements.Length; i++) {
                Assert.Equal(i, Element.Elements[i].Protons);
                Assert.False(string.IsNullOrEmpty(Element.Elements[i].Abbreviation));
            }

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Rerunning the static constructor under German culture, where the decimal
                // separator is a comma, shows the table's numbers parse the same regardless of
                // culture.
                typeof(Element).TypeInitializer.Invoke(null, null);
            } finally {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(12.011, Element.Elements[6].Mass, 6);
            Assert.Equal(2.55, Element.Elements[6].EN, 6);
        }

        [Fact]
        public void FindResolvesSymbolThenNameThenPrefix() {
            Assert.Equal(6, Element.Find("C").Protons);
            Assert.Equal(8, Element.Find("oxygen").Protons);
            // A prefix lookup: Nitro gives nitrogen.
            Assert.Equal(7, Element.Find("Nitro").Protons);
            // The failure must be a plain Exception, not a subclass, since Assert.Throws needs the
            // exact type.
            Exception e = Assert.Throws<Exception>(() => Element.Find("Unobtainium"));
            Assert.Equal("Element nicht gefunden", e.Message);
        }

        [Fact]
        public void ProtonCountRefusesNumbersOutsideTheTable() {
            Atom a = new Atom();
            Assert.Throws<Exception>(() => a.ProtonCount = 0);
            // Valid values run from 1 to Elements.Length - 1, here 118.
            Assert.Throws<Exception>(() => a.ProtonCount = Element.Elements.Length);
        }

        [Fact]
        public void ChangingTheElementKeepsTheCharge() {
            Atom a = new Atom();
            a.Protons = 6;
            a.Electrons = 5;
            // The charge of +1 from 6 protons and 5 electrons must survive the change, so the
            // electrons become 6.
            a.Element = "N";
            Assert.Equal(7, a.Protons);
            Assert.Equal(1, a.ElectricCharge);
        }

        [Fact]
        public void OuterElectronsTakesAwayTheFullShells() {
            Atom a = new Atom();
            a.Electrons = 11;
            // 11 electrons less the full shells of 2 and 8 leaves 1.
            Assert.Equal(1, a.OuterElectrons);
        }
    }
}
