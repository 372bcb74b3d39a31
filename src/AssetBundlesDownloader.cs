/*
 * Downloads scene asset bundles in the background, one persistent instance at a time, as the
 * player's saved progress reaches each bundle's gating level. Update walks the bundle table in
 * order every frame and keeps each DownloadBundleStatus up to date: it starts a request, retries
 * after an error, and stores the loaded bundle. Download applies the level check and the retry
 * interval before handing off to ForceDownload. ForceDownload picks the platform's path list,
 * builds the address and stores the request on the status object. DownloadScene lets callers start
 * a named bundle at once, with no level or retry check.
 */
using UnityEngine;
using System;

public class AssetBundlesDownloader : MonoBehaviour
{
	private static AssetBundlesDownloader instance;

	/// <summary>
	/// Table order matters, since Update scans it in order. Download reads save entry
	/// CompleteLevelToDownload - 1, so RunnerIndustrial waits on entry 4 being completed.
	/// </summary>
	private DownloadBundleStatus[] bundles = new DownloadBundleStatus[] {
		new DownloadBundleStatus {
			Name = "RunnerIndustrial",
			CompleteLevelToDownload = 5,
		},
		new DownloadBundleStatus {
			Name = "RunnerRuins",
			CompleteLevelToDownload = 19,
		},
		new DownloadBundleStatus {
			Name = "RunnerMines",
			CompleteLevelToDownload = 54,
		},
		new DownloadBundleStatus {
			Name = "RunnerCityChristmas",
			CompleteLevelToDownload = 4,
		},
	};

	private static string Server = "http://bundles.game.example/";

	private void Awake()
	{
		// A duplicate destroys its own GameObject, so the first instance keeps its bundle state
		// across scene loads.
		if( instance != null && instance != this )
		{
			Debug.LogError( "There are two instances of AssetBundlesDownloader!" );
			Destroy( gameObject );
		}
		else
		{
			instance = this;
			DontDestroyOnLoad( instance.gameObject );
		}
	}

	private void OnDestroy()
	{
		// Clears the static only for the registered instance, so destroying a duplicate leaves the
		// live one reachable.
		if( instance == this )
		{
			instance = null;
		}
	}
	
	public static AssetBundlesDownloader Instance
	{
		get { return instance; }
	}

	private void Update()
	{
		for( int i = 0; i < bundles.Length; i++ )
		{
			if( bundles[i].DisableDownload )
			{
				continue;
			}
			if( bundles[i].Download == null )
			{
				// Starting a request ends this frame's scan, so at most one new download begins
				// per frame. A refused start moves on to the next bundle.
				if( Download( bundles[i] ))
				{
					break;
				}
			}
			else if( bundles[i].Download.isDone )
			{
				if( bundles[i].Download.error != null )
				{
					Debug.LogError( "AssetBundles error: " + bundles[i].Download.error );
					// Clearing the request lets a later frame call Download again, which waits
					// until RetryTime has passed since LastAttempt.
					bundles[i].Download = null;
					break;
				}
				else if( bundles[i].AssetBundle == null )
				{
					// Copied only once; on later frames AssetBundle is already set and the
					// finished request is left alone.
					bundles[i].AssetBundle = bundles[i].Download.assetBundle;
					Debug.Log( "AssetBundles: download complete for " + bundles[i].Name );
				}
			}
		}
	}

	/// <summary>
	/// Exact-name lookup. It returns the shared status so the caller can poll Download and
	/// AssetBundle, and returns null for an unknown name.
	/// </summary>
	public DownloadBundleStatus DownloadScene( string scene )
	{
		for( int i = 0; i < bundles.Length; i++ )
		{
			if( bundles[i].Name == scene )
			{
				if( bundles[i].Download == null )
				{
					ForceDownload( bundles[i] );
				}
				return bundles[i];
			}
		}
		return null;
	}

	private bool Download( DownloadBundleStatus bundle )
	{
		if( !RunnerSaveGame.GetLevel( bundle.CompleteLevelToDownload - 1 ).Completed )
		{
			return false;
		}
		// LastAttempt is stamped only after both checks pass, so time spent waiting on the level
		// gate never delays the first attempt.
		if( DateTime.Now - bundle.LastAttempt < bundle.RetryTime )
		{
			return false;
		}
		bundle.LastAttempt = DateTime.Now;

		return ForceDownload( bundle );
	}

	private bool ForceDownload( DownloadBundleStatus bundle )
	{
		string[] paths = null;
		// Editors reuse the Android list. Any platform not listed leaves paths null, which ends in
		// the error below.
		switch( Application.platform )
		{
		case RuntimePlatform.Android:
			paths = AssetBundlesAndroid.Bundles;
			break;
		case RuntimePlatform.IPhonePlayer:
			paths = AssetBundlesiOS.Bundles;
			break;
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.OSXWebPlayer:
			paths = AssetBundlesWebPlayer.Bundles;
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsEditor:
			paths = AssetBundlesAndroid.Bundles;
			break;
		}

		string path = null;
		for( int i = 0; paths != null && i < paths.Length; i++ )
		{
			// The first path that starts with the bundle name wins, ignoring case.
			if( paths[i].StartsWith( bundle.Name, StringComparison.InvariantCultureIgnoreCase ))
			{
				path = paths[i];
				break;
			}
		}

		if( path == null )
		{
			Debug.LogError( "AssetBundles error: can't find path for bundle " + bundle.Name + " in platform " + Application.platform );
			// Marks the bundle so Update skips it from then on.
			bundle.DisableDownload = true;
			return false;
		}

		Debug.Log( "AssetBundles: start download of " + bundle.Name );

		Debug.Log( Application.absoluteURL );
		// Only a web player has a page address; elsewhere (devices, the editor) the bundles come from Server.
		string finalPath = string.IsNullOrEmpty( Application.absoluteURL ) ? Server + path : Application.absoluteURL.Replace( "Web.unity3d", "Build/AssetBundles/" + path );
		// Version 0 lets Unity reuse a copy already cached for this address and version instead of
		// downloading again.
		var www = WWW.LoadFromCacheOrDownload( finalPath, 0 );
		bundle.Download = www;

		return true;
	}
}
