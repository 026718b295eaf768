/*
 * Spawns a snowman without a shadow warning and gives it a random yaw. Unless it is the snowball
 * fight's initial spawn, its renderer is hidden behind a spawn effect for half a second and a
 * spawn sound plays.
 */
using System.Collections;
using UnityEngine;

public class SnowmanEvent : GenericWeatherEvent
{
	[SerializeField] private GameObject m_SnowmanGO;

	private const string SPAWN_FX_NAME = "fxSnowman_Spawn";
	protected override GameObject ObjectToSpawn => m_SnowmanGO;

	public override void Spawn(Vector3 i_Position, int i_Value1, int i_Value2)
	{		
		if(OnlineManager.IsModifiable)
			WeatherEventSequence.SpawnAt(ObjectToSpawn, m_Type, i_Position, OnObjectSpawned, -1f, -1f, OnlineManager.IsConnected);
	}

	protected override void OnObjectSpawned(GameObject i_SpawnedObj, RaycastHit i_Hit)
	{
		var isInitialSpawn = false;

		if ((GameModeManager.CurrentGameMode == GameMode.SnowBallFight) && WaveManager.Exists())
		{
			isInitialSpawn = SnowballWaveManager.Instance.IsInitialSpawn;
		}

		var baseRandomRotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);

		i_SpawnedObj.GetComponent<BaseEnvironment>().SetupInitialRotation(baseRandomRotation);
		i_SpawnedObj.transform.rotation = baseRandomRotation;

		// Assumes the prefab's renderer and sound target is its second child.
		var renderChild = i_SpawnedObj.transform.GetChild(1);

		if (!isInitialSpawn && FXManager.Exists())
		{
			var meshRenderer = renderChild.GetComponent<Renderer>();
			meshRenderer.enabled = false;
			FXManager.Instance.Spawn(SPAWN_FX_NAME, i_SpawnedObj.transform.position + Vector3.up * 1f);
			// Runs on FXManager because this ScriptableObject cannot start coroutines itself.
			FXManager.Instance.StartCoroutine(EnableGameObject(meshRenderer));
		}

		var snowmanGo = renderChild.gameObject;
		// Adds a Wwise game object on each spawn so that environment-aware sound is set up on the
		// renderer child.
		var akGameObj = snowmanGo.AddComponent<AkGameObj>();
		akGameObj.isEnvironmentAware = true;
		akGameObj.SetupEnvironment();

		if (!isInitialSpawn)
		{
			WwiseManager.Play(SoundID.global_object_snowman_spawn, snowmanGo);
		}
	}

	private IEnumerator EnableGameObject(Renderer i_Renderer)
	{
		yield return new WaitForSeconds(0.5f);

		// The snowman may be gone before the half second ends.
		if (i_Renderer != null)
		{
			i_Renderer.enabled = true;
		}
	}
}
