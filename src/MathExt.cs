/*
 * Static helpers that scale a PointF by a factor and turn a DirectX Vector2 into a PointF.
 */
using System.Drawing;

namespace Program {
    class MathExt {
        public static PointF Mul(PointF p, float f) {
            return new PointF(p.X * f, p.Y * f);
        }

        public static PointF VecToPoint(Microsoft.DirectX.Vector2 vec) {
            return new PointF(vec.X, vec.Y);
        }
    }
}
