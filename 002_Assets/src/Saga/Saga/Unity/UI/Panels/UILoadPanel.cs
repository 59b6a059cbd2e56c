/*
 * Drives the persistent loading screen shown around scene changes. One instance lives across
 * scenes as Current. The static ShowOnEnter, ShowOnExit and ForceHide create it from Resources on
 * first use, while Hide acts only on an existing one. Each call reads SceneLoadShowType bit flags
 * to switch the overlay, hint panel, progress bars, logo and version on or off. It then sets the
 * animator's visible parameter and tells the current scene the new visibility. OnHidden and
 * OnFadeEnd are public hooks that reset the progress bar and report the end of a fade to the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;
using System.Runtime.CompilerServices;

[ExecuteInEditMode]
public class UILoadPanel : MonoBehaviour
{

	public Canvas canvas;
	public Image overlay;
		
	public Animator animator;
	public UILoadPanelItemInfo itemInfo;
	public UILoadPanelProgressBar progressBar;

	public GameObject progressBarContinuous;

	public GameObject version;
	public GameObject logo;

	/// <summary>
	/// Mirrors the animator's visible parameter. The error panel reads it so it doesn't show its
	/// connecting panel on top of this one.
	/// </summary>
	public bool visible = false;

	public float transparentIntensity = 0.5f;


	static public UILoadPanel Current = null;
	
	
	void Awake()
	{
		DontDestroyOnLoad (this);

		// All transitions play at 1.5 times their authored speed.
		animator.speed = 1.5f;

		Current =  this;
	}
	
	/// <summary>
	/// Each flag is tested on its own, so an unset flag actively hides its part. Example:
	/// Transparent | Lore hides the overlay, plays transitions normally, shows a new hint, and
	/// hides both progress bars, the logo and the version. Only this entry path picks a new hint.
	/// </summary>
	public void showOnEnter(SceneLoadShowType type)
	{
		if ((type & SceneLoadShowType.Transparent ) != 0) {
			overlay.gameObject.SetActive(false);
		} else {
			overlay.gameObject.SetActive(true);
		}

		if ((type & SceneLoadShowType.ShowImmediate ) != 0) {
			setImmediate(true);
		} else {
			setImmediate(false);
		}

		if ((type & SceneLoadShowType.Lore ) != 0) {
			itemInfo.GetComponent<Animator>().SetBool("visible", true);
	
			// ASK LANGUAGE MANAGER FOR HINTS
			itemInfo.change();
		} else {
			itemInfo.GetComponent<Animator>().SetBool("visible", false);
		}
		
		if ((type & SceneLoadShowType.FiniteProgressBar ) != 0) {
			progressBar.GetComponent<Animator>().SetBool("visible", true);
		} else {
			progressBar.GetComponent<Animator>().SetBool("visible", false);
		}	
		
		if ((type & SceneLoadShowType.ContinuousProgressBar ) != 0) {
			progressBarContinuous.gameObject.SetActive(true);
		} else {
			progressBarContinuous.gameObject.SetActive(false);		
		}
		
		if ((type & SceneLoadShowType.Logo ) != 0) {
			logo.gameObject.SetActive(true);
		} else {
			logo.gameObject.SetActive(false);
		}		
		
		if ((type & SceneLoadShowType.Version ) != 0) {
			version.gameObject.SetActive(true);
		} else {
			version.gameObject.SetActive(false);
		}		
		
		setVisible (true);
	}

	void setImmediate(bool value)
	{
				animator.SetBool ("immediate", value);
	}
	
	/// <summary>
	/// The scene is notified on both show and hide, and with no current scene only a warning is
	/// logged.
	/// </summary>
	void setVisible(bool value)
	{
				animator.SetBool ("visible", value);

				this.visible = value;

				// CALL SCENE
				if(IScene.CurrentScene)
				{
						IScene.CurrentScene.OnLoaderVisibilityChanged (value);
				}
				else
				{
						Debug.LogWarning ("IScene.CurrentScene is NULL!");
				}
					
	}

	/// <summary>
	/// Handles flags the same way as showOnEnter, except that Lore shows the hint panel without
	/// choosing a new hint.
	/// </summary>
	public void showOnExit(SceneLoadShowType type)
	{
		if ((type & SceneLoadShowType.Transparent ) != 0) {
			overlay.gameObject.SetActive(false);
		} else {
			overlay.gameObject.SetActive(true);
		}

		if ((type & SceneLoadShowType.ShowImmediate ) != 0) {
			setImmediate(true);
		} else {
			setImmediate(false);
		}

		if ((type & SceneLoadShowType.Lore ) != 0) {
			itemInfo.GetComponent<Animator>().SetBool("visible", true);
		} else {
			itemInfo.GetComponent<Animator>().SetBool("visible", false);
		}
		
		if ((type & SceneLoadShowType.FiniteProgressBar ) != 0) {
			progressBar.GetComponent<Animator>().SetBool("visible", true);
		} else {
			progressBar.GetComponent<Animator>().SetBool("visible", false);
		}	
		
		if ((type & SceneLoadShowType.ContinuousProgressBar ) != 0) {
			progressBarContinuous.gameObject.SetActive(true);
		} else {
			progressBarContinuous.gameObject.SetActive(false);		
		}
		
		if ((type & SceneLoadShowType.Logo ) != 0) {
			logo.gameObject.SetActive(true);
		} else {
			logo.gameObject.SetActive(false);
		}		
		
		if ((type & SceneLoadShowType.Version ) != 0) {
			version.gameObject.SetActive(true);
		} else {
			version.gameObject.SetActive(false);
		}		
		
		setVisible (true);
	}
	
	/// <summary>
	/// Applies the flags like the show methods but ends hidden, so parts the flags enable are
	/// turned on while the panel itself animates out.
	/// </summary>
	public void forceHide(SceneLoadShowType type)
	{
		if ((type & SceneLoadShowType.Transparent ) != 0) {
			overlay.gameObject.SetActive(false);
		} else {
			overlay.gameObject.SetActive(true);
		}

		if ((type & SceneLoadShowType.ShowImmediate ) != 0) {
			setImmediate(true);
		} else {
			setImmediate(false);
		}

		if ((type & SceneLoadShowType.Lore ) != 0) {
			itemInfo.GetComponent<Animator>().SetBool("visible", true);
		} else {
			itemInfo.GetComponent<Animator>().SetBool("visible", false);
		}
		
		if ((type & SceneLoadShowType.FiniteProgressBar ) != 0) {
			progressBar.GetComponent<Animator>().SetBool("visible", true);
		} else {
			progressBar.GetComponent<Animator>().SetBool("visible", false);
		}	
		
		if ((type & SceneLoadShowType.ContinuousProgressBar ) != 0) {
			progressBarContinuous.gameObject.SetActive(true);
		} else {
			progressBarContinuous.gameObject.SetActive(false);		
		}
		
		if ((type & SceneLoadShowType.Logo ) != 0) {
			logo.gameObject.SetActive(true);
		} else {
			logo.gameObject.SetActive(false);
		}		
		
		if ((type & SceneLoadShowType.Version ) != 0) {
			version.gameObject.SetActive(true);
		} else {
			version.gameObject.SetActive(false);
		}		
		
		setVisible (false);
		
	}

	
	static public bool IsVisible
	{
		get{
			if(Current!=null)
			{
					return Current.visible;
			}

			return false;
		}
	}
		
		
	public void hide()
	{
		setVisible (false);		
	}

	// Called when both panels are hidden
	public void OnHidden()
	{		
				// Resetting also deactivates the finite progress bar's object and clears its fill
				// for the next load.
				progressBar.reset();
	}

	public void OnFadeEnd()
	{
			GameConsole.Log ("LOAD: OnFadeEnd");

			if(IScene.CurrentScene)
			{
				GameConsole.Log ("LOAD: OnFadeEnd - Calling OnLoadScreenFadeEnd");
				IScene.CurrentScene.OnLoadScreenFadeEnd();

			}
			else
			{
				GameConsole.LogWarning("LOAD: OnFadeEnd - No Current Scene");
			}
	}
	
	/// <summary>
	/// Creates the panel on first use. If the prefab can't be loaded, Current stays null and the
	/// call does nothing.
	/// </summary>
	static public void ShowOnEnter(SceneLoadShowType type)
	{
		if (Current == null)
			Current = CreateSelf ();

		if (Current) {
				Current.showOnEnter(type);
		}
	}

	static public void ShowOnExit(SceneLoadShowType type)
	{
		if (Current == null)
			Current = CreateSelf ();

		if (Current) {
				Current.showOnExit(type);
		}
	}

	static public void ForceHide(SceneLoadShowType type)
	{
			if (Current == null)
					Current = CreateSelf ();
		
			if (Current) {
					Current.forceHide (type);
			}
	}

	/// <summary>
	/// Unlike the other static calls, this does not create the panel when none exists.
	/// </summary>
	static public void Hide()
	{
				if (Current) {
						Current.hide ();
				}
	}

	
	/// <summary>
	/// Instantiates the _load-panel prefab from Resources and returns its UILoadPanel, or null when
	/// loading fails. Its Awake also sets Current.
	/// </summary>
	static public UILoadPanel CreateSelf()
	{
		// Allocated from ASSETS/RESOURCES
		var obj = Resources.Load<GameObject>("_load-panel") as GameObject;
		
		if(obj)
		{
				var go = GameObject.Instantiate(obj) as GameObject;
				go.name ="_load-panel";

				var panel = go.GetComponent<UILoadPanel>();
			
				return panel;
		}

		return null;
	}   
}
