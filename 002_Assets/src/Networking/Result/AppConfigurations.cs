using System.ComponentModel;
using Saga.Database;

/// This represents the app configuration given to you from the backend
[TypeConverter(typeof(JSONClassConverter<AppConfigurations>))]
public class AppConfigurations : DbBase {

	[Db("assetVer")]		public string assetBundlesVersion { get; set; } //latest version of asset bundles
}
