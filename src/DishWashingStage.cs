/// <summary>
/// The dish washing level's stages, in the order DishWashingGameManager walks them.
/// </summary>
public enum DishWashingStage
{
    None,
    DishWashing,
    DishPlacing,
    Congratulation,
    RobotFixing,
    WiresFixing,
    RobotCongartulation
}
