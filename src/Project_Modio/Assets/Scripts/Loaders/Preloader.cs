using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Preloader : Singleton<Preloader>
{
    private const float BOOT_SCREEN_TIME = 5f;
    private const int MAX_SPAWN_BY_FRAME = 1;
    private const float DESTROY_TIME = 0.3f;
    private const string POOL_SUFFIX = "_Container";
    [SerializeField] private Transform m_SpawnPoint = default;

    private void Start()
    {
        StartCoroutine(LoadSequence());
    }

    private IEnumerator LoadSequence()
    {
        // First, we display the bootscreen
        if (WindowManager.Exists())
        {
            WindowManager.Instance.AddWindow(WindowID.BootScreenJALVIBEX, -1, true);
            yield return new WaitForSeconds(BOOT_SCREEN_TIME);
        }

        // We add the transition window before loading the resources, won't be displayed immediatly, but will be hidden
        if (WindowManager.Exists())
        {
            WindowManager.Instance.AddWindow(WindowID.TransitionWindow, -1, true);
        }

        // Stupid little delay just so the LocalizationManager and Photon have time to initialize itself
        yield return new WaitForSeconds(1f);

        // no transition even need
        WindowManager.Instance.CloseWindow(WindowID.BootScreenJALVIBEX, true);

        // Loads all assets in asynchronous
        List<AssetBundleCreateRequest> bundleRequests = AssetBundleManager.Instance.LoadAllAssetsAsync();

        // Waits until every asset bundle request is done
        if (bundleRequests.Count > 0)
        {
            for (int i = 0; i < bundleRequests.Count; i++)
            {
                yield return bundleRequests[i];
            }
        }

        //Do Localization
        LocalizationManager.SetLanguage(GeneralOptionsManager.Instance.Language);

        Singleton<JALVIBEX.PoolManager>.Instance.InitPool();

        yield return new WaitForSeconds(DESTROY_TIME);

        OnAllResourcesLoaded();

        yield return new WaitForEndOfFrame();

        // Close the transition screen
        if (WindowManager.Exists())
        {
            WindowManager.Instance.CloseWindow(WindowID.TransitionWindow, true);
        }

        yield return null;
    }


    private IEnumerator LoadResources(List<Transform> i_Transforms)
    {
        while (i_Transforms.Count > 0)
        {
            for (int i = Mathf.Min(i_Transforms.Count, MAX_SPAWN_BY_FRAME), j = 0; j < i; j++)
            {
                Transform spawnObject = Object.Instantiate(i_Transforms[0]);
                spawnObject.SetParent(m_SpawnPoint);
                spawnObject.localPosition = Vector3.zero;
                Object.Destroy(spawnObject.gameObject, DESTROY_TIME);
                i_Transforms.RemoveAt(0);
            }

            yield return new WaitForEndOfFrame();
        }

        yield return null;
    }

    /// <summary>
    /// Called once all resources are preloaded in memory.
    /// </summary>
    private void OnAllResourcesLoaded()
    {
        if (GameManager.Exists())
        {
            GameManager.Instance.OnAllResourcesLoaded();
        }
    }
}
