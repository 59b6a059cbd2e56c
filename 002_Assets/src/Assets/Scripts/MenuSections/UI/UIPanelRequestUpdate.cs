/*
 * Holds references to the update panel's description text and button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelRequestUpdate : MonoBehaviour {
	public Text textDescription;
	
	public Button buttonUpdate;
	
	public void OnEnable()
	{
		
	}
}
