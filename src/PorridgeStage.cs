/// <summary>
/// The porridge level's stages, in the order PorridgeGameManager walks them.
/// </summary>
public enum PorridgeStage
{
    None,
    MarieAppearance,
    ItemFinding,
    MarieSpeech,
    PorridgeIngredients,
    AnimalsFeeding
}
