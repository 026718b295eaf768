using System;
using UnityEngine;

//Hands the physics messages of this object (a child collider) to whoever listens
public class PhysicsEvent : MonoBehaviour
{
    public Action<Collision> m_OnCollisionEnter;
    public Action<Collider> m_OnTriggerStay;

    private void OnCollisionEnter(Collision i_Collision)
    {
        m_OnCollisionEnter?.Invoke(i_Collision);
    }

    //The step a collider comes in is already one it stays in
    private void OnTriggerEnter(Collider i_Collider)
    {
        m_OnTriggerStay?.Invoke(i_Collider);
    }

    private void OnTriggerStay(Collider i_Collider)
    {
        m_OnTriggerStay?.Invoke(i_Collider);
    }
}
