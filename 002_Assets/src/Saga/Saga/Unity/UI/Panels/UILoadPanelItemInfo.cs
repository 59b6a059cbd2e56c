/*
 * Shows a random loading hint drawn from localized entries whose keys start with txt_tip_.
 */
using Saga.Common;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UILoadPanelItemInfo : MonoBehaviour {
	public Animator animator;
	
	public Text textDescription;
	
	public Image imageIcon;
		
	public Sprite defaultSprite;

	/// <summary>
	/// Shared by all instances and loaded once, then refilled only while it is null or empty.
	/// </summary>
	public static List<string> hints = null;

	public void change()
	{
			if(this.IsReady())
			{
					// USE PROVIDER
					if(hints==null || (hints!=null && hints.Count==0))
					{
							hints = LanguageAsset.Instance.findMatchingKeysValues("txt_tip_");
					}

					if(hints!=null && hints.Count >0)
					{
							var tip = hints[UnityEngine.Random.Range(0,hints.Count)];					
							this.init(null, string.Empty, tip);
					}
			}
	}
	
	/// <summary>
	/// Only the description is used, and sprite and title are ignored.
	/// </summary>
	public void init(Sprite sprite, string title, string description)
	{
		textDescription.text = description;

				textDescription.gameObject.SetActive (true);
	}
	
	void hide0()
	{
		if(this.IsReady())
		{	
				animator.SetTrigger("hide");
		}
	}

	void show0()
	{
	}

	public void hide()
	{		
				this.hide0();
	}

	public void show()
	{		
				this.show0 ();
	}

	// Validation
	public bool IsReady()
	{
			// Ready means the animator's own object is active itself. change and hide are skipped
			// otherwise.
			if(!animator.gameObject.activeSelf)
					return false;

			return true;
	}
}
