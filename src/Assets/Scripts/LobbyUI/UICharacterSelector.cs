/*
 * Makes a character model display-only and drives its "Selected" animation.
 */
using UnityEngine;

/// <summary>
/// A character shown in the interface: out of play, only animated.
/// </summary>
public class UICharacterSelector : MonoBehaviour
{
    private const string SELECTED_STATE = "Selected";

    private readonly int SELECTED_HASH = Animator.StringToHash("Selected");

    protected Animator m_Animator;

    protected virtual void Awake()
    {
        m_Animator = GetComponent<Animator>();

        // Gameplay stays off on a displayed character
        MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>(true);
        // GetComponentsInChildren with true also reaches inactive children; only this script,
        // CharacterVisuals and CharacterBones stay enabled.
        for (int i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i] != this && !(behaviours[i] is CharacterVisuals) && !(behaviours[i] is CharacterBones))
            {
                behaviours[i].enabled = false;
            }
        }

        Collider[] colliders = GetComponentsInChildren<Collider>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        // Only a Rigidbody on this object is made kinematic; any on its children are left as they
        // are.
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.isKinematic = true;
        }
    }

    public void SetSelected(bool i_Selected, bool i_Instant)
    {
        if (m_Animator == null)
            return;

        m_Animator.SetBool(SELECTED_HASH, i_Selected);
        if (i_Selected && i_Instant)
        {
            // A zero-length cross-fade on layer 0 starting at normalized time 1, the end of the
            // state, reaches the pose in the same frame; deselecting has no such instant path.
            m_Animator.CrossFade(SELECTED_STATE, 0f, 0, 1f);
        }
    }
}
