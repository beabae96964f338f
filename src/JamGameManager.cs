/*
 * Runs the jam level as a fixed, linear sequence of stages. Start announces the first stage,
 * MarieAppearance, by publishing a stage-set message. Whatever finishes a stage hands it back to
 * NextStage. NextStage picks the next stage, logs analytics design events at some milestones and
 * publishes the new current and previous stages as a pair.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Random = UnityEngine.Random;

public class JamGameManager : MonoBehaviour {

	public static JamGameManager Instance;

	private JamStage currentStage = JamStage.None;
	private JamStage prevStage = JamStage.None;
	
	private CompositeDisposable disposables;

	void Awake ()
	{
		// Static access point used by the controller; the instance that runs Awake last is the one
		// kept.
		Instance = this;
	}

	void Start ()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:Started", 1f);

		currentStage = JamStage.MarieAppearance;
		prevStage = JamStage.None;

		MessageBroker.Default.Publish (MessageBase.Create (this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
	
	void OnEnable()
	{
		disposables = new CompositeDisposable();
	}
	
	void OnDisable()
	{
		disposables.Dispose ();
	}
	
	public void NextStage(JamStage stage)
	{
		// The argument decides the next stage, not the stored value. Reporting a stage that is not
		// current still advances from the reported one.
		currentStage = stage;

		switch (currentStage)
		{
		case JamStage.MarieAppearance:
			prevStage = currentStage;
			currentStage = JamStage.NumberCount;

			break;
			
		case JamStage.NumberCount:
			prevStage = currentStage;
			currentStage = JamStage.CollectIngredients;

			break;
			
		case JamStage.CollectIngredients:
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:CollectingIngredientsCompleted", 1f);

			prevStage = currentStage;
			currentStage = JamStage.MarieCongrats;
			
			break;
			
		case JamStage.MarieCongrats:
			prevStage = currentStage;
			currentStage = JamStage.JamCooking;

			break;
			
		case JamStage.JamCooking:
			prevStage = currentStage;
			currentStage = JamStage.JamMixing;

			break;
			
		case JamStage.JamMixing:
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:JamMixingCompleted", 1f);

			prevStage = currentStage;
			currentStage = JamStage.ClosingJamWithCap;
				
			break;
			
		case JamStage.ClosingJamWithCap:
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:ClosingJamWithCapCompleted", 1f);

			prevStage = currentStage;
			currentStage = JamStage.JamReady;
				
			break;
			
		case JamStage.JamReady:
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:JamReadyCompleted", 1f);

			prevStage = currentStage;
			currentStage = JamStage.SpillingJamToTheBank;
			
			break;
			
		case JamStage.SpillingJamToTheBank:
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:SpillingJamToTheBankCompleted", 1f);

			prevStage = currentStage;
			currentStage = JamStage.BearFeeding;
			
			break;
			
		case JamStage.BearFeeding:
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:BearFeedingCompleted", 1f);

			prevStage = currentStage;
			// Setting None ends the sequence, and the published message makes the view hide
			// BearFeeding and show nothing.
			currentStage = JamStage.None;
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level:Jam:Completed", 1f);
			
			break;

		// For None or any stage not listed, current becomes that stage and prevStage keeps its old
		// value. The message is still published.
		default:

			break;
		}

		// Example: NextStage(JamCooking) publishes data JamMixing and data2 JamCooking.
		MessageBroker.Default.Publish (MessageBase.Create (this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
}
