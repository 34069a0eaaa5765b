/*
 * Acts as view and editor for a Formula. It converts between screen pixels and formula coordinates
 * through a zoom factor and an offset, finds the atom under the mouse, edits the selection, atoms
 * and bonds, and draws everything with GDI+. The editing members work on the formula assigned to
 * Formular, which must be set before they are called; Render draws the Formula passed to it.
 * Render works in three passes: symbols and charges, then bonds, then oxidation numbers and
 * electron marks. The first two passes fill each atom's tmpMeasuredSize and tmpBoundAtoms, which
 * the later passes read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using System.Windows.Forms;

namespace Program {
    class InputOutput {
        private Brush ElementBrush = Brushes.Black;
        private Brush ElementBrushSelected = Brushes.Blue;
        private Font ElementFont;
        private Pen ConnectionPen;
        private Pen ConnectionPenDouble;
        private Pen ConnectionPenTriple;
        private Pen NoBindingMarkPen;
        private Font ElementFontC;
        private float zoom = 1f;
        /// <summary>
        /// Kept in formula units and added before scaling: screen = (point + offset) * zoom.
        /// </summary>
        private Vector2 offset = new Vector2(0f, 0f);

        /// <summary>
        /// Width of the electron marks at zoom 1, in pixels.
        /// </summary>
        public float NoBindingMarkWidth = 2;
        public float BindingDotSize = 4;
        /// <summary>
        /// Charge and oxidation text uses this fraction of the symbol font size.
        /// </summary>
        float cFontMul = 0.4f;

        public bool DrawOxidationNumbers = true;

        /// <summary>
        /// Rebuilds every zoom-dependent font and pen and disposes the previous ones; the null
        /// check only skips the disposal on the first call, from the constructor.
        /// </summary>
        private void createFonts() {
            if (ElementFont != null) {
                ElementFont.Dispose();
                ElementFontC.Dispose();
                ConnectionPen.Dispose();
                ConnectionPenDouble.Dispose();
                ConnectionPenTriple.Dispose();
                NoBindingMarkPen.Dispose();
            }
            ElementFont = new Font("Arial", 32 * zoom, GraphicsUnit.Pixel);
            ElementFontC = new Font("Arial", ElementFont.Size * cFontMul, GraphicsUnit.Pixel);
            this.ConnectionPen = new Pen(System.Drawing.Color.Black, zoom);
            // CompoundArray pairs mark filled bands across the pen width: 0-0.2 and 0.8-1.0 give
            // two stripes, each 1 pixel wide at zoom 1 on this 5-pixel pen.
            this.ConnectionPenDouble = new Pen(System.Drawing.Color.Black, zoom * 5f);
            float[] compArray = { 0.0f, 0.2f, 0.8f, 1.0f };
            ConnectionPenDouble.CompoundArray = compArray;
            this.ConnectionPenTriple = new Pen(System.Drawing.Color.Black, zoom * 10f);
            // Three bands, each a tenth of the 10-pixel width: both edges and the middle, 1 pixel
            // apiece at zoom 1.
            float[] compArray2 = { 0.0f, 0.1f, 0.45f, 0.55f, 0.9f, 1.0f };
            ConnectionPenTriple.CompoundArray = compArray2;
            NoBindingMarkPen = new Pen(System.Drawing.Color.Black, NoBindingMarkWidth * zoom);
        }

        /// <summary>
        /// Offset in screen pixels. Because the offset is stored in formula units, a later change
        /// of Zoom changes the pixel value returned here.
        /// </summary>
        public Point Offset {
            get {
                return new Point((int)(offset.X * zoom), (int)(offset.Y * zoom));
            }
            set {
                offset = new Vector2(value.X / zoom, value.Y / zoom);
            }
        }

        /// <summary>
        /// Pans by a screen-pixel delta: at zoom 2, moving 10 pixels shifts the offset by 5 formula
        /// units.
        /// </summary>
        public void Move(int x, int y) {
            offset.X += x / zoom;
            offset.Y += y / zoom;
        }

        public Atom SelectedAtom {
            get {
                foreach (Atom a in formular.Atoms) {
                    if (a.Selected)
                        return a;
                }
                return null;
            }
        }

        /// <summary>
        /// The first pass counts the selected atoms; the second copies them in list order into an
        /// array of exactly that size.
        /// </summary>
        public Atom[] SelectedAtoms {
            get {
                int cnt = 0;
                foreach (Atom a in formular.Atoms) {
                    if (a.Selected)
                        cnt++;
                }
                Atom[] atoms = new Atom[cnt];
                for (int i = 0, j = 0; j < formular.Atoms.Count && i < cnt; j++) {
                    if (formular.Atoms[j].Selected) {
                        atoms[i] = formular.Atoms[j];
                        i++;
                    }
                }
                return atoms;
            }
        }

        public float Zoom {

            get {
                return zoom;
            }
            // Zoom must be positive: Font rejects a size of zero or less, and the conversions
            // divide by zoom.
            set {
                zoom = value;
                createFonts();
            }
        }

        /// <summary>
        /// Inverse of PointToScreen: at zoom 2 with offset (10, 0), screen point (30, 10) maps to
        /// (5, 5).
        /// </summary>
        public PointF PointFromScreen(Point p) {
            return new PointF(p.X / zoom - offset.X, p.Y / zoom - offset.Y);
        }

        public PointF PointFromScreen(PointF p) {
            return new PointF(p.X / zoom - offset.X, p.Y / zoom - offset.Y);
        }

        public RectangleF RectFromScreen(RectangleF p) {
            return new RectangleF(p.X / zoom - offset.X, p.Y / zoom - offset.Y, p.Width / zoom, p.Height / zoom);
        }

        /// <summary>
        /// Results are truncated to whole pixels: (5, 5) at zoom 1.5 with no offset gives (7, 7).
        /// </summary>
        public PointF PointToScreen(PointF p) {
            return new PointF((int)((p.X + offset.X) * zoom), (int)((p.Y + offset.Y) * zoom));
        }

        public Vector2 PointToScreen(Vector2 p) {
            return new Vector2((int)((p.X + offset.X) * zoom), (int)((p.Y + offset.Y) * zoom));
        }

        Formula formular;
        public Formula Formular {
            get {
                return formular;
            }
            set {
                this.formular = value;
            }
        }

        public InputOutput() {
            this.createFonts();
        }

        /// <summary>
        /// pos is in screen pixels. p must lie inside the element table, since Render indexes the
        /// table by it. The selection is cleared afterwards, the new atom included.
        /// </summary>
        public void CreateAtom(PointF pos, int p, int n, int e) {
            pos = PointFromScreen(pos);
            Atom A = new Atom();
            A.Position = new Vector2(pos.X, pos.Y);
            A.Protons = p;
            A.Neutrons = n;
            A.Electrons = e;
            formular.Atoms.Add(A);
            ClearSelection();
        }

        /// <summary>
        /// Finds the atom nearest to a screen point and returns null if it is 32 formula units or
        /// more away. The limit is the squared font size over zoom squared, and the font size is 32
        /// times zoom, so the limit does not change with zoom. A click 20 units off on both axes
        /// gives 800 &lt; 1024 and hits; 25 units gives 1250 and misses. On a tie the earlier atom
        /// wins.
        /// </summary>
        public Atom PickAtom(PointF pos) {
            pos = PointFromScreen(pos);
            Atom Ret = null;
            float mindist = 99999999999999f;
            foreach (Atom a in formular.Atoms) {
                float dfx = a.Position.X - pos.X;
                float dfy = a.Position.Y - pos.Y;
                float d = dfx * dfx + dfy * dfy;
                if (d < mindist) {
                    mindist = d;
                    Ret = a;
                }
            }
            if (mindist < ElementFont.Size * ElementFont.Size / (zoom * zoom))
                return Ret;
            return null;
        }

        public bool SelectionExisting {
            get {
                foreach (Atom a in formular.Atoms) {
                    if (a.Selected)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces the selection: atoms whose positions lie inside the converted rectangle are
        /// selected and all others cleared.
        /// </summary>
        public void SelectRect(RectangleF rect) {
            rect = RectFromScreen(rect);
            foreach (Atom a in formular.Atoms) {
                if (rect.Contains(new PointF(a.Position.X, a.Position.Y)))
                    a.Selected = true;
                else
                    a.Selected = false;
            }
        }

        public void ClearSelection() {
            foreach (Atom a in formular.Atoms) {
                a.Selected = false;
            }
        }

        public void ToggleSelection(PointF p) {
            Atom a = PickAtom(p);
            if (a != null)
                a.Selected = !a.Selected;
        }

        /// <summary>
        /// Clicking an already selected atom leaves the whole selection as it is, so a
        /// multi-selection survives the start of a drag. Clicking an unselected atom makes it the
        /// only selected one, and clicking empty space clears all.
        /// </summary>
        public void SetSelection(PointF p) {
            Atom a = PickAtom(p);
            if (a == null) {
                foreach (Atom A in formular.Atoms)
                    A.Selected = false;
            } else {
                if (!a.Selected) {
                    foreach (Atom A in formular.Atoms)
                        A.Selected = false;
                    if (a != null)
                        a.Selected = true;
                }
            }
        }

        public void AddSelection(PointF p) {
            Atom a = PickAtom(p);
            if (a != null)
                a.Selected = true;
        }

        /// <summary>
        /// Moves the atom picked at from by the screen delta in formula units; returns false when
        /// nothing is under from.
        /// </summary>
        public bool MoveAtom(PointF from, PointF to) {
            Atom a = PickAtom(from);
            if (a != null) {
                a.Position += new Vector2(
                    (to.X - from.X) / zoom,
                    (to.Y - from.Y) / zoom);
                Console.WriteLine("Atom moved");
                return true;
            }
            return false;
        }

        /// <summary>
        /// dx and dy are screen pixels; dividing by zoom keeps the atoms under the cursor at any
        /// zoom.
        /// </summary>
        public void MoveSelectedAtoms(float dx, float dy) {
            foreach (Atom a in formular.Atoms) {
                if (a.Selected) {
                    a.Position.X += dx / zoom;
                    a.Position.Y += dy / zoom;
                }
            }
        }

        /// <summary>
        /// Returns true whenever both points hit atoms, whether a bond was added or removed. In
        /// toggle mode an existing bond between the pair, in either order, is removed whatever its
        /// Count, and the last match in the list is the one chosen; otherwise a Connection with
        /// Count cnt is added. Without toggle, a second bond between the same pair is appended as
        /// its own Connection.
        /// </summary>
        public Boolean CreateConnection(PointF pos1, PointF pos2, bool remove_if_already_existant, int cnt) {
            Atom a1 = PickAtom(pos1), a2 = PickAtom(pos2);
            if (a1 != null && a2 != null) {
                Connection C = new Connection();
                C.Count = cnt;
                C.A1 = a1;
                C.A2 = a2;
                if (remove_if_already_existant) {
                    int index = -1;
                    for (int i = 0; i < formular.Connections.Count; i++) {
                        if ((formular.Connections[i].A1 == a1 && formular.Connections[i].A2 == a2) || (formular.Connections[i].A1 == a2 && formular.Connections[i].A2 == a1))
                            index = i;
                    }
                    if (index > -1)
                        formular.Connections.RemoveAt(index);
                    else
                        formular.Connections.Add(C);
                } else
                    formular.Connections.Add(C);
                return true;
            }
            return false;
        }

        public Boolean CreateConnection(PointF pos1, PointF pos2, bool remove_if_already_existant) {
            return CreateConnection(pos1, pos2, remove_if_already_existant, 1);
        }
        public Boolean CreateConnection(PointF pos1, PointF pos2) {
            return CreateConnection(pos1, pos2, false);
        }

        /// <summary>
        /// Draws one mark: a line at right angles to direction, centred 0.55 of the symbol size out
        /// from the atom and raised by a quarter of that scale. For direction (1, 0) and a 20 by 36
        /// pixel symbol, the ends lie at (11, -14.85) and (11, 4.95) from the atom's screen
        /// position. Callers pass unit vectors.
        /// </summary>
        void renderNoBindingMark(Graphics g, Atom a, Vector2 direction) {

            Vector2 dirr = new Vector2(direction.Y, -direction.X) * 0.5f + direction;
            Vector2 dirl = new Vector2(-direction.Y, direction.X) * 0.5f + direction;
            dirl.Y -= 0.25f;
            dirr.Y -= 0.25f;
            dirl.X *= (a.tmpMeasuredSize.X) * 0.55f;
            dirl.Y *= (a.tmpMeasuredSize.Y) * 0.55f;
            dirr.X *= (a.tmpMeasuredSize.X) * 0.55f;
            dirr.Y *= (a.tmpMeasuredSize.Y) * 0.55f;
            Vector2 pos = PointToScreen(a.Position);
            dirl += pos;
            dirr += pos;
            g.DrawLine(NoBindingMarkPen, MathExt.VecToPoint(dirl), MathExt.VecToPoint(dirr));
        }

        public void Render(Graphics g, Formula f) {
            g.Clear(System.Drawing.Color.White);

            // Pass one draws each symbol centred on its atom, stores the measured size and clears
            // the bond list that pass two refills. The later passes rely on these values from the
            // current frame.
            foreach (Atom a in f.Atoms) {
                string Symbol = Element.Elements[a.Protons].Abbreviation;
                SizeF elsize = g.MeasureString(Symbol, ElementFont);
                g.DrawString(Symbol,
                    ElementFont, a.Selected ? ElementBrushSelected : ElementBrush,
                    PointToScreen(new PointF(a.Position.X, a.Position.Y)) - new SizeF(elsize.Width * 0.5f, elsize.Height * 0.5f));

                a.tmpMeasuredSize = new Vector2(elsize.Width, elsize.Height);
                // A non-zero charge is drawn small at the upper right of the symbol.
                if (a.Current != 0) {
                    g.DrawString(a.Current.ToString(),
                        ElementFontC, a.Selected ? ElementBrushSelected : ElementBrush,
                        PointToScreen(new PointF(a.Position.X, a.Position.Y)) + new SizeF(0.28f * elsize.Width, -0.5f * elsize.Height));
                }

                a.tmpBoundAtoms.Clear();
            }
            // Pass two: dif is the unit direction from a2 to a1 times 0.6, and each end is pulled
            // inward by that share of its own symbol's width and height, so the line starts
            // outside the text.
            foreach (Connection C in f.Connections) {
                Atom a1 = C.A1;
                Atom a2 = C.A2;

                Vector2 p = PointToScreen(a1.Position);
                Vector2 p2 = PointToScreen(a2.Position);

                Vector2 dif = p - p2;
                dif.Normalize();
                dif *= 0.6f;
                p.X -= dif.X * a1.tmpMeasuredSize.X;
                p.Y -= dif.Y * a1.tmpMeasuredSize.Y;
                p2.X += dif.X * a2.tmpMeasuredSize.X;
                p2.Y += dif.Y * a2.tmpMeasuredSize.Y;

                // Each partner is listed once per bond order, so a double bond counts twice for
                // oxidation numbers and electron marks.
                for (int i = 0; i < C.Count; i++) {
                    a1.tmpBoundAtoms.Add(a2);
                    a2.tmpBoundAtoms.Add(a1);
                }

                // When the atoms are so close that the pulled-in ends have crossed, the dot
                // product is no longer positive and no line is drawn. Count 3 and 2 use the
                // striped pens; any other count uses the single pen.
                if (Vector2.Dot(dif, (p - p2)) > 0) {
                    if (C.Count == 3)
                        g.DrawLine(ConnectionPenTriple, MathExt.VecToPoint(p), MathExt.VecToPoint(p2));
                    else if (C.Count == 2)
                        g.DrawLine(ConnectionPenDouble, MathExt.VecToPoint(p), MathExt.VecToPoint(p2));
                    else
                        g.DrawLine(ConnectionPen, MathExt.VecToPoint(p), MathExt.VecToPoint(p2));
                }
            }
            const float SQRT2OVER2 = 0.707f;
            //oxidation numbers
            foreach (Atom a in f.Atoms) {
                // Takes the charge when it is non-zero. Otherwise each bond entry subtracts one
                // when this atom's EN is higher and adds one when it is lower, and equal EN adds
                // nothing: single bonds to two partners of lower EN give -2.
                int Oxidation = 0;

                double EN1 = Element.Elements[a.Protons].EN;
                if (a.Current != 0)
                    Oxidation = a.Current;
                else {
                    foreach (Atom a2 in a.tmpBoundAtoms) {
                        double EN2 = Element.Elements[a2.Protons].EN;
                        if (EN1 > EN2)
                            Oxidation--;
                        if (EN2 > EN1)
                            Oxidation++;
                    }
                }

                // Drawn centred above the symbol; the number is computed even when it is not
                // drawn.
                if (DrawOxidationNumbers) {
                    SizeF OxidationSize = g.MeasureString(Oxidation.ToString(), ElementFontC);
                    g.DrawString(Oxidation.ToString(),
                        ElementFontC, a.Selected ? ElementBrushSelected : ElementBrush,
                        PointToScreen(new PointF(a.Position.X, a.Position.Y))
                            + new SizeF(-OxidationSize.Width * 0.5f, -a.tmpMeasuredSize.Y * 0.4f - OxidationSize.Height * 0.8f));
                }
                //draw missing electrons:
                if (a.Protons > 2)
                    switch (a.tmpBoundAtoms.Count) {
                        // Only atoms with more than two protons get marks, chosen by the number of
                        // bond entries. With one entry, marks go opposite the partner and on both
                        // sides at right angles.
                        case 1: {
                                Vector2 dir = (a.Position - a.tmpBoundAtoms[0].Position);
                                dir.Normalize();

                                renderNoBindingMark(g, a, dir);
                                renderNoBindingMark(g, a, new Vector2(-dir.Y, dir.X));
                                renderNoBindingMark(g, a, new Vector2(dir.Y, -dir.X));
                            }
                            break;
                        // Two entries, compared through the unit directions pointing away from
                        // each partner. A double bond gives two equal directions with dot 1 and
                        // takes the first branch.
                        case 2: {
                                Vector2 dir1 = (a.Position - a.tmpBoundAtoms[0].Position);
                                Vector2 dir2 = (a.Position - a.tmpBoundAtoms[1].Position);
                                dir1.Normalize();
                                dir2.Normalize();
                                // Less than 60 degrees apart: both marks sit 45 degrees either
                                // side of the bisector, since a perpendicular plus the direction,
                                // times 0.707, is a unit vector at 45 degrees.
                                if (Vector2.Dot(dir1, dir2) > 0.5f) {
                                    Vector2 dir = dir1 + dir2;
                                    dir.Normalize();
                                    Vector2 right, left;
                                    right.X = -dir.Y;
                                    right.Y = dir.X;
                                    left.X = dir.Y;
                                    left.Y = -dir.X;
                                    right += dir;
                                    left += dir;
                                    right *= SQRT2OVER2;
                                    left *= SQRT2OVER2;
                                    renderNoBindingMark(g, a, right);
                                    renderNoBindingMark(g, a, left);
                                } else if (Vector2.Dot(dir1, dir2) > -0.5f) {
                                    Vector2 right, left;
                                    right.X = -dir1.Y;
                                    right.Y = dir1.X;
                                    left.X = -dir2.Y;
                                    left.Y = dir2.X;
                                    if (Vector2.Dot(dir1, left) < 0)
                                        left = -left;
                                    if (Vector2.Dot(dir2, right) < 0)
                                        right = -right;
                                    dir1 += left;
                                    dir2 += right;
                                    dir1.Normalize();
                                    dir2.Normalize();
                                    renderNoBindingMark(g, a, dir1);
                                    renderNoBindingMark(g, a, dir2);
                                } else {
                                    dir1 -= dir2;
                                    dir1.Normalize();
                                    Vector2 right, left;
                                    right.X = -dir1.Y;
                                    right.Y = dir1.X;
                                    left.X = dir1.Y;
                                    left.Y = -dir1.X;
                                    renderNoBindingMark(g, a, right);
                                    renderNoBindingMark(g, a, left);
                                }
                            }
                            break;
                        // Three entries give a single mark along the sum of the three away
                        // directions; four or more entries give none.
                        case 3: {
                                Vector2 dir1 = (a.Position - a.tmpBoundAtoms[0].Position);
                                dir1.Normalize();
                                Vector2 dir2 = (a.Position - a.tmpBoundAtoms[1].Position);
                                dir2.Normalize();
                                Vector2 dir3 = (a.Position - a.tmpBoundAtoms[2].Position);
                                dir3.Normalize();
                                Vector2 dir = dir1 + dir2 + dir3;
                                dir.Normalize();

                                renderNoBindingMark(g, a, dir);
                            }
                            break;
                        // No bonds: four marks, below, above, right and left of the symbol.
                        case 0:
                            renderNoBindingMark(g, a, new Vector2(0f, 1f));
                            renderNoBindingMark(g, a, new Vector2(0f, -1f));
                            renderNoBindingMark(g, a, new Vector2(1f, 0f));
                            renderNoBindingMark(g, a, new Vector2(-1f, 0f));
                            break;
                    }
            }
        }

        /// <summary>
        /// Removes the atom's bonds first, stepping i back after each removal so the next bond is
        /// not skipped, then the atom itself.
        /// </summary>
        public void RemoveAtom(Atom a) {
            for (int i = 0; i < formular.Connections.Count; i++) {
                Connection C = formular.Connections[i];
                if (C.A1 == a || C.A2 == a) {
                    formular.Connections.Remove(C);
                    i--;
                }
            }
            formular.Atoms.Remove(a);
        }

        /// <summary>
        /// Removes the first selected atom, over and over, until none is selected.
        /// </summary>
        public void RemoveSelectedAtoms() {
            while (true) {
                Atom a = SelectedAtom;
                if (a == null)
                    break;
                if (a.Selected)
                    RemoveAtom(a);
            }
        }
    }
}
