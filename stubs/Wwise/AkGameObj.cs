// A stand-in for Wwise's AkGameObj, written from this project's callers.
using UnityEngine;

// The object that posted sounds come from; with nothing played, its environment needs no setting up.
public class AkGameObj : MonoBehaviour
{
    public bool isEnvironmentAware;

    public void SetupEnvironment()
    {
    }
}
