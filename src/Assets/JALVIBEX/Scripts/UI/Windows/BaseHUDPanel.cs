/*
 * Empty MonoBehaviour base that HUD panels such as the soccer panel derive from.
 */
using UnityEngine;

public class BaseHUDPanel : MonoBehaviour
{
}
