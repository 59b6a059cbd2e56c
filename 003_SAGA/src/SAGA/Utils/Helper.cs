using UnityEngine;

namespace Saga.Utils
{
    /// <summary> 
    /// Logging of the Saga library into the Unity console.
    /// </summary>
    public static class Helper
    {
        public static void LogWarning(string message)
        {
            Debug.LogWarning("[Saga] " + message);
        }
    }
}
