/*
 * Builds the editor window and routes input to one InputOutput object that edits and draws the
 * shared Formula. After each command, changed() shows the selection in the grid and repaints. The
 * mouse handlers share pressPoint, lastPoint and draggingAtoms: a left drag from an atom moves the
 * selection, a left drag from empty space selects by rectangle, a middle drag pans and a right
 * drag adds a bond.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Program {
    /// <summary>
    /// The main window: a canvas that draws and edits one formula, a property grid for the selected
    /// atoms, and a tool strip for files, zoom, oxidation numbers, the element and the bond order.
    /// </summary>
    class MainForm : Form {
        /// <summary>
        /// The single formula object: open() loads into it rather than replacing it, so io and the
        /// Paint handler keep referring to the same instance.
        /// </summary>
        Formula formula = new Formula();
        InputOutput io = new InputOutput();
        PictureBox canvas = new PictureBox();
        PropertyGrid grid = new PropertyGrid();
        ToolStripTextBox elementBox = new ToolStripTextBox();
        ToolStripComboBox orderBox = new ToolStripComboBox();
        /// <summary>
        /// Where the last mouse press happened; mouse up compares against it to tell a click from a
        /// drag and uses it as the bond's start point.
        /// </summary>
        Point pressPoint;
        /// <summary>
        /// Updated after each handled move, so every move sends only the offset since the previous
        /// event.
        /// </summary>
        Point lastPoint;
        /// <summary>
        /// True when the left press landed on an atom; it decides between moving atoms and
        /// rectangle selection.
        /// </summary>
        bool draggingAtoms;

        public MainForm() {
            Text = "Structural formula";
            Size = new Size(900, 600);
            // io's editing commands work on its Formular, so it is linked here before any mouse
            // event can reach it.
            io.Formular = formula;

            canvas.Dock = DockStyle.Fill;
            canvas.Paint += (s, e) => io.Render(e.Graphics, formula);
            canvas.MouseDown += canvasMouseDown;
            canvas.MouseMove += canvasMouseMove;
            canvas.MouseUp += canvasMouseUp;
            canvas.MouseDoubleClick += canvasMouseDoubleClick;

            grid.Dock = DockStyle.Right;
            grid.Width = 250;
            // The grid edits the atom objects directly, so a repaint is all that is needed.
            grid.PropertyValueChanged += (s, e) => canvas.Invalidate();

            ToolStripButton oxidation = new ToolStripButton("Oxidation numbers");
            oxidation.CheckOnClick = true;
            oxidation.Checked = io.DrawOxidationNumbers;
            oxidation.CheckedChanged += (s, e) => {
                io.DrawOxidationNumbers = oxidation.Checked;
                changed();
            };
            elementBox.Text = "C";
            // DropDownList keeps SelectedItem one of the boxed ints 1, 2 or 3, which the (int)
            // cast in canvasMouseUp needs.
            orderBox.DropDownStyle = ComboBoxStyle.DropDownList;
            orderBox.Items.AddRange(new object[] { 1, 2, 3 });
            orderBox.SelectedIndex = 0;

            ToolStrip tools = new ToolStrip();
            tools.Items.Add("Open", null, (s, e) => open());
            tools.Items.Add("Save", null, (s, e) => save(false));
            tools.Items.Add("Save selection", null, (s, e) => save(true));
            tools.Items.Add("Delete", null, (s, e) => {
                io.RemoveSelectedAtoms();
                changed();
            });
            tools.Items.Add("Zoom in", null, (s, e) => {
                // Each step scales by 1.25, so zoom 1 becomes 1.25, then 1.5625; zoom out divides
                // by the same factor.
                io.Zoom *= 1.25f;
                changed();
            });
            tools.Items.Add("Zoom out", null, (s, e) => {
                io.Zoom /= 1.25f;
                changed();
            });
            tools.Items.Add(oxidation);
            tools.Items.Add(elementBox);
            tools.Items.Add(orderBox);

            // Docking runs from the last control added, so the tool strip and the grid take their
            // room before the canvas fills the rest.
            Controls.Add(canvas);
            Controls.Add(grid);
            Controls.Add(tools);
        }

        /// <summary>
        /// Shows the selected atoms in the grid and repaints the canvas.
        /// </summary>
        void changed() {
            grid.SelectedObjects = io.SelectedAtoms;
            canvas.Invalidate();
        }

        void open() {
            using (OpenFileDialog d = new OpenFileDialog()) {
                d.Filter = "Formula (*.xml)|*.xml";
                if (d.ShowDialog(this) == DialogResult.OK)
                    formula.LoadFromXml(d.FileName);
            }
            changed();
        }

        void save(bool selectedOnly) {
            using (SaveFileDialog d = new SaveFileDialog()) {
                d.Filter = "Formula (*.xml)|*.xml";
                if (d.ShowDialog(this) == DialogResult.OK) {
                    if (selectedOnly) {
                        // Disposing the writer flushes it and closes the file; the whole-formula
                        // save uses the path overload instead.
                        using (XmlWriter w = XmlWriter.Create(d.FileName))
                            formula.SaveToXml(w, true);
                    } else
                        formula.SaveToXml(d.FileName);
                }
            }
            changed();
        }

        void canvasMouseDown(object sender, MouseEventArgs e) {
            pressPoint = e.Location;
            lastPoint = e.Location;
            if (e.Button == MouseButtons.Left) {
                // Control wins over Shift when both are held; a plain click replaces the
                // selection.
                if ((ModifierKeys & Keys.Control) != 0)
                    io.ToggleSelection(e.Location);
                else if ((ModifierKeys & Keys.Shift) != 0)
                    io.AddSelection(e.Location);
                else
                    io.SetSelection(e.Location);
                // The pick runs after the selection change, so a press on an atom starts a drag of
                // all selected atoms.
                draggingAtoms = io.PickAtom(e.Location) != null;
                changed();
            }
        }

        void canvasMouseMove(object sender, MouseEventArgs e) {
            // Right-button and button-less moves return early, leaving lastPoint and the canvas
            // untouched.
            if (e.Button == MouseButtons.Left && draggingAtoms)
                io.MoveSelectedAtoms(e.X - lastPoint.X, e.Y - lastPoint.Y);
            else if (e.Button == MouseButtons.Middle)
                io.Move(e.X - lastPoint.X, e.Y - lastPoint.Y);
            else
                return;
            lastPoint = e.Location;
            canvas.Invalidate();
        }

        void canvasMouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left && !draggingAtoms && e.Location != pressPoint) {
                // The rectangle is normalized so its width and height are never negative: press
                // (50, 80) and release (10, 20) give (10, 20, 40, 60).
                io.SelectRect(new RectangleF(Math.Min(pressPoint.X, e.X), Math.Min(pressPoint.Y, e.Y),
                    Math.Abs(e.X - pressPoint.X), Math.Abs(e.Y - pressPoint.Y)));
            } else if (e.Button == MouseButtons.Right && io.PickAtom(pressPoint) != io.PickAtom(e.Location)) {
                io.CreateConnection(pressPoint, e.Location, true, (int)orderBox.SelectedItem);
            }
            changed();
        }

        void canvasMouseDoubleClick(object sender, MouseEventArgs e) {
            // Only a left double click on empty canvas adds an atom.
            if (e.Button != MouseButtons.Left || io.PickAtom(e.Location) != null)
                return;
            Element element;
            try {
                // An unknown name throws; its message is shown and nothing is added.
                element = Element.Find(elementBox.Text);
            } catch (Exception exc) {
                Core.ErrorBox(exc.Message);
                return;
            }
            // Electrons equal protons, so the new atom is neutral; the element's neutron value is
            // rounded, with halves going to even.
            io.CreateAtom(e.Location, element.Protons, (int)Math.Round(element.Neutrons), element.Protons);
            changed();
        }
    }
}
