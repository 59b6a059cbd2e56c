/*
 * Base class for cloud calls made through App42. It tracks one call's status, result and retry
 * count. start gives the call a fresh id, marks it Sent, queues a started notice and then calls
 * the subclass's send. OnSuccess or OnException change the status and queue either a restart or a
 * finished notice onto IScene.ExecuteOnMainThread. The queued handlers run on the main thread:
 * they add or remove the request in SagaRequestHandler, log, report to analytics and fire the
 * caller's finished callback. Static and protected helpers turn a Storage or JSON result into
 * DbBase types.
 */
using System;
using System.Collections.Generic; 
using com.shephertz.app42.paas.sdk.csharp;
using Saga;
using Saga.Database;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp.storage;

using UnityEngine;

public class SagaRequest : App42CallBack
{
	/// <summary>
	/// Bit flags, combined with |. Here only Repeat is read (retry on exception).
	/// SagaRequestComponent reads Timeout.
	/// </summary>
	[Flags]
	public enum Options
	{
		None = 0,
		Show = 1,
		Timeout = 2,
		Repeat = 4,
		GiveUp = 8,
		Cache = 16,				// UnifiedRequest: keep the answer as UnifiedRequest.Data
		ShowLoadingScreen = 32,	// UnifiedRequest: show the connecting screen while it runs
		PauseScenePopup = 64,
		IgnoreReconnect = 128,
		SkipEvents = 256,		// UnifiedRequest: do not raise del_OnWillSendAnyRequest
		Async = 512,			// UnifiedRequest: runs beside the others, UnifiedRequest.Requesting does not wait for it
	}

	/// <summary>
	/// Success is an alias of Received, so the two compare equal.
	/// </summary>
	public enum Status
	{
		None = 0,
		Sent,
		Received,
		Failed,
		Canceled,
		Success = Received
	}

	public Status status = Status.None;
	public Options options = Options.Show | Options.Timeout | Options.Repeat | Options.GiveUp;
	/// <summary>
	/// Holds the response object on success, an Exception on failure or cancel, and null right
	/// after start.
	/// </summary>
	protected object result;
	/// <summary>
	/// A new GUID is set on each start. It is cleared to empty when a response or exception
	/// arrives.
	/// </summary>
	public string id = string.Empty;

	public const int HTTP_STATUS_REPEAT = 913;
	public const int HTTP_STATUS_MAINTENANCE = 880;
	public const int HTTP_STATUS_MULTIPLE_ACCESS = 777;
	public const int HTTP_STATUS_NO_INTERNET = 1000;
	public const int HTTP_STATUS_TIMEOUT = 2000;
	public const int HTTP_STATUS_FAILURE = 401;

	public SagaRequest()
	{
    }

	protected event RequestStartedDelegate OnRequestStarted;
	protected event RequestFinishedDelegate OnRequestFinished;

	//Actual data callback
	public void setFinishedDelegate(RequestFinishedDelegate _OnRequestFinished)
	{
		OnRequestFinished = _OnRequestFinished;
	}

	/// <summary>
	/// Used in logs and in analytics labels; it defaults to the runtime class name.
	/// </summary>
	public virtual string Title { get { return GetType().Name; } }

	private void SagaRequestStartedDelegate(SagaRequest request)
	{
		SagaRequestHandler.Instance.callRequestStarted(request);
		if (OnRequestStarted != null)
			OnRequestStarted(request);
	}

	/// <summary>
	/// Removes the request from the handler's list; start then adds it back under a new id. The
	/// retry count survives because start does not reset it.
	/// </summary>
	private void SagaRequestReStartDelegate(SagaRequest request)
	{
		GameConsole.LogWarningFormat("Request {0} RESTARTED - {1}", request.Title, request.ErrorMessage);
		SagaRequestHandler.Instance.callRequestFinished(request);
		request.start();
	}

