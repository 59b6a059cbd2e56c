/*
 * A singleton holding the requests currently in flight and relaying started and finished events to
 * global listeners. SagaRequest's main-thread handlers call callRequestStarted and
 * callRequestFinished, which add and remove the request.
 */
using System.Collections.Generic;

public class SagaRequestHandler
{
    private SagaRequestHandler ()
    {
		reset ();
    }
    
    public static readonly SagaRequestHandler Instance = new SagaRequestHandler ();

	public List<SagaRequest> requests;
    public SagaRequestComponent currentComponent;

    public RequestStartedDelegate OnRequestStarted;
    public RequestFinishedDelegate OnRequestFinished;

    public void callRequestStarted(SagaRequest request)
    {
		if (OnRequestStarted != null)
			OnRequestStarted(request);
        push(request);
    }

    public void callRequestFinished(SagaRequest request)
    {
        pop(request);
        if (OnRequestFinished != null)
            OnRequestFinished(request);
    }

    /// <summary>
    /// Swaps in a new list without finishing the old requests. It also resets the UI error panel,
    /// and it first runs when Instance is created.
    /// </summary>
    public void reset() 
    {
		requests = new List<SagaRequest>();
        UIErrorPanel.CheckSelf();
        UIErrorPanel.Current.reset();  
    }

	public void sendRequest(SagaRequest request)
	{
		request.start();
	}

	/// <summary>
	/// Duplicates are not checked. pop uses List.Remove, which takes out a single occurrence.
	/// </summary>
	public void push(SagaRequest request)
	{
		if (request != null)
			requests.Add(request);
	}

	public void pop(SagaRequest request)
	{
		if (request != null)
			requests.Remove(request);
	}
}
