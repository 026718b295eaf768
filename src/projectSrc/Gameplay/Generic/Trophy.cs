/*
 * A pickup that registers itself with TrophyManager and drops at a random spawn point. It first
 * prunes the manager's spawn points that have no ground below, then lifts the chosen point by 2
 * units. Picking it up notifies the manager and hides its projector, and ResetAll brings it back
 * into play with the projector shown.
 */
using JALVIBEX;
using TMPro;
using UnityEngine;

public class Trophy : BaseEquipable
{
    private const float CAN_CHANGE_HANDS_TIMER = 0.2f;

    [Header("Trident")]
    [SerializeField]
    private AudioSource m_TrophyPickUpSound;

    protected override void Start()
    {
        base.Start();
        SceneSingleton<TrophyManager>.Instance.RegisterTrophy(this);
        SetRandomPosition(true);
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void ResetAll()
    {
        ReturnInGame();
        EnableProjector(true);
    }

    private void SetRandomPosition(bool i_UseInitial = false)
    {
        for (int index = (SceneSingleton<TrophyManager>.Instance.SpawnPoints.Count - 1); index >= 0; index--)
        {
            Vector3 position = SceneSingleton<TrophyManager>.Instance.SpawnPoints[index].position;

            // Casts from 10 units above for 20 units down, so ground must lie within 10 units
            // above or below the point.
            Ray ray = new Ray(position + Vector3.up * 10f, Vector3.down);

            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, 20f, ProjectUtils.GROUND))
            {
                // Removes the point from the manager's shared list, so later calls no longer see
                // it.
                SceneSingleton<TrophyManager>.Instance.SpawnPoints.RemoveAt(index);
            }
        }

        Vector3 spawnPosition;
        if (i_UseInitial)
        {
            // An initial placement draws only from the first InitialSpawnPointsCount entries.
            spawnPosition = SceneSingleton<TrophyManager>.Instance.SpawnPoints[Random.Range(0, SceneSingleton<TrophyManager>.Instance.InitialSpawnPointsCount)].position;
        }
        else
        {
            int spawnIndex = Random.Range(0, SceneSingleton<TrophyManager>.Instance.SpawnPoints.Count);
            spawnPosition = SceneSingleton<TrophyManager>.Instance.SpawnPoints[spawnIndex].position;
        }
        spawnPosition += Vector3.up * 2f;

        transform.position = spawnPosition;
    }



    protected override void OnPlayerCollision(Collider i_Collider)
    {

        Player player = i_Collider.gameObject.GetComponentInParent<Player>();

        SceneSingleton <TrophyManager>.Instance.OnTrophyPickedUp(this, player);

        EnableProjector(false);
   }

}
