/*
 * Checks the Formula XML round trip and how the loader treats index attributes, bad atomic numbers
 * and broken bindings. Load reads a string through an XPathDocument, Save writes into a
 * StringBuilder, and NewAtom and Bond build the model by hand.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Xunit;

namespace Program.Tests {
    public class FormulaXmlTests {
        static Formula Load(string xml) {
            Formula f = new Formula();
            f.LoadFromXml(new XPathDocument(new StringReader(xml)));
            return f;
        }

        static string Save(Formula f, bool selectedOnly) {
            StringBuilder xml = new StringBuilder();
            f.SaveToXml(XmlWriter.Create(xml), selectedOnly);
            return xml.ToString();
        }

        static Atom NewAtom(int p, int n, int e, float x, float y) {
            Atom a = new Atom();
            a.Protons = p;
            a.Neutrons = n;
            a.Electrons = e;
            a.X = x;
            a.Y = y;
            return a;
        }

        static Connection Bond(Atom a1, Atom a2, int count) {
            Connection c = new Connection();
            c.A1 = a1;
            c.A2 = a2;
            c.Count = count;
            return c;
        }

        [Fact]
        public void SaveAndLoadKeepAtomsAndBondOrder() {
            Formula f = new Formula();
            f.Atoms.Add(NewAtom(6, 7, 6, 1.5f, -2.25f));
            // This atom has 8 protons and 9 electrons, so after loading it must report charge -1.
            f.Atoms.Add(NewAtom(8, 8, 9, 3f, 4f));
            f.Connections.Add(Bond(f.Atoms[0], f.Atoms[1], 2));

            Formula g = Load(Save(f, false));

            Assert.Equal(2, g.Atoms.Count);
            Assert.Equal("C", g.Atoms[0].Element);
            Assert.Equal(7, g.Atoms[0].Neutrons);
            Assert.Equal(1.5f, g.Atoms[0].X);
            Assert.Equal(-2.25f, g.Atoms[0].Y);
            Assert.Equal("O", g.Atoms[1].Element);
            Assert.Equal(-1, g.Atoms[1].ElectricCharge);
            Connection c = Assert.Single(g.Connections);
            // Assert.Same proves the loaded bond points at the loaded atom objects, not at copies.
            Assert.Same(g.Atoms[0], c.A1);
            Assert.Same(g.Atoms[1], c.A2);
            Assert.Equal(2, c.Count);
        }

        [Fact]
        public void SavingTheSelectionWritesOnlySelectedAtomsAndTheirBonds() {
            Formula f = new Formula();
            for (int i = 0; i < 3; i++)
                f.Atoms.Add(NewAtom(6, 6, 6, i, 0));
            f.Connections.Add(Bond(f.Atoms[0], f.Atoms[1], 1));
            // The bond from atom 1 to the unselected atom 2 must not be written.
            f.Connections.Add(Bond(f.Atoms[1], f.Atoms[2], 1));
            f.Atoms[0].Selected = true;
            f.Atoms[1].Selected = true;

            Formula g = Load(Save(f, true));

            // Atoms 0 and 1 come back at x 0 and 1; atom 2 at x 2 is gone.
            Assert.Equal(new[] { 0f, 1f }, new[] { g.Atoms[0].X, g.Atoms[1].X });
            Connection c = Assert.Single(g.Connections);
            Assert.Same(g.Atoms[0], c.A1);
            Assert.Same(g.Atoms[1], c.A2);
        }

        [Fact]
        public void AnAtomWithoutIndexTakesTheNextOne() {
            // The indexes are 5, none and 2: the unindexed oxygen gets 6, the one after 5, and the
            // asserts expect the order H (2), C (5), O (6).
            Formula f = Load("<formula><atom i='5' p='6'/><atom p='8'/><atom i='2' p='1'/>"
                + "<binding a='6' b='5'/></formula>");

            Assert.Equal(new[] { "H", "C", "O" }, new[] { f.Atoms[0].Element, f.Atoms[1].Element, f.Atoms[2].Element });
            Connection c = Assert.Single(f.Connections);
            // The binding's a='6' resolves to the oxygen, now at list position 2.
            Assert.Same(f.Atoms[2], c.A1);
        }

        [Fact]
        public void AnAtomWithAnInvalidAtomicNumberIsDropped() {
            // Atomic numbers 0 and 999 fall outside the table, and the binding to the dropped
            // index 0 goes too.
            Formula f = Load("<formula><atom i='0' p='0'/><atom i='1' p='999'/><atom i='2' p='6'/>"
                + "<binding a='0' b='2'/></formula>");

            Assert.Equal("C", Assert.Single(f.Atoms).Element);
            Assert.Empty(f.Connections);
        }

        [Fact]
        public void ABindingWithAnUnknownOrMissingIndexIsSkippedAndTheRestLoads() {
            // b='5' names no atom and the second binding lacks a; both are skipped, and the atom
            // after them still loads.
            Formula f = Load("<formula><atom i='0' p='6'/><atom i='1' p='8'/><binding a='0' b='5'/>"
                + "<binding b='1'/><binding a='0' b='1'/><atom i='2' p='1'/></formula>");

            Assert.Equal(3, f.Atoms.Count);
            Connection c = Assert.Single(f.Connections);
            // The one kept bond runs from 0 to 1, so its A2 is the oxygen.
            Assert.Same(f.Atoms[1], c.A2);
        }
    }
}
