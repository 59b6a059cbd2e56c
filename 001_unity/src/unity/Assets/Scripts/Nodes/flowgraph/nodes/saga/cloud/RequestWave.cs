/*
 * Flowgraph node declaring inputs for a wave lookup (player, quest, encounter, floor and wave
 * index) and outputs for its result. Sync starts the node. While the node is running,
 * OnRequestFinished ends it and routes to OnFinished on Success or OnFailed otherwise, without
 * setting isLast, isBoss or monsters.
 */
using UnityEngine;
using Saga.Database.Entities;

namespace flowgraph.nodes.saga.cloud
{
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("playerId", AnchorType.Value)]
	[FlowgraphInput("questId", AnchorType.Value)]
	[FlowgraphInput("encounterId", AnchorType.Value)]
	[FlowgraphInput("floorIndex" , AnchorType.Int)]
	[FlowgraphInput("waveIndex", AnchorType.Int)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("isLast", AnchorType.Bool)]
	[FlowgraphOutput("isBoss", AnchorType.Bool)]
	[FlowgraphOutput("monsters", AnchorType.Array)]
	public class RequestWave : Node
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
					SyncVia("OnFinished");
				}
			}
		}
	}
}
