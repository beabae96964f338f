using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fixed map between the store's products and their ids in the app store. Kept across scenes.
/// </summary>
public class StoreManager : MonoBehaviour
{
    public static StoreManager Instance;

    private static readonly Dictionary<StoreProduct, string> productIDs = new Dictionary<StoreProduct, string>
    {
        { StoreProduct.NoAds, "com.example.kitchen.noads" },
        { StoreProduct.DecorationPack, "com.example.kitchen.decorations" },
        { StoreProduct.DishWashingPack, "com.example.kitchen.dishwashing" },
        { StoreProduct.CookingLollipopsPack, "com.example.kitchen.lollipops" },
        { StoreProduct.GuestMeetingPack, "com.example.kitchen.guestmeeting" },
        { StoreProduct.Everything, "com.example.kitchen.everything" },
    };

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

    public string GetProductID(StoreProduct product)
    {
        return productIDs[product];
    }

    /// <summary>
    /// An unknown id gives None.
    /// </summary>
    public StoreProduct GetProductEnum(string productID)
    {
        foreach (KeyValuePair<StoreProduct, string> pair in productIDs)
        {
            if (pair.Value == productID)
            {
                return pair.Key;
            }
        }
        return StoreProduct.None;
    }
}
