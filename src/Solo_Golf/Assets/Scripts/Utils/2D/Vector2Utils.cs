/*
 * Helpers for 2D segments: segment intersection, scanning the edges of a point array for
 * crossings, side-of-line tests, point-on-segment tests and closest-point projection. Intersects
 * is the core; AllIntersects calls it once per edge taken from PolygonUtils.GetLineFromIndex, and
 * ClosestIntersectsAny picks from that list the hit nearest the query segment's first point. None
 * of the methods keep state.
 */
namespace JALVIBEX.Utils2D
{
    using System.Collections.Generic;
    using UnityEngine;

    public static class Vector2Utils
    {
        /// <summary>
        /// One hit: the point where it occurs and the edge, as two endpoints, that produced it.
        /// </summary>
        public struct IntersectPoint
        {
            public Vector2 m_IntersectionPoint;
            public Line m_IntersectLine;

            public IntersectPoint(Vector2 i_IntersectionInfo, Line i_IntersectLine)
            {
                m_IntersectionPoint = i_IntersectionInfo;
                m_IntersectLine = i_IntersectLine;
            }
        }

        private const float PARALLEL_THRESHOLD = 0.05f;

        public static bool Intersects(Line i_Line1, Line i_Line2, out Vector2 o_IntersectPoint, bool i_CheckCoincident = true)
        {
            return Intersects(i_Line1.m_Point1, i_Line1.m_Point2, i_Line2.m_Point1, i_Line2.m_Point2, out o_IntersectPoint, i_CheckCoincident);
        }

        /// <summary>
        /// Solves both segments parametrically: t1 is the position along segment 1, t2 the position
        /// along segment 2, and b, the cross product of their directions, is the shared
        /// denominator. Both values must land in [0,1] for a hit. For example, (0,0)-(2,0) against
        /// (1,-1)-(1,1) gives t1 = 2, t2 = 2 and b = 4, so t1 = t2 = 0.5 and the point is (1,0).
        /// </summary>
        public static bool Intersects(Vector2 i_Line1Point1, Vector2 i_Line1Point2, Vector2 i_Line2Point1, Vector2 i_Line2Point2, out Vector2 o_IntersectPoint, bool i_CheckCoincident = true)
        {
            float t1 = (i_Line2Point2.x - i_Line2Point1.x) * (i_Line1Point1.y - i_Line2Point1.y) - (i_Line2Point2.y - i_Line2Point1.y) * (i_Line1Point1.x - i_Line2Point1.x);
            float t2 = (i_Line1Point2.x - i_Line1Point1.x) * (i_Line1Point1.y - i_Line2Point1.y) - (i_Line1Point2.y - i_Line1Point1.y) * (i_Line1Point1.x - i_Line2Point1.x);
            float b = (i_Line2Point2.y - i_Line2Point1.y) * (i_Line1Point2.x - i_Line1Point1.x) - (i_Line2Point2.x - i_Line2Point1.x) * (i_Line1Point2.y - i_Line1Point1.y);

            o_IntersectPoint = Vector2.zero;
            // A near-zero b means the segments are parallel. If both numerators are also near zero
            // the segments are collinear and the midpoint of segment 1 is returned; otherwise
            // there is no hit.
            if (i_CheckCoincident && Mathf.Abs(b) <= 0.00001f)
            {
                // Coincident?
                if (Mathf.Abs(t1) <= 0.00001f && Mathf.Abs(t2) <= 0.00001f)
                {
                    o_IntersectPoint = (i_Line1Point1 + i_Line1Point2) * 0.5f;
                    return true;
                }
            }
            else
            {
                t1 /= b;
                t2 /= b;

                if (t1 >= 0.0f && t1 <= 1.0f)
                {
                    if (t2 >= 0.0f && t2 <= 1.0f)
                    {
                        // Intersection
                        o_IntersectPoint.x = i_Line1Point1.x + t1 * (i_Line1Point2.x - i_Line1Point1.x);
                        o_IntersectPoint.y = i_Line1Point1.y + t1 * (i_Line1Point2.y - i_Line1Point1.y);
                        return true;
                    }
                }
            }

            return false;
        }

