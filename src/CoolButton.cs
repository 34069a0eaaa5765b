/*
 * A Control subclass whose constructor and paint handler have empty bodies.
 */
using System.Windows.Forms;

namespace Program {
    class CoolButton : Control {

        public CoolButton() {
        }

        private void CoolRadioButton_Paint(object sender, PaintEventArgs e) {

        }
    }
}
