/*
 * Keeps a static table of chemical elements, built once by the static constructor from an embedded
 * text resource with one whitespace-separated record per line. Entry 0 is a placeholder and line i
 * fills entry i + 1, so other code indexes the table by proton count. FindByAbbreviation matches
 * symbols only, while Find also tries full names and name prefixes. A parse failure shows an error
 * box and leaves the table empty or partly filled.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;

namespace Program {
    public struct Element {
        public string Name;
        public string Abbreviation;

        public int Protons;
        public double Mass {
            get {
                // Mass is not stored: it is derived from Neutrons, and setting it stores the
                // difference, so Protons must be set first. With Protons 6, assigning 12.5 stores
                // Neutrons 6.5.
                return Neutrons + Protons;
            }
            set {
                Neutrons = value - Protons;
            }
        }
        public double Neutrons;
        public double EN;
        public double Radius;
        public Color Color;
        public int Group;
        public int Row;

        public static Element[] Elements = new Element[0];

        override public string ToString() {
            return Abbreviation + " - " + Name;
        }

        public static Element FindByAbbreviation(string a) {
            // Case-insensitive over the whole table, placeholder included; the first match wins.
            foreach (Element E in Elements) {
                if (string.Equals(E.Abbreviation, a, StringComparison.OrdinalIgnoreCase))
                    return E;
            }
            throw new Exception("Element nicht gefunden");
        }

        /// <summary>
        /// Three passes in order, each returning its first hit: symbol, exact name, then name
        /// prefix. An input equal to some symbol returns that entry even if another name starts
        /// with it; a miss in all three throws.
        /// </summary>
        public static Element Find(string s) {
            foreach (Element E in Elements) {
                if (string.Equals(E.Abbreviation, s, StringComparison.OrdinalIgnoreCase))
                    return E;
            }

            // Starts at 1 because the placeholder at index 0 has no Name; the slot of a short line
            // has none either.
            for (int i = 1; i < Elements.Length; i++) {
                Element E = Elements[i];
                if (string.Equals(E.Name, s, StringComparison.OrdinalIgnoreCase))
                    return E;
            }

            for (int i = 1; i < Elements.Length; i++) {
                Element E = Elements[i];
                if (E.Name != null && E.Name.StartsWith(s, StringComparison.OrdinalIgnoreCase))
                    return E;
            }
            throw new Exception("Element nicht gefunden");
        }
        static Element() {
            try {
                Core.LogLine("Parsing Config/Elements.txt");
                string[] lines = Properties.Resources.Elements.Split('\n');
                // One slot more than lines, for the placeholder. A trailing newline in the
                // resource yields an empty last line, whose slot stays a default entry with
                // Protons 0 and null names.
                Elements = new Element[lines.Length + 1];
                Elements[0] = new Element();
                Elements[0].Abbreviation = "#0";
                for (int i = 0; i < lines.Length; i++) {
                    string[] fields = lines[i].Split(" \t\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    Elements[i + 1] = new Element();
                    // With fewer than eight fields the slot stays a default entry and the line is
                    // only logged. The slot index comes from the line position, not from the
                    // proton field parsed from it.
                    if (fields.Length > 7) {
                        Elements[i + 1].Protons = int.Parse(fields[0]);
                        // Must follow the Protons assignment, because the Mass setter subtracts
                        // Protons to get Neutrons.
                        Elements[i + 1].Mass = double.Parse(fields[1], CultureInfo.InvariantCulture);
                        Elements[i + 1].Abbreviation = fields[2];
                        Elements[i + 1].Name = fields[3];
                        Elements[i + 1].EN = double.Parse(fields[4], CultureInfo.InvariantCulture);
                        Elements[i + 1].Radius = double.Parse(fields[5], CultureInfo.InvariantCulture);
                        Elements[i + 1].Group = int.Parse(fields[6]);
                        Elements[i + 1].Row = int.Parse(fields[7]);
                        // The optional ninth field is a color name; Trim strips a trailing
                        // carriage return that the split leaves on it.
                        if (fields.Length > 8)
                            Elements[i + 1].Color = Color.FromName(fields[8].Trim());
                        else
                            Elements[i + 1].Color = Color.Gray;
                    } else {
                        Core.LogLine("could not parse line " + i + ": " + lines[i]);
                    }
                    Core.LogLine("  p:" + Elements[i + 1].Protons + " m:" + Elements[i + 1].Mass + " n:" + Elements[i + 1].Neutrons
                        + " a:" + Elements[i + 1].Abbreviation + " n:" + Elements[i + 1].Name + " en:" + Elements[i + 1].EN + " radius:" + Elements[i + 1].Radius + " c:" + Elements[i + 1].Color);
                }
                Core.LogLine("  fertig");
            } catch (System.IO.IOException) {
                Core.ErrorBox("Configuration file (\"Config/Elements.txt\") not found or invalid.");
            } catch (Exception exc) {
                Core.ErrorBox("Configuration file (\"Config/Elements.txt\") not found or invalid.\n\n" + exc.Message);
            }
        }
    }
}
