using UnityEngine;
using UnityEngine.UI;

// The speech balloon over a monster: shows a text for a while, then hides.
public class BaloonHelper : MonoBehaviour {

    public Text textContent;

    public void show(string text, float time)
    {
        CancelInvoke("hide");
        textContent.text = text;
        gameObject.SetActive(true);
        if (time > 0)
        {
            Invoke("hide", time);
        }
    }

    public void hide()
    {
        CancelInvoke("hide");
        gameObject.SetActive(false);
    }
}
