/*
 * Connects GuestMeetingGameView to the message broker. Stage changes drive the view's hide and
 * show calls, and a finished stage is handed to GuestMeetingGameManager.NextStage. Speech-finished
 * messages go to the view's CheckStage and Done messages to its SwitchButtonDone. All four
 * subscriptions share one CompositeDisposable, made in OnEnable and disposed in OnDisable, and all
 * of them feed OnMessage, which tests the id again.
 */
using UnityEngine;
using UniRx;

//GuestMeetingGameController = GuestMeetingGameView component
public class GuestMeetingGameController : MonoBehaviour
{
	public GuestMeetingGameView viewMain;

	//private data members
	private CompositeDisposable disposables;

	private void OnEnable()
	{
		//Subscribe for Messages with ids 401, 405, 402 and 404
		disposables = new CompositeDisposable();
		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_SET_GAME_STAGES)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_STAGE_FINISHED)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_MARIE_SPEECH_FINISHED)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_SWITCH_BUTTON_DONE)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);
	}

	private void OnDisable()
	{
		//Dispose subscriptions
		disposables.Dispose();
	}

	private void OnMessage(MessageBase msg)
	{
		if (msg.id == MessageData.EVENT_SET_GAME_STAGES) {
			// data holds the new stage and data2 the stage being left; None in either slot skips
			// that step.
			if ((GuestMeetingStage)msg.data2 != GuestMeetingStage.None) {
				// The old stage is hidden before the new one is shown. Each Set comes before its
				// Call so the view acts on that stage.
				viewMain.SetPrevStage((GuestMeetingStage)msg.data2);
				viewMain.CallHideStage();
			}

			if ((GuestMeetingStage)msg.data != GuestMeetingStage.None) {
				viewMain.SetCurrentStage((GuestMeetingStage)msg.data);
				viewMain.CallShowStage();
			}
		}

		if (msg.id == MessageData.EVENT_STAGE_FINISHED) {
			// The finished stage in data goes to the manager's static Instance, which must exist
			// when the message arrives.
			GuestMeetingGameManager.Instance.NextStage((GuestMeetingStage)msg.data);
		}

		if (msg.id == MessageData.EVENT_MARIE_SPEECH_FINISHED) {
			viewMain.CheckStage();
		}

		if (msg.id == MessageData.EVENT_SWITCH_BUTTON_DONE) {
			viewMain.SwitchButtonDone();
		}
	}
}
