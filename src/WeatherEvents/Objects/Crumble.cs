/*
 * Brings a tile down once. CrumbleDown, run locally or on every client through the RemoteCrumble
 * RPC, marks the tile down, fires the Crumble trigger and starts Fall. Fall waits m_FallDelay,
 * turns off every collider on the tile and its children, sinks the tile 20 units at m_FallSpeed
 * per second, then deactivates it.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;

//A floor tile of the island that shakes, then drops into the water with whoever stands on it
public class Crumble : MonoBehaviourPun
{
    private const string REMOTE_CRUMBLE = "CrumbleDown";
    private const float SINK_DEPTH = 20f;

    private readonly int CRUMBLE_HASH = Animator.StringToHash("Crumble");

    [SerializeField] private float m_FallDelay = 1.5f;
    [SerializeField] private float m_FallSpeed = 8f;

    [HideInInspector]
    public bool m_AlreadyDown;

    private Animator m_Animator;

    private void Awake()
    {
        m_Animator = GetComponentInChildren<Animator>();
    }

    public void RemoteCrumble()
    {
        photonView.RPC(REMOTE_CRUMBLE, RpcTarget.All);
    }

    [PunRPC]
    public void CrumbleDown()
    {
        // A second call, such as a second RPC, would otherwise start a second Fall.
        if (m_AlreadyDown)
        {
            return;
        }

        m_AlreadyDown = true;

        if (m_Animator != null)
        {
            m_Animator.SetTrigger(CRUMBLE_HASH);
        }

        StartCoroutine(Fall());
    }

    private IEnumerator Fall()
    {
        yield return new WaitForSeconds(m_FallDelay);

        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        float startY = transform.position.y;
        // With the defaults, sinking takes 20 / 8 = 2.5 seconds. The last step can pass the depth
        // by one frame's movement.
        while (transform.position.y > startY - SINK_DEPTH)
        {
            transform.position += Vector3.down * m_FallSpeed * Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
