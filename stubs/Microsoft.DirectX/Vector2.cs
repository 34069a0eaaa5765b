// Stand-in for Managed DirectX's Microsoft.DirectX.Vector2, which is Windows-only and served by no
// package registry. It holds only the members that this program calls.
namespace Microsoft.DirectX {
    /// <summary>
    /// A two-dimensional vector of floats.
    /// </summary>
    public struct Vector2 {
        public float X;
        public float Y;

        public Vector2(float x, float y) {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Scales the vector in place to length 1.
        /// </summary>
        public void Normalize() {
            float length = (float)System.Math.Sqrt(X * X + Y * Y);
            X /= length;
            Y /= length;
        }

        public static float Dot(Vector2 a, Vector2 b) {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator -(Vector2 a) {
            return new Vector2(-a.X, -a.Y);
        }

        public static Vector2 operator *(Vector2 a, float f) {
            return new Vector2(a.X * f, a.Y * f);
        }
    }
}
