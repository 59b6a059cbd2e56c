/*
 * Walks an input collection one element per update, publishing each on Item and firing OnStep,
 * then fires OnFinished.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphInput("Array", AnchorType.Array)]
    [FlowgraphOutput("OnStep", AnchorType.Event)]
    [FlowgraphOutput("OnFinished", AnchorType.Default)]
    [FlowgraphOutput("Item", AnchorType.Other)]
    [FlowgraphNode("Foreach")]
    public class Foreach : Node
    {
        int totalElements = 0;
        int currentElement = 0;
        List<object> items;

        public void Sync()
        {
            currentElement = 0;
            totalElements = 0;
            object oo = getInputValue("Array", null);
            if (oo != null)
            {
                // The input must be enumerable or this cast throws; a string input would be walked
                // as characters.
                IEnumerable e = (IEnumerable)oo;
                // The elements are copied up front, so later changes to the source do not affect
                // this run.
                items = new List<object>(e.Cast<object>());
                totalElements = items.Count;
                Debug.Log("ARRAY LENGTH : " + totalElements);
            }
            else
            {
                Debug.LogWarning("INPUT ARRAY IS NULL");
            }
            // A null or empty input never starts: OnFinished fires during Sync itself.
            if (totalElements > 0)
            {
                start();
            }
            else
            {
                end();
                SyncVia("OnFinished");
            }
        }

        public override void update(float dt)
        {
            base.update(dt);
            if (isRunning)
            {
                // Item is set before OnStep fires so handlers can read it. For example, three
                // items take three updates, and the third update fires OnStep and then OnFinished.
                setValue("Item", (items[currentElement]));
                SyncVia("OnStep");
                currentElement++;
                if (currentElement >= totalElements)
                {
                    end();
                    SyncVia("OnFinished");
                }
            }
        }

        public override float GetProgress()
        {
            if (isRunning)
            {
                if (totalElements > 0)
                {
                    // currentElement counts elements already stepped, so two of four gives 0.5;
                    // Mathf.Round on these ints only converts them to floats.
                    return Mathf.Clamp01((float)Mathf.Round(currentElement)/Mathf.Round(totalElements));
                }
            }
            return float.NegativeInfinity;
        }
    }
}
