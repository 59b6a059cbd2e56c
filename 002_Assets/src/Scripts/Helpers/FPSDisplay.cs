/*
 * Draws a frame time and frames-per-second label in the top-left corner, based on a smoothed frame
 * duration. Show and Hide find or create a game object named _FPS and switch this component on or
 * off on it.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Update()
    {
        // Moves 10% of the way toward the newest frame time each frame: a value of 0.020 followed
        // by a 0.030 frame gives 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {

        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Label height and font size are both 2% of screen height, using integer division; for
        // example, 1080 gives 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = Color.white;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }

    public static void Show ()
    {
        GameObject go = GameObject.Find("_FPS");
        if (go == null) {
            go = new GameObject("_FPS");
            go.AddComponent<FPSDisplay>();
        }
        else {
            FPSDisplay ba = go.GetComponent<FPSDisplay>();
            if (ba != null)
            {
                ba.enabled = true;
            }
            else {
                go.AddComponent<FPSDisplay>();
            }
        }
    }

    public static void Hide()
    {
        GameObject go = GameObject.Find("_FPS");
        if (go != null)
        {
            FPSDisplay ba = go.GetComponent<FPSDisplay>();
            if (ba != null)
            {
                ba.enabled = false;
            }
        }
    }
}
