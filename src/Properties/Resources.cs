using System.IO;

namespace Program.Properties {
    /// <summary>
    /// The program's embedded resources.
    /// </summary>
    static class Resources {
        /// <summary>
        /// The text of the embedded Config/Elements.txt.
        /// </summary>
        public static string Elements {
            get {
                using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("Program.Config.Elements.txt"))
                using (StreamReader r = new StreamReader(s)) {
                    return r.ReadToEnd();
                }
            }
        }
    }
}
