/*
 * Records a bond between two atoms; Count is its order, starting at one.
 */
namespace Program {
    public class Connection {
        public Atom A1;
        public Atom A2;
        public int Count = 1;
    }
}
