/*
 * Declares a navigation window that adds nothing to its base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTypeWindow : BaseNavigationWindow
{

}
