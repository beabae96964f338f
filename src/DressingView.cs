using UnityEngine;
using UniRx;

/// <summary>
/// The dress-up step after Marie's greeting: shows its panel and brings in the shared Done button,
/// whose tap ends the Dressing stage.
/// </summary>
public class DressingView : MonoBehaviour
{
    public GameObject pnlDressing;

    public void ShowDressing()
    {
        pnlDressing.SetActive(true);
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_BUTTON_DONE));
    }

    public void HideDressing()
    {
        pnlDressing.SetActive(false);
    }
}
