/*
 * Flowgraph node with invader and target player inputs whose Sync starts the node.
 */
using UnityEngine;
using Saga.Database.Entities;

namespace flowgraph.nodes.saga.cloud
{
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("invaderPlayerId", AnchorType.Value)]
	[FlowgraphInput("targetPlayerId", AnchorType.Value)]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("battleInfo", AnchorType.Types)]
	public class RequestPvPBattle : Node
	{

		public void Sync()
		{
			start();
		}
		#region implemented abstract members of Node

		public override void start ()
		{
			base.start ();
		}

		/// <summary>
		/// Acts only while the node is running: ends it, then continues through OnFinished on
		/// Success and OnFailed for any other status. No battleInfo output is set here.
		/// </summary>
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

		#endregion
	}
}
