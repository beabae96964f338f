/*
 * Drives the decoration screen of a cooking game: buttons call these public methods to switch
 * panels, tint the glaze, show one of four sprinkle groups, toggle a topping on the current shape,
 * or clear the toppings. A glaze, sprinkle or decoration choice is refused while that button's
 * child named imgAd or imgLock is active. The current shape is read from the static
 * CookingGameView.selectedShape on every call, and it decides which decoration array and mask
 * brush are used at that moment. At Start the glaze, sprinkle and decoration buttons are published
 * together on the UniRx MessageBroker.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DecorationUI : MonoBehaviour
{
    /// <summary>
    /// Paired by index with buttons in NavigateTo, so buttons needs at least as many entries as
    /// panels.
    /// </summary>
    [Header("Main")]
    public GameObject[] panels;

    public Button[] buttons;

    [Header("Glaze")]
    public GameObject[] glaze;

    public Button[] glazeButtons;

    /// <summary>
    /// Glaze tint per glaze button, at the same index as glazeButtons; GlazeNavigatinon reads
    /// color[i] for the chosen button.
    /// </summary>
    [SerializeField]
    private Color[] color;

    /// <summary>
    /// sprinkle through sprinkle3 are four groups, each shown by one of the four
    /// Sprinkle*Navigation methods and gated by sprinkleButtons[0] to [3] in that order.
    /// </summary>
    [Header("Sprinkle")]
    public GameObject[] sprinkle;

    public GameObject[] sprinkle1;

    public GameObject[] sprinkle2;

    public GameObject[] sprinkle3;

    public Button[] sprinkleButtons;


    /// <summary>
    /// decoration through decoration4 hold the toppings for shapes 0 to 4; DecorationNavigation
    /// indexes each by button index, so each needs at least as many entries as decorationButtons.
    /// </summary>
    [Header("Decoration")]
    public GameObject[] decoration;

    public GameObject[] decoration1;

    public GameObject[] decoration2;

    public GameObject[] decoration3;

    public GameObject[] decoration4;

    public Button[] decorationButtons;

    public ParticleSystem starParticle;

    /// <summary>
    /// One parent per shape 0 to 4, in this order; TrashNavigation destroys the children of the one
    /// for the current shape.
    /// </summary>
    public GameObject heartMaskBrush;
    public GameObject butterflyMaskBrush;
    public GameObject bellMaskBrush;
    public GameObject duckMaskBrush;
    public GameObject fishMaskBrush;

    private void Start()
    {
        // The list keeps a fixed order, glaze buttons first, then sprinkle, then decoration, so a
        // receiver that indexes it sees them in that sequence.
        var bs = new List<Button>();  // объединяем все кнопки
        bs.AddRange(glazeButtons);
        bs.AddRange(sprinkleButtons);
        bs.AddRange(decorationButtons);

        // MessageBroker does not replay messages, so only subscribers already registered when this
        // Start runs receive the list.
        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_ADD_DECORATIONS, bs));
    }


/// <summary>
/// Shows only the panel at panelIndex, selects its tab button and clears brushSelected; an index
/// outside the range hides every panel and leaves brushSelected unchanged.
/// </summary>
public void NavigateTo(int panelIndex)
    {
        MusicManager.Instance.PlaySound("BoxTapButton");
        for (int i = 0; i < panels.Length; i++)
        {
            if (i == panelIndex)
            {
                panels[i].SetActive(true);
                buttons[i].Select();
                // Needs a CookingGameView on this same GameObject.
                GetComponent<CookingGameView>().brushSelected = false;
            }
            else
            {
                panels[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the pass where i equals indexGlaze does anything, so an out-of-range index plays no
    /// sound and changes nothing.
    /// </summary>
    public void GlazeNavigatinon(int indexGlaze)
    {
        for (int i = 0; i < glazeButtons.Length; i++)
        {
            if (i == indexGlaze) 
            {
                //  Видеорекламу еще не показали -> выходим
                if (glazeButtons[i].transform.Find("imgAd") != null && glazeButtons[i].transform.Find("imgAd").gameObject.activeSelf)
                    return;
                // A button whose lock child is showing is refused the same way as one still
                // waiting on its ad.
                if (glazeButtons[i].transform.Find("imgLock") != null && glazeButtons[i].transform.Find("imgLock").gameObject.activeSelf)
                    return;

                starParticle.Play();
                MusicManager.Instance.PlaySound("Sparkle");
                // Every glaze object is shown and tinted with the same colour, so choosing another
                // glaze re-tints them instead of swapping objects; index 2 gives color[2].
                foreach (var item in glaze)
                {
                    item.SetActive(true);
                    item.GetComponent<Image>().color = color[i];
                }
                glazeButtons[i].Select();
            }
        }
    }

    /// <summary>
    /// Shows group sprinkle and hides the other three; the next three methods repeat this for
    /// groups 1, 2 and 3, so after any of them exactly one group is visible.
    /// </summary>
    public void SprinkleNavigation()
    {
        if (sprinkleButtons[0].transform.Find("imgAd") != null && sprinkleButtons[0].transform.Find("imgAd").gameObject.activeSelf)
            return;
        if (sprinkleButtons[0].transform.Find("imgLock") != null && sprinkleButtons[0].transform.Find("imgLock").gameObject.activeSelf)
            return;

        MusicManager.Instance.PlaySound("Sparkle");
        starParticle.Play();
        foreach (var item in sprinkle)
        {
            item.SetActive(true); 
        }
        foreach (var item in sprinkle1)
        {

            item.SetActive(false);
        }
        foreach (var item in sprinkle2)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle3)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Same gate and switch as SprinkleNavigation, for sprinkleButtons[1] and group sprinkle1.
    /// </summary>
    public void Sprinkle1Navigation()
    {
        if (sprinkleButtons[1].transform.Find("imgAd") != null && sprinkleButtons[1].transform.Find("imgAd").gameObject.activeSelf)
            return;
        if (sprinkleButtons[1].transform.Find("imgLock") != null && sprinkleButtons[1].transform.Find("imgLock").gameObject.activeSelf)
            return;

        MusicManager.Instance.PlaySound("Sparkle");
        starParticle.Play();
        foreach (var item in sprinkle)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle1)
        {

            item.SetActive(true);
        }
        foreach (var item in sprinkle2)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle3)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern for sprinkleButtons[2] and group sprinkle2.
    /// </summary>
    public void Sprinkle2Navigation()
    {
        if (sprinkleButtons[2].transform.Find("imgAd") != null && sprinkleButtons[2].transform.Find("imgAd").gameObject.activeSelf)
            return;
        if (sprinkleButtons[2].transform.Find("imgLock") != null && sprinkleButtons[2].transform.Find("imgLock").gameObject.activeSelf)
            return;

        MusicManager.Instance.PlaySound("Sparkle");
        starParticle.Play();
        foreach (var item in sprinkle)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle1)
        {

            item.SetActive(false);
        }
        foreach (var item in sprinkle2)
        {
            item.SetActive(true);
        }
        foreach (var item in sprinkle3)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern for sprinkleButtons[3] and group sprinkle3.
    /// </summary>
    public void Sprinkle3Navigation()
    {
        if (sprinkleButtons[3].transform.Find("imgAd") != null && sprinkleButtons[3].transform.Find("imgAd").gameObject.activeSelf)
            return;
        if (sprinkleButtons[3].transform.Find("imgLock") != null && sprinkleButtons[3].transform.Find("imgLock").gameObject.activeSelf)
            return;

        MusicManager.Instance.PlaySound("Sparkle");
        starParticle.Play();
        foreach (var item in sprinkle)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle1)
        {

            item.SetActive(false);
        }
        foreach (var item in sprinkle2)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle3)
        {
            item.SetActive(true);
        }
    }

    /// <summary>
    /// Turns on the chosen topping for the current shape (CookingGameView.selectedShape, 0 to 4) and turns off
    /// the other toppings in that shape's array. Any other value of selectedShape shows and hides nothing.
    /// </summary>
    public void DecorationNavigation(int indexDecoration)
    {
        // The ad and lock tests use indexDecoration, not i, so a refused choice returns on the
        // first pass before any object is changed.
        for (int i = 0; i < decorationButtons.Length; i++)
        {
            if (decorationButtons[indexDecoration].transform.Find("imgAd") != null && decorationButtons[indexDecoration].transform.Find("imgAd").gameObject.activeSelf)
                return;
            if (decorationButtons[indexDecoration].transform.Find("imgLock") != null && decorationButtons[indexDecoration].transform.Find("imgLock").gameObject.activeSelf)
                return;

            // With selectedShape 2, index 1 and three buttons: decoration2[0] off, decoration2[1]
            // on, decoration2[2] off; the other shapes' arrays are not touched.
            if (i == indexDecoration)
            {
                MusicManager.Instance.PlaySound("Sparkle");
                starParticle.Play();
                if (CookingGameView.selectedShape == 0)
                {
                    decoration[i].SetActive(true);
                }
                else if (CookingGameView.selectedShape == 1)
                {
                    decoration1[i].SetActive(true);
                }
                else if (CookingGameView.selectedShape == 2)
                {
                    decoration2[i].SetActive(true);
                }
                else if (CookingGameView.selectedShape == 3)
                {
                    decoration3[i].SetActive(true);
                }
                else if (CookingGameView.selectedShape == 4)
                {
                    decoration4[i].SetActive(true);
                }
                // Runs even when selectedShape is outside 0 to 4, so the button is selected though
                // nothing is shown.
                decorationButtons[i].Select();
            }
            else if (CookingGameView.selectedShape == 0)
            {
                decoration[i].SetActive(false);
            }
            else if (CookingGameView.selectedShape == 1)
            {
                decoration1[i].SetActive(false);
            }
            else if (CookingGameView.selectedShape == 2)
            {
                decoration2[i].SetActive(false);
            }
            else if (CookingGameView.selectedShape == 3)
            {
                decoration3[i].SetActive(false);
            }
            else if (CookingGameView.selectedShape == 4)
            {
                decoration4[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides glaze and all four sprinkle groups whatever the shape, then clears only the current
    /// shape's brush children and decorations.
    /// </summary>
    public void TrashNavigation()
    {
        MusicManager.Instance.PlaySound("BoxTapButton");
        foreach (var item in glaze)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle1)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle2)
        {
            item.SetActive(false);
        }
        foreach (var item in sprinkle3)
        {
            item.SetActive(false);
        }
        // Decorations of the other shapes stay as they were; an unknown selectedShape clears no
        // brush and no decoration.
        if (CookingGameView.selectedShape == 0)
        {
            foreach (Transform child in heartMaskBrush.transform)
            {
                // Destroy takes effect at the end of the frame, so the children are still present
                // until this call has returned.
                Destroy(child.gameObject);
            }
            foreach (var item in decoration)
            {
                item.SetActive(false);
            }
        }
        else if (CookingGameView.selectedShape == 1)
        {
            foreach (Transform child in butterflyMaskBrush.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (var item in decoration1)
            {
                item.SetActive(false);
            }
        }
        else if (CookingGameView.selectedShape == 2)
        {
            foreach (Transform child in bellMaskBrush.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (var item in decoration2)
            {
                item.SetActive(false);
            }
        }
        else if (CookingGameView.selectedShape == 3)
        {
            foreach (Transform child in duckMaskBrush.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (var item in decoration3)
            {
                item.SetActive(false);
            }
        }
        else if (CookingGameView.selectedShape == 4)
        {
            foreach (Transform child in fishMaskBrush.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (var item in decoration4)
            {
                item.SetActive(false);
            }
        }
    }
}
