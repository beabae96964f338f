/*
 * Drives the lollipop level as a fixed linear sequence of stages. Start announces MarieAppearance
 * with no previous stage. After that, each finished stage routed here by the controller goes to
 * NextStage, which logs analytics, advances to the following stage and publishes a stage-set
 * message. Instance is assigned in Awake so other components can reach the manager.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using EasyMobile;

public class LollipopsGameManager : MonoBehaviour
{

	public static LollipopsGameManager Instance;

	private CompositeDisposable disposables;

	/// <summary>
	/// These two form the payload of every stage-set message: current goes in data, previous in
	/// data2.
	/// </summary>
	private LollipopsStage currentStage = LollipopsStage.None;
	private LollipopsStage prevStage = LollipopsStage.None;

	private void Awake()
	{
		Instance = this;
	}

	private void Start ()
	{
		GameAnalytics.NewDesignEvent ("Level:Lollipops:Started", 1f);
		currentStage = LollipopsStage.MarieAppearance;
		prevStage = LollipopsStage.None;
		MessageBroker.Default.Publish (MessageBase.Create (this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}

	private void OnEnable()
	{
		disposables = new CompositeDisposable ();
	}

	private void OnDisable()
	{
		disposables.Dispose ();
	}

	/// <summary>
	/// The argument is the stage that just finished, not the new one. For example, passing
	/// SpillingStage logs SpillingCompleted, sets prevStage to SpillingStage and publishes
	/// StickingStage as current.
	/// </summary>
	public void NextStage(LollipopsStage stage)
	{
		currentStage = stage;

		switch(currentStage)
		{
		// The two appearance stages advance without logging an analytics event.
		case LollipopsStage.MarieAppearance:
			prevStage = currentStage;
			currentStage = LollipopsStage.IngredientsAppearance;
			break;
		case LollipopsStage.IngredientsAppearance:
			prevStage = currentStage;
			currentStage = LollipopsStage.SyrupDone;
			break;
		case LollipopsStage.SyrupDone:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:SyrupCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.ShapeChoosing;
			break;
		case LollipopsStage.ShapeChoosing:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:ShapeChoosingCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.SpillingStage;
			break;
		case LollipopsStage.SpillingStage:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:SpillingCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.StickingStage;
			break;
		case LollipopsStage.StickingStage:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:StickingCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.Freezing;
			break;
		case LollipopsStage.Freezing:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:FreezingCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.MarieEating;
			break;
		case LollipopsStage.MarieEating:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:MarieEatingCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.TeethBrushing;
			break;
		case LollipopsStage.TeethBrushing:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:TeethBrushingCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.SweetsRemoveFromTeeth;
			break;
		case LollipopsStage.SweetsRemoveFromTeeth:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:RemovingSweetsFromTeethCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.DirtiesRemoveFromTeeth;
			break;
		// On the final stage current becomes None, so the view hides this stage, shows nothing
		// new, and the level-completed event follows.
		case LollipopsStage.DirtiesRemoveFromTeeth:
			GameAnalytics.NewDesignEvent ("Level:Lollipops:RemovingDirtiesFromTeethCompleted", 1f);
			prevStage = currentStage;
			currentStage = LollipopsStage.None;
			GameAnalytics.NewDesignEvent ("Level:Lollipops:Completed", 1f);
			break;

		// Any other value, including None, keeps prevStage from the last transition and
		// republishes the given stage as current.
		default:
			break;
		}

		MessageBroker.Default.Publish (MessageBase.Create (this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
}