        public static Vector2 GetLineDir(Line i_Line)
        {
            return (i_Line.m_Point2 - i_Line.m_Point1).normalized;
        }

        /// <summary>
        /// Tests each edge against the query segment without the coincidence check and collects
        /// every hit in edge order; an empty array gives an empty list.
        /// </summary>
        public static List<IntersectPoint> AllIntersects(Vector2[] i_Points, Vector2 i_LinePoint1, Vector2 i_LinePoint2)
        {
            List<IntersectPoint> v_IntersectPoints = new List<IntersectPoint>();

            for (int i = 0; i < i_Points.Length; i++)
            {
                PolygonUtils.GetLineFromIndex(i_Points, i, out Vector2 v_PointA, out Vector2 v_PointB);

                if (Intersects(v_PointA, v_PointB, i_LinePoint1, i_LinePoint2, out Vector2 v_IntersectPoint, false))
                {
                    v_IntersectPoints.Add(new IntersectPoint(v_IntersectPoint, new Line(v_PointA, v_PointB)));
                }
            }

            return v_IntersectPoints;
        }

        /// <summary>
        /// Picks the hit with the smallest squared distance to i_LinePoint1, since squared
        /// distances are enough for comparing. A v_ClosestSqrDist of 0 marks that no candidate has
        /// been taken yet.
        /// </summary>
        public static bool ClosestIntersectsAny(Vector2[] i_Points, Vector2 i_LinePoint1, Vector2 i_LinePoint2, out Vector2 i_IntersectionPoint)
        {
            i_IntersectionPoint = Vector2.zero;

            List<IntersectPoint> v_IntersectPoints = AllIntersects(i_Points, i_LinePoint1, i_LinePoint2);
            if (v_IntersectPoints.Count == 0)
            {
                return false;
            }

            float v_ClosestSqrDist = 0.0f;
            Vector2 v_ClosestIntersectPoint = Vector2.zero;
            for (int i = 0; i < v_IntersectPoints.Count; i++)
            {
                float v_SqrDist = (i_LinePoint1 - v_IntersectPoints[i].m_IntersectionPoint).sqrMagnitude;
                if (v_ClosestSqrDist == 0.0f || v_SqrDist < v_ClosestSqrDist)
                {
                    v_ClosestSqrDist = v_SqrDist;
                    v_ClosestIntersectPoint = v_IntersectPoints[i].m_IntersectionPoint;
                }
            }

            i_IntersectionPoint = v_ClosestIntersectPoint;
            return true;
        }

        /// <summary>
        /// Tests whether |dot| is at least 0.95. For unit vectors, that means the directions lie
        /// within about 18 degrees of each other or of opposite directions; the inputs are not
        /// normalized here.
        /// </summary>
        public static bool AreParallels(Vector2 i_Dir1, Vector2 i_Dir2)
        {
            return Mathf.Abs(Vector2.Dot(i_Dir1, i_Dir2)) >= 0.95f;
        }

        /// <summary>
        /// Uses the sign of the 2D cross product of the line direction and the point's offset from
        /// the first endpoint. For example, the line (0,0)-(0,1) and point (1,0) give 1·1 − 0·0 =
        /// 1, so the result is true. A point on the line gives 0, which counts only when
        /// i_IncludeEven is set.
        /// </summary>
        public static bool IsOnRightSide(Line i_Line, Vector2 i_Point, bool i_IncludeEven = true)
        {
            float v_Value = (i_Point.x - i_Line.m_Point1.x) * (i_Line.m_Point2.y - i_Line.m_Point1.y) -
                      (i_Point.y - i_Line.m_Point1.y) * (i_Line.m_Point2.x - i_Line.m_Point1.x);
            if (i_IncludeEven)
            {
                return v_Value >= 0.0f;
            }
            else
            {
                return v_Value > 0.0f;
            }
        }

