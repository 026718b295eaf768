namespace JALVIBEX.Utils2D
{
    using UnityEngine;

    public static class PolygonUtils
    {
        // The edge of a closed polygon that starts at point i_Index: the last point joins the first.
        public static void GetLineFromIndex(Vector2[] i_Points, int i_Index, out Vector2 o_PointA, out Vector2 o_PointB)
        {
            o_PointA = i_Points[i_Index];
            o_PointB = i_Points[(i_Index + 1) % i_Points.Length];
        }
    }
}
