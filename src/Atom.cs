/*
 * Holds one atom of a drawn formula: proton, neutron and electron counts, a 2D position and a
 * selection flag. The properties show these in a property grid, grouped by their Category
 * attribute, and X and Y write straight into Position. Charge is always Protons minus Electrons,
 * and each charge setter changes only Electrons. The element symbol is read from the static
 * Element table at index Protons, so Protons must stay inside that table.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.DirectX;
using System.Drawing.Design;

namespace Program {
    public class Atom : System.ComponentModel.Component {
        public int Protons;
        public int Neutrons;
        public int Electrons;
        public Vector2 Position;
        public bool Selected;
        public Vector2 tmpMeasuredSize;

        [Category("Position")]
        public float X {
            get {
                return Position.X;
            }
            set {
                Position.X = value;
            }
        }

        [Category("Position")]
        public float Y {
            get {
                return Position.Y;
            }
            set {
                Position.Y = value;
            }
        }

        [Category("Atom")]
        public int ProtonCount {
            get {
                return Protons;
            }
            set {
                // Accepts 1 to Elements.Length - 1, since index 0 of the table is a placeholder.
                // Electrons is left as is, so the charge moves with the proton count.
                if (value <= 0)
                    throw new Exception("The atomic number may not be <= 0.");
                if (value >= Program.Element.Elements.Length)
                    throw new Exception("Element whith an atomomic number " + value + " not found in database.");
                Protons = value;
            }
        }

        [Category("Atom")]
        public int NeutronCount {
            get {
                return Neutrons;
            }
            set {
                Neutrons = value;
            }
        }

        [Category("Atom")]
        public int ElectronCount {
            get {
                return Electrons;
            }
            set {
                Electrons = value;
            }
        }

        [Category("Atom")]
        public int ElectricCharge {
            get {
                return Protons - Electrons;
            }
            set {
                Electrons = Protons - value;
            }
        }

        [Browsable(false)]
        public int Ladung {
            get {
                return Protons - Electrons;
            }
            set {
                Electrons = Protons - value;
            }
        }

        [Category("Atom")]
        public string Element {
            get {
                return Program.Element.Elements[Protons].Abbreviation;
            }
            set {
                // Keeps the charge across the change: 11 protons and 10 electrons give charge 1,
                // and picking an element with 17 protons then sets electrons to 16. An unknown
                // symbol makes the lookup throw before anything changes.
                int charge = Ladung;
                Protons = Program.Element.FindByAbbreviation(value).Protons;
                Ladung = charge;
            }
        }

        [Browsable(false)]
        public int Current {
            get {
                return Protons - Electrons;
            }
            set {
                Electrons = Protons - value;
            }
        }

        [Category("Atom")]
        [Browsable(true)]
        public int OuterElectrons {
            get {
                // Drops the first two electrons, then whole groups of eight: 11 electrons give 9,
                // then 1; 10 give 8, then 0. Counts below 2 come back unchanged.
                int e = Electrons;

                if (e >= 2)
                    e -= 2;

                while (e >= 8) {
                    e -= 8;
                }

                return e;
            }
        }

        public List<Atom> tmpBoundAtoms = new List<Atom>();
    }
}
