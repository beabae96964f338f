/// <summary>
/// The products sold in the store; StoreManager maps each to its store id.
/// </summary>
public enum StoreProduct
{
    None,
    NoAds,
    DecorationPack,
    DishWashingPack,
    CookingLollipopsPack,
    GuestMeetingPack,
    Everything
}
