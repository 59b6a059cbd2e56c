// What a SagaRequest tells its listeners (the request itself, the handler, the nodes): it was sent, or it finished.
public delegate void RequestStartedDelegate(SagaRequest request);
public delegate void RequestFinishedDelegate(SagaRequest request);
