/*
 * Holds references to the request error panel's text and buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelRequestError : MonoBehaviour
{
		public Text textDescription;

		public Button buttonRestart;
		public Button buttonRetry;

		public void OnEnable ()
		{
		}
}