        /// <summary>
        /// Returns i_Point1 if it is on the right side or on the line, otherwise i_Point2 under the
        /// same test; because of the check order, i_Point1 wins when both qualify.
        /// </summary>
        public static bool GetPointOnRightSide(Line i_Line, Vector2 i_Point1, Vector2 i_Point2, out Vector2 i_ClosestPoint)
        {
            if (IsOnRightSide(i_Line, i_Point1))
            {
                i_ClosestPoint = i_Point1;
                return true;
            }
            else if (IsOnRightSide(i_Line, i_Point2))
            {
                i_ClosestPoint = i_Point2;
                return true;
            }

            i_ClosestPoint = Vector2.zero;
            return false;
        }

        /// <summary>
        /// First rejects points outside the segment's bounding box grown by i_Threshold.
        /// Near-vertical and near-horizontal segments are then judged by one coordinate alone,
        /// which also keeps the divisions below away from near-zero differences. Otherwise the
        /// point is accepted if it lies within i_Threshold of the line in either x or y. For
        /// example, (0,0)-(2,2) and point (1,1.0005) give x = 1.0005, which is within 0.001 of 1,
        /// so the result is true.
        /// </summary>
        public static bool PointOnLineSegment(Vector2 i_LinePoint1, Vector2 i_LinePoint2, Vector2 i_Point, float i_Threshold = 0.001f)
        {
            // Make sure that the point is somewhere near the line segment
            if (i_Point.x - Mathf.Max(i_LinePoint1.x, i_LinePoint2.x) > i_Threshold ||
                Mathf.Min(i_LinePoint1.x, i_LinePoint2.x) - i_Point.x > i_Threshold ||
                i_Point.y - Mathf.Max(i_LinePoint1.y, i_LinePoint2.y) > i_Threshold ||
                Mathf.Min(i_LinePoint1.y, i_LinePoint2.y) - i_Point.y > i_Threshold)
            {
                return false;
            }

            if (Mathf.Abs(i_LinePoint2.x - i_LinePoint1.x) < i_Threshold)
            {
                return Mathf.Abs(i_LinePoint1.x - i_Point.x) < i_Threshold || Mathf.Abs(i_LinePoint2.x - i_Point.x) < i_Threshold;
            }

            if (Mathf.Abs(i_LinePoint2.y - i_LinePoint1.y) < i_Threshold)
            {
                return Mathf.Abs(i_LinePoint1.y - i_Point.y) < i_Threshold || Mathf.Abs(i_LinePoint2.y - i_Point.y) < i_Threshold;
            }

            // Get the x and y positions on the line that match the point's y and x
            float x = i_LinePoint1.x + (i_Point.y - i_LinePoint1.y) * (i_LinePoint2.x - i_LinePoint1.x) / (i_LinePoint2.y - i_LinePoint1.y);
            float y = i_LinePoint1.y + (i_Point.x - i_LinePoint1.x) * (i_LinePoint2.y - i_LinePoint1.y) / (i_LinePoint2.x - i_LinePoint1.x);

            // Make sure that the calculated x or y is near the i_Point
            return Mathf.Abs(i_Point.x - x) < i_Threshold || Mathf.Abs(i_Point.y - y) < i_Threshold;
        }

        /// <summary>
        /// Projects the point onto the segment direction and clamps the projected distance to [0,
        /// length]. For segment (0,0)-(4,0), point (1,3) gives dot 1 and returns (1,0), while point
        /// (-2,5) gives -2 and is clamped to (0,0). A zero-length segment normalizes to the zero
        /// vector, so dot is 0 and i_LinePoint1 is returned.
        /// </summary>
        public static Vector2 ClosestPointOnLine(Vector2 i_LinePoint1, Vector2 i_LinePoint2, Vector2 i_Point)
        {
            // Get heading
            Vector2 v_Heading = (i_Point - i_LinePoint1);

            Vector2 v_LineDirNormalized = (i_LinePoint2 - i_LinePoint1).normalized;
            float v_LineDist = Vector2.Distance(i_LinePoint1, i_LinePoint2);
            float v_DotProduct = Vector2.Dot(v_LineDirNormalized, v_Heading);

            // Clamp projection
            if (v_DotProduct <= 0.0f)
            {
                return i_LinePoint1;
            }
            else if (v_DotProduct >= v_LineDist)
            {
                return i_LinePoint2;
            }

            v_Heading = v_LineDirNormalized * v_DotProduct;
            return i_LinePoint1 + v_Heading;
        }
    }
}
