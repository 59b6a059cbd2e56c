/*
 * Flowgraph node whose Sync sends no request and always continues through OnFailed, leaving the
 * userId and userName outputs unset.
 */
using UnityEngine;
using Saga.Database.Entities;

namespace flowgraph.nodes.saga.cloud
{
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("userName", AnchorType.Value)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("userId", AnchorType.Value)]
	[FlowgraphOutput("userName", AnchorType.Value)]
	public class RequestUser : Node
	{
		public void Sync()
		{
			SyncVia("OnFailed");
		}
	}
}
