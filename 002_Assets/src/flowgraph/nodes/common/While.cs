/*
 * Walks the Array input one element at a time, putting each element and its position on the Item
 * and Index outputs and firing OnStep. Sync resets the counters, copies the array into items and
 * emits the first element. Each later Increment emits the next element. After the last element,
 * end fires OnFinished.
 */
using System;
using System.Linq;
using UnityEngine;

namespace flowgraph.nodes.common
{
	[FlowgraphNode("While")]
	[FlowgraphOutput("OnFinished", AnchorType.Default)]
	[FlowgraphOutput("OnStep", AnchorType.Event)]
	[FlowgraphOutput("Length", AnchorType.Integer)]
	[FlowgraphOutput("Item", AnchorType.Other)]
	[FlowgraphOutput("Index", AnchorType.Integer)]
	[FlowgraphInput("Array", AnchorType.Array)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("Increment", AnchorType.Function)]
	[Serializable]
	public class While : Node
	{
		int totalElements = 0;
		int currentElement = 0;
		object[] items;

		public While()
		{
		}

		public void Sync()
		{
			currentElement = 0;
			totalElements = 0;

			object array = getInputValue("Array");

			if(array != null)
			{
				var arr = array as System.Array;
				items = arr.OfType<object>().ToArray();

				totalElements = items.Length;
			}

			setValue("Length", totalElements);

			if(totalElements > 0)
			{
				start();
				Increment();
			}
			else
			{
				// A null or empty array skips OnStep entirely and goes straight to OnFinished.
				end();
			}
		}

		public override void start ()
		{
			base.start ();
		}

		public override void end ()
		{
			base.end ();
			SyncVia("OnFinished");
		}

		void Increment()
		{
			setValue("Item",items[currentElement]);
			setValue("Index",currentElement);

			SyncVia("OnStep");
			currentElement++;

			// Reaching the count finishes the loop at once, so OnFinished follows the final
			// OnStep.
			if(currentElement>=totalElements)
			{
				end ();
			}
		}

		public override float GetProgress()
		{
			if(isRunning && totalElements > 0)
			{
				// With 3 of 4 elements emitted this gives 0.75; otherwise negative infinity is
				// returned.
				return Mathf.Clamp01(Mathf.Round(currentElement) / Mathf.Round(totalElements));
			}
			else
			{
				return float.NegativeInfinity;
			}
		}
	}
}
