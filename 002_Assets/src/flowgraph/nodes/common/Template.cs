/*
 * A node whose inputs and outputs are described by data rather than by attributes. Names and
 * anchor types are kept in separate lists for inputs and for outputs, all hidden from the
 * inspector. Title returns the stored title field.
 */
using System.Collections.Generic;

namespace flowgraph.nodes.common
{
	[System.Serializable]
	public class Template : Node
	{
        [UnityEngine.HideInInspector]
        public List<string> tempInputs = new List<string>();
        [UnityEngine.HideInInspector]
        public List<AnchorType> tempInputTypes = new List<AnchorType>();

        [UnityEngine.HideInInspector]
        public List<string> tempOutputs = new List<string>();
        [UnityEngine.HideInInspector]
        public List<AnchorType> tempOutputTypes = new List<AnchorType>();

        public Template()
        {
        }

        public override string Title
        {
            get {
                return title;
            }
        }
    }
}
