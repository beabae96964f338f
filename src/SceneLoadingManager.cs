using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scenes asked for by name and remembers which were loaded, for the menu's visited
/// markers. Kept across scenes.
/// </summary>
public class SceneLoadingManager : MonoBehaviour
{
    public static SceneLoadingManager Instance;

    /// <summary>
    /// True once the rate prompt has been answered or shown.
    /// </summary>
    public bool IsRated { get; set; }
    /// <summary>
    /// True once the free try of a locked level, unlocked by a rewarded ad, has been used.
    /// </summary>
    public bool IsTrialScenePlayed { get; set; }

    private List<string> loadedScenes = new List<string>();
    private CompositeDisposable disposables;

    void Awake()
    {
        // A later copy of the kept object gives way to the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        IsRated = PlayerPrefs.GetInt("IsRated", 0) == 1;
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_LOAD_SCENE).Subscribe(msg => LoadScene((string)msg.data)).AddTo(disposables);
        // Only the request, which carries no data, is answered.
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_GET_LOADED_SCENES_LIST && msg.data == null).Subscribe(_ => SendLoadedScenes()).AddTo(disposables);
    }

    void OnDisable()
    {
        disposables.Dispose();
    }

    void LoadScene(string sceneName)
    {
        if (!loadedScenes.Contains(sceneName))
        {
            loadedScenes.Add(sceneName);
        }
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// The menu asks when it starts. Back from a level with the app not yet rated, it is also
    /// asked once to rate it.
    /// </summary>
    void SendLoadedScenes()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_GET_LOADED_SCENES_LIST, new List<string>(loadedScenes)));
        if (!IsRated && loadedScenes.Exists(scene => scene != "Menu"))
        {
            IsRated = true;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SHOW_RATEUS));
        }
    }
}
