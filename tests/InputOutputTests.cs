/*
 * Drives InputOutput through screen coordinates at zoom 2 after a pan, with a carbon at left and
 * an oxygen at right. Checks how it maps points, selects, moves, bonds, deletes and draws.
 */
using System.Drawing;
using Xunit;

namespace Program.Tests {
    public class InputOutputTests {
        Formula formula = new Formula();
        InputOutput io = new InputOutput();
        // Screen points of two atoms, 200 pixels apart.
        PointF left = new PointF(100, 60);
        PointF right = new PointF(300, 60);

        public InputOutputTests() {
            io.Formular = formula;
            io.Zoom = 2;
            io.Move(20, 10);
            io.CreateAtom(left, 6, 6, 6);
            io.CreateAtom(right, 8, 8, 8);
        }

        Atom A { get { return formula.Atoms[0]; } }
        Atom B { get { return formula.Atoms[1]; } }

        [Fact]
        public void CreateAtomAndPickAtomMapScreenToFormula() {
            // formula = screen / zoom - offset, with offset (10, 5) after the pan.
            Assert.Equal(new PointF(40, 25), new PointF(A.X, A.Y));
            // (110, 60) maps to (45, 25), five units from A; (200, 160) maps to (90, 75), near
            // neither atom.
            Assert.Same(A, io.PickAtom(new PointF(110, 60)));
            Assert.Null(io.PickAtom(new PointF(200, 160)));
        }

        [Fact]
        public void SelectionCommands() {
            io.SetSelection(left);
            Assert.Equal(new[] { A }, io.SelectedAtoms);
            io.AddSelection(right);
            Assert.Equal(new[] { A, B }, io.SelectedAtoms);
            io.ToggleSelection(left);
            Assert.Equal(new[] { B }, io.SelectedAtoms);
            // A click on empty space clears the selection.
            io.SetSelection(new PointF(200, 300));
            Assert.Empty(io.SelectedAtoms);
            // Screen x from 250 to 350 holds right at 300 but not left at 100.
            io.SelectRect(new RectangleF(250, 0, 100, 100));
            Assert.Equal(new[] { B }, io.SelectedAtoms);
        }

        [Fact]
        public void MoveSelectedAtomsMovesByScreenPixels() {
            io.SetSelection(right);
            io.MoveSelectedAtoms(20, -10);
            // B starts at (140, 25); 20 and -10 pixels at zoom 2 add 10 and -5.
            Assert.Equal(new PointF(150, 20), new PointF(B.X, B.Y));
            Assert.Equal(40f, A.X);
        }

        [Fact]
        public void CreateConnectionTogglesAndRemoveSelectedAtomsTakesItsBonds() {
            io.CreateConnection(left, right, true, 2);
            Assert.Single(formula.Connections);
            Assert.Equal(2, formula.Connections[0].Count);
            // The same pair in reverse order, with true, removes the existing bond.
            io.CreateConnection(right, left, true, 2);
            Assert.Empty(formula.Connections);

            Atom b = B;
            io.CreateConnection(left, right, true, 1);
            io.SetSelection(left);
            io.RemoveSelectedAtoms();
            // Removing A also removes its bond to B.
            Assert.Equal(new[] { b }, formula.Atoms);
            Assert.Empty(formula.Connections);
        }

        [Fact]
        public void RenderDrawsADoubleBondBetweenTheAtoms() {
            io.CreateConnection(left, right, false, 2);
            using (Bitmap bitmap = new Bitmap(400, 120))
            using (Graphics g = Graphics.FromImage(bitmap)) {
                io.Render(g, formula);
                // A double bond lists the partner once per order.
                Assert.Equal(new[] { B, B }, A.tmpBoundAtoms);
                Assert.Equal(new[] { A, A }, B.tmpBoundAtoms);
                bool drawn = false;
                // Column x 200 lies midway between the atoms' screen x of 100 and 300, and rows 40
                // to 79 span their y of 60.
                for (int y = 40; y < 80; y++)
                    drawn |= bitmap.GetPixel(200, y).ToArgb() != Color.White.ToArgb();
                Assert.True(drawn);
            }
        }
    }
}
