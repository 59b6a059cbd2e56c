using UnityEngine;
using UnityEngine.UI;

// A tutorial balloon of the battle panel: its text and the hand or info icon beside it.
public class BaloonWidget : MonoBehaviour {
  public Text textContent;
  public GameObject gameObjectHand;
  public GameObject gameObjectInfo;
}