	private void SagaRequestFinishedDelegate(SagaRequest request)
	{
		// Any final outcome sets the retry count back to zero.
		resetRetryCount();

		if (request.status == Status.Failed)
		{
			GameConsole.LogErrorFormat("Request {0} ERROR: {1}", request.Title, request.ErrorMessage);

			SagaRequestHandler.Instance.callRequestFinished(request);

			int cloud_code = 0, http_code = 0;
			// If result is not an App42Exception, both codes stay 0, giving a label like
			// Title_0_0.
			var ae = request.getApp42Exception();
			if (ae != null)
			{
				cloud_code = ae.GetAppErrorCode();
				http_code = ae.GetHttpErrorCode();
			}

			GoogleAnaliticsComponent.Instance.LogEvent("cloud", "failed", string.Format("{0}_{1}_{2}", request.Title, cloud_code, http_code), 0);

		}
		else
		{
			GameConsole.LogWarningFormat("Request {0} FINISHED: {1}", request.Title, request.result != null ? request.result.ToString() : "<NO RESULT>");

			if (request.status == Status.Received)
			{
				// Seconds counted by SagaRequestComponent's timeout loop, rounded; start zeroes
				// them.
				int elapsedTime = Mathf.RoundToInt(request._timeRunning);
				GoogleAnaliticsComponent.Instance.LogEvent("cloud", "succeed", request.Title, elapsedTime);
			}

			SagaRequestHandler.Instance.callRequestFinished(request);
			if (OnRequestFinished != null)
				OnRequestFinished(this);
		}
	}

	/// <summary>
	/// Queues the started handler, paired with this request, for IScene to run on the main thread.
	/// callRestart and callFinished do the same with their own handlers.
	/// </summary>
	protected void callStarted()
	{
		var userData = new KeyValuePair<Action<SagaRequest>, SagaRequest>(SagaRequestStartedDelegate, this);
		IScene.ExecuteOnMainThread.Enqueue(userData);
	}

	protected void callRestart()
	{
		var userData = new KeyValuePair<Action<SagaRequest>, SagaRequest>(SagaRequestReStartDelegate, this);
		IScene.ExecuteOnMainThread.Enqueue(userData);
	}

	protected void callFinished()
	{
		var userData = new KeyValuePair<Action<SagaRequest>, SagaRequest>(SagaRequestFinishedDelegate, this);
		IScene.ExecuteOnMainThread.Enqueue(userData);
	}

	/// <summary>
	/// status must be Sent before send, because OnSuccess and OnException ignore calls in any other
	/// state. result is cleared so ErrorMessage does not show the previous attempt. Always returns
	/// true.
	/// </summary>
	public bool start()
	{
		id = Guid.NewGuid().ToString();
		resetTimer();
		status = Status.Sent;
		result = null;
		callStarted();
		send();
		return true;
	}

	/// <summary>
	/// Cancels only a request still waiting. Any later reply is then ignored because status is no
	/// longer Sent.
	/// </summary>
	public void end()
	{
		if (status == Status.Sent)
		{
			status = Status.Canceled;
			result = new System.Net.WebException(LocalLang.findTextWithStringId("txt_request_error_cancelled"));
			callFinished();
		}
	}

	public virtual void send()
	{
		//Virtual
	}

	/// <summary>
	/// Called after result and status are set but before the finished notice is queued, so
	/// subclasses can parse result here.
	/// </summary>
	public virtual void receive()
	{
		// virtual 
	}

	public virtual void restart()
	{
		start();
	}

	public virtual void ProcessOnSuccess(object response)
	{
		// A reply is ignored unless the request is Sent, for example after end or after a timeout
		// has failed it.
		if (status == Status.Sent)
		{
			result = response;
			status = Status.Received;
			receive();
			callFinished();
		}
	}

	/// <summary>
	/// Counts the failure and allows a retry while the count stays below 3. Exceptions one and two
	/// restart the request; the third resets the count and returns false, so a request is tried at
	/// most three times.
	/// </summary>
	private bool increaseRetryCount()
	{
		_restartedCount++;
		if (_restartedCount >= 3)
		{
			resetRetryCount();
			return false;
		}

		return true;
	}

	public void resetRetryCount()
	{
		_restartedCount = 0;
	}

	private void resetTimer()
	{
		_timeRunning = 0f;
	}

	public void OnException(Exception ex)
	{
		id = string.Empty;
		if (status == Status.Sent)
		{
			// With Repeat set, a retryable failure is marked Canceled, not Failed, and restarted
			// on the main thread. That state also blocks callbacks until start sets Sent again.
			if ((options & Options.Repeat) == Options.Repeat)
			{
				result = ex;

				if (increaseRetryCount())
				{
					status = Status.Canceled;
					callRestart();
				}
				else
				{
					status = Status.Failed;
					callFinished();
				}
			}
			else
			{
				result = ex;
				status = Status.Failed;
				callFinished();
			}
		}
	}

	public void OnSuccess(object response)
	{
		id = string.Empty;
		ProcessOnSuccess(response);
	}

	public object getRawResult()
	{
		return result;
	}

