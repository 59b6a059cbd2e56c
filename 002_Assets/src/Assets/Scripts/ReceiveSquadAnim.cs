using UnityEngine;
using AE;

/// Presents the squad the tutorial gives the player (TutorialBehaviour, step 06_04): the full size art of each unit
/// springs up side by side; a tap sends them all into the squad button of the fast menu and raises delOnComplete.
public class ReceiveSquadAnim : MonoBehaviour
{
	public SpriteRenderer[] icons;
	public tk2dUIItem bt_dismiss;

	public event AE.voidEmpty delOnComplete;

	static readonly float showTime = 0.4f;
	static readonly float showStep = 0.2f;
	static readonly float hideTime = 0.5f;

	int shown;

	void Awake()
	{
		ReceiveUnitAnimationControler.Register(this);
		bt_dismiss.OnClick += OnDismiss;
		bt_dismiss.enabled = false;
		for (int i = 0; i < icons.Length; i++)
			icons[i].gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		bt_dismiss.OnClick -= OnDismiss;
		ReceiveUnitAnimationControler.Unregister(this);
	}

	/// one skin per unit; the squad shows as many units as it has icons
	public void Show(string[] skins)
	{
		shown = Mathf.Min(skins.Length, icons.Length);

		for (int i = 0; i < icons.Length; i++)
		{
			SpriteRenderer icon = icons[i];
			icon.gameObject.SetActive(i < shown);
			if (i >= shown)
				continue;

			icon.sprite = ResourcesLoader.Load<Sprite>(skins[i], ResourcesLoaderType.CharactersFullIcon);
			icon.transform.localScale = Vector3.zero;
			Tween.Create(icon.transform, TweenParam.Scale, showTime).RangeEnd(Vector3.one).LerpMode(TweenMode.Bounce).Delayed(i * showStep).Start();
		}

		bt_dismiss.enabled = true;
	}

	void OnDismiss()
	{
		bt_dismiss.enabled = false;

		FastMenuButton camp = FastMenuButton.GetByAction(FastMenuButton.Action.Squad);
		for (int i = 0; i < shown; i++)
		{
			Transform icon = icons[i].transform;
			if (camp != null)
			{
				Vector3 target = icon.parent.InverseTransformPoint(camp.transform.position);
				target.z = icon.localPosition.z;
				Tween.Create(icon, TweenParam.Position, hideTime).RangeEnd(target).LerpMode(TweenMode.SlowStart).Start();
			}
			Tween.Create(icon, TweenParam.Scale, hideTime).RangeEnd(Vector3.zero).LerpMode(TweenMode.SlowStart).Start();
		}

		TweenEngine.Instance.InvokeDelayed(() =>
		{
			if (this == null)
				return false;

			for (int i = 0; i < icons.Length; i++)
			{
				icons[i].gameObject.SetActive(false);
				icons[i].sprite = null;
			}

			if (delOnComplete != null)
				delOnComplete();
			return false;
		}, hideTime);
	}
}
