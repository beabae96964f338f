/*
 * Plays a speaker's entrance and exit with a speech bubble while blocking input on the main
 * panels. SetSpeaker must run first to load the bubble text, voice and speaker object. ShowSpeaker
 * then slides the speaker in, fades the bubble and text in, and after timed delays plays the voice
 * and hooks the skeleton animation's Complete event to HideSpeaker. HideSpeaker reverses the
 * fades, slides the speaker out, restores input and publishes a speech-finished message.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using UniRx;

public class SpeakerView : MonoBehaviour
{
    public GameObject[] main_panels;

    [Header("Speech Bubble")]
    public GameObject objSpeechBubble;
    public Image imgSpeechBubble;
    public Text txtSpeechBubble;

    private GameObject objSpeaker;
    private float speakerPosX;
    private string speakerVoice = string.Empty;

    private void AddAnimationEvents()
    {
        if (!objSpeaker.activeSelf)
        {
            return;
        }

        // Removing before adding keeps repeated shows from stacking HideSpeaker handlers on the
        // same animation state.
        objSpeaker.GetComponent<SkeletonGraphic>().AnimationState.Complete -= HideSpeaker;
        objSpeaker.GetComponent<SkeletonGraphic>().AnimationState.Complete += HideSpeaker;
    }

    public void SetSpeaker(string bubbleName, GameObject speaker, string voice = "Voice_Aha")
    {
        txtSpeechBubble.gameObject.name = bubbleName;
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, txtSpeechBubble));

        speakerVoice = voice;
        objSpeaker = speaker;
        // ShowSpeaker slides to this anchor X; HideSpeaker sends the speaker to +1000.
        speakerPosX = -1000;
    }

    public void ShowSpeaker()
    {
        for (int i = 0; i < main_panels.GetLength(0); i++)
        {
            main_panels[i].GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        objSpeechBubble.SetActive(true);
        objSpeaker.SetActive(true);
        // Invoke looks methods up by name, so renaming AddAnimationEvents or PlaySpeakerSound
        // silently stops these delayed calls; the hook comes 1 s in, when the slide finishes.
        Invoke("AddAnimationEvents", 1f);
        Invoke("PlaySpeakerSound", 1.5f);
        objSpeaker.GetComponent<RectTransform>().DOAnchorPosX(speakerPosX, 1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            objSpeaker.GetComponent<SkeletonGraphic>().freeze = false;
            Color col = imgSpeechBubble.color;
            col.a = 0;
            imgSpeechBubble.color = col;
            imgSpeechBubble.DOFade(1, 0.5f).OnComplete(() =>
            {
                col = txtSpeechBubble.color;
                col.a = 0;
                txtSpeechBubble.color = col;
                txtSpeechBubble.DOFade(1, 0.3f);
            });
        });
    }

    private void PlaySpeakerSound()
    {
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, speakerVoice));
    }

    /// <summary>
    /// Runs on any animation completion of the speaker skeleton once hooked.
    /// </summary>
    private void HideSpeaker(TrackEntry entry)
    {
        objSpeaker.GetComponent<SkeletonGraphic>().freeze = true;
        txtSpeechBubble.DOFade(0, 0.3f);
        imgSpeechBubble.DOFade(0, 0.5f).OnComplete(() =>
        {
            objSpeaker.GetComponent<RectTransform>().DOAnchorPosX(1000, 1f).SetEase(Ease.InBack).OnComplete(() =>
            {
                objSpeaker.SetActive(false);
                objSpeechBubble.SetActive(false);
                for (int i = 0; i < main_panels.GetLength(0); i++)
                {
                    main_panels[i].GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
                MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_MARIE_SPEECH_FINISHED));
            });
        });
    }
}
