/*
 * Bridges EasyMobile's InAppPurchasing to the rest of the game. At Start it turns every owned
 * product into PlayerPrefs flags and publishes the owned IDs. While enabled, it buys whatever
 * product an EVENT_STORE_PURCHASE_PRODUCT message names and listens for PurchaseCompleted, which
 * sets the same flags and publishes purchase messages. StoreManager converts between product IDs
 * and StoreProduct values in both directions, so its instance must exist before Start or any
 * purchase.
 */
using System.Collections.Generic;
using EasyMobile;
using UniRx;
using UnityEngine;

/// <summary>
/// Buys the store's products through the app store's billing and opens what they unlock, saving
/// it in PlayerPrefs. Kept across scenes.
/// </summary>
public class InAppManager : MonoBehaviour
{
    public static InAppManager Instance;

    private CompositeDisposable disposables;

    void Awake()
    {
        // A later copy of the kept object gives way to the first one.
        if (Instance != null && Instance != this)
        {
            // Only this component is removed; the GameObject it sits on stays.
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        List<string> owned = InAppPurchasing.GetOwnedProducts();
        // Setting a flag again is harmless, so products already recorded are applied again without
        // any check.
        owned.ForEach(id => SetFlags(StoreManager.Instance.GetProductEnum(id)));
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STORE_PRODUCTS_RETRIEVED, owned));
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_STORE_PURCHASE_PRODUCT).Subscribe(msg => InAppPurchasing.Purchase(StoreManager.Instance.GetProductID((StoreProduct)msg.data))).AddTo(disposables);
        // The handler is added in OnEnable and removed in OnDisable, so a disabled manager ignores
        // completed purchases and never holds two registrations.
        InAppPurchasing.PurchaseCompleted += OnPurchaseCompleted;
    }

    void OnDisable()
    {
        disposables.Dispose();
        InAppPurchasing.PurchaseCompleted -= OnPurchaseCompleted;
    }

    public bool IsConnected()
    {
        return InAppPurchasing.IsInitialized();
    }

    public string GetLocalizedProductPrice(string productID)
    {
        return InAppPurchasing.GetLocalizedPrice(productID);
    }

    /// <summary>
    /// Saves what an owned product opens.
    /// </summary>
    void SetFlags(StoreProduct product)
    {
        // A product with no case, such as None, sets nothing. Everything sets all five feature
        // flags plus its own.
        switch (product)
        {
            case StoreProduct.NoAds:
                PlayerPrefs.SetInt("DisableAds", 1);
                break;
            case StoreProduct.DecorationPack:
                PlayerPrefs.SetInt("DecorationPack", 1);
                break;
            case StoreProduct.CookingLollipopsPack:
                PlayerPrefs.SetInt("LevelLollipops", 1);
                break;
            case StoreProduct.GuestMeetingPack:
                PlayerPrefs.SetInt("LevelGuestMeeting", 1);
                break;
            case StoreProduct.DishWashingPack:
                PlayerPrefs.SetInt("LevelDishWashing", 1);
                break;
            case StoreProduct.Everything:
                PlayerPrefs.SetInt("DisableAds", 1);
                PlayerPrefs.SetInt("DecorationPack", 1);
                PlayerPrefs.SetInt("LevelLollipops", 1);
                PlayerPrefs.SetInt("LevelGuestMeeting", 1);
                PlayerPrefs.SetInt("LevelDishWashing", 1);
                PlayerPrefs.SetInt("EverythingAvailable", 1);
                break;
        }
    }

    /// <summary>
    /// A failed purchase changes nothing; a completed one opens its product.
    /// </summary>
    void OnPurchaseCompleted(string productID)
    {
        StoreProduct product = StoreManager.Instance.GetProductEnum(productID);
        // Flags are saved before any message goes out, so listeners that read PlayerPrefs see the
        // new state.
        SetFlags(product);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STORE_PRODUCT_PURCHASED, productID));
        if (product == StoreProduct.NoAds)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_ADS_PURCHASED));
        }
        else if (product == StoreProduct.DecorationPack)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_DECORATIONS_PURCHASED));
        }
        else
        {
            // Every product other than NoAds and DecorationPack lands here, Everything included.
            // For example, buying DishWashingPack publishes EVENT_STORE_PRODUCT_PURCHASED, then
            // EVENT_UPDATE_LEVEL_ACCESSIBILITY with DishWashingPack.
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_UPDATE_LEVEL_ACCESSIBILITY, product));
        }
        if (product == StoreProduct.Everything)
        {
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_DECORATIONS_PURCHASED));
            // Everything holds every product, so each is now owned.
            var ids = new List<string>();
            // Enum.GetValues lists each StoreProduct once, so the published list has one ID per
            // product except None.
            foreach (StoreProduct each in System.Enum.GetValues(typeof(StoreProduct)))
            {
                if (each != StoreProduct.None) ids.Add(StoreManager.Instance.GetProductID(each));
            }
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STORE_PRODUCTS_RETRIEVED, ids));
        }
    }
}
