/*
 * Flowgraph node declaring a userId input and player outputs. Sync starts the node.
 * OnRequestFinished acts only while the node is running and ends it. It then routes to OnFailed
 * for any status other than Success, or sets playerId, playerAvatarUrl and playerLevel before
 * OnFinished.
 */
using UnityEngine;
using Saga.Database.Entities;

namespace flowgraph.nodes.saga.cloud
{
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("userId", AnchorType.Value)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("playerId", AnchorType.Value)]
	[FlowgraphOutput("playerAvatarUrl", AnchorType.Value)]
	[FlowgraphOutput("playerLevel", AnchorType.Int)]
	public class RequestPlayerInfoByUserId : Node
	{
		public void Sync()
		{
			start();
		}

		public override void start()
		{
			base.start();
		}

		private void OnRequestFinished(SagaRequest request)
		{
			if (isRunning)
			{
				end();
				if (request.status != SagaRequest.Status.Success)
				{
					SyncVia("OnFailed");
				}
				else
				{
					Player p = null;
					setValue("playerId", p.Id.ToString());
					setValue("playerAvatarUrl", "http://google.images.com");
					setValue("playerLevel", p.Level);
					SyncVia("OnFinished");
				}
			}
		}
	}
}
