using UnityEngine;

public static class ProjectileMath
{
    // Launch velocity that takes a body from i_Start to i_Target under gravity, rising i_Height above the higher of the two.
    public static Vector3 CalculateTrajectoryVelocity(Vector3 i_Start, Vector3 i_Target, float i_Height)
    {
        float gravity = Physics.gravity.y;
        float displacementY = i_Target.y - i_Start.y;
        Vector3 displacementXZ = new Vector3(i_Target.x - i_Start.x, 0f, i_Target.z - i_Start.z);
        float apex = Mathf.Max(displacementY, 0f) + i_Height;

        float timeUp = System.MathF.Sqrt(-2f * apex / gravity);
        float timeDown = System.MathF.Sqrt(2f * (displacementY - apex) / gravity);

        Vector3 velocityY = Vector3.up * System.MathF.Sqrt(-2f * gravity * apex);
        Vector3 velocityXZ = displacementXZ / (timeUp + timeDown);

        return velocityXZ + velocityY;
    }
}
