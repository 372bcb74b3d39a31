/*
 * Talks to the Kongregate JavaScript API from a browser build through Application.ExternalEval.
 * Replies come back as SendMessage calls to the object named 'Persistent'. Awake injects a loader
 * that calls back into KongregateWebAPILoaded once the API exists. That method records a stat,
 * then fetches the user id and auth token one after the other before marking Loaded and loading
 * the local save.
 */
using UnityEngine;
using System.Collections;

public class KongregateWebAPI : SingletonMonoBehaviour<KongregateWebAPI> {
    
    public bool Loaded { get; private set; }
    public string UserId { get; private set; }
    public string GameAuthToken { get; private set; }
    /// <summary>
    /// A null, empty or "0" user id all count as a guest.
    /// </summary>
    public bool Guest { get { return string.IsNullOrEmpty(UserId) || UserId == "0"; } }
    
    protected override void Awake() {
        base.Awake();
        Application.ExternalEval(
                @"
function OnKongregateAPILoad() {
	kongregateUnitySupport.getUnityObject().SendMessage('Persistent', 'KongregateWebAPILoaded', '');
}
if (typeof kongregate === 'undefined') {
  var kongregate = null;
  kongregateAPI.loadAPI(function(){
    kongregate = kongregateAPI.getAPI();
    OnKongregateAPILoad();
  }); 
} else if (kongregate != null) {
  OnKongregateAPILoad();
}");
    }
    
    void KongregateWebAPILoaded() {
        Debug.Log("Kongregate Web API Loaded");
        SubmitStat("GameLoaded", 1);
        GetUserIdAndAuthToken(() => {
            Debug.Log("Kongregate Web API User Id: " + UserId);
            Loaded = true;
            SaveGameBehaviour.LoadLocal();
        });
    }
    
    public void GetUserIdAndAuthToken(System.Action done)
    {
        StartCoroutine(GetUserIdAndAuthTokenCoroutine(done));
    }

    /// <summary>
    /// Each value is cleared to null, requested from the page, then polled once per fixed update
    /// until the SendMessage reply sets it. There is no timeout, so done runs only after both
    /// replies have arrived.
    /// </summary>
    IEnumerator GetUserIdAndAuthTokenCoroutine(System.Action done)
    {
        UserId = null;
        Application.ExternalEval("kongregateUnitySupport.getUnityObject().SendMessage('Persistent', 'KongregateUserId', kongregate.services.getUserId().toString());");
        var wait = new WaitForFixedUpdate();
        while (UserId == null)
        {
            yield return wait;
        }

        GameAuthToken = null;
        Application.ExternalEval("kongregateUnitySupport.getUnityObject().SendMessage('Persistent', 'KongregateGameAuthToken', kongregate.services.getGameAuthToken());");
        while (GameAuthToken == null)
        {
            yield return wait;
        }

        if (done != null)
        {
            done();
        }
    }

    void KongregateUserId(string id) {
        UserId = id;
    }

    void KongregateGameAuthToken(string token) {
        GameAuthToken = token;
    }
    
    public static void SubmitStat(string name, int value) {
        // Backslashes are doubled first so the escapes added after them are not doubled again. The
        // name can then sit inside a single-quoted JavaScript string: a'b becomes a\'b.
        string safeName = name == null ? null : name.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
        Application.ExternalEval(string.Format("kongregateAPI.getAPI().stats.submit('{0}',{1});", safeName, value));
    }
    
    public static void SubmitHighScore(string level, int value) {
        // For example, a level named endless3.yaml submits the stat 3HighScore.
        level = level.Replace("endless", string.Empty).Replace(".yaml", string.Empty);
        SubmitStat(level + "HighScore", value);
    }
}
