using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;
using JALVIBEX.UI;
using JALVIBEX.UI.BD;
using JALVIBEX.Input;

public class TournamentGamesSelectionWindow : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
