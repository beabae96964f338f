/*
 * Relays porridge-level broker messages between the stage manager and the stage view. While
 * enabled it listens for stage-change, stage-finished and speech-finished ids and routes each one
 * to PorridgeGameView or PorridgeGameManager. A finished stage asks the manager for the next
 * stage, and the manager's reply redraws the view.
 */
using UnityEngine;
using UniRx;

//PorridgeGameController = PorridgeGameView component
public class PorridgeGameController : MonoBehaviour
{
	//private data members
	private CompositeDisposable disposables;

	private void OnEnable()
	{		
		//Subscribe for Messages with ids 401, 405 and 402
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
	}

	private void OnDisable()
	{
		//Dispose subscriptions
		disposables.Dispose();
	}

	private void OnMessage(MessageBase msg)
	{
		if (msg.id == MessageData.EVENT_SET_GAME_STAGES) {
			// data2 holds the stage being left and data the stage entered, and both must be
			// PorridgeStage values for these unboxing casts. None skips that half, so the first
			// message only shows MarieAppearance and the last only hides AnimalsFeeding.
			if ((PorridgeStage)msg.data2 != PorridgeStage.None) {
				PorridgeGameView.Instance.SetPrevStage((PorridgeStage)msg.data2);
				PorridgeGameView.Instance.CallHideStage();
			}

			if ((PorridgeStage)msg.data != PorridgeStage.None) {
				PorridgeGameView.Instance.SetCurrentStage((PorridgeStage)msg.data);
				PorridgeGameView.Instance.CallShowStage();
			}
		}

		if (msg.id == MessageData.EVENT_STAGE_FINISHED) {
			PorridgeGameManager.Instance.NextStage((PorridgeStage)msg.data);
		}

		if (msg.id == MessageData.EVENT_MARIE_SPEECH_FINISHED) {
			PorridgeGameView.Instance.CheckStage();
		}
	}
}
