/*
 * Flowgraph node that asks the server for a PvA battle between the local player and the playerId
 * input.
 */
using UnityEngine;
using Saga.Database.Entities;

namespace flowgraph.nodes.saga.cloud
{
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("playerId", AnchorType.Value)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("battleInfo", AnchorType.Types)]
	public class RequestPvABattle : Node
	{
		public void Sync()
		{
			start();
		}

		public override void start()
		{

			base.start();
			// The local id comes from PlayerInfo and the opponent's from the graph input;
			// OnRequestFinished receives the result.
			RequestBattlePvA.New(PlayerInfo.sharedInstance.playerId, getInputString("playerId"), OnRequestFinished);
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
					// On success the request is cast back to RequestBattlePvA to read battleInfo
					// for the output.
					setValue("battleInfo", ((RequestBattlePvA)request).Result.battleInfo);
					SyncVia("OnFinished");
				}
			}
		}
	}
}
