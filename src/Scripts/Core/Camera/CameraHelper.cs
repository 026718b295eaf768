/*
 * Adds and removes camera targets on a Cinemachine target group taken from CameraHandler,
 * optionally fading a target's weight in or out with a coroutine run on the group itself. A faded
 * removal takes the real transform out at once and leaves a temporary object at its last position,
 * which fades to zero and is then destroyed.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;

public static class CameraHelper
{
    private static CinemachineTargetGroup m_Group;
    /// <summary>
    /// Lazily cached. While the group is null it is looked up again on every access, once
    /// CameraHandler exists.
    /// </summary>
    private static CinemachineTargetGroup Group
    {
        get
        {
            if (m_Group == null && CameraHandler.Exists())
                m_Group = CameraHandler.Instance.Group;

            return m_Group;
        }
    }

    public static void AddTarget(Transform i_Transform, float i_Weight = 1f, float i_Radius = 1f, float i_LerpWeightTime = -1f)
    {
        if (Group == null)
        {
            Debug.LogError("Cinemachine not setup correctly. Missing CinemachineTargetGroup in scene!");
            return;
        }

        // When fading in, the member joins at weight 0 and LerpWeight raises it to i_Weight. Any
        // lerp time of 0 or less adds it at full weight at once.
        float initialWeight = i_LerpWeightTime > 0 ? 0f : i_Weight;
        Group.AddMember(i_Transform, initialWeight, i_Radius);
        if (i_LerpWeightTime > 0)
            Group.StartCoroutine(LerpWeight(i_Transform, 0f, i_Weight, i_LerpWeightTime));
    }

    public static void RemoveTarget(Transform i_Transform, float i_LerpWeightTime = -1f)
    {
        if (Group == null)
            return;

        if (CameraHandler.IsDestroyed())
            return;

        if (i_LerpWeightTime > 0)
        {
            int member = Group.FindMember(i_Transform);
            if (member != -1)
            {
                GameObject tempTarget = new GameObject("Temp Target");
                tempTarget.transform.position = i_Transform.position;
                CinemachineTargetGroup.Target target = Group.m_Targets[member];
                Group.AddMember(tempTarget.transform, target.weight, target.radius);

                // Passing true makes the coroutine remove and destroy the temporary object when
                // the fade ends.
                Group.StartCoroutine(LerpWeight(tempTarget.transform, target.weight, 0f, i_LerpWeightTime, true));
                Group.RemoveMember(i_Transform);
            }
        }
        else
        {
            Group.RemoveMember(i_Transform);
        }
    }

    private static IEnumerator LerpWeight(Transform i_Transform, float i_SourceWeight, float i_TargetWeight, float i_LerpTime, bool i_AutoRemove = false)
    {
        // The timer counts from 1 down to 0, and progress is 1 - timer. With i_LerpTime 0.5 at 60
        // fps, each frame subtracts about 0.033, so the fade lasts about 30 frames.
        float timer = 1f;
        int member = -1;
        while (true)
        {
            timer -= Time.deltaTime / i_LerpTime;
            if (timer <= 0f) break;

            member = Group.FindMember(i_Transform);
            // The fade stops early if the member has already left the group.
            if (member == -1) break;
            Group.m_Targets[member].weight = Mathf.Lerp(i_SourceWeight, i_TargetWeight, 1f - timer);
            yield return ProjectUtils.WaitFrame;
        }

        if (i_AutoRemove)
        {
            Group.RemoveMember(i_Transform);
            if (i_Transform != null)
                UnityEngine.Object.Destroy(i_Transform.gameObject);

            yield break;
        }

        // Sets the exact final weight, because the last loop frame stops short of progress 1.
        member = Group.FindMember(i_Transform);
        if (member != -1)
            Group.m_Targets[member].weight = i_TargetWeight;
    }
}
