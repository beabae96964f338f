/*
 * Holds the porridge level's stage sequence and announces every stage change on the message
 * broker. Start opens the level at MarieAppearance. Each finished stage reported through NextStage
 * advances the level along MarieAppearance, ItemFinding, MarieSpeech, PorridgeIngredients,
 * AnimalsFeeding and finally None, sending GameAnalytics design events at the milestones.
 */
using GameAnalyticsSDK;
using UniRx;
using UnityEngine;

//PorridgeGameManager - level logic manager
public class PorridgeGameManager : MonoBehaviour
{
	//singleton instance
	public static PorridgeGameManager Instance;

	//private data members
	private CompositeDisposable disposables;
	private PorridgeStage currentStage = PorridgeStage.None;
	private PorridgeStage prevStage = PorridgeStage.None;

	private void Awake()
	{
		// Set in Awake so the static Instance exists before any Start or message handler calls
		// NextStage.
		Instance = this;
	}

	//Start Porridge:MarieAppearance stage
	private void Start()
	{
		GameAnalytics.NewDesignEvent("Level:Porridge:Started", 1f);
		currentStage = PorridgeStage.MarieAppearance;
		prevStage = PorridgeStage.None;
		// The new stage goes in data and the stage being left goes in data2, which is the order
		// the stage handlers unbox them.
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
	public void NextStage(PorridgeStage stage)
	{
		// The finished stage replaces currentStage, so the step taken depends only on the
		// argument; for example, NextStage(ItemFinding) publishes MarieSpeech with prevStage
		// ItemFinding.
		currentStage = stage;
		switch (currentStage) {
		case PorridgeStage.MarieAppearance:
			prevStage = currentStage;
			currentStage = PorridgeStage.ItemFinding;
			break;
		case PorridgeStage.ItemFinding:
			GameAnalytics.NewDesignEvent("Level:Porridge:ItemFindingCompleted", 1f);
			prevStage = currentStage;
			currentStage = PorridgeStage.MarieSpeech;
			break;
		case PorridgeStage.MarieSpeech:
			prevStage = currentStage;
			currentStage = PorridgeStage.PorridgeIngredients;
			break;
		case PorridgeStage.PorridgeIngredients:
			GameAnalytics.NewDesignEvent("Level:Porridge:PorridgeCompleted", 1f);
			prevStage = currentStage;
			currentStage = PorridgeStage.AnimalsFeeding;
			break;

		case PorridgeStage.AnimalsFeeding:
			GameAnalytics.NewDesignEvent("Level:Porridge:AnimalsFeedingCompleted", 1f);
			prevStage = currentStage;
			currentStage = PorridgeStage.None;
			GameAnalytics.NewDesignEvent("Level:Porridge:Completed", 1f);
			break;
		// For None or any unlisted stage, currentStage stays the passed stage and prevStage is
		// unchanged, yet the message below is still published.
		default:
			break;
		}
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
}
