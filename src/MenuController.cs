using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Routes the messages meant for the main menu to MenuView.
/// </summary>
public class MenuController : MonoBehaviour
{
    public MenuView viewMain;

    private CompositeDisposable disposables;

    void OnEnable()
    {
        disposables = new CompositeDisposable();
        // The loaded scenes come back as the answer to the view's own request, which carries no data.
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_GET_LOADED_SCENES_LIST && msg.data is List<string>).Subscribe(msg => viewMain.SetMainMenuButtons((List<string>)msg.data)).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_SWITCH_STORE).Subscribe(_ => viewMain.SwitchStore()).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_SHOW_RATEUS).Subscribe(_ => viewMain.SwitchRateUs()).AddTo(disposables);
        MessageBroker.Default.Receive<MessageBase>().Where(msg => msg.id == MessageData.EVENT_UPDATE_LEVEL_ACCESSIBILITY).Subscribe(_ => viewMain.SetLevelsAccessibility()).AddTo(disposables);
    }

    void OnDisable()
    {
        disposables.Dispose();
    }
}
