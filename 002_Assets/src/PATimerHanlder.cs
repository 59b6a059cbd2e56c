using System;
using System.Collections.Generic;
using Saga.Database.Entities;
using AE;

/// Runs the clocks of the persistent actions that last a real time (temple effects, trap immunity...).
/// Whoever shows such an action attaches a callback; on every tick it gets the part of the time already passed
/// (0..1, 1 when the time is up) and the time left as text, until it detaches.
public class PATimerHanlder
{
	public delegate void delOnUpdateTimer(float progress, string timeLeft);

	static readonly float tickTime = 0.25f;

	static PATimerHanlder instance;

	public static PATimerHanlder Instace
	{
		get
		{
			if (instance == null)
			{
				instance = new PATimerHanlder();
			}
			return instance;
		}
	}

	Dictionary<PersistentAction, delOnUpdateTimer> callbacks = new Dictionary<PersistentAction, delOnUpdateTimer>();
	bool ticking;

	public static bool TimeIsUpForPersistentAction(PersistentAction pa)
	{
		return pa.isFinished(PlayerInfo.GetServerTime());
	}

	public void AttachCallbackForAction(PersistentAction pa, delOnUpdateTimer callback)
	{
		delOnUpdateTimer attached;
		callbacks[pa] = callbacks.TryGetValue(pa, out attached) ? attached + callback : callback;

		if (!ticking)
		{
			ticking = true;
			TweenEngine.Instance.InvokeDelayed(Tick, tickTime, tickTime);
		}
	}

	public void DetachCallbackForAction(PersistentAction pa, delOnUpdateTimer callback)
	{
		delOnUpdateTimer attached;
		if (!callbacks.TryGetValue(pa, out attached))
			return;

		attached -= callback;
		if (attached == null)
			callbacks.Remove(pa);
		else
			callbacks[pa] = attached;
	}

	/// gives the callbacks of the action its state now
	public void Update(PersistentAction pa)
	{
		delOnUpdateTimer attached;
		if (!callbacks.TryGetValue(pa, out attached))
			return;

		DateTime now = PlayerInfo.GetServerTime();
		double total = pa.RealDuration.TotalSeconds;
		double left = Math.Max(0.0, pa.getTimeLeft(now).TotalSeconds);
		float progress = pa.isFinished(now) || total <= 0 ? 1f : (float)Math.Min(1.0, 1.0 - left / total);

		attached(progress, Utils.StringTimeFromSeconds((int)Math.Ceiling(left)));
	}

	bool Tick()
	{
		List<PersistentAction> actions = new List<PersistentAction>(callbacks.Keys);
		for (int i = 0; i < actions.Count; i++)
			Update(actions[i]);

		ticking = callbacks.Count != 0;
		return ticking;
	}
}
