/*
 * Intro scene that fades through frames one after another, each over timePerFrame seconds, then
 * loads the Login scene.
 */
using UnityEngine;
using Saga.Security;

public class SceneIntro : IScene
{
	public CanvasGroup[] frames;
	public float timePerFrame;

	private float timePerFrameElapsed;
	private int currentFrameIndex;
	public float clamp = 5.0f;
	// Use this for initialization
	public override void initDelayed()
	{
		base.initDelayed();
		timePerFrameElapsed = 0.0f;
		currentFrameIndex = 0;
	}

	// Update is called once per frame
	public override void  update()
	{
		base.update();
		if(currentFrameIndex < frames.Length)
		{
			// Unscaled time keeps the intro running even when Time.timeScale is zero.
			timePerFrameElapsed += Time.unscaledDeltaTime;
			float ratio = Mathf.Clamp01(timePerFrameElapsed / timePerFrame);
			// Multiplying by clamp sharpens the fade. With clamp 5, alpha reaches 1 once sin is
			// 0.2, about 6.4% into the frame, and stays full until about 93.6%.
			frames[currentFrameIndex].alpha = Mathf.Clamp01(Mathf.Sin(Mathf.PI * ratio) * clamp);
			if(ratio == 1.0f)
			{
				currentFrameIndex += 1;
				timePerFrameElapsed = 0.0f;
				if(currentFrameIndex >= frames.Length)
				{
					// Moving past the last frame stops further updates, so the scene change is
					// requested once.
					SceneManager.sharedManager.changeSceneAsync(SceneIDs.Login, null);
				}
			}
		}
	}
}
