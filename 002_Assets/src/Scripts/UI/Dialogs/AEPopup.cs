/*
 * AEPopupNavigation keeps a stack of popup ids and shows one popup at a time. Push hides the
 * current top and shows the new one from the old popup's OnDidHide, and Pull hides the top and
 * reshows the one beneath it the same way. Each handler unsubscribes itself when it runs. Every
 * instance is added to a static list, which ReleaseByID and ReleaseAll prune.
 */
using System.Collections.Generic;
using UnityEngine;
using AE;
using System;

public class AEPopupNavigation{
	static List<AEPopupNavigation> navs = new List<AEPopupNavigation>(); //statical collection of all the navigation objects created 
	LinkedList<string> chain = new LinkedList<string>();
	voidEmpty onHidePush;
	voidEmpty onHidePull;
	//vars
	string id;

    public AEPopupNavigation(string id = null)
	{
		this.id = id;
		navs.Add (this);
	}

	public void ReleaseByID(string id)
	{
		for (int i = 0; i < navs.Count; i++) {
			if (navs[i].id == id) {
				navs.RemoveAt(i);
				i--;
			}
		}
	}

	public static void ReleaseAll()
	{
		navs.Clear ();
	}

	public void Push(string popup_id)
	{
		if (chain.Count > 0) {
			AEPopup cur = AEPopup.GetPopUpByID (chain.Last.Value);
			chain.AddLast (popup_id); //insert new popup 
			onHidePush = delegate {
				cur.OnDidHide -= onHidePush;
				// chain.Last is read when the hide finishes, so the popup shown is whatever is on
				// top at that moment.
				cur = AEPopup.GetPopUpByID(chain.Last.Value);
				cur.Show();
			};
			cur.OnDidHide+= onHidePush;
			cur.Hide(); //hide the current one
		} else {
			chain.AddLast (popup_id);
			AEPopup.GetPopUpByID(popup_id).Show();
		}
	}

	//this would close current one and use the last as current 
	public void Pull()
	{
		// Calling this on an empty chain throws, because chain.Last is null.
		AEPopup cur = AEPopup.GetPopUpByID (chain.Last.Value);
		chain.RemoveLast ();
		if (chain.Count > 0) {
			onHidePull = delegate {
				cur.OnDidHide -= onHidePull;
				cur = AEPopup.GetPopUpByID (chain.Last.Value);
				cur.Show ();
			};
			cur.OnDidHide += onHidePull;
		}
		cur.Hide ();
	}

	public void Clear()
	{
		// Only the top popup is hidden; the ids below it are simply dropped.
		AEPopup.GetPopUpByID (chain.Last.Value).Hide();
		chain.Clear ();
	}

	public string GetPopUpByIndex(int index)
	{
		// Index 0 is the first id pushed, and the walk goes from the bottom of the stack.
		if (index < chain.Count) {
			LinkedListNode<string> cur = chain.First;
			for (int i = 0; i < index; i++) {
				cur = cur.Next;
			}
			return cur.Value;
		} else
			return null;
	}

}
