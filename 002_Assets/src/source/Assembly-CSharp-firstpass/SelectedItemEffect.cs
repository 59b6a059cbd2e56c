using UnityEngine;
using AE;

// The pulse of a mark (a new item): it starts when the object is shown, if activateOnEnable is set.
public class SelectedItemEffect : MonoBehaviour
{
	public bool activateOnEnable;
	public float pulseTime = 0.6f;
	public float pulseScale = 1.2f;

	Tween pulse;

	void OnEnable()
	{
		if (activateOnEnable)
		{
			pulse = Tween.Create(transform, TweenParam.Scale, pulseTime)
				.Range(Vector3.one, Vector3.one * pulseScale)
				.LerpMode(TweenMode.SlowStartEnd)
				.WrapMode(TweenWrapMode.PingPong);
			pulse.Start();
		}
	}

	void OnDisable()
	{
		if (pulse != null)
		{
			pulse.Stop();
			pulse = null;
			transform.localScale = Vector3.one;
		}
	}
}
