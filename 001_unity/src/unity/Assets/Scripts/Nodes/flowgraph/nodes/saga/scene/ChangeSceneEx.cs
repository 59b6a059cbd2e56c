/*
 * A flowgraph node that resolves the selected scene enum to a scene name through reflection and
 * starts an asynchronous scene change, forwarding the "data" input.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.saga.scene
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("data", AnchorType.Types)]
	[FlowgraphOutput("OnSceneNotFound", AnchorType.Default)]
	public class ChangeSceneEx : Node
	{
		public ESceneIDs sceneId;

		public void Sync()
		{
			// The enum member's name must exactly match a public static field on SceneIDs.
			System.Reflection.FieldInfo sceneNameField = typeof(SceneIDs).GetField(sceneId.ToString(), System.Reflection.BindingFlags.Static
				| System.Reflection.BindingFlags.Public);
			// If no field matches, the node does nothing.
			if (sceneNameField != null)
			{
				// Null target because the field is static; the cast throws if the field is not a
				// string.
				string sceneName = (string)sceneNameField.GetValue(null);
				SceneManager.sharedManager.changeSceneAsync(sceneName, getInputValue("data", null));
			}
		}
	}
}
