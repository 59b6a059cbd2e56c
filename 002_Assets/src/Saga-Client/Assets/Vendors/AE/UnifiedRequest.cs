global using UnifiedRequest = AE.UnifiedRequest;

using System;
using System.Collections.Generic;

namespace AE
{
/// <summary>
/// One call to the server that carries many requests. Screens append their modes and input fields to the pending
/// request (Instance) and Send carries them all in one custom-code call: the "save" modes a chamber appends when it is
/// left go out together with the next chamber's loads. The DBOutput answer goes to the OnComplete callbacks, in the
/// order they were added, then to Send's callback, on the main thread. A failure is retried as every SagaRequest is.
/// </summary>
public class UnifiedRequest : SagaRequest
{
	public const string FUNCTION_NAME = "requestUnified";

	public const SagaRequest.Options DEFAULT_OPTIONS = SagaRequest.Options.Show | SagaRequest.Options.Timeout | SagaRequest.Options.Repeat
		| SagaRequest.Options.GiveUp | SagaRequest.Options.Cache | SagaRequest.Options.ShowLoadingScreen;

	static UnifiedRequest pending = null;
	static readonly List<UnifiedRequest> running = new List<UnifiedRequest>();

	/// <summary>the request that the next appends go to</summary>
	public static UnifiedRequest Instance
	{
		get
		{
			if (pending == null)
				pending = new UnifiedRequest();
			return pending;
		}
	}

	/// <summary>the last answer of a request sent with Options.Cache</summary>
	public static DBOutput Data { get; private set; }

	/// <summary>whether a request (not Async) is on its way: sent, or answered and not yet handed to its callbacks</summary>
	public static bool Requesting
	{
		get
		{
			running.RemoveAll(r => r.status == Status.Failed);
			return running.Count > 0;
		}
	}

	/// <summary>raised when a request is about to go; what a listener appends goes with it</summary>
	public static event Action del_OnWillSendAnyRequest;

	DBInput input = new DBInput();
	List<RequestMode> modes = new List<RequestMode>();
	List<Action<DBOutput>> callbacks = new List<Action<DBOutput>>();
	DBOutput output = null;

	/// <summary>with OverrideSendMode, the request goes as a developer's (SendAsDev) or not, whatever the build is</summary>
	public bool OverrideSendMode = false;
	public bool SendAsDev = false;

	UnifiedRequest()
	{
		options = DEFAULT_OPTIONS;
		OnRequestFinished += OnFinished;
	}

	public SagaRequest.Options Options
	{
		get { return options; }
		set { options = value; }
	}

	public override string Title
	{
		get { return modes.Count == 0 ? "UnifiedRequest" : "UnifiedRequest (" + input.ModesAsString + ")"; }
	}

	public void AppendRequest(params RequestMode[] requestModes)
	{
		foreach (RequestMode mode in requestModes)
		{
			if (!modes.Contains(mode))
			{
				modes.Add(mode);
				input[InputParam.Requests] = ((int)mode).ToString();
			}
		}
	}

	public void AppendInputField(InputParam param, object value)
	{
		input[param] = value;
	}

	public bool ContainsRequest(RequestMode mode)
	{
		return modes.Contains(mode);
	}

	public void OnComplete(Action<DBOutput> callback)
	{
		if (callback != null)
			callbacks.Add(callback);
	}

	public void Send(Action<DBOutput> callback)
	{
		if ((options & SagaRequest.Options.SkipEvents) == 0 && del_OnWillSendAnyRequest != null)
			del_OnWillSendAnyRequest();

		if (pending == this)
			pending = null;

		OnComplete(callback);
		if (OverrideSendMode)
			input.debug = SendAsDev;

		if ((options & SagaRequest.Options.Async) == 0)
			running.Add(this);
		if ((options & SagaRequest.Options.ShowLoadingScreen) != 0)
			LoadingScreen.Instance.Show(LoadingScreen.Mode.Connecting, LoadingScreen.TransitionMode.Fade);

		// through the handler, which brings up the request component (error panel, timeouts, main-thread callbacks)
		SagaRequestHandler.Instance.sendRequest(this);
	}

	public override void restart()
	{
		// sent again from the error panel after it failed
		if ((options & SagaRequest.Options.Async) == 0 && !running.Contains(this))
			running.Add(this);
		base.restart();
	}

	public override void send()
	{
		RunJavaCode(FUNCTION_NAME, input.ToJSON, this);
	}

	public override void receive()
	{
		output = deserializeCodeResult<DBOutput>();
	}

	void OnFinished(SagaRequest request)
	{
		running.Remove(this);
		if ((options & SagaRequest.Options.ShowLoadingScreen) != 0)
			LoadingScreen.Instance.Hide(LoadingScreen.Mode.Connecting, LoadingScreen.TransitionMode.Fade);
		if (status != Status.Received)
			return;	// cancelled: there is no answer for the callbacks

		if ((options & SagaRequest.Options.Cache) != 0)
			Data = output;

		foreach (Action<DBOutput> callback in callbacks)
			callback(output);
	}
}
}
