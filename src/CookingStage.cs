/// <summary>
/// The cookie level's stages, in the order CookingGameManager walks them.
/// </summary>
public enum CookingStage
{
    None,
    MarieAppearance,
    Ingredients,
    Mixing,
    Dough,
    ShapeChoosing,
    Shaping,
    ShapeToPan,
    ShapeCooking,
    ShapeToPlate,
    Decorating,
    MarieEating
}