	/// <summary>
	/// Returns null for any other result, including success objects and WebException timeouts.
	/// </summary>
	public App42Exception getApp42Exception()
	{
		return result as App42Exception;
	}

	/// <summary>
	/// Logs the body and then calls Cloud.RunJavaCode. An exception thrown during that call goes
	/// through OnException, the same path as a reported failure.
	/// </summary>
	public void RunJavaCode(string name, JSONClass jsonBody, App42CallBack callBack)
	{
		GameConsole.LogWarning(Title + "\n" + jsonBody.ToString());
		try
		{
			Cloud.RunJavaCode(name, jsonBody, callBack);
		}
		catch (Exception e)
		{
			OnException(e);
		}
	}

	/// <summary>
	/// get the error message
	/// </summary>
	public string ErrorMessage
	{
		get
		{
			// A null or non-exception result, such as a successful response, yields the localized
			// unknown-error text.
			if (result is Exception)
				return (result as Exception).Message;
			else
				return LocalLang.findTextWithStringId("txt_request_error_unknown");
		}
	}

	/// <summary>
	/// Parses only the first JSON document of a Storage result. Returns null when result is not a
	/// Storage, when the list is null or empty, or when Parse fails.
	/// </summary>
	protected T deserializeResult<T>() where T : DbBase, new()
	{
		if (result is Storage)
		{
			var storage = result as Storage;
			if (storage.GetJsonDocList() != null && storage.GetJsonDocList().Count > 0)
			{
				Storage.JSONDocument document = storage.GetJsonDocList()[0];
				var data = document.GetJsonDoc();
				T tempResult = new T();
				if (tempResult.Parse(data))
				{
					return tempResult;
				}
			}
		}

		return null;
	}

	public static T deserializeResult<T>(Storage storage) where T : DbBase, new()
	{
		if (storage != null && storage.GetJsonDocList() != null && storage.GetJsonDocList().Count > 0)
		{
			Storage.JSONDocument document = storage.GetJsonDocList()[0];
			var data = document.GetJsonDoc();
			T tempResult = new T();
			if (tempResult.Parse(data))
			{
				return tempResult;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the id of the first document, or null when there is none.
	/// </summary>
	public static string getDocId(Storage storage)
	{
		if (storage != null && storage.GetJsonDocList() != null && storage.GetJsonDocList().Count > 0)
		{
			var document = storage.GetJsonDocList()[0];
			return document.GetDocId();
		}

		return null;
	}

	/// <summary>
	/// Unlike the Storage helpers, this never returns null. A non-JSONClass result is parsed as an
	/// empty object, and parse failures or exceptions are only logged, so callers may get a default
	/// T.
	/// </summary>
	protected T deserializeCodeResult<T>() where T : DbBase, new()
	{
		var codeResult = result as JSONClass;
		if (codeResult == null)
		{
			codeResult = new JSONClass();
		}

		var temp = new T();
		try
		{
			if (!temp.Parse(codeResult))
			{
				Debug.LogErrorFormat("Request '{0}' - Not deserialized!\nJSON:{1}\nError {2}", this.GetType().Name, codeResult.ToString(), temp.parseError);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(this.GetType().Name + " parse error : " + e.Message);
		}
		return temp;
	}

	protected M deserializeResult<M,T>() where M : DbTable<T>, new () where T : DbBase, new()
	{
		return deserializeResult<M,T>(result as Storage);
	}

	/// <summary>
	/// Parses every document and drops those whose Parse fails. Returns an empty table if all of
	/// them fail, but null when the Storage or its list is null or empty.
	/// </summary>
	public static M deserializeResult<M,T>(Storage storage) where M : DbTable<T>, new () where T : DbBase, new()
	{
		if (storage != null && storage.GetJsonDocList() != null && storage.GetJsonDocList().Count > 0)
		{
			var tableResult = new M ();
			foreach (Storage.JSONDocument document in storage.GetJsonDocList())
			{
				var data = document.GetJsonDoc();
				T classResult = new T();
				if (classResult.Parse(data))
				{
					tableResult.Add(classResult);
				}
			}

			return tableResult;
		}

		return null;
	}

	/// <summary>
	/// Counts restarts in the current series of exceptions; it is zeroed on a final outcome or when
	/// retries run out.
	/// </summary>
	public int _restartedCount;
	/// <summary>
	/// Seconds spent in the Sent state, advanced by SagaRequestComponent and zeroed by start.
	/// </summary>
	public float _timeRunning;
}
