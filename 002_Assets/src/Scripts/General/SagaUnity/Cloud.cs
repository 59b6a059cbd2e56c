using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.customcode;
using com.shephertz.app42.paas.sdk.csharp.storage;
using SimpleJSON;

/// <summary>
/// The game's connection to App42: the custom code service that every SagaRequest runs its server function on,
/// and the storage service of the game database (the debug tools name the database, "game_db", in each call).
/// The first request connects it with the app's keys, as the debug tools do, unless the login graph's Init node
/// connected App42 already.
/// </summary>
public static class Cloud
{
	public static StorageService storageService = null;
	public static CustomCodeService customCodeService = null;

	public static void initialize(string dbName, string apiKey, string secretKey)
	{
		ServiceAPI api = new ServiceAPI(apiKey, secretKey);
		storageService = api.BuildStorageService();
		customCodeService = api.BuildCustomCodeService();
	}

	public static bool IsInitialized()
	{
		return customCodeService != null && storageService != null;
	}

	public static void RunJavaCode(string name, JSONClass jsonBody, App42CallBack callBack)
	{
		if (!IsInitialized() && flowgraph.nodes.cloud.App42Cloud.codeService != null)
		{
			storageService = flowgraph.nodes.cloud.App42Cloud.storageService;
			customCodeService = flowgraph.nodes.cloud.App42Cloud.codeService;
		}
		if (!IsInitialized())
			initialize("game_db", "YOUR_API_KEY", "YOUR_SECRET_KEY");

		customCodeService.RunJavaCode(name, jsonBody, callBack);
	}
}
