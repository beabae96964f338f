/// <summary>
/// The cleaning level's stages, in the order CleaningGameManager walks them.
/// </summary>
public enum CleaningStage
{
    None,
    Greeting,
    GarbageSorting,
    FloorCleaning,
    WallCleaning,
    Sorting,
    FridgeSorting,
    Congratulation
}
