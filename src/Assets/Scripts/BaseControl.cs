using UnityEngine;

//What a player's character reads from whoever drives it: a pad or the AI
public abstract class BaseControl : MonoBehaviour
{
    public abstract Vector3 Direction { get; }

    public abstract bool GetBlowButton { get; }

    public abstract bool GetDashButtonDown { get; }

    public abstract bool GetTauntButtonDown { get; }

    public abstract void CancelBlow();
}
