/*
 * Routes stage messages from the global MessageBroker: stage-set messages hide the previous stage
 * and show the current one on the game view, and stage-finished messages ask the manager to
 * advance. Subscriptions exist only while the component is enabled.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using EasyMobile;

public class LollipopsGameController : MonoBehaviour
{
	private CompositeDisposable disposables;

	/// <summary>
	/// A new container is needed on each enable because OnDisable disposes the old one.
	/// </summary>
	private void OnEnable()
	{
		disposables = new CompositeDisposable ();

		MessageBroker.Default.Receive<MessageBase> ().Where ((MessageBase msg) => msg.id==MessageData.EVENT_SET_GAME_STAGES).Subscribe ((MessageBase msg) => {
			OnMessage(msg);
		}).AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase> ().Where ((MessageBase msg) => msg.id==MessageData.EVENT_STAGE_FINISHED).Subscribe ((MessageBase msg) => {
			OnMessage(msg);
		}).AddTo(disposables);


	}

	private void OnDisable()
	{
		disposables.Dispose ();
	}

	private void OnMessage(MessageBase msg)
	{
		if(msg.id==MessageData.EVENT_SET_GAME_STAGES)
		{
			// data2 carries the previous stage and data the current one. None in either slot skips
			// that half, so the first set only shows and the last only hides.
			if((LollipopsStage)msg.data2!=LollipopsStage.None)
			{
				LollipopsGameView.Instance.SetPrevStage((LollipopsStage)msg.data2);
				LollipopsGameView.Instance.CallHideStage();
			}
			if((LollipopsStage)msg.data!=LollipopsStage.None)
			{
				LollipopsGameView.Instance.SetCurrentStage((LollipopsStage)msg.data);
				LollipopsGameView.Instance.CallShowStage();
			}
		}
		else if(msg.id==MessageData.EVENT_STAGE_FINISHED)
		{
			LollipopsGameManager.Instance.NextStage((LollipopsStage)msg.data);

		}
	}





}
