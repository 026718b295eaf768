/*
 * A pickup in the arena with a lifetime. Offline, the first living player to enter its trigger
 * receives the data, and the item despawns. Online, only the client owning the touching player
 * claims it, sending the data's asset name and this view's ID. The lifetime counts down only
 * offline or on the master. Despawn tells PowerUpSpawner before destroying the object.
 */
using Photon.Pun;
using UnityEngine;

//A power-up lying in the arena, taken by the first living player to touch it
public class PowerUpItem : MonoBehaviourPun
{
    [SerializeField] private PowerUpData m_Data = null;
    [SerializeField] private float m_Lifetime = 15f;

    private bool m_IsTaken;
    private float m_Timer;

    private void Start()
    {
        m_Timer = m_Lifetime;
        WwiseManager.Play(SoundID.gameplay_powerup_spawn, gameObject);
    }

    private void Update()
    {
        // Clients other than the master leave the lifetime to the master.
        if (m_IsTaken || (OnlineManager.IsConnected && !OnlineManager.IsMaster))
        {
            return;
        }

        m_Timer -= Time.deltaTime;
        if (m_Timer <= 0f)
        {
            Despawn();
        }
    }

    private void OnTriggerEnter(Collider i_Other)
    {
        if (m_IsTaken || m_Data == null)
        {
            return;
        }

        // Searches parents so colliders on child objects of a player also count.
        JALVIBEX.Player player = i_Other.GetComponentInParent<JALVIBEX.Player>();
        if (player == null || !player.IsAlive)
        {
            return;
        }

        if (OnlineManager.IsConnected)
        {
            //The client of the player asks for it, the master takes the item away
            if (player.photonView.IsMine)
            {
                // Marked at once so further trigger entries on this client send no second claim.
                m_IsTaken = true;
                player.RemoteReceivePowerUp(m_Data.name, photonView.ViewID);
            }

            return;
        }

        m_IsTaken = true;
        player.ReceivePowerUp(m_Data);
        Despawn();
    }

    private void Despawn()
    {
        // Also set for a lifetime despawn, so Update and the trigger both stop.
        m_IsTaken = true;

        if (SceneSingleton<PowerUpSpawner>.Exists())
        {
            SceneSingleton<PowerUpSpawner>.Instance.OnDespawn(this);
        }

        JALVIBEX.Spawner.Destroy(gameObject);
    }
}
