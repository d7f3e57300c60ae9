using UnityEngine;

public class FenromexMath
{
    // The point at t of the quadratic Bezier curve through p0 to p2, drawn towards p1.
    public static Vector2 Bezier2(Vector2 p0, Vector2 p1, Vector2 p2, float t)
    {
        float u = 1 - t;
        return u * u * p0 + 2 * u * t * p1 + t * t * p2;
    }
}
