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
        // Message 401 carries (current stage, previous stage); message 405 asks the manager to
        // advance from the given stage.
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == 401).Subscribe(msg => OnMessage(msg)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == 405).Subscribe(msg => OnMessage(msg)).AddTo(disposables);
    }

    void OnDisable()
    {
        disposables.Dispose();
    }

    void OnMessage(MessageBase msg)
    {
        if (msg.id == 401)
        {
            // Hiding the previous stage comes before showing the new one; either step is skipped
            // when its stage is None, so the first message only shows and the last only hides.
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
        } else if (msg.id == 405)
        {
            CookingGameManager.Instance.NextStage((CookingStage)msg.data);
        }
    }
}
