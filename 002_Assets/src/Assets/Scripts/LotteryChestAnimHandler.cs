/*
 * Shows a full-screen chest for one key tier and lets the player press and hold it to shake it. On
 * release it plays the opening animation, then hides everything and calls del_OnDismissAnim. Show
 * picks or lazily builds the tier's Spine instance, enables the button and starts the looping tap
 * prompt. OnDown starts coShake, which keeps running until OnClick clears doShake. The state field
 * gates the flow: presses only count in ShowIdleStart, and the state goes back to None as soon as
 * the open animation starts. OnChestOpened, hooked to the animation's Complete event, restores the
 * idle setup so the cached instance can be shown again.
 */
using System.Collections;
using UnityEngine;

using Saga.Common;

using AE;

/// <summary>
/// Lottery chest anim handler.
/// </summary>
public class LotteryChestAnimHandler : AE.Button
{
	/// <summary>
	/// Current state.
	/// </summary>
	public enum State
	{
		None,

		/// <summary>
		/// Starting to idle.
		/// Allow the player to tap and start opening chest.
		/// </summary>
		ShowIdleStart,

		/// <summary>
		/// Starting to open animation, no more tap allowed.
		/// </summary>
		OpenChest,
	}

	/// <summary>
	/// Templates cloned on first use by GetAnimForKey; the clones are kept in the private anim_
	/// fields below.
	/// </summary>
	public SkeletonAnimation anim_sample_bronze;
	public SkeletonAnimation anim_sample_silver;
	public SkeletonAnimation anim_sample_gold;
	public SkeletonAnimation anim_sample_diamond;

	public GameObject background;
	public GameObject flares;
	public Transform anim_root;

	public SpriteRenderer icon_can_tap;
	
	/// <summary>
	/// Called once at the end of OnChestOpened, after the overlay has been hidden.
	/// </summary>
	public voidEmpty del_OnDismissAnim = null;
	
	State state = State.None;
	
	SkeletonAnimation anim_bronze = null;
	SkeletonAnimation anim_silver = null;
	SkeletonAnimation anim_gold = null;
	SkeletonAnimation anim_diamond = null;

	/// <summary>
	/// Instance chosen by the last Show; OnClick and OnChestOpened act on it.
	/// </summary>
	SkeletonAnimation anim_current = null;

	BoxCollider2D box2D;
	
	AudioSource aSrc = null;
	
