/*
 * ScriptableObject asset holding the major, minor, build and bundle version code numbers.
 */
using UnityEngine;

public class VersionAsset : ScriptableObject {
	public int MajorVersion;
	public int MinorVersion;
	public int Build;
	public int BundleVersionCode;
}
