using UnityEngine;
using AE;

/// Presents a unit the player just received (a quest reward, a hired mercenary, a purchase bonus, the unicorn):
/// its full size art springs up over the screen; a tap dismisses it, either in place (Dismiss) or flying into
/// the squad button of the fast menu (DismissToCamp). delOnComplete is raised once it is gone.
public class ReceiveCharAnim : MonoBehaviour
{
	public enum HideMode
	{
		Dismiss,
		DismissToCamp
	}

	public SpriteRenderer icon;
	public tk2dUIItem bt_dismiss;

	public event AE.voidEmpty delOnComplete;

	static readonly float showTime = 0.4f;
	static readonly float hideTime = 0.5f;

	HideMode hideMode;

	void Awake()
	{
		ReceiveUnitAnimationControler.Register(this);
		bt_dismiss.OnClick += OnDismiss;
		bt_dismiss.enabled = false;
		icon.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		bt_dismiss.OnClick -= OnDismiss;
		ReceiveUnitAnimationControler.Unregister(this);
	}

	public void ShowUnit(string skin, bool animated, HideMode hideMode)
	{
		this.hideMode = hideMode;

		icon.sprite = ResourcesLoader.Load<Sprite>(skin, ResourcesLoaderType.CharactersFullIcon);
		icon.transform.localPosition = Vector3.zero;
		icon.gameObject.SetActive(true);
		bt_dismiss.enabled = true;

		if (animated)
		{
			icon.transform.localScale = Vector3.zero;
			Tween.Create(icon.transform, TweenParam.Scale, showTime).RangeEnd(Vector3.one).LerpMode(TweenMode.Bounce).Start();
		}
		else
			icon.transform.localScale = Vector3.one;
	}

	void OnDismiss()
	{
		bt_dismiss.enabled = false;

		FastMenuButton camp = FastMenuButton.GetByAction(FastMenuButton.Action.Squad);
		if (hideMode == HideMode.DismissToCamp && camp != null)
		{
			Vector3 target = icon.transform.parent.InverseTransformPoint(camp.transform.position);
			target.z = icon.transform.localPosition.z;
			Tween.Create(icon.transform, TweenParam.Position, hideTime).RangeEnd(target).LerpMode(TweenMode.SlowStart).Start();
		}
		Tween.Create(icon.transform, TweenParam.Scale, hideTime).RangeEnd(Vector3.zero).LerpMode(TweenMode.SlowStart).Start();

		TweenEngine.Instance.InvokeDelayed(() =>
		{
			if (this != null)
				Complete();
			return false;
		}, hideTime);
	}

	void Complete()
	{
		icon.gameObject.SetActive(false);
		icon.sprite = null;

		if (delOnComplete != null)
			delOnComplete();
	}
}
