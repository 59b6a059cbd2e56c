/*
 * Flowgraph node that drives UILoadingBar.current when one exists; it declares no outgoing anchor.
 */
using UnityEngine;
using Saga.Security;

namespace flowgraph.nodes.saga.ui
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	public class SetLoadingProgress : Node
	{
		public float newRatio;
		public bool hide;
		public bool show;

		public void Sync()
		{
			var loadingBar = UILoadingBar.current;
			if(loadingBar)
			{
				// hide wins over show when both are set, and only the hide path passes true as the
				// second argument to setValue.
				if(hide)
				{
					loadingBar.hide();
					loadingBar.setValue(newRatio, true);
				}
				else if(show)
				{
					loadingBar.show();
					loadingBar.setValue(newRatio);
				}
				else
				{
					loadingBar.setValue(newRatio);
				}
			}
		}
	}
}
