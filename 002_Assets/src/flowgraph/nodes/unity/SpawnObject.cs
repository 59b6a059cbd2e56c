/*
 * Declares a Spawn node with a Sync input, a Prefab string input, an OnSpawned event and an Object
 * output.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.unity
{
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("Prefab", AnchorType.String)]
	[FlowgraphOutput("OnSpawned", AnchorType.Event)]
	[FlowgraphOutput("Object", AnchorType.Other)]
	[FlowgraphNode("Spawn")]
	public class SpawnObject : Node
	{
		public SpawnObject()
		{
		}
	}
}
