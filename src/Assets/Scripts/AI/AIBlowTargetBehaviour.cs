using System;
using UnityEngine;

//A bot that plays an object with its blow: the blow target lines it up and tells when to let go
public abstract class AIBlowTargetBehaviour<T> : AIBehaviour where T : AIBlowTarget
{
    protected bool m_IsHolding;
    protected T m_BlowTarget;

    protected abstract T CreateBlowTarget();

    protected override void Awake()
    {
        base.Awake();

        m_BlowTarget = CreateBlowTarget();
        m_BlowTarget.RegisterOnBlowCanRelease(OnBlowCanRelease);
    }

    public override void SetupAIData(BaseAIData i_AIData)
    {
        base.SetupAIData(i_AIData);
        m_BlowTarget.SetData(i_AIData);
    }

    //m_IsHolding follows the aspire holding an object with a THeld on it; i_OnHeld is told when it takes one
    protected void WatchHeld<THeld>(Action i_OnHeld) where THeld : Component
    {
        Aspire aspire = GetComponent<Aspire>();
        aspire.RegisterOnObjectStuck(i_Rigidbody =>
        {
            if (i_Rigidbody != null && i_Rigidbody.GetComponent<THeld>() != null)
            {
                m_IsHolding = true;
                i_OnHeld?.Invoke();
            }
        });
        aspire.RegisterOnObjectUnStuck(i_Rigidbody => m_IsHolding = false);
    }

    protected void ReleaseChargedBlow()
    {
        if (m_AIControl.GetBlowButton)
        {
            ReleaseBlow();
        }
    }

    private void OnBlowCanRelease()
    {
        ReleaseBlow();
    }
}
