/*
 * Describes asset bundles for storage: the bundle file name, URL, version, target, language, and
 * an AssetInfoList of the assets inside it. AssetBundleRefInfo repeats the name, version, target
 * and URL, and adds an untagged assetBundleInfo field that can point at a full AssetBundleInfo.
 * AssetInfo records one asset's path, type name and name; New builds one and Compare matches two.
 */
using System;
using System.ComponentModel;
using Saga.Common;
using Saga.Security;

namespace Saga.Database.Entities
{
[TypeConverter(typeof(JSONClassConverter<AssetBundleInfo>))]
public class AssetBundleInfo : DbEntity
{
    /// <summary>
    /// A plain public field with no Db tag, unlike the properties below it.
    /// </summary>
    public bool _editorOnly_Expanded = false;
    [Db("bname")] public string assetBundleFileName { get; set; }
    [Db("burl")] public string assetBundleURL  { get; set; }
    [Db("bver")] public int assetBundleVersion { get; set; }
    [Db("blist")] public AssetInfoList assets { get; set; }
    [Db("btarg")] public AssetBundleTarget assetBundleTarget  { get; set; }
    [Db("blang")] public AssetBundleLanguage assetBundleLanguage { get; set; }

    public AssetBundleInfo()
    {
        assets = new AssetInfoList();
    }

    /// <summary>
    /// Falls back to "Asset bundle" when the file name is null or empty.
    /// </summary>
    public override string Title
    {
        get
        {
            if (assetBundleFileName != null && assetBundleFileName != "")
                return assetBundleFileName;
            return "Asset bundle";
        }
    }

 }

[TypeConverter(typeof(JSONTableConverter<AssetBundleInfoList, AssetBundleInfo>))]
public class AssetBundleInfoList : DbTable<AssetBundleInfo>
{
}

[TypeConverter(typeof(JSONClassConverter<AssetBundleRefInfo>))]
public class AssetBundleRefInfo : DbEntity
{
    [Db("bname")] public string assetBundleFileName { get; set; }
    [Db("bver")] public int assetBundleVersion { get; set; }
    [Db("btarg")] public AssetBundleTarget assetBundleTarget  { get; set; }
    [Db("burl")] public string assetBundleURL  { get; set; }
    /// <summary>
    /// A plain field with no Db tag; nothing in this class sets it.
    /// </summary>
    public AssetBundleInfo assetBundleInfo;


    public AssetBundleRefInfo()
    {
    }

}

[TypeConverter(typeof(JSONTableConverter<AssetBundleRefInfoList, AssetBundleRefInfo>))]
public class AssetBundleRefInfoList : DbTable<AssetBundleRefInfo>
{
}

[TypeConverter(typeof(JSONClassConverter<AssetInfo>))]
public class AssetInfo : DbEntity
{
    [Db("apath")] public string path { get; set; }
    [Db("atype")] public string type { get; set; }
    [Db("aname")] public string name { get; set; }

    public override string Title
    {
        get
        {
            return name;
        }
    }

    /// <summary>
    /// Only type.Name is stored, without the namespace, so two types with the same short name
    /// record the same type string.
    /// </summary>
    public static AssetInfo New(string id, string name, Type type, string path)
    {
        AssetInfo result = new AssetInfo();
        result.Id = id;
        result.name = name;
        result.type = type.Name;
        result.path = path;
        return result;
    }

    /// <summary>
    /// Compares path, type and name but not Id. other must be non-null, because its members are
    /// read directly.
    /// </summary>
    public bool Compare(AssetInfo other)
    {
        return other.path == path && other.type == type && other.name == name;
    }

}

[TypeConverter(typeof(JSONTableConverter<AssetInfoList, AssetInfo>))]
public class AssetInfoList : DbTable<AssetInfo>
{
}

}
