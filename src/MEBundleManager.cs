/*
 * Keeps a list of bundle records and loads each one either synchronously from disk or through a
 * WWW coroutine, moving its state from LOADING to LOADED or ERROR. GetBundle finds or creates
 * records by name or path, which lets the coroutine find the record that started it when it only
 * has a URL. GetAssetBundle and the static helpers go through the singleton Instance, which uses
 * the component on MEngine.Instance's object and adds one if none is there.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class MEBundleManager : MonoBehaviour {

	public List<MEBundle>			m_assetBundles			= new List<MEBundle>();


	#region Singleton
	protected static MEBundleManager		m_instance			= null;

	public static MEBundleManager Instance
	{
		get { 
			if (m_instance == null)
			{
				m_instance = MEngine.Instance.GetComponent<MEBundleManager>();
				if (m_instance == null) {
					m_instance = MEngine.Instance.gameObject.AddComponent<MEBundleManager>();
				}
			}
			return m_instance;
		}
	}

	/// <summary>
	/// A manager enabled before Instance is first read takes the singleton slot; later ones leave
	/// it alone.
	/// </summary>
	void OnEnable() {
		if (m_instance == null) {
			m_instance = this;
		}
	}
	#endregion

	public bool LoadBundle(MEBundle a_bundle, bool a_autoLoad = true) {
		if (a_bundle.IsLoaded) {
			MEConsole.Log (a_bundle + " already loaded", false);
			return true;
		}
		// Set before any branch; a failed load sets ERROR, so a later GetAssetBundle tries again.
		a_bundle.SetState (MEBundle.BundleState.LOADING);

		// String de chargement
		MEConsole.Log ("LOAD BUNDLE === " + a_bundle.path, false);

		if (a_bundle.isCompressed) {
			// For compressed bundles the method falls through to return false at once; the outcome
			// arrives later through the bundle's state.
			StartCoroutine(LoadBundleFromWWW(a_bundle.path, a_autoLoad));
		}
		else {
			// The path is the file URL that WWW takes; File and CreateFromFile take the file's own path.
			string l_file = a_bundle.path.Replace("file://", "");
			if (File.Exists(l_file) == false) {
				Debug.Log (a_bundle.path);
				MEConsole.Log ("[MEBundleManager] Bundle asset " + a_bundle.name + " not found - " + a_bundle.path, true);
				a_bundle.SetState (MEBundle.BundleState.ERROR);
				return false;
			}
			UnityEngine.Object[] assets = new UnityEngine.Object[0];
			// Returns null when the file can't be read as a bundle, which is handled just below.
			a_bundle.AssetBundle = AssetBundle.CreateFromFile (l_file);
			if (a_bundle.AssetBundle == null) {
				MEConsole.Log ("Bundle is empty/null", true);
				a_bundle.SetState (MEBundle.BundleState.ERROR);
				return false;
			}
			a_bundle.SetState (MEBundle.BundleState.LOADED);
			if (a_autoLoad) {
				assets = a_bundle.AssetBundle.LoadAll ();
				MEConsole.Log ("Loaded " + assets.Length + " assets in " + a_bundle.AssetBundle.name, true);
			}
			return true;
		}
		return false;
		
	}

	public IEnumerator LoadBundleFromWWW(string a_filePath, bool a_autoLoad = true) {
		WWW www = new WWW (a_filePath);
		yield return www;
		
		yield return new WaitForEndOfFrame ();
		MEConsole.Log ("Bundle LOADING LoadBundleFromWWW", false);
		// The URL is matched against each record's path, so this finds the record LoadBundle
		// started; an unknown URL would get a new record named by the URL.
		MEBundle bundle = GetBundle (a_filePath);
		if (www.isDone && www.error == null) {
			MEConsole.Log ("AssetBundle Finished loading: " + www.bytes.Length, false);
			bundle.AssetBundle = www.assetBundle;
			if (bundle.AssetBundle == null)
			{
				MEConsole.Log ("AssetBundle returned error != " + www.assetBundle, true);
				bundle.SetState (MEBundle.BundleState.ERROR);
			}
			else {
				UnityEngine.Object[] assets = new UnityEngine.Object[0];
				/// Auto-load assets
				if (a_autoLoad) {
					assets = bundle.AssetBundle.LoadAll ();
					MEConsole.Log ("Loaded " + assets.Length + " assets in " + bundle.AssetBundle.name, true);
				}
				bundle.SetState (MEBundle.BundleState.LOADED);
			}
		}
		else {
			MEConsole.Log ("Bundle " + bundle.name + " returned error : " + www.error, true);
			bundle.SetState (MEBundle.BundleState.ERROR);
		}
	}

	/// <summary>
	/// List Management
	/// </summary>
	protected MEBundle GetBundle(string a_name) {
		MEBundle bundle = m_assetBundles.Find((MEBundle a_bundle) => {
			if (a_bundle.name == a_name ||
			    a_bundle.path == a_name) {
				return true;
			}
			return false;
		});
		
		if (bundle == null) {
			bundle = new MEBundle(a_name);
			Instance.m_assetBundles.Add(bundle);
		}
		return bundle;
	}

	public AssetBundle GetAssetBundle(string a_name) {
		MEBundle bundle = GetBundle (a_name);
		if (bundle != null && !bundle.isLoading) {
			if (!bundle.IsLoaded) {
				// Starts a load without auto-loading assets and returns null even when the load
				// finishes synchronously, so an uncompressed bundle is returned only from the
				// second call.
				LoadBundle(bundle, false);
				return null;
			}
			return bundle.AssetBundle;
		}
		return null;
	}



	/// <summary>
	/// Static helpers
	/// </summary>
	public static bool LoadBundle(string a_name) {
		MEBundle inst = Instance.GetBundle (a_name);
		return Instance.LoadBundle (inst, true);
	}

	public static void UnloadBundle(string a_name, bool a_unloadAll = true) {
		MEBundle inst = Instance.GetBundle (a_name);
		if (inst != null && inst.AssetBundle != null) {
			// Unload(true) also destroys objects already loaded from the bundle; the state goes
			// back to UNKNOW so a later load reads it again.
			inst.AssetBundle.Unload(a_unloadAll);
			inst.SetState(MEBundle.BundleState.UNKNOW);
		}
	}
}
