/*
 * Runs weather spawns as coroutines hosted on a lazily created scene object, so that
 * ScriptableObject events can wait. A positive warning time raycasts for ground, shows a shadow
 * and delays the spawn. The object is then spawned online by resource path, instantiated locally,
 * or replaced by an effect, and the callback receives the spawned object and the ground hit.
 */
using System;
using System.Collections;
using UnityEngine;

public static class WeatherEventSequence
{
    public class WeatherEventSequenceMono : MonoBehaviour
    {
    }

    private static WeatherEventSequenceMono m_Mono;
    private static WeatherEventSequenceMono Mono
    {
        get
        {
            // Unity's null check also catches a destroyed host, so if the host has been destroyed,
            // such as along with its scene, a new one is created.
            if (m_Mono == null)
            {
                m_Mono = new GameObject("WeatherEventSequence").AddComponent<WeatherEventSequenceMono>();
            }

            return m_Mono;
        }
    }

    public static void SpawnAt(GameObject i_ObjToSpawn, WeatherEvent.Type i_WeatherType, Vector3 i_Position, Action<GameObject, RaycastHit> i_OnObjSpawned = null, float i_ScaleTime = -1, float i_DespawnDelay = -1, bool i_UseOnline = false)
    {
        Mono.StartCoroutine(SpawnSequence(i_ObjToSpawn, i_WeatherType, i_Position, i_OnObjSpawned, i_ScaleTime, i_DespawnDelay, i_UseOnline));
    }

    private static IEnumerator SpawnSequence(GameObject i_ObjToSpawn, WeatherEvent.Type i_WeatherType, Vector3 i_Position, Action<GameObject, RaycastHit> i_OnObjSpawned, float i_ScaleTime = -1, float i_DespawnDelay = -1, bool i_UseOnline = false)
    {
        RaycastHit hit = default;

        if (i_ScaleTime > 0)
        {
            // Casts from 10 units above the position down 20 units against the ground layer, so
            // ground within 10 units above or below is found.
            var raycasted = Physics.Raycast(i_Position + Vector3.up * 10, Vector3.down, out hit, 20f, ProjectUtils.GROUND);

            var sequenceTime = i_ScaleTime;
            var sequenceMultiplier = 0f;

            if (raycasted)
            {
                var shadow = Shadow.Create(i_Position);

                if (shadow != null)
                {
                    shadow.GetComponent<Shadow>().Setup(i_ScaleTime, i_DespawnDelay);
                    // A shown shadow adds 0.75 s to the wait: a 1.5 s warning becomes 2.25 s, and
                    // without ground or a shadow it stays 1.5 s.
                    sequenceMultiplier = 0.75f;
                    var type = i_WeatherType;
                    if(type == WeatherEvent.Type.Meteor)
                    {
                        WwiseManager.Play(SoundID.meteor_anticipation, shadow.gameObject);
                    }
                }
            }

            yield return new WaitForSeconds(sequenceTime + sequenceMultiplier);
        }

        GameObject spawnedGo = null;

        if (i_UseOnline)
        {
            // The online path loads by the prefab's name under Environment, so it needs a non-null
            // prefab.
            spawnedGo = JALVIBEX.Spawner.Spawn("Environment/" + i_ObjToSpawn.name, i_Position, Quaternion.identity);
        } 
        else 
        {
            spawnedGo = i_ObjToSpawn == null
                            ? FXManager.Instance.Spawn(GetFXByType(i_WeatherType), default)
                            : UnityEngine.Object.Instantiate(i_ObjToSpawn);

            spawnedGo.transform.position = i_Position;
        }

        i_OnObjSpawned?.Invoke(spawnedGo, hit);
    }

    private static string GetFXByType(WeatherEvent.Type i_WeatherType)
    {
        switch (i_WeatherType)
        {
            case WeatherEvent.Type.Lightning:
                return "fxThunder";
            case WeatherEvent.Type.Geyser:
                return "fxLavaGeyser";
            case WeatherEvent.Type.Meteor:
                return "fxLavaMeteor";
            default:
                // Unlisted types fall back to the thunder effect.
                return "fxThunder";
        }
    }
}
