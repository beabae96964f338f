/// <summary>
/// The lollipops level's stages, in the order LollipopsGameManager walks them.
/// </summary>
public enum LollipopsStage
{
    None,
    MarieAppearance,
    IngredientsAppearance,
    SyrupDone,
    ShapeChoosing,
    SpillingStage,
    StickingStage,
    Freezing,
    MarieEating,
    TeethBrushing,
    SweetsRemoveFromTeeth,
    DirtiesRemoveFromTeeth
}
