/*
 * Fits a tk2d UI layout to the screen area that a camera sees, or to a fixed rectangle placed in
 * that camera's space. Start finds the camera and turns the screen corners into world points once.
 * Refresh later reapplies bounds from those stored corners.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(tk2dUILayout))]
public class AEFitScreenLayoutAddon : MonoBehaviour {
	
	/// <summary>
	/// Specific the camera to calculate the bounds
	/// </summary>
	public Camera cam;
	public bool useESizeInsteadFullScreen;
    public Vector3 eMin = new Vector3(-15.36f, -20.48f, 0);
    public Vector3 eMax = new Vector3(15.36f, 20.48f, 0);
	
 	private tk2dUILayout layout;
	private tk2dUILayoutContainerSizer sizer;
	
	private Vector3 min;
	private Vector3 max;
	
	private void Awake()
	{
		this.layout = GetComponent<tk2dUILayout>();
	}
	
	private void Start ()
	{
		// With no camera assigned, this climbs through every parent, and each hit overwrites the
		// last, so the topmost camera found wins. Camera.main is the fallback.
		if(cam == null)
		{
			var transform = this.transform;
			while(transform != null)
			{
				if(transform.GetComponent<Camera>() != null) 
				{
					this.cam = transform.GetComponent<Camera>();	
				}
				transform = transform.parent;
			}
		}
		
		if(cam == null)
		{
			this.cam = Camera.main;
		}
				
		if(cam == null) return;
		if(!Application.isPlaying) return;
		
		// Screen point (0,0) gives the bottom-left world corner, and the screen width and height
		// give the top-right one.
		this.min = this.cam.ScreenToWorldPoint(new Vector3());
		this.max = this.cam.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
		
		SetFitMode();
	}
	
	private void SetFitMode()
	{
		if(!useESizeInsteadFullScreen)
		{
			this.layout.SetBounds(!useESizeInsteadFullScreen ? this.min : cam.transform.TransformPoint(eMin), !useESizeInsteadFullScreen ? this.max : cam.transform.TransformPoint(eMax));
			this.layout.Refresh();
		}
	}

	public void Refresh()
	{
        this.layout.SetBounds(!useESizeInsteadFullScreen ? this.min : cam.transform.TransformPoint(eMin), !useESizeInsteadFullScreen ? this.max : cam.transform.TransformPoint(eMax));
        this.layout.Refresh();
    }
}
