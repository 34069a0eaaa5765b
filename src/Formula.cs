/*
 * Holds a formula as a list of atoms and a list of bonds, and reads and writes it as XML. The
 * loader walks the children of the root element, turning each atom element into an Atom keyed by
 * its index and each binding element into a bond between two atoms read before it. Repeated
 * bindings between one pair raise the bond order. The writer gives each atom its list position as
 * index and repeats each binding as many times as its Count, so a save followed by a load restores
 * the same bond orders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.XPath;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Program {
    public class Formula : System.ComponentModel.Component {
        public List<Atom> Atoms = new List<Atom>();
        public List<Connection> Connections = new List<Connection>();

        public void LoadFromXml(XPathDocument d) {
            XPathNavigator n = d.CreateNavigator();
            Atoms.Clear();
            Connections.Clear();
            // Atoms keyed by file index. The sorted map hands them out in ascending index order at
            // the end, and a repeated index replaces the earlier atom.
            SortedDictionary<int, Atom> indexed = new SortedDictionary<int, Atom>();
            // One past the highest index seen so far, given to atoms that have no i attribute.
            int next = 0;
            if (n != null) {
                // The first step enters the root element and the second its first child; the
                // do-while then visits that child and its siblings.
                if (n.MoveToFirstChild()) {
                    if (n.MoveToFirstChild()) {
                        do {
                            switch (n.Name) {
                                case "atom": {
                                        Core.LogLine("atom found");
                                        Atom a = new Atom();
                                        // Each read moves the navigator onto the attribute, and
                                        // MoveToParent brings it back to the element, where Name
                                        // and the loop's MoveToNext need it. A value that is not a
                                        // number makes the read throw out of this method.
                                        if (n.MoveToAttribute("p", "")) {
                                            int p = n.ValueAsInt;
                                            // An out-of-range p leaves Protons at 0, and such
                                            // atoms are removed after the loop.
                                            if (p > 0 && p < Element.Elements.Length)
                                                a.Protons = p;
                                            else
                                                Core.LogLine("format error: invalid atomic number");
                                            n.MoveToParent();
                                        } else Core.LogLine("format error: attribute p not found");

                                        if (n.MoveToAttribute("c", "")) {
                                            // Must come after p: Current sets Electrons to Protons
                                            // minus c, so p 8 and c -2 give 10 electrons.
                                            a.Current = n.ValueAsInt;
                                            n.MoveToParent();
                                        } else Core.LogLine("format error: attribute c not found");

                                        if (n.MoveToAttribute("x", "")) {
                                            a.Position.X = (float)n.ValueAsDouble;
                                            n.MoveToParent();
                                        } else Core.LogLine("format error: attribute x not found");

                                        if (n.MoveToAttribute("y", "")) {
                                            a.Position.Y = (float)n.ValueAsDouble;
                                            n.MoveToParent();
                                        } else Core.LogLine("format error: attribute y not found");

                                        if (n.MoveToAttribute("m", "")) {
                                            // The file stores the mass number, so neutrons are m
                                            // minus the protons already read: m 16 with p 8 gives
                                            // 8.
                                            a.Neutrons = n.ValueAsInt - a.Protons;
                                            n.MoveToParent();
                                        } else Core.LogLine("format error: attribute m not found");

                                        int j;

                                        if (n.MoveToAttribute("i", "")) {
                                            j = n.ValueAsInt;
                                            n.MoveToParent();
                                        } else {
                                            // An atom without i takes the next free index, so
                                            // atoms numbered 0 and 5 followed by an unnumbered one
                                            // get 0, 5 and 6.
                                            j = next;
                                        }
                                        if (j < 0) {
                                            Core.LogLine("format error: invalid index");
                                            // This break leaves only the switch: the atom is
                                            // dropped and the loop moves to the next sibling.
                                            break;
                                        }
                                        if (j >= next)
                                            next = j < int.MaxValue ? j + 1 : j;
                                        indexed[j] = a;
                                        break;
                                    }
                                case "binding": {
                                        Core.LogLine("binding found");
                                        Connection c = new Connection();
                                        if (n.MoveToAttribute("a", "")) {
                                            Atom found;
                                            // Only atoms read earlier in the file can be found, so
                                            // a binding listed before its atoms is rejected.
                                            if (indexed.TryGetValue(n.ValueAsInt, out found))
                                                c.A1 = found;
                                            else {
                                                Core.LogLine("format error: invalid index");
                                                // Skips the rest of the binding; the navigator goes
                                                // back to the element first, so the loop's
                                                // MoveToNext reaches the next sibling.
                                                n.MoveToParent();
                                                continue;
                                            }
                                            n.MoveToParent();
                                        } else {
                                            Core.LogLine("format error: attribute a not found");
                                            // No attribute was entered, so the navigator is still
                                            // on the element and continue goes straight to
                                            // MoveToNext.
                                            continue;
                                        }

                                        if (n.MoveToAttribute("b", "")) {
                                            Atom found;
                                            if (indexed.TryGetValue(n.ValueAsInt, out found))
                                                c.A2 = found;
                                            else {
                                                Core.LogLine("format error: invalid index");
                                                n.MoveToParent();
                                                continue;
                                            }
                                            n.MoveToParent();
                                        } else {
                                            Core.LogLine("format error: attribute b not found");
                                            continue;
                                        }

                                        // Pairs match in either order: three binding elements for
                                        // atoms 0 and 1 end up as one Connection with Count 3.
                                        bool merged = false;
                                        foreach (Connection m in Connections) {
                                            if ((m.A1 == c.A1 && m.A2 == c.A2) || (m.A2 == c.A1 && m.A1 == c.A2)) {
                                                m.Count++;
                                                merged = true;
                                                break;
                                            }
                                        }
                                        if (merged)
                                            break;

                                        Connections.Add(c);
                                        break;
                                    }
                                default:
                                    Core.LogLine("unknown element " + n.Name);
                                    break;
                            }
                        }
                        while (n.MoveToNext());
                    } else Core.LogLine("invalid file format");
                } else Core.LogLine("invalid file format");
            } else Core.LogLine("invalid file format");

            // Atom order follows the file indexes, not the order of the elements.
            Atoms.AddRange(indexed.Values);

            for (int i = 0; i < Atoms.Count; i++) {
                Atom a = Atoms[i];
                // Atoms whose p was missing or out of range keep Protons 0 and are dropped here
                // with their bindings, so no atom refers to the placeholder element.
                if (a.Protons <= 0) {
                    Atoms.RemoveAt(i);
                    Connections.RemoveAll(c => c.A1 == a || c.A2 == a);
                    i--;
                }
            }
        }

        /// <summary>
        /// Reads through an XmlReader that rejects DTDs and resolves no external resources. Any
        /// exception while opening or parsing is caught and shown in a message box, and the lists
        /// stay as the failed load left them.
        /// </summary>
        public void LoadFromXml(string file_name) {
            try {
                Core.LogLine("loading xml file " + file_name);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader r = XmlReader.Create(file_name, settings)) {
                    XPathDocument d = new XPathDocument(r);
                    LoadFromXml(d);
                }
            } catch (Exception) {
                MessageBox.Show("Could not load \"" + file_name + "\"\n" + "Invalid file type.", "Chemitorium", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Writes a complete document to w and closes w at the end, so the caller cannot write more
        /// to it afterwards.
        /// </summary>
        public void SaveToXml(XmlWriter w, bool selected_only) {
            w.WriteStartDocument();
            w.WriteStartElement("formula");

            // Maps each written atom to its position in Atoms, which becomes its i attribute. With
            // selected_only the indexes can have gaps, and the loader accepts them because i is
            // written out.
            Dictionary<Atom, int> indices = new Dictionary<Atom, int>();

            for (int i = 0; i < Atoms.Count; i++) {
                Atom a = Atoms[i];
                if (selected_only && !a.Selected) continue;
                indices.Add(a, i);
                w.WriteStartElement("atom");

                w.WriteAttributeString("i", i.ToString());
                w.WriteAttributeString("p", a.Protons.ToString());
                // Written as the mass number, matching the loader, which subtracts p again.
                w.WriteAttributeString("m", (a.Neutrons + a.Protons).ToString());
                // Current is Protons minus Electrons; the loader turns it back into electrons.
                w.WriteAttributeString("c", a.Current.ToString());
                w.WriteAttributeString("x", a.Position.X.ToString(CultureInfo.InvariantCulture));
                w.WriteAttributeString("y", a.Position.Y.ToString(CultureInfo.InvariantCulture));

                w.WriteEndElement();
            }

            foreach (Connection C in Connections) {
                // With selected_only, a bond is written only if both ends are selected, so indices
                // always holds both atoms.
                if (selected_only && (!C.A1.Selected || !C.A2.Selected)) continue;

                int i1 = indices[C.A1];
                int i2 = indices[C.A2];

                // One element per bond order: a double bond is written twice, and the loader
                // merges the repeats back into Count 2.
                for (int i = 0; i < C.Count; i++) {

                    w.WriteStartElement("binding");

                    w.WriteAttributeString("a", i1.ToString());
                    w.WriteAttributeString("b", i2.ToString());

                    w.WriteEndElement();
                }
            }

            w.WriteEndElement();
            w.WriteEndDocument();
            w.Close();
        }

        /// <summary>
        /// Writes the whole formula, not just the selection.
        /// </summary>
        public void SaveToXml(string file_name) {
            using (XmlWriter w = XmlWriter.Create(file_name)) {
                SaveToXml(w, false);
            }
        }
    }
}
