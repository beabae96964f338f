using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows texts in the chosen language. A Text's object name is its key in the table
/// Resources/Localization.csv (key,en,de,sp,ru). Kept across scenes; fills each scene's Texts
/// when it has loaded.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance;

    private static readonly string[] languages = { "en", "de", "sp", "ru" };
    private Dictionary<string, string[]> table = new Dictionary<string, string[]>();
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
        foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
        {
            string[] cells = line.TrimEnd('\r').Split(',');
            if (cells.Length == languages.Length + 1)
            {
                table[cells[0]] = cells;
            }
        }
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_LOCALIZE_TEXT).Subscribe(msg => Localize((Text)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_LOCALIZE_SCENE).Subscribe(msg => LocalizeScene((string)msg.data)).AddTo(disposables);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        disposables.Dispose();
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Every Text of the loaded scene, hidden ones too, in the current language; the choice stays
    /// as saved.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            foreach (Text text in root.GetComponentsInChildren<Text>(true))
            {
                Localize(text);
            }
        }
    }

    /// <summary>
    /// The saved choice, else Russian on a Russian system and English otherwise, as MenuView
    /// reads it.
    /// </summary>
    string CurrentLanguage()
    {
        if (PlayerPrefs.HasKey("CurrentLanguage"))
        {
            return PlayerPrefs.GetString("CurrentLanguage");
        }
        return Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en";
    }

    void Localize(Text text)
    {
        string[] cells;
        if (table.TryGetValue(text.gameObject.name, out cells))
        {
            // An unknown language code shows English, as the menu's icons do.
            int column = System.Array.IndexOf(languages, CurrentLanguage());
            text.text = cells[1 + Mathf.Max(column, 0)];
        }
    }

    void LocalizeScene(string code)
    {
        PlayerPrefs.SetString("CurrentLanguage", code);
        foreach (Text text in FindObjectsOfType<Text>())
        {
            Localize(text);
        }
    }
}
