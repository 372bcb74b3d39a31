/*
 * Keeps one scene object alive across scenes. It merges the serialized save store from PlayerPrefs
 * on Awake and writes it back when RunnerSaveGame.Save calls SaveLocal. The preferences key
 * follows the signed-in web user, with a shared guest key as fallback. Cloud syncing is
 * flag-driven: iCloudSave marks the instance dirty and Update starts one write coroutine. A cloud
 * load merges each conflicting version into the store, then requests a save of the result, and the
 * Updating flag it holds makes any save that starts meanwhile give up.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class SaveGameBehaviour : BaseMonoBehaviour
{
    private static SaveGameBehaviour instance;
    private static string iCloudPath = "SaveGame.yaml";

    protected override void Awake()
    {
        // A second copy destroys its own object, while the first survives scene loads and merges
        // the local save.
        if (instance != null && instance != this)
        {
            Debug.LogError("There are two instances of SaveGameBehaviour!");
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(instance.gameObject);

        LoadLocal();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (instance == this)
        {
            instance = null;
        }
    }

    public static SaveGameBehaviour Instance
    {
        get
        {
            // Falls back to searching the scene when no instance has registered yet.
            if (instance == null)
            {
				object objInstance=FindObjectOfType(typeof(SaveGameBehaviour));
                instance = objInstance != null ? (SaveGameBehaviour) objInstance: null;
				if (instance != null)
				{
                	DontDestroyOnLoad(instance.gameObject);
				}
            }
            return instance;
        }
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    public static bool InstanceDestroyed
    {
        get
        {
            // Reads the field directly, without the scene search Instance performs.
            return instance == null;
        }
    }

    private static bool creatingInstance = false;

    /// <summary>
    /// Runs the action now if an instance exists; otherwise creates one on a coroutine owned by
    /// context and runs the action after it.
    /// </summary>
    public static void RunOnInstance(MonoBehaviour context, System.Action onInstance)
    {
        if (Instance != null)
        {
            onInstance();
        }
        else
        {
            context.StartCoroutine(CreateInstance(onInstance));
        }
    }

    /// <summary>
    /// The creatingInstance guard keeps repeated callers from spawning duplicate objects, and every
    /// caller waits two end-of-frame yields before onInstance runs.
    /// </summary>
    static IEnumerator CreateInstance(System.Action onInstance)
    {
        if (!creatingInstance)
        {
            creatingInstance = true;
            var go = new GameObject("SaveGame");
            go.AddComponent<SaveGameBehaviour>();
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        onInstance();
    }


    [HideInInspector]
    public bool Updating = false;
    private bool iCloudDirty = false;

    public void iCloudSave()
    {
        // Only marks the document dirty, and only when cloud documents are available; several
        // calls in one frame collapse into one write started by Update.
        if (!JCloudDocument.PollCloudDocumentAvailability()) return;
        iCloudDirty = true;
    }

    void Update()
    {
        if (iCloudDirty)
        {
            // Cleared before the coroutine starts, so a save requested during the write schedules
            // another one.
            iCloudDirty = false;
            StartCoroutine(iCloudSaveCoroutine());
        }
    }

    IEnumerator iCloudSaveCoroutine()
    {
        // A save during a cloud load is dropped; the load requests its own save when it finishes,
        // so the merged state is still written.
        if (Updating)
        {
            Debug.Log("iCloud: cancel save while loading");
            yield break;
        }

        var encoder = new UTF8Encoding();
        string text = RunnerSaveGame.Store.Save();
        byte[] textBytes = encoder.GetBytes(text);

        Debug.Log("iCloud saving document");
        var operation = JCloudDocument.FileWriteAllBytes(iCloudPath, textBytes);
        while (!operation.finished) yield return null;

        Debug.Log("iCloud save finished " + (operation.error.HasValue ? operation.error.Value.ToString() : "no error"));
    }

    void iCloudLoad()
    {
        StartCoroutine(iCloudLoadCoroutine());
    }

    IEnumerator iCloudLoadCoroutine()
    {
        Debug.Log("iCloud Loading");

        Updating = true;
        var operation = JCloudDocument.FileHasConflictVersions(iCloudPath);
        while (!operation.finished) yield return null;
        // An unavailable cloud is not handled as an error here; the load goes on to the plain
        // read.
        if (operation.error.HasValue && operation.error.Value != JCloudDocumentError.CloudUnavailable)
        {
            HandleDocumentError(operation.error.Value);
            Updating = false;
            yield break;
        }

        // When conflicting versions exist, each one is read and merged into the store in turn.
        if (operation.result != null && (bool)operation.result)
        {
            Debug.Log("iCloud: Reading with conflicts");

            operation = JCloudDocument.FileFetchAllVersions(iCloudPath);
            while (!operation.finished) yield return null;

            if (operation.error.HasValue)
            {
                HandleDocumentError(operation.error.Value);
                Updating = false;
                yield break;
            }

            var versions = ((JCloudDocumentVersions)operation.result);
            var encoder = new UTF8Encoding();

            foreach (var metadata in versions.versionsMetadata)
            {
                operation = JCloudDocument.FileReadVersionBytes(iCloudPath, metadata.uniqueIdentifier);
                while (!operation.finished) yield return null;

                if (operation.error.HasValue)
                {
                    HandleDocumentError(operation.error.Value);
                    Updating = false;
                    yield break;
                }

                var saveBytes = (operation.result as byte[]);

                if (saveBytes != null)
                {
                    RunnerSaveGame.Store.Merge(new SaveGameStore(encoder.GetString(saveBytes)));
                }
            }

        }
        else
        {
            Debug.Log("iCloud: Reading without conflicts");

            operation = JCloudDocument.FileReadAllBytes(iCloudPath);
            while (!operation.finished) yield return null;

            if (operation.error.HasValue)
            {
                HandleDocumentError(operation.error.Value);
                Updating = false;
                yield break;
            }

            var saveBytes = (operation.result as byte[]);

            if (saveBytes != null)
            {
                var encoder = new UTF8Encoding();
                RunnerSaveGame.Store.Merge(new SaveGameStore(encoder.GetString(saveBytes)));

            }
            else
            {
                Debug.Log("iCloud no document found");
            }

        }

        Updating = false;
        Debug.Log("iCloud: save after merge load");
        // Writing back after the merge makes the cloud document carry the combined state.
        iCloudSave();
    }


    void HandleDocumentError(JCloudDocumentError documentError)
    {
        Debug.LogError("iCloud document error: " + documentError);
    }

    void iCloudDocumentExternalChangesCallbackFunction(JCloudDocumentExternalChange[] changes)
    {
        Debug.Log("CloudDocumentExternalChanges");
        // Any external change to the cloud document triggers a full reload and merge.
        iCloudLoad();
    }

    const string GuestKey = "Savegame[Guest]";

    private static string SavegameKey()
    {
        // Uses the guest key when no web API instance exists or its user is a guest; otherwise
        // Savegame[userId].
        if (!KongregateWebAPI.HasInstance() || KongregateWebAPI.Instance.Guest)
        {
            return GuestKey;
        }
        else
        {
            return "Savegame[" + KongregateWebAPI.Instance.UserId + "]";
        }
    }

    public static void SaveLocal()
    {
        var save = RunnerSaveGame.Store.Save();
        Debug.Log("Save " + SavegameKey());
        PlayerPrefs.SetString(SavegameKey(), save);
        // Flushes preferences to disk at once instead of leaving it to the engine's own later
        // write.
        PlayerPrefs.Save();
    }

    public static void LoadLocal()
    {
        var key = SavegameKey();
        if (KongregateWebAPI.HasInstance())
        {
            // Returns without loading anything while the web API instance exists but has not
            // finished loading.
            if (!KongregateWebAPI.Instance.Loaded)
            {
                return;
            }
            if (!KongregateWebAPI.Instance.Guest && !PlayerPrefs.HasKey(key))
            {
                // A signed-in user with no save of their own yet starts from the guest save, which
                // carries guest progress over.
                key = GuestKey;
            }
        }
        Debug.Log("Load " + key);
        RunnerSaveGame.Store.Merge(new SaveGameStore(PlayerPrefs.GetString(key)));
    }
}
