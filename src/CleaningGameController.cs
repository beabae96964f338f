using UnityEngine;
using UniRx;

/// <summary>
/// Routes the cleaning level's messages: stage changes to the view, finished stages to the
/// manager, the end of Marie's speech to the view's stage check and the Done button's switch.
/// </summary>
public class CleaningGameController : MonoBehaviour
{
	public CleaningGameView viewMain;

	private CompositeDisposable disposables;

	private void OnEnable()
	{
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
		disposables.Dispose();
	}

	private void OnMessage(MessageBase msg)
	{
		if (msg.id == MessageData.EVENT_SET_GAME_STAGES) {
			// data holds the new stage and data2 the stage being left; None in either skips that step.
			if ((CleaningStage)msg.data2 != CleaningStage.None) {
				viewMain.SetPrevStage((CleaningStage)msg.data2);
				viewMain.CallHideStage();
			}

			if ((CleaningStage)msg.data != CleaningStage.None) {
				viewMain.SetCurrentStage((CleaningStage)msg.data);
				viewMain.CallShowStage();
			}
		}

		if (msg.id == MessageData.EVENT_STAGE_FINISHED) {
			CleaningGameManager.Instance.NextStage((CleaningStage)msg.data);
		}

		if (msg.id == MessageData.EVENT_MARIE_SPEECH_FINISHED) {
			viewMain.CheckStage();
		}

		if (msg.id == MessageData.EVENT_SWITCH_BUTTON_DONE) {
			viewMain.SwitchButtonDone();
		}
	}
}
