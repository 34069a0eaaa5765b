using System;
using System.Windows.Forms;

namespace Program {
    /// <summary>
    /// The program's start, and the log and error messages that the other classes send.
    /// </summary>
    static class Core {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }

        public static void LogLine(string line) {
            Console.WriteLine(line);
        }

        public static void ErrorBox(string message) {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
