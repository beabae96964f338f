using GameAnalyticsSDK;
using UniRx;
using UnityEngine;

//GuestMeetingGameManager - level logic manager
public class GuestMeetingGameManager : MonoBehaviour
{
	//singleton instance
	public static GuestMeetingGameManager Instance;

	//private data members
	private GuestMeetingStage currentStage = GuestMeetingStage.None;
	private GuestMeetingStage prevStage = GuestMeetingStage.None;

	private void Awake()
	{
		Instance = this;
	}

	//Start GuestMeeting:Greeting stage
	private void Start()
	{
		GameAnalytics.NewDesignEvent("Level:GuestMeeting:Started", 1f);
		currentStage = GuestMeetingStage.Greeting;
		prevStage = GuestMeetingStage.None;
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}

	//Switches to next stage of the level, in the order of GuestMeetingStage
	//Params: stage - finished stage
	public void NextStage(GuestMeetingStage stage)
	{
		currentStage = stage;
		// Congratulation is the last stage: its Done goes back to the menu and is never reported
		// finished, so the level is completed when Coloring is left.
		if (currentStage != GuestMeetingStage.None && currentStage != GuestMeetingStage.Congratulation) {
			GameAnalytics.NewDesignEvent("Level:GuestMeeting:" + currentStage + "Completed", 1f);
			prevStage = currentStage;
			currentStage = currentStage + 1;
			if (currentStage == GuestMeetingStage.Congratulation) {
				GameAnalytics.NewDesignEvent("Level:GuestMeeting:Completed", 1f);
			}
		}
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SET_GAME_STAGES, currentStage, prevStage));
	}
}
