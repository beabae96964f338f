/// <summary>
/// The guest meeting level's stages, in the order GuestMeetingGameManager walks them.
/// </summary>
public enum GuestMeetingStage
{
    None,
    Greeting,
    Dressing,
    ChairsPlacing,
    TableclothSpreading,
    ServingMainDishes,
    ServingPlates,
    ServingSpoons,
    ServingCups,
    Sparkling,
    Coloring,
    Congratulation
}
