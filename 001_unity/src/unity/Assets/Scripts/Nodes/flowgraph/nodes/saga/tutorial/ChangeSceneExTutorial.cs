/*
 * Flowgraph node that leaves the login flow for a scene chosen at run time, falling back to the
 * configured sceneId.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.saga.tutorial
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("sceneData", AnchorType.Types)]
	[FlowgraphOutput("Sync", AnchorType.Default)]
	public class ChangeSceneExTutorial : Node
	{
		public ESceneIDs sceneId;
		public bool async = true;

		public void Sync()
		{
			string nextSceneName = null;
			object sceneData = null;
			R.ExitLoginScene(out nextSceneName, out sceneData);
			// If R.ExitLoginScene returns a null or empty nextSceneName, sceneId is looked up in
			// SceneIDs and the sceneData input replaces any returned data. An unmatched sceneId
			// changes nothing.
			if(string.IsNullOrEmpty(nextSceneName))
			{
				System.Reflection.FieldInfo sceneNameField = typeof(SceneIDs).GetField(sceneId.ToString(), System.Reflection.BindingFlags.Static
					| System.Reflection.BindingFlags.Public);
				if (sceneNameField != null)
				{
					string sceneName = (string)sceneNameField.GetValue(null);
					sceneData = getInputValue("sceneData", null);
					if (async)
						SceneManager.sharedManager.changeSceneAsync(sceneName, sceneData);
					else
						SceneManager.sharedManager.changeScene(sceneName, sceneData);
				}
			}
			else
			{
				// Otherwise the returned name and data are used, and async still picks which
				// loading call is made.
				if(async)
					SceneManager.sharedManager.changeSceneAsync(nextSceneName, sceneData);
				else
					SceneManager.sharedManager.changeScene(nextSceneName, sceneData);
			}
		}
	}
}
