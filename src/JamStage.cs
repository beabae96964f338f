/// <summary>
/// The jam level's stages, in the order JamGameManager walks them.
/// </summary>
public enum JamStage
{
    None,
    MarieAppearance,
    NumberCount,
    CollectIngredients,
    MarieCongrats,
    JamCooking,
    JamMixing,
    ClosingJamWithCap,
    JamReady,
    SpillingJamToTheBank,
    BearFeeding
}
