/*
 * Shows a randomized, layered backdrop built from a set of UI images, and starts or stops the
 * music of the required MusicPlayInfo component. images, depths and positionings are parallel
 * lists read by the same index, so entry j of each one describes a single image. Randomize hides
 * every image, then turns on at most one randomly chosen matching image for each of eight fixed
 * depth and position pairs. Start fills music, which the music methods rely on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Saga.Common;
using Saga.Utils;

[ExecuteInEditMode]
[RequireComponent(typeof(MusicPlayInfo))]
public class UIPack : MonoBehaviour
{

		[HideInInspector]
		public TextAsset textAsset;
		[HideInInspector]
		public int textureFormatIndex = 0;
		[HideInInspector]
		public PackQuality quality;

		// CANVASES
		public Canvas canvasBackground;
		public Canvas canvasNear;

		public Transform transformBackground;
		public Transform transformNear;

		public bool splitAlpha;
		public Shader shaderSplitAlpha;
	
		public Material materialSplitAlpha;

		[HideInInspector]	
		public MusicPlayInfo music;

		public bool autoSetCanvasesCamera = true;

		public List<Image> images = new List<Image> ();
	
		public List<PositioningType> positionings = new List<PositioningType> ();
	
		public List<DepthType> depths = new List<DepthType> ();

		/// <summary>
		/// When autoSetCanvasesCamera is on, both canvases render through the camera that
		/// Camera.main returns at start.
		/// </summary>
		void Start ()
		{
			
				if (autoSetCanvasesCamera) {
						canvasBackground.worldCamera = Camera.main;
						canvasNear.worldCamera = Camera.main;
				}

				music = GetComponent<MusicPlayInfo>();
		}

		/// <summary>
		/// Collects the indexes of images whose depth equals d and whose position equals t, and a t
		/// of None matches any position. depths and positionings need at least as many entries as
		/// images.
		/// </summary>
		List<int> getAllImagesByDepthAndPosition (DepthType d, PositioningType t)
		{
				List<int> indexes = new List<int> ();

				for (int j = 0; j < images.Count; j++) {
						if (depths [j] == d) {
								if (positionings [j] == t || t == PositioningType.None) {
										indexes.Add (j);
								}
						}
				}

				return indexes;
		}

		/// <summary>
		/// Returns -1 when nothing matches. Example: matches [0, 3] give Random.Range(0, 2), so
		/// image 0 or image 3 is picked with equal chance.
		/// </summary>
		int getRandomImageByDepthAndPosition (DepthType d, PositioningType t)
		{
				var indexes = getAllImagesByDepthAndPosition (d, t);

				if (indexes.Count == 1) {
						return indexes [0];
				} else if (indexes.Count > 1) {
						return indexes [Random.Range (0, indexes.Count)];
				}

				return -1;
		}

		void deActivateAll ()
		{
				for (int i = 0; i < images.Count; i++) {
						images [i].gameObject.SetActive (false);
				}
		}

		void activateAll ()
		{
				for (int i = 0; i < images.Count; i++) {
						images [i].gameObject.SetActive (true);
				}
		}

		void activateRandomByDepthAndPosition (DepthType d, PositioningType t = PositioningType.None)
		{
				if (images.Count > 0) {
						int imageIndex = getRandomImageByDepthAndPosition (d, t);
						if (imageIndex != -1) {
								images [imageIndex].gameObject.SetActive (true);
						}
				}
		}

		/// <summary>
		/// Deactivating first keeps images from an earlier call from staying on, and a pair with no
		/// match leaves that slot empty.
		/// </summary>
		public void Randomize ()
		{       
				deActivateAll ();

				activateRandomByDepthAndPosition (DepthType.Background, PositioningType.Stretch);
				activateRandomByDepthAndPosition (DepthType.Background, PositioningType.Bottom);
					
				activateRandomByDepthAndPosition (DepthType.Far, PositioningType.Left);
				activateRandomByDepthAndPosition (DepthType.Far, PositioningType.Right);
					
				activateRandomByDepthAndPosition (DepthType.Middle, PositioningType.Left);			
				activateRandomByDepthAndPosition (DepthType.Middle, PositioningType.Right);
					
				activateRandomByDepthAndPosition (DepthType.Near, PositioningType.Left);			
				activateRandomByDepthAndPosition (DepthType.Near, PositioningType.Right);
		}

		// Controle the music
		public void stopMusic ()
		{
				this.music.stop ();
		}

		public void playMusic ()
		{
				this.music.play ();
		}
}
