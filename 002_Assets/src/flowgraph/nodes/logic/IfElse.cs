/*
 * Compares inputs A and B with the chosen operation, then continues through OnTrue or Else. Sync
 * picks the comparison from the anchor type of input A. Other and Array use object.Equals, Integer
 * and Float turn both values into floats, and String and Bool cast the values directly.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.logic
{
	[FlowgraphOutput("OnTrue", AnchorType.Event)]
	[FlowgraphOutput("Else", AnchorType.Event)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("A", AnchorType.Other)]
	[FlowgraphInput("B", AnchorType.Other)]
	[FlowgraphNode("IfElse")]
	[Serializable]
	public class IfElse : Node
	{
		public enum Operation
		{
			Lower,
			LowerOrEqual,
			Equal,
			GreaterOrEqual,
			Greater,
			Not
		};
		/// <summary>
		/// Not means not-equal. Lower, LowerOrEqual, GreaterOrEqual and Greater only work in the
		/// int and float overloads; in the others they give false.
		/// </summary>
		public Operation operation = Operation.Equal;

		public IfElse ()
		{
		}

		/// <summary>
		/// Each overload switches on the node's operation field. For example, a=3 and b=5 with
		/// Lower gives true.
		/// </summary>
		public bool getResult (int a, int b, Operation op)
		{
			bool result = false;
			switch (operation) {
			case Operation.Lower:
				{
					result = a < b;
					break;
				}
			case Operation.LowerOrEqual:
				{
					result = a <= b;
					break;
				}
			case Operation.Equal:
				{
					result = a == b;
					break;
				}
			case Operation.GreaterOrEqual:
				{
					result = a >= b;
					break;
				}
			case Operation.Greater:
				{
					result = a > b;
					break;
				}
			case Operation.Not:
				{
					result = !(a == b);
					break;
				}
			}

			return result;
		}

		public bool getResult (float a, float b, Operation op)
		{
			bool result = false;
			switch (operation) {
			case Operation.Lower:
				{
					result = a < b;
					break;
				}
			case Operation.LowerOrEqual:
				{
					result = a <= b;
					break;
				}
			case Operation.Equal:
				{
					result = a == b;
					break;
				}
			case Operation.GreaterOrEqual:
				{
					result = a >= b;
					break;
				}
			case Operation.Greater:
				{
					result = a > b;
					break;
				}
			case Operation.Not:
				{
					result = !(a == b);
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Only Equal and Not are handled here. Any other operation leaves result false, which
		/// sends the flow to Else.
		/// </summary>
		public bool getResult (string a, string b, Operation op)
		{
			bool result = false;
			switch (operation) {
			case Operation.Equal:
				{
					result = a == b;
					break;
				}
			case Operation.Not:
				{
					result = a != b;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// object.Equals counts two nulls as equal; otherwise it uses the first value's Equals.
		/// </summary>
		public bool getResult (object a, object b, Operation op)
		{
			bool result = false;
			switch (operation) {
			case Operation.Equal:
				{
					result = object.Equals (a, b);
					break;
				}
			case Operation.Not:
				{
					result = !object.Equals (a, b);
					break;
				}
			}

			return result;
		}

		public bool getResult (bool a, bool b, Operation op)
		{
			bool result = false;
			switch (operation) {
			case Operation.Equal:
				{
					result = a == b;
					break;
				}
			case Operation.Not:
				{
					result = a != b;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Reads input A, with null as the default.
		/// </summary>
		public object A {
			get {
				return this.getInputValue("A",null);
			}
		}

		public object B {
			get {
				return this.getInputValue("B",null);
			}
		}

		public void Sync ()
		{
			bool result = false;
			AnchorType type = this.getInput ("A").anchorType;
			switch (type) {
			case AnchorType.Other:
			case AnchorType.Array:
				{
					result = getResult (A, B, operation);
					break;
				}

			case AnchorType.Integer:
			case AnchorType.Float:
				{
					// Both values become floats, so an Integer A can be compared with a Float B.
					// For example, 2 and 2.0 are Equal.
					result = getResult (Convert.ToSingle (A), Convert.ToSingle (B), operation);
					break;
				}

			case AnchorType.String:
				{
					result = getResult ((string)A, (string)B, operation);
					break;
				}

			case AnchorType.Bool:
				{
					result = getResult ((bool)A, (bool)B, operation);
					break;
				}
			}

			// An anchor type with no case leaves result false, so the flow goes to Else.
			if (result) {
				SyncVia ("OnTrue");
			} else {
				SyncVia ("Else");
			}
		}
	}
}
