// A stand-in for StylizedWater.StylizedWater, written from this project's callers.
using UnityEngine;

namespace StylizedWater
{
    // Draws nothing: the level reads where the water lies from its transform.
    public class StylizedWater : MonoBehaviour
    {
    }
}
