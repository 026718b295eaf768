/*
 * Holds two 2D points as one line value; being a struct, it is copied on assignment.
 */
namespace JALVIBEX.Utils2D
{
    using UnityEngine;

    public struct Line
    {
        public Vector2 m_Point1;
        public Vector2 m_Point2;

        public Line(Vector2 i_Point1, Vector2 i_Point2)
        {
            m_Point1 = i_Point1;
            m_Point2 = i_Point2;
        }
    }
}
