// Stand-in for UnityEngine: the value types the plugin uses, not the engine.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    /// <summary>
    /// Equality here is exact; Unity's Color == tolerates tiny differences.
    /// </summary>
    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new(1f, 1f, 1f, 1f);
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(float f, Vector2 v) => new(f * v.x, f * v.y);
    }

    public record struct Rect(float x, float y, float width, float height);
}
