/// <summary>
/// Told by a ResourseAsyncLoaderController how the loading of its resources goes.
/// </summary>
public interface IResourceAsyncLoaderListener
{
	void OnStarted();

	void OnFinished();

	// ratio: the part of the resources loaded, 0 to 1
	void OnProgressChanged(float ratio);
}
