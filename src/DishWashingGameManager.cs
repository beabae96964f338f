using System;
using GameAnalyticsSDK;
using UniRx;
using UnityEngine;

//DishWashingGameManager - level logic manager
public class DishWashingGameManager : MonoBehaviour
{
	//singleton instance
	public static DishWashingGameManager Instance;

	//private data members
	private CompositeDisposable disposables;
	private DishWashingStage currentStage = DishWashingStage.None;
	private DishWashingStage prevStage = DishWashingStage.None;

	private void Awake()
	{
		Instance = this;
	}

	//Start DishWashing:DishWashing stage
	private void Start()
	{
		GameAnalytics.NewDesignEvent("Level:DishWashing:Started", 1f);
		currentStage = DishWashingStage.DishWashing;
		prevStage = DishWashingStage.None;
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}

	private void OnEnable()
	{
		disposables = new CompositeDisposable();
	}

	private void OnDisable()
	{
		//Dispose subscriptions
		disposables.Dispose();
	}

	//Switches to next stage of the level
	//Params: stage - finished stage
	public void NextStage(DishWashingStage stage)
	{
		currentStage = stage;
		switch (currentStage) {
		case DishWashingStage.DishWashing:
			GameAnalytics.NewDesignEvent("Level:DishWashing:DishWashingCompleted", 1f);
			prevStage = currentStage;
			currentStage = DishWashingStage.DishPlacing;
			// The rest of the level is sold in the store: until it is bought, the lock screen
			// opens over it.
			if (PlayerPrefs.GetInt("LevelDishWashing") == 0) {
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_LOCK_SCREEN));
			}
			break;
		case DishWashingStage.DishPlacing:
			GameAnalytics.NewDesignEvent("Level:DishWashing:DishPlacingCompleted", 1f);
			prevStage = currentStage;
			currentStage = DishWashingStage.Congratulation;
			// No view reports the congratulation finished: its sparkles show for three seconds.
			Observable.Timer(TimeSpan.FromSeconds(3))
				.Subscribe(_ => NextStage(DishWashingStage.Congratulation))
				.AddTo(disposables);
			break;
		case DishWashingStage.Congratulation:
			GameAnalytics.NewDesignEvent("Level:DishWashing:CongratulationCompleted", 1f);
			prevStage = currentStage;
			currentStage = DishWashingStage.RobotFixing;
			break;
		case DishWashingStage.RobotFixing:
			GameAnalytics.NewDesignEvent("Level:DishWashing:RobotFixingCompleted", 1f);
			prevStage = currentStage;
			currentStage = DishWashingStage.WiresFixing;
			break;
		case DishWashingStage.WiresFixing:
			GameAnalytics.NewDesignEvent("Level:DishWashing:WiresFixingCompleted", 1f);
			prevStage = currentStage;
			currentStage = DishWashingStage.RobotCongartulation;
			break;
		case DishWashingStage.RobotCongartulation:
			GameAnalytics.NewDesignEvent("Level:DishWashing:RobotCongratulationCompleted", 1f);
			prevStage = currentStage;
			// After the last stage the current stage is None, so the controller only hides
			// RobotCongartulation and shows nothing, and the level goes back to the menu.
			currentStage = DishWashingStage.None;
			GameAnalytics.NewDesignEvent("Level:DishWashing:Completed", 1f);
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
			break;
		default:
			break;
		}
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
}
