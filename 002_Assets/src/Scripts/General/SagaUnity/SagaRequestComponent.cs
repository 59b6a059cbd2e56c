/*
 * Each frame, drains IScene's main-thread queue so queued request notices run. When
 * dontCheckTimeOut is false, it also times out requests in SagaRequestHandler's list. Awake makes
 * the latest instance Current.
 */
using UnityEngine;
using System.Net;

public class SagaRequestComponent : MonoBehaviour
{
	public static SagaRequestComponent Current = null;

	public float maxTimeForRequest = 20.0f;
	public int count;
	public bool forceOverlay;
    public bool dontCheckTimeOut = true;

	#region Mono

	public void Awake()
	{
		Current = this;
	}

	private void Update()
	{
		IScene.RunMainThreadCalls();
		count = SagaRequestHandler.Instance.requests.Count;

        if (!dontCheckTimeOut)
        {
	        for (int i = 0; i < count; i++)
	        {
		        // Re-checks the bound because the list can be shorter than the count taken before
		        // the loop.
		        if (SagaRequestHandler.Instance.requests.Count > i)
		        {
			        var request = SagaRequestHandler.Instance.requests[i];
			        if (request.status == SagaRequest.Status.Sent && (request.options & SagaRequest.Options.Timeout) != 0)
			        {
				        // TIMEOUT
				        request._timeRunning += Time.unscaledDeltaTime;
				        // With maxTimeForRequest at 20, a Sent request with Timeout set fails
				        // after 20 unscaled seconds. OnException then retries or fails it
				        // according to Repeat. Unscaled time keeps counting while the game is
				        // paused.
				        if (request._timeRunning >= maxTimeForRequest)
				        {
					        request.OnException(new WebException(LocalLang.findTextWithStringId("txt_request_error_timeout")));
				        }
			        }
		        }
	        }
        }
	}

    #endregion
}
