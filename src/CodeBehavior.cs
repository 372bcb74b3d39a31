using UnityEngine;
using System.Collections;
using Facebook;

public class CodeBehavior : MonoBehaviour {
    private const string baseUrl = "https://codes.game-server.example/redeem/";

    void Start() {
        StartCoroutine(WaitForFacebook());
        
    }

    IEnumerator WaitForFacebook() {
        var wait = new WaitForFixedUpdate();
        // Polls once per fixed update, because the deep link can be requested only after
        // initialization.
        while (!FB.IsInitialized) {
            yield return wait;
        }

        FB.GetDeepLink (DeepLinkCallback);
    }

    void DeepLinkCallback(FBResult result) {
        Debug.Log("Deep Link: " + result.Text);
        ProcessUrl(result.Text);
    }

    void ProcessUrl(string url) {
        const string prefix = "bulletboy://";
        if (url.StartsWith(prefix)) {
            // Everything after the scheme is used as the key as it stands.
            var query = url.Substring(prefix.Length);
            GetCode(query);
        }
    }

    /// <summary>
    /// GetCode is public, so a key can also be redeemed without a deep link.
    /// </summary>
    public void GetCode(string key) {
        StartCoroutine(ProcessKey(key));
    }

    IEnumerator ProcessKey(string key) {
        var www = new WWW(baseUrl + key);
        yield return www;
        // A null error and an empty error both count as success.
        if (www.error == null || www.error.Length == 0) {
            Debug.Log("Applying code " + key);
            var result = new CodeResult(www.text);
            result.Apply();
            if (RunnerMenu.HasInstance() && RunnerMenu.Instance.gameObject.activeInHierarchy) {
                RunnerMenu.Instance.Restart();
            }
        } else {
            Debug.Log("Error processing code: " + www.error);
        }

    }


}