	static LotteryChestAnimHandler instance = null;
	/// <summary>
	/// Loads the prefab on first access and parents it under the camera's overAll object at local
	/// origin; later reads reuse the same object until Destroy or OnDestroy clears the field.
	/// </summary>
	public static LotteryChestAnimHandler Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Instantiate(ResourcesLoader.Load<GameObject>("LotteryChestAnims.prefab", ResourcesLoaderType.LoadablePrefabs)).GetComponent<LotteryChestAnimHandler>();
				instance.transform.parent = CameraManager.self.overAll.transform;
				instance.transform.localPosition = Vector3.zero;
			}
			
			return instance;
		}
	}

	public static void Destroy()
	{
		if (instance != null)
		{
			GameObject.Destroy(instance.gameObject);
			instance = null;
		}
	}
	
	protected override void Awake()
	{
		box2D = GetComponent<BoxCollider2D>();
		base.Awake();

		background.SetActive(false);
		flares.SetActive(false);
		// Starts hidden and not tappable until Show is called.
		Active = false;
		
		// Places the tap icon in the bottom-right corner, 1 unit in from each edge, treating 40.96
		// as the view height and scaling the width by the screen aspect; at 16:9 the x is 72.8 *
		// 0.5 - 1 - extents.x, about 35.4 minus the icon's half width.
		var aspect = (float)Screen.width / (float)Screen.height;
		var pad = 1.0f;
		var orthoSizeY = 40.96f;
		var orthoSizeX = aspect * orthoSizeY;

		icon_can_tap.transform.localPosition = new Vector3(orthoSizeX * 0.5f - pad - icon_can_tap.bounds.extents.x,
		                                                   -orthoSizeY * 0.5f + pad + icon_can_tap.bounds.extents.y,
		                                                   icon_can_tap.transform.localPosition.z);
		Utils.Fade(icon_can_tap.transform, false, 0, 0, true);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		instance = null;
	}

	public bool testAnim;
	public int index = 0; 
	
	protected override void Update()
	{
		base.Update();
		
		// Inspector test hook: ticking testAnim shows a chest once; index 1, 2 and 3 pick silver,
		// gold and diamond, and any other value picks bronze.
		if (testAnim)
		{
			testAnim = false;

			MiscItemKeyType miscType = MiscItemKeyType.BronzeKey;
			if (index == 1)
			{
				miscType = MiscItemKeyType.SilverKey;
			}
			else if (index == 2)
			{
				miscType = MiscItemKeyType.GoldKey;
			}
			else if (index == 3)
			{
				miscType = MiscItemKeyType.DiamondKey;
			}
			
			Show(miscType);
		}
	}

	/// <summary>
	/// Set by OnDown and cleared by OnClick; coShake loops while it is true.
	/// </summary>
	bool doShake = false;

	#region Button callbacks
	
	protected override void OnDown()
	{
		base.OnDown();
		
		// Only reacts while a chest is shown and waiting; during the opening animation state is
		// None, so presses do nothing.
		if (state != State.None)
		{
			doShake = true;
			AESoundManager.Instance.PlaySFX("open_chest_bt_down", false, 0f);
			// The looping hold sound is kept in aSrc so OnClick can stop it.
			aSrc = AESoundManager.Instance.PlaySFX("open_chest_bt_hold", true, 1f);
			StartCoroutine("coShake");
		}
	}

	IEnumerator coShake()
	{
		float amp1 = 0;
		float amp2 = 0.6f;

		float scale1 = 1;
		float scale2 = 0.85f;
		
		// Shrinks the chest to 0.85 over one second while the loop below adds a jitter that grows
		// by 0.025 every 0.1 s up to 0.6, reached after 24 steps, about 2.4 s of holding.
		Tween.Create(anim_root, TweenParam.Scale, 1.0f)
			.RangeEnd(Vector3.one * scale2)
			.LerpMode(TweenMode.SlowEnd)
			.Start();
		
		while (doShake)
		{
			Utils.ShakeTransform(anim_root, UnityEngine.Random.insideUnitCircle * amp1, 0.1f, 1, 0);
			amp1 = Mathf.Clamp(amp1 + 0.025f, 0, amp2);
			yield return new WaitForSeconds(0.1f);
		}
		
	}
	
	protected override void OnClick()
	{
		base.OnClick();
		
		// Cleared on every release so coShake exits at its next step even when the chest is not
		// opened.
		doShake = false;
		
		if (state == State.ShowIdleStart)
		{
			if (aSrc != null)
			{
				aSrc.Stop();
				aSrc = null;
			}
			AESoundManager.Instance.PlaySFX("open_chest_bt_up", false, 0f);

			// Stopped by name because Show started it by name.
			StopCoroutine("coPopInputActive");
			Utils.Fade(icon_can_tap.transform, false, 0.25f, 0, false);

			// Undoes the shrink and any shake offset left by coShake.
			Tween.Create(anim_root, TweenParam.Scale, 0.25f)
				.RangeEnd(Vector3.one)
				.LerpMode(TweenMode.SlowEnd)
				.Start();
			Tween.Create(anim_root, TweenParam.Position, 0.25f)
				.RangeEnd(Vector3.zero)
				.Start();
			
			state = State.None;

			// Plays idle2 once; its Complete event drives OnChestOpened.
			anim_current.loop = false;
			anim_current.AnimationName = "idle2";

			anim_current.state.Complete += OnChestOpened;
		}
	}
	
	protected override void OnToogleActive(bool active)
	{
		base.OnToogleActive(active);
		
		// Keeps the collider in step with Active so the hidden overlay does not catch taps.
		box2D.enabled = active;
	}
	
	#endregion Button callbacks
	
	void OnChestOpened(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribes first so later completions of this reused instance do not call the handler
		// again, then restores the looping idle1 it starts with next time.
		anim_current.state.Complete -= OnChestOpened;
		anim_current.loop = true;
		anim_current.AnimationName = "idle1";

		anim_current.gameObject.SetActive(false);
		this.state = State.None;
		
		background.SetActive(false);
		flares.SetActive(false);
		Active = false;
		
		if (del_OnDismissAnim != null)
		{
			del_OnDismissAnim();
		}
	}

	/// <summary>
	/// Creates each tier's instance once from its template, parents it under anim_root with a
	/// per-tier offset and scale, and leaves it inactive; a key outside the four tiers yields null.
	/// </summary>
	SkeletonAnimation GetAnimForKey(MiscItemKeyType key)
	{
		switch (key)
		{
		case MiscItemKeyType.BronzeKey:
			if (anim_bronze == null)
			{
				anim_bronze = Instantiate(anim_sample_bronze);
				anim_bronze.transform.parent = anim_root;
				anim_bronze.transform.localPosition = new Vector3(0.0f, -6f, -1.0f);
				anim_bronze.transform.localScale = Vector3.one * 1.105f;
				anim_bronze.gameObject.SetActive(false);
			}
			return anim_bronze;
			
		case MiscItemKeyType.SilverKey:
			if (anim_silver == null)
			{
				anim_silver = Instantiate(anim_sample_silver);
				anim_silver.transform.parent = anim_root;
				anim_silver.transform.localPosition = new Vector3(-1f, -8.5f, -1.0f);
				anim_silver.transform.localScale = Vector3.one * 1.275f;
				anim_silver.gameObject.SetActive(false);
			}
			return anim_silver;
			
		case MiscItemKeyType.GoldKey:
			if (anim_gold == null)
			{
				anim_gold = Instantiate(anim_sample_gold);
				anim_gold.transform.parent = anim_root;
				anim_gold.transform.localPosition = new Vector3(0, -8.1f, -1.0f);
				anim_gold.transform.localScale = Vector3.one * 0.765f;
				anim_gold.gameObject.SetActive(false);
			}
			return anim_gold;
			
		case MiscItemKeyType.DiamondKey:
			if (anim_diamond == null)
			{
				anim_diamond = Instantiate(anim_sample_diamond);
				anim_diamond.transform.parent = anim_root;
				anim_diamond.transform.localPosition = new Vector3(0.0f, -7.25f, -1.0f);
				anim_diamond.transform.localScale = Vector3.one * 1.105f;
				anim_diamond.gameObject.SetActive(false);
			}
			return anim_diamond;
		}
		return null;
	}
	
	public void Show(MiscItemKeyType key)
	{
		if (state == State.None)
		{
			// Reset because a previous hold may have left anim_root at 0.85.
			anim_root.localScale = Vector3.one;

			Active = true;
			background.SetActive(true);
			flares.SetActive(true);

			anim_current = GetAnimForKey(key);

			state = State.ShowIdleStart;
			anim_current.gameObject.SetActive(true);
			// The reused instance is reset before the idle1 loop is set on it.
			anim_current.Reset();

			anim_current.loop = true;
			anim_current.AnimationName = "idle1";
			
			StartCoroutine("coPopInputActive");
		}
	}
	
	/// <summary>
	/// Repeats once a second until OnClick stops it: the tap icon grows from zero to four times its
	/// size over 0.5 s while it is faded in and then out again.
	/// </summary>
	IEnumerator coPopInputActive()
	{
		while (true)
		{
			icon_can_tap.transform.localScale = Vector3.zero;
			Tween.Create(icon_can_tap.transform, TweenParam.Scale, 0.5f)
				.Range(Vector3.zero, Vector3.one * 4)
					.Start();
			
			Utils.FadeRecursive(icon_can_tap.transform, true, 0, 0, true);

			Utils.FadeRecursive(icon_can_tap.transform, false, 0.35f, 0.15f, true);
			yield return new WaitForSeconds(1.0f);
		}
	}
}
