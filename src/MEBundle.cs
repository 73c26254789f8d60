/*
 * Describes one asset bundle: its name, its load state, the AssetBundle once loaded, two loading
 * flags, and the platform-specific location it is fetched from.
 */
using UnityEngine;
using System;

/// <summary>
/// MEBundle.
/// </summary>
[System.Serializable]
public class MEBundle {
	public enum BundleState {
		UNKNOW = 0,
		LOADING = 1,
		LOADED = 2,
		ERROR = 3
	}
	
	public	string							name;
	/// <summary>
	/// Starts as UNKNOW, the enum's zero value, and changes only through SetState.
	/// </summary>
	protected	BundleState					state;
	[HideInInspector]
	public AssetBundle						AssetBundle;
	public bool								isLocal = true;
	/// <summary>
	/// Read by the manager: true loads through WWW, false reads the file directly.
	/// </summary>
	public bool								isCompressed = true;

	public MEBundle(string a_name) {
		name = a_name;
	}

	public bool IsLoaded
	{
		get { return (state == BundleState.LOADED); }
	}

	public bool isLoading
	{
		get { return (state == BundleState.LOADING); }
	}

	public void SetState(BundleState a_state) {
		state = a_state;
	}

	public string path
	{
		get {
			string path = name;
			if (Application.platform == RuntimePlatform.Android) {
				path = Application.streamingAssetsPath + "/" + name + ".unity3d";
			}
			else if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer) {
				// Keeps everything before the last '/', so the bundle is looked up in
				// StreamingAssets next to the player page.
				string url = Application.absoluteURL;
				url = url.Substring(0, url.LastIndexOf('/'));
				path = url + "/StreamingAssets/" + name + ".unity3d";
			}
			else {
				path = "file://" + Application.streamingAssetsPath + "/" + name + ".unity3d";
			}
			return path;
		}
	}
}
