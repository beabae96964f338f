/*
 * Bridges the message broker and the cooking view: stage-change messages hide the previous stage
 * and show the current one on viewCooking, and stage-finished messages go to the manager
 * singleton, which answers with a new stage-change message.
 */
using UnityEngine;
using UniRx;
using System;

public class CookingGameController : MonoBehaviour
{
    public CookingGameView viewCooking;

    private CompositeDisposable disposables;

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        // EVENT_SET_GAME_STAGES carries (current stage, previous stage); EVENT_STAGE_FINISHED asks the manager to
        // advance from the given stage.
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_SET_GAME_STAGES).Subscribe(msg => OnMessage(msg)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_STAGE_FINISHED).Subscribe(msg => OnMessage(msg)).AddTo(disposables);
    }

    void OnDisable()
    {
        // Ending the broker subscriptions here keeps a disabled controller from driving the view;
        // OnEnable builds a new container each time.
        disposables.Dispose();
    }

    void OnMessage(MessageBase msg)
    {
        if (msg.id == MessageData.EVENT_SET_GAME_STAGES)
        {
            // None in either slot means nothing to hide or show, so the first message after start
            // only shows a stage and the last one only hides.
            if ((CookingStage)msg.data2 != CookingStage.None)
            {
                viewCooking.SetPrevStage((CookingStage)msg.data2);
                viewCooking.CallHideStage();
            }
            if ((CookingStage)msg.data != CookingStage.None)
            {
                viewCooking.SetCurrentStage((CookingStage)msg.data);
                viewCooking.CallShowStage();
            }
        } else if (msg.id == MessageData.EVENT_STAGE_FINISHED)
        {
            CookingGameManager.Instance.NextStage((CookingStage)msg.data);
        }
    }
}
