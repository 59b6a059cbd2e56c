/*
 * Persistent singleton that downloads, or loads from cache, one asset bundle per
 * ResourcesLoaderType value and wraps each in an AssetBundleHandler that loads assets by partial
 * name. Sync starts the loading coroutine once and reports start, progress, errors and completion
 * through callbacks, which it clears when done; later Sync calls complete at once. coLoadBundle
 * skips types that are already loaded, so Stop, UnloadReload and Clear decide what the next run
 * fetches. The bundle versions come from AssetBundleVersionManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleHolder : MonoBehaviour {

	private static AssetBundleHolder instance;

	public class AssetBundleHandler {

		private ResourcesLoaderType type;
		private AssetBundle bundle;
		private List<string> assetNames;

		public AssetBundleHandler( ResourcesLoaderType type, AssetBundle bundle ) {
			this.type = type;
			this.bundle = bundle;
			this.assetNames = new List<string>( this.bundle.GetAllAssetNames () );
		}

		private string AssetPathByName( string assetName ) {
			// Substring match on the lowercased name, so 'hero' also matches a path containing
			// 'superhero'.
			List<string> foundList = assetNames.FindAll ( (string name) => {
				return name.Contains ( assetName.ToLower () );
			});

			if(foundList.Count!=1) {
				Debug.LogErrorFormat("AssetPathByName Wrong Assets Count for AssetName[{0}] : {1}",assetName, foundList.Count );
				if(foundList.Count > 1 ) {
					for(int i=0; i < foundList.Count; i++ ) {
						Debug.LogErrorFormat("Asset {0} : {1}", i+1, foundList[i] );
					}
				}
			}
			// Several matches are logged and the first is returned; with no match, indexing the
			// empty list throws.
			return foundList[0];
		}

		public T Load<T>( string assetName ) where T : UnityEngine.Object {
			UnityEngine.Object o = bundle.LoadAsset<T> ( this.AssetPathByName( assetName ) );
			return o as T;
		}

		public void Unload( bool destroyObjects ) {
			bundle.Unload ( destroyObjects );
		}

		public void LogAssetsList() {
			for(int i=0; i < assetNames.Count; i++) {
				AE.Utils.printFormat("Asset[{0}]:{1}", (i+1), assetNames[i] );
			}
		}
	}

	public delegate void delOnError( bool error, string errorMsg );

	public delegate void delOnProgress( string status, float progress );

	public delegate void voidResourceType( ResourcesLoaderType type );
	public voidResourceType OnWillUnloadBundle;

	private AE.voidEmpty OnStart;
	private delOnProgress OnProgress;
	private AE.voidString OnError;
	private AE.voidEmpty OnComplete;

	Dictionary<ResourcesLoaderType, AssetBundleHandler> assetBundles = new Dictionary<ResourcesLoaderType, AssetBundleHandler>();
	WWW www;

	bool synced;

	public static AssetBundleHolder Instance {
		get {			
			if(instance == null) {				
				GameObject go = new GameObject( "AssetBundleHolder");
                UnityEngine.Object.DontDestroyOnLoad ( go );
                instance = go.AddComponent<AssetBundleHolder> ();
			}
			return instance;		
		}	
	}

	private string DownloadURL( string bundleName ) {
		return string.Format ( "https://cdn.example/bundles/{0}/{1}", URLSubFolderByPlatform(Application.platform), bundleName );
	}

	public static string URLSubFolderByPlatform(RuntimePlatform platform) {
		switch (platform) {
		case RuntimePlatform.Android:
			return "android";
		case RuntimePlatform.IPhonePlayer:
			return "ios";
		default:
			// Every platform other than Android and iOS, the editor included, uses the windows
			// folder.
			return "windows";
		}
	}

	private string NameByType( ResourcesLoaderType type ) {
		switch( type ) {
		case ResourcesLoaderType.Audio:
			return "audio";
		case ResourcesLoaderType.CharactersFullIcon:
			return "characters_fullscreen";
		case ResourcesLoaderType.TempleIcons:
			return "temple_icons";
		case ResourcesLoaderType.ThumbCharacters:
			return "thumbnails_characters";
		case ResourcesLoaderType.ThumbMonsters:
			return "thumbnails_monsters";
		case ResourcesLoaderType.Monsters:
			return "monsters";
		case ResourcesLoaderType.BattleGrounds:
			return "battle_backgrounds";
		case ResourcesLoaderType.SpriteManagers:
			return "sprite_managers";
		case ResourcesLoaderType.LoadablePrefabs:
			return "loadable_prefabs";
		default:
			return null;
		}
	}

	/// <summary>
	/// Throws for a type that has not been loaded, as the dictionary indexer does.
	/// </summary>
	public AssetBundleHandler this [ ResourcesLoaderType type ] {
		get { return assetBundles [type]; }
	}

	void Awake() {
	}

	public void Sync( AE.voidEmpty OnStart, delOnProgress OnProgress, AE.voidString OnError, AE.voidEmpty OnComplete) {
		this.OnStart = OnStart;
		this.OnProgress = OnProgress;
		this.OnError = OnError;
		this.OnComplete = OnComplete;

		// synced is set when loading starts, not when it ends, so it only guards against starting
		// a second run.
		if (!synced) {
			synced = true;
			StartCoroutine(coLoadBundle());
		} else {
			if(OnComplete != null) OnComplete();

			this.OnStart = null;
			this.OnProgress = null;
			this.OnError = null;
			this.OnComplete = null;
		}
	}

	public void Stop(){
		StopAllCoroutines ();

		if (www != null) {
			www.Dispose ();
			www = null;
		}

		// Loaded bundles are kept, so a later Sync only fetches the types that are still missing.
		synced = false;
		this.OnStart = null;
		this.OnProgress = null;
		this.OnError = null;
		this.OnComplete = null;
	}

	public void UnloadReload( AE.voidEmpty OnComplete, params ResourcesLoaderType[] types ){
		if (types.Length != 0) {
			for(int i=0; i < types.Length; i++) {
				if(assetBundles.ContainsKey(types[i])) {
					// Unload(true) also destroys objects already loaded from the bundle.
					assetBundles[ types[i] ].Unload( true );
					assetBundles.Remove( types[i] );
				}
			}
			// Added to any completion handler already set; the coroutine then reloads every
			// missing type, these included.
			if(OnComplete != null) this.OnComplete += OnComplete;
			StartCoroutine(coLoadBundle());
		}
	}

	public void Clear() {
		synced = false;
		foreach(var entry in assetBundles) {
			 entry.Value.Unload(true); 
		}
		assetBundles.Clear ();
		// Also empties Unity's download cache, so the next run downloads every bundle again.
		Caching.CleanCache ();
	}

	IEnumerator coLoadBundle() {
		var types = System.Enum.GetValues(typeof(ResourcesLoaderType));
		float count = types.Length;
		// -1 differs from any real download progress, so the first reading is reported.
		float progress = -1;

		if (OnStart != null) OnStart();
		yield return new WaitForSeconds (0.2f);

		for (int i=0; i < types.Length; i++) {
		
			// Array.GetValue returns the value boxed, hence the cast through int.
			ResourcesLoaderType loaderType = (ResourcesLoaderType)(int)types.GetValue (i);

			if ( assetBundles.ContainsKey( loaderType )) {
				continue;
			}

			// Retries the same bundle until it loads, waiting 0.1 seconds after each error.
			while (true) {

				yield return new WaitForSeconds(0.05f);

				if ( www != null ) {
					www.Dispose();
					www = null;
				}

				// The version number lets Unity reuse a cached copy stored with that version and
				// download the bundle otherwise.
				www = WWW.LoadFromCacheOrDownload ( DownloadURL ( NameByType( loaderType ) ), AssetBundleVersionManager.Instance.BundleVersion( loaderType ) );

				while (  !www.isDone && string.IsNullOrEmpty( www.error ) ) {

					yield return new WaitForEndOfFrame();
					if(progress != www.progress && OnProgress != null) {
						progress = www.progress;
						// Overall fraction: with 10 types, bundle index 3 at 50% reports (3 + 0.5)
						// / 10 = 0.35.
						if(OnProgress!=null) OnProgress( "Downloading...", (i+www.progress)/count );
					}
				}

				if ( string.IsNullOrEmpty(www.error) ) {
					AE.Utils.printFormat( "Asset Bundle {0} with version[{1}] Ready! name: {2}", loaderType, AssetBundleVersionManager.Instance.BundleVersion( loaderType ), www.assetBundle.name );
					assetBundles.Add ( loaderType, new AssetBundleHandler( loaderType, www.assetBundle ) );
					break;
				}
				else {
					// Non-debug builds always get the localized no-network text; debug builds may
					// get the raw error instead.
					if(OnError != null) OnError( Debug.isDebugBuild ? ( R.HasInternet ? www.error : LocalLang.findTextWithStringId("lb_no_net")) : LocalLang.findTextWithStringId("lb_no_net") ) ;
				}
				yield return new WaitForSeconds(0.1f);

			}

			www.Dispose ();
			www = null;

		}

		yield return new WaitForSeconds (0.2f);

		if (OnComplete != null)	OnComplete ();
		AssetBundleVersionManager.Instance.Save ();

		this.OnStart = null;
		this.OnProgress = null;
		this.OnError = null;
		this.OnComplete = null;
	}

}
