/*
 * Moves a point along the straight line between two points and lifts it on y by an arch of the
 * given height.
 */
using UnityEngine;
public class EMath
{
    public static Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
    {
        // 4h(x − x²) is 0 at t 0 and t 1 and peaks at h when t is 0.5: 4h(0.5 − 0.25) = h.
        float Func(float x)
        {
            return 4 * (-height * x * x + height * x);
        }
        var mid = Vector3.Lerp(start, end, t);
        Vector3 ret = new Vector3(mid.x, Func(t) + Mathf.Lerp(start.y, end.y, t), mid.z);
        return ret;
    }
    /// <summary>
    /// The same arch in 2D, with no z.
    /// </summary>
    public static Vector2 Parabola(Vector2 start, Vector2 end, float height, float t)
    {
        float Func(float x)
        {
            return 4 * (-height * x * x + height * x);
        }
        var mid = Vector2.Lerp(start, end, t);
        Vector2 ret = new Vector2(mid.x, Func(t) + Mathf.Lerp(start.y, end.y, t));
        return ret;
    }
}
