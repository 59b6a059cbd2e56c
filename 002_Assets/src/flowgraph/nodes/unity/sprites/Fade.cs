/*
 * Fades a SpriteRenderer from startColor to endColor over Time seconds, stepping on each update
 * call, then fires OnFinished.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.unity.sprites
{
	[FlowgraphNode("Fade")]
	[FlowgraphInput("SpriteRenderer", AnchorType.Other)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphOutput("OnFinished", AnchorType.Event)]
	[Serializable]
	public class Fade : Node
	{
		public Color startColor;
		public Color endColor;
		public float Time;

		[NonSerialized]
		[HideInInspector]
		public float timeElapsed;
		[NonSerialized]
		[HideInInspector]
		public SpriteRenderer spriteRenderer;

		public Fade()
		{
		}

		public void Sync()
		{
			// The input must hold a GameObject that has a SpriteRenderer. Otherwise OnFinished
			// fires at once and no fade happens.
			GameObject obj = getInputValue("SpriteRenderer") as GameObject;

			if(obj != null)
			{
				spriteRenderer = obj.GetComponent<SpriteRenderer>();

				if(spriteRenderer != null)
				{
					spriteRenderer.color = startColor;
					start();
				}
				else
				{
					SyncVia("OnFinished");
				}
			}
			else
			{
				SyncVia("OnFinished");
			}
		}

		public override void start ()
		{
			base.start ();
			// Restarting resets the elapsed time, so a repeated Sync fades again from the start.
			timeElapsed = 0;
		}

		public override void end ()
		{
			base.end ();
		}

		public override void update (float dt)
		{
			base.update (dt);

			if (isRunning)
			{
				timeElapsed+=dt;

				// Linear blend: with Time 2, pos is 0.25 after 0.5 s.
				float pos = Mathf.Clamp01(timeElapsed / Time);
				spriteRenderer.color = Color.Lerp(startColor, endColor, pos);

				if(timeElapsed >= Time)
				{
					spriteRenderer.color = endColor;
					end();
					SyncVia("OnFinished");
				}
			}
		}

		public override float GetProgress()
		{
			if(isRunning)
				return Mathf.Clamp01(timeElapsed / Time);
			// When the node is not running, it reports positive infinity.
			return float.PositiveInfinity;
		}
	}
}
