/*
 * Flowgraph node that plays a cutscene before moving on. It packs the next scene's name, the data
 * input and cutsceneName into a SceneCutsceneData, then loads the Cutscene scene with it
 * asynchronously.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.saga.scene
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("data", AnchorType.Types)]
	[FlowgraphOutput("OnSceneNotFound", AnchorType.Default)]
	public class Cutscene : Node
	{
		public string cutsceneName;
		public ESceneIDs nextSceneId;
		
		public void Sync()
		{
			System.Reflection.FieldInfo sceneNameField = typeof(SceneIDs).GetField(nextSceneId.ToString(), System.Reflection.BindingFlags.Static
				| System.Reflection.BindingFlags.Public);
			// When nextSceneId names no public static field of SceneIDs, control leaves through
			// OnSceneNotFound instead.
			if (sceneNameField != null)
			{
				SceneCutscene.SceneCutsceneData data = new SceneCutscene.SceneCutsceneData();
				data.nextSceneName = (string)sceneNameField.GetValue(null);
				data.nextSceneData = getInputValue("data", null);
				data.cutsceneName = cutsceneName;
				SceneManager.sharedManager.changeSceneAsync(SceneIDs.Cutscene, data);
			}
			else
			{
				SyncVia("OnSceneNotFound");
			}
		}
	}
}
