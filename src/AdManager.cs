using EasyMobile;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows rewarded ads on request through the ad network, and tells when one becomes ready or
/// stops being ready. Kept across scenes.
/// </summary>
public class AdManager : MonoBehaviour
{
    public static AdManager Instance;

    private CompositeDisposable disposables;
    private Button askingButton;
    private bool wasRewardedAdAvailable;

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
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_SHOW_REWARDED_AD).Subscribe(msg => ShowRewardedAd((Button)msg.data)).AddTo(disposables);
        Advertising.RewardedAdCompleted += OnRewardedAdCompleted;
        Advertising.RewardedAdSkipped += OnRewardedAdSkipped;
    }

    void OnDisable()
    {
        disposables.Dispose();
        Advertising.RewardedAdCompleted -= OnRewardedAdCompleted;
        Advertising.RewardedAdSkipped -= OnRewardedAdSkipped;
    }

    void Update()
    {
        if (IsRewardedAdAvailable() != wasRewardedAdAvailable)
        {
            wasRewardedAdAvailable = !wasRewardedAdAvailable;
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_REWARDED_AD_AVAILABLE, wasRewardedAdAvailable));
        }
    }

    public bool IsRewardedAdAvailable()
    {
        return Advertising.IsRewardedAdReady();
    }

    /// <summary>
    /// The asking button comes back with the answer, so its view knows the ad was its own.
    /// </summary>
    void ShowRewardedAd(Button button)
    {
        askingButton = button;
        Advertising.ShowRewardedAd();
    }

    void OnRewardedAdCompleted()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_REWARDED_AD_FINISHED, askingButton));
    }

    void OnRewardedAdSkipped()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_AD_ABORTED_OR_FAILED, askingButton));
    }
}
