/*
 * Flowgraph node that switches scene according to the configured sceneId.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.saga.scene
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnSceneNotFound", AnchorType.Default)]
	public class ChangeScene : Node
	{
		public ESceneIDs sceneId;
		public bool async = true;

		public void Sync()
		{
			// The enum member's name selects a public static field of SceneIDs by reflection, so a
			// member named Login reads SceneIDs.Login. A member without a matching field does
			// nothing.
			System.Reflection.FieldInfo sceneNameField = typeof(SceneIDs).GetField(sceneId.ToString(), System.Reflection.BindingFlags.Static
				| System.Reflection.BindingFlags.Public);
			if (sceneNameField != null)
			{
				string sceneName = (string)sceneNameField.GetValue(null);
				// async picks changeSceneAsync over changeScene, both with no scene data.
				if (async)
					SceneManager.sharedManager.changeSceneAsync(sceneName, null);
				else
					SceneManager.sharedManager.changeScene(sceneName, null);
			}
		}
	}
}
