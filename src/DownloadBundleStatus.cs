/*
 * Holds one bundle's download state: the pending WWW request, the loaded bundle and the retry
 * timing.
 */
using System;
using UnityEngine;

public class DownloadBundleStatus
{
    public string Name;
    public int CompleteLevelToDownload;
    public WWW Download;
    public AssetBundle AssetBundle;
    public bool DisableDownload;

    public DateTime LastAttempt = DateTime.MinValue;
    public TimeSpan RetryTime = TimeSpan.FromSeconds(30);
}
