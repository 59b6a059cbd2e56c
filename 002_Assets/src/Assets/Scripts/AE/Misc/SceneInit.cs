/*
 * Startup component that logs application paths and, on the Google store, checks whether the
 * expansion obb file exists. It then polls until a known sprite loads and switches to scene 1.
 * Awake does the logging and starts the coroutine, which retries every 0.1 seconds and reports the
 * elapsed milliseconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;

public class SceneInit : MonoBehaviour
{

    void Awake()
    {
        Debug.Log("Application.dataPath : " + Application.dataPath);
        Debug.Log("Application.persistentDataPath : " + Application.persistentDataPath);
        Debug.Log("Application.bundleIdentifier : " + Application.bundleIdentifier);
        Debug.Log("Application.streamingAssetsPath : " + Application.streamingAssetsPath);
        Debug.Log("Application.version : " + Application.version);

        // AndroidJavaObject only works on an Android runtime, so these Java calls are limited to
        // the Google store build.
        if (R.GetStoreID == StoreID.Google)
        {
            AndroidJavaObject environment = new AndroidJavaObject("android.os.Environment");
            AndroidJavaObject externalFile = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
            string extPath = externalFile.Call<string>("getAbsolutePath");

            Debug.Log("getExternalStorageDirectory[state:"+environment.CallStatic<string>("getExternalStorageState") + "] : " + extPath);

            string[] appParts = Application.version.Split('.');
            // The obb version is 1000, then the last dot-separated part of the app version, then
            // 0: version 1.2.5 gives 100050 and the file name main.100050.<bundle id>.obb.
            string obbVersion = string.Format("1000{0}0", appParts[appParts.Length - 1]);
            string expObb = string.Format("main.{0}.{1}.obb",obbVersion,Application.bundleIdentifier);
            string pathA = string.Format("{0}/Android/obb/{1}/{2}",extPath,Application.bundleIdentifier,expObb);
            string pathB = string.Format("/mnt/obb/{0}/{1}", Application.bundleIdentifier,expObb);

            Debug.Log("Look for obb: "+ pathA);

            Debug.Log("Obb found : " + File.Exists(pathA));
        }

        StartCoroutine(coCheckObbLoaded());
    }

    IEnumerator coCheckObbLoaded()
    {
        long iniTime = AE.Utils.Miliseconds;

        while (true)
        {

            // Loading is judged by this one sprite alone. The loop has no time limit and ends only
            // once the sprite is returned.
            object obj = ResourcesLoader.Load<Sprite>("T013M-Gnome", ResourcesLoaderType.CharactersFullIcon);
            if (obj != null)
            {
                Debug.LogFormat("Obb Loaded In {0} ms!",(AE.Utils.Miliseconds - iniTime) ); 
                // Loads the scene with build index 1.
                UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
