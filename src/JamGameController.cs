/*
 * Listens on the global UniRx message broker for three kinds of message: a stage change, a
 * finished stage and the end of Marie's speech. It forwards each one to the view or to the game
 * manager, and it only listens while the component is enabled.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Random = UnityEngine.Random;

public class JamGameController : MonoBehaviour {
	
	private CompositeDisposable disposables;
	
	void OnEnable(){
		
		disposables = new CompositeDisposable();
		
		// Each subscription goes into disposables, so OnDisable can cancel all three at once;
		// enabling the component again creates a fresh set.
		MessageBroker.Default.Receive<MessageBase>()
		.Where(msg => msg.id == MessageData.EVENT_SET_GAME_STAGES).Subscribe(msg =>{
			OnMessage(msg);	
		}).AddTo(disposables);
		
		MessageBroker.Default.Receive<MessageBase>()
		.Where(msg => msg.id == MessageData.EVENT_STAGE_FINISHED).Subscribe(msg =>{
			OnMessage(msg);	
		}).AddTo(disposables);
		
		MessageBroker.Default.Receive<MessageBase>()
		.Where(msg => msg.id == MessageData.EVENT_MARIE_SPEECH_FINISHED).Subscribe(msg =>{
			OnMessage(msg);	
		}).AddTo(disposables);

	}
	
	void OnDisable(){
		disposables.Dispose();
	}
	
	private void OnMessage(MessageBase msg){
		if (msg.id == MessageData.EVENT_SET_GAME_STAGES) {
			// data2 holds the previous stage and data holds the current one. The old stage is
			// hidden before the new one is shown, and a None value skips that step.
			if ((JamStage)msg.data2 != JamStage.None) {
				JamGameView.Instance.SetPrevStage ((JamStage)msg.data2);
				JamGameView.Instance.CallHideStage ();
			}
			if ((JamStage)msg.data != JamStage.None) {	
				JamGameView.Instance.SetCurrentStage ((JamStage)msg.data);
				JamGameView.Instance.CallShowStage ();
			}
		} else if (msg.id == MessageData.EVENT_STAGE_FINISHED) {
			JamGameManager.Instance.NextStage ((JamStage)msg.data);
		} else if (msg.id == MessageData.EVENT_MARIE_SPEECH_FINISHED) {
			JamGameView.Instance.CheckStage ();
		}
	}

}
