/*
 * Runs the cookie level as a fixed sequence of stages and announces each change on the message
 * broker. Start begins at MarieAppearance. Each NextStage call takes the stage just finished,
 * steps to its successor, logs analytics design events for most stages, and publishes the new
 * current stage with the one before it. Instance is set in Awake so that listeners can call
 * NextStage back.
 */
using UnityEngine;
using GameAnalyticsSDK;
using UniRx;

public class CookingGameManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake; the last manager to wake replaces any earlier one.
    /// </summary>
    public static CookingGameManager Instance;

    private CompositeDisposable disposables;

    private CookingStage currentStage = CookingStage.None;
    private CookingStage prevStage = CookingStage.None;

    void Awake()
    {
        Instance = this;
    }
    
	void Start ()
    {
        GameAnalytics.NewDesignEvent("Level:Cookie:Started", 1f);
        // The first EVENT_SET_GAME_STAGES message has prevStage None, so nothing is hidden at the start.
        currentStage = CookingStage.MarieAppearance;
        prevStage = CookingStage.None;
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
    }

    void OnEnable()
    {
        disposables = new CompositeDisposable();
    }

    void OnDisable()
    {
        disposables.Dispose();
    }

    public void NextStage(CookingStage stage)
    {
        // The incoming stage, not the stored one, picks the successor: with Mixing passed in,
        // prevStage becomes Mixing and currentStage becomes Dough, whatever currentStage held
        // before.
        currentStage = stage;
        switch (currentStage)
        {
            case CookingStage.MarieAppearance:
                prevStage = currentStage;
                currentStage = CookingStage.Ingredients;
                break;
            case CookingStage.Ingredients:
                prevStage = currentStage;
                currentStage = CookingStage.Mixing;
                break;
            case CookingStage.Mixing:
                GameAnalytics.NewDesignEvent("Level:Cookie:MixingCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.Dough;
                break;
            case CookingStage.Dough:
                GameAnalytics.NewDesignEvent("Level:Cookie:DoughCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.ShapeChoosing;
                break;
            case CookingStage.ShapeChoosing:
                GameAnalytics.NewDesignEvent("Level:Cookie:ShapeChoosingCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.Shaping;
                break;
            case CookingStage.Shaping:
                GameAnalytics.NewDesignEvent("Level:Cookie:ShapingCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.ShapeToPan;
                break;
            case CookingStage.ShapeToPan:
                GameAnalytics.NewDesignEvent("Level:Cookie:ShapeToPanCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.ShapeCooking;
                break;
            // ShapeCooking advances without an analytics event.
            case CookingStage.ShapeCooking:
                prevStage = currentStage;
                currentStage = CookingStage.ShapeToPlate;
                break;
            case CookingStage.ShapeToPlate:
                GameAnalytics.NewDesignEvent("Level:Cookie:ShapeToPlateCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.Decorating;
                break;
            case CookingStage.Decorating:
                GameAnalytics.NewDesignEvent("Level:Cookie:DecoratingCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.MarieEating;
                break;
            // The final step sets currentStage to None, so the published message only hides
            // MarieEating, and two events are logged: this stage's and the level completion.
            case CookingStage.MarieEating:
                GameAnalytics.NewDesignEvent("Level:Cookie:MarieEatingCompleted", 1f);
                prevStage = currentStage;
                currentStage = CookingStage.None;
                GameAnalytics.NewDesignEvent("Level:Cookie:Completed", 1f);
                break;
            // None or any unlisted stage leaves prevStage untouched, yet the message below is
            // still published with the incoming stage as current.
            default:
                break;
        }
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
    }
}
