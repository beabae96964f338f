/*
 * Tracks the cleaning level's current stage and logs each finished stage as a GameAnalytics design
 * event. Start logs the level's start and publishes EVENT_SET_GAME_STAGES with Greeting as current
 * and None as previous. Each later NextStage call takes the stage just finished, picks the one
 * after it, logs it and publishes the new pair the same way. Other objects reach NextStage through
 * the static Instance, which is set in Awake.
 */
using GameAnalyticsSDK;
using UniRx;
using UnityEngine;

/// <summary>
/// Walks the cleaning level's stages and reports them as GameAnalytics design events. The level
/// counts as completed once the fridge is sorted; Marie's congratulation and Done follow.
/// </summary>
public class CleaningGameManager : MonoBehaviour
{
	/// <summary>
	/// Every Awake assigns this, so with two copies in a scene the later Awake wins.
	/// </summary>
	public static CleaningGameManager Instance;

	private CompositeDisposable disposables;
	private CleaningStage currentStage = CleaningStage.None;
	private CleaningStage prevStage = CleaningStage.None;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		GameAnalytics.NewDesignEvent("Level:Cleaning:Started", 1f);
		currentStage = CleaningStage.Greeting;
		prevStage = CleaningStage.None;
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}

	private void OnEnable()
	{
		disposables = new CompositeDisposable();
	}

	private void OnDisable()
	{
		disposables.Dispose();
	}

	//Switches to next stage of the level
	//Params: stage - finished stage
	public void NextStage(CleaningStage stage)
	{
		// The finished stage becomes current first. A stage the switch does not handle is
		// therefore published as current, with prevStage left as it was. For example,
		// NextStage(WallCleaning) logs WallCleaningCompleted and publishes Sorting with
		// WallCleaning as previous.
		currentStage = stage;
		switch (currentStage) {
		case CleaningStage.Greeting:
			GameAnalytics.NewDesignEvent("Level:Cleaning:GreetingCompleted", 1f);
			prevStage = currentStage;
			currentStage = CleaningStage.GarbageSorting;
			break;
		case CleaningStage.GarbageSorting:
			GameAnalytics.NewDesignEvent("Level:Cleaning:GarbageSortingCompleted", 1f);
			prevStage = currentStage;
			currentStage = CleaningStage.FloorCleaning;
			break;
		case CleaningStage.FloorCleaning:
			GameAnalytics.NewDesignEvent("Level:Cleaning:FloorCleaningCompleted", 1f);
			prevStage = currentStage;
			currentStage = CleaningStage.WallCleaning;
			break;
		case CleaningStage.WallCleaning:
			GameAnalytics.NewDesignEvent("Level:Cleaning:WallCleaningCompleted", 1f);
			prevStage = currentStage;
			currentStage = CleaningStage.Sorting;
			break;
		case CleaningStage.Sorting:
			GameAnalytics.NewDesignEvent("Level:Cleaning:SortingCompleted", 1f);
			prevStage = currentStage;
			currentStage = CleaningStage.FridgeSorting;
			break;
		case CleaningStage.FridgeSorting:
			GameAnalytics.NewDesignEvent("Level:Cleaning:FridgeSortingCompleted", 1f);
			prevStage = currentStage;
			currentStage = CleaningStage.Congratulation;
			// Fridge sorting is the last stage handled, so the level's completion is logged right
			// after it.
			GameAnalytics.NewDesignEvent("Level:Cleaning:Completed", 1f);
			break;
		default:
			break;
		}
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
}
