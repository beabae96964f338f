/*
 * Runs a coloring-book screen in two stages. In the coloring stage the player paints pieces of a
 * sheet, draws brush strokes and places stickers; in the framing stage the sheet is copied into a
 * frame and the player picks a frame. OnEnable routes clicks on every button to OnClick, which
 * finds the clicked button by instance ID and either applies a color, brush, sticker or frame, or
 * acts as a fixed control. Pointer clicks and drags on the sheet go to ColorSheet and OnDrag, and
 * dragging a sticker goes to OnStickerDrag. ShowColorbook, Done and HideColorbook move through the
 * stages with slide tweens and delayed Invoke calls, and localStage holds the current stage.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class GuestMeetingColoringView : MonoBehaviour
{
    /// <summary>
    /// Backdrop panel; its Image is enabled and made opaque when the colorbook is shown and faded
    /// out when it is hidden.
    /// </summary>
    public GameObject pnlColorbook;
    /// <summary>
    /// The coloring sheet. The code looks up its children "MaskBrush", "MaskSticker" and "Pieces"
    /// by name, so those names must not change.
    /// </summary>
    public Button btnColorbook;
    
    [Space(15)]
    public GameObject pfbBrush;

    [Space(15)]
    public Button btnColor;
    public Button btnBrush;
    public Button btnSticker;

    [Space(15)]
    public Button btnDelete;
    public Button btnSave;
    public Button btnDone;
    public Button btnHelp;

    [Space(15)]
    public GameObject objColorbookOptions;
    public GameObject objColorbookSubOptions;

    [Space(15)]
    public GameObject objScrollColor;
    public GameObject objScrollBrush;
    public GameObject objScrollSticker;
    public Button btnUp;
    public Button btnDown;
    
    [Space(15)]
    [Header("Frame")]
    public GameObject objFrame;
    /// <summary>
    /// Frame area: a "Sheet" child that receives the copied artwork, plus frame objects named after
    /// the frame buttons in objScrollFrame.
    /// </summary>
    public GameObject objFrameOptions;
    public Button btnUpFrame;
    public Button btnDownFrame;

    [Space(15)]
    public GameObject objScrollFrame;

    [Space(15)]
    [Header("Frame")]
    public RectTransform rtHand;
    




    /// <summary>
    /// Looping hint animation; HideTips kills it, so a new ShowTips can replace it.
    /// </summary>
    Sequence animSeq;
	/// <summary>
	/// Holds every subscription made while enabled; it is recreated in OnEnable and disposed in
	/// OnDisable.
	/// </summary>
	private CompositeDisposable disposables;
    /// <summary>
    /// Color applied to sheet pieces by ColorSheet; it is set from a color-list button.
    /// </summary>
    Color fill_col = Color.white;
    /// <summary>
    /// Color for brush stamps. While it is still white, OnDrag draws nothing, so a brush must be
    /// picked first.
    /// </summary>
    Color brush_col = Color.white;
    /// <summary>
    /// Set to "" (idle), "ColoringStage" or "FramingStage". Done only acts in "ColoringStage".
    /// </summary>
    private string localStage = string.Empty;




    void Start()
    {
        // Gathers the items of all four lists, inactive ones included, and publishes them as a
        // single list in one EVENT_ADD_DECORATIONS message.
        List<Button> buttons = new List<Button>();
        buttons.AddRange(objScrollBrush.GetComponentsInChildren<Button>(true));
        buttons.AddRange(objScrollColor.GetComponentsInChildren<Button>(true));
        buttons.AddRange(objScrollSticker.GetComponentsInChildren<Button>(true));
        buttons.AddRange(objScrollFrame.GetComponentsInChildren<Button>(true));

        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_ADD_DECORATIONS, buttons));
    }

    void OnEnable()
	{
		// A fresh container is needed because the previous one was disposed on disable, and
		// disposed containers dispose anything added to them later.
		disposables = new CompositeDisposable();
        // A tap on the sheet paints a piece, and a drag on the sheet stamps brush strokes.
        btnColorbook.OnPointerClickAsObservable().Subscribe(data => { ColorSheet(data); }).AddTo(disposables);
        btnColorbook.OnDragAsObservable().Subscribe(_ => { OnDrag(btnColorbook.GetInstanceID()); }).AddTo(disposables);
        btnColor.OnClickAsObservable().Subscribe(_ => { OnClick(btnColor.GetInstanceID()); }).AddTo(disposables);
        btnBrush.OnClickAsObservable().Subscribe(_ => { OnClick(btnBrush.GetInstanceID()); }).AddTo(disposables);
        btnSticker.OnClickAsObservable().Subscribe(_ => { OnClick(btnSticker.GetInstanceID()); }).AddTo(disposables);
        btnDelete.OnClickAsObservable().Subscribe(_ => { OnClick(btnDelete.GetInstanceID()); }).AddTo(disposables);
        btnSave.OnClickAsObservable().Subscribe(_ => { OnClick(btnSave.GetInstanceID()); }).AddTo(disposables);
        btnDone.OnClickAsObservable().Subscribe(_ => { OnClick(btnDone.GetInstanceID()); }).AddTo(disposables);

        // Inactive items are included so buttons in the hidden tabs are wired too. The foreach
        // variable is new each iteration, so each lambda reports its own button.
        Button[] button_colors = objScrollColor.GetComponentsInChildren<Button>(true);
        foreach(var button in button_colors){
            button.OnClickAsObservable().Subscribe(_ => { OnClick(button.GetInstanceID()); }).AddTo(disposables);
        }
        Button[] button_brushes = objScrollBrush.GetComponentsInChildren<Button>(true);
        foreach(var button in button_brushes){
            button.OnClickAsObservable().Subscribe(_ => { OnClick(button.GetInstanceID()); }).AddTo(disposables);
        }
        Button[] button_stickers = objScrollSticker.GetComponentsInChildren<Button>(true);
        foreach(var button in button_stickers){
            button.OnClickAsObservable().Subscribe(_ => { OnClick(button.GetInstanceID()); }).AddTo(disposables);
        }
        Button[] button_frames = objScrollFrame.GetComponentsInChildren<Button>(true);
        foreach(var button in button_frames){
            button.OnClickAsObservable().Subscribe(_ => { OnClick(button.GetInstanceID()); }).AddTo(disposables);
        }

        btnUp.OnClickAsObservable().Subscribe(_ => { OnClick(btnUp.GetInstanceID()); }).AddTo(disposables);
        btnDown.OnClickAsObservable().Subscribe(_ => { OnClick(btnDown.GetInstanceID()); }).AddTo(disposables);

        btnUpFrame.OnClickAsObservable().Subscribe(_ => { OnClick(btnUpFrame.GetInstanceID()); }).AddTo(disposables);
        btnDownFrame.OnClickAsObservable().Subscribe(_ => { OnClick(btnDownFrame.GetInstanceID()); }).AddTo(disposables);
        // Stickers kept from before a disable already carry their drag trigger, which
        // AddStickerObservable skips, so their drags are subscribed again here.
        foreach (Transform child in btnColorbook.transform.Find("MaskSticker")){
            child.GetComponent<Button>().OnDragAsObservable().Subscribe(_ => { OnStickerDrag(child.gameObject); }).AddTo(disposables);
        }
    }

    void OnDisable()
    {
        disposables.Dispose();
    }







    /// <summary>
    /// All clicks arrive here by instance ID. List items are matched first, then the fixed
    /// controls, and each match returns, so one click triggers at most one action.
    /// </summary>
    void OnClick(int instanceID)
    {
        // Any click stops the hand hint first.
        HideTips();

        MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
        
        // The four item branches below share one rule: an item whose "imgAd" or "imgLock" child is
        // active is ignored.
        Button[] button_colors = objScrollColor.GetComponentsInChildren<Button>();
        foreach(Button button in button_colors){
            if(button.GetInstanceID() == instanceID){
                if(button.transform.Find("imgAd") != null){
                    if(button.transform.Find("imgAd").gameObject.activeSelf){
                        return;
                    }
                }
                if(button.transform.Find("imgLock") != null){
                    if(button.transform.Find("imgLock").gameObject.activeSelf){
                        return;
                    }
                }
                // Example: a first child named "FF0000" parses as "#FF0000", which is red.
                ColorUtility.TryParseHtmlString("#" + button.transform.GetChild(0).gameObject.name, out fill_col);
                return;
            }
        }

        Button[] button_brushes = objScrollBrush.GetComponentsInChildren<Button>();
        foreach(Button button in button_brushes){
            if(button.GetInstanceID() == instanceID){
                if(button.transform.Find("imgAd") != null){
                    if(button.transform.Find("imgAd").gameObject.activeSelf){
                        return;
                    }
                }
                if(button.transform.Find("imgLock") != null){
                    if(button.transform.Find("imgLock").gameObject.activeSelf){
                        return;
                    }
                }
                // The brush mask is turned on so the strokes from OnDrag become visible.
                btnColorbook.transform.Find("MaskBrush").gameObject.SetActive(true);
                ColorUtility.TryParseHtmlString("#" + button.transform.GetChild(0).gameObject.name, out brush_col);
                return;
            }
        }

        Button[] button_stickers = objScrollSticker.GetComponentsInChildren<Button>();
        foreach(Button button in button_stickers){
            if(button.GetInstanceID() == instanceID){
                if(button.transform.Find("imgAd") != null){
                    if(button.transform.Find("imgAd").gameObject.activeSelf){
                        return;
                    }
                }
                if(button.transform.Find("imgLock") != null){
                    if(button.transform.Find("imgLock").gameObject.activeSelf){
                        return;
                    }
                }
                // The sticker is built on a temporary object, then cloned into MaskSticker, and
                // the temporary object is destroyed.
                btnColorbook.transform.Find("MaskSticker").gameObject.SetActive(true);
                
                //Add sticker
                GameObject sticker = new GameObject();
    			sticker.name = "imgSticker";
				sticker.AddComponent<RectTransform>();
				sticker.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 250);
                // Random spot within x -610..610 and y -150..150 of the mask, with a random
                // rotation of 0-360 degrees.
                sticker.GetComponent<RectTransform>().anchoredPosition = new Vector2(UnityEngine.Random.Range(-610f, 610f), UnityEngine.Random.Range(150f, -150f));
                sticker.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f));
				sticker.AddComponent<Image>();
				sticker.GetComponent<Image>().sprite = button.GetComponent<Image>().sprite;
				sticker.GetComponent<Image>().preserveAspect = true;
				sticker.AddComponent<Button>();

                Instantiate(sticker, btnColorbook.transform.Find("MaskSticker"));
                Destroy(sticker);
                // The drag subscription for the new sticker is added 0.5 s later by
                // AddStickerObservable, so the sticker cannot be dragged until then.
                this.Invoke("AddStickerObservable", 0.5f);
                return;
            }
        }

        Button[] button_frames = objScrollFrame.GetComponentsInChildren<Button>();
        foreach(Button button in button_frames){
            if(button.GetInstanceID() == instanceID){
                if(button.transform.Find("imgAd") != null){
                    if(button.transform.Find("imgAd").gameObject.activeSelf){
                        return;
                    }
                }
                if(button.transform.Find("imgLock") != null){
                    if(button.transform.Find("imgLock").gameObject.activeSelf){
                        return;
                    }
                }
                // On the first frame pick while Done is hidden, this publishes the Done switch and
                // slides Save in from x = 370 to its layout x.
                if(!btnDone.gameObject.activeSelf){
                    MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_BUTTON_DONE, null));
                    Vector2 anchoredPosition = btnSave.GetComponent<RectTransform>().anchoredPosition;
                    btnSave.GetComponent<RectTransform>().anchoredPosition = new Vector2(370, anchoredPosition.y);
                    btnSave.gameObject.SetActive(true);
                    btnSave.GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, 0.5f).SetEase(Ease.OutBack);
                }

                // Clears the highlight on every frame item, then highlights the chosen one.
                Button[] buttons_frames = objScrollFrame.GetComponentsInChildren<Button>();
                foreach(var button_frame in buttons_frames){
                    button_frame.transform.parent.GetComponent<Image>().enabled = false;
                }
                button.transform.parent.GetComponent<Image>().enabled = true;

                // Hides every frame except "Sheet", then shows the frame object whose name matches
                // the button, if such an object exists.
                foreach (Transform child in objFrame.transform){
                    if(child.gameObject.name != "Sheet"){
                        child.gameObject.SetActive(false);
                    }
                }
                if(objFrame.transform.Find(button.gameObject.name) != null){
                    objFrame.transform.Find(button.gameObject.name).gameObject.SetActive(true);
                }
                return;
            }
        }

        // The three tab branches show one item list, hide the other two, and move the highlight to
        // match.
        if(instanceID == btnColor.GetInstanceID()){
            objScrollColor.SetActive(true);
            objScrollBrush.SetActive(false);
            objScrollSticker.SetActive(false);
            btnColor.transform.parent.GetComponent<Image>().enabled = true;
            btnSticker.transform.parent.GetComponent<Image>().enabled = false;
            btnBrush.transform.parent.GetComponent<Image>().enabled = false;
            return;
        }
        if(instanceID == btnBrush.GetInstanceID()){
            objScrollColor.SetActive(false);
            objScrollBrush.SetActive(true);
            objScrollSticker.SetActive(false);
            btnColor.transform.parent.GetComponent<Image>().enabled = false;
            btnSticker.transform.parent.GetComponent<Image>().enabled = false;
            btnBrush.transform.parent.GetComponent<Image>().enabled = true;
            return;
        }
        if(instanceID == btnSticker.GetInstanceID()){
            objScrollColor.SetActive(false);
            objScrollBrush.SetActive(false);
            objScrollSticker.SetActive(true);
            btnColor.transform.parent.GetComponent<Image>().enabled = false;
            btnSticker.transform.parent.GetComponent<Image>().enabled = true;
            btnBrush.transform.parent.GetComponent<Image>().enabled = false;
            return;
        }
        // Clears only the layer of the visible tab: brush stamps are destroyed and the mask
        // hidden, piece colors go back to white, or stickers are destroyed.
        if(instanceID == btnDelete.GetInstanceID()){
            if(objScrollBrush.activeSelf){
                foreach (Transform child in btnColorbook.transform.Find("MaskBrush")){
					Destroy(child.gameObject);
				}
                btnColorbook.transform.Find("MaskBrush").gameObject.SetActive(false);
            }else if(objScrollColor.activeSelf){
                foreach (Transform child in btnColorbook.transform.Find("Pieces")){
                    child.GetComponent<Image>().color = Color.white;
				}
            }else if(objScrollSticker.activeSelf){
                foreach (Transform child in btnColorbook.transform.Find("MaskSticker")){
					Destroy(child.gameObject);
				}
            }
            return;
        }
        if(instanceID == btnDone.GetInstanceID()){
            if(localStage == string.Empty){
                return;
            }
            else if(localStage == "ColoringStage"){
                localStage = "FramingStage";
        		SwitchColorbook();
                this.Invoke("SwitchColorbookFrame", 1.5f);
                this.Invoke("ShowTips", 2.5f);
                return;
            }
            return;
        }
        if(instanceID == btnSave.GetInstanceID()){
            // Writes a screenshot of the screen to the given file name.
            ScreenCapture.CaptureScreenshot("Screenhot.png");
            return;
        }

        // Up and Down scroll all three item lists together, so they keep the same offset whichever
        // tab is shown.
        if(instanceID == btnUp.GetInstanceID()){
            ScrollButton(objScrollBrush, 0);
            ScrollButton(objScrollColor, 0);
            ScrollButton(objScrollSticker, 0);
            return;
        }
        if(instanceID == btnDown.GetInstanceID()){
            ScrollButton(objScrollBrush, 1);
            ScrollButton(objScrollColor, 1);
            ScrollButton(objScrollSticker, 1);
            return;
        }

        if(instanceID == btnUpFrame.GetInstanceID()){
            // Moves the frame list content by 300 units over 0.3 s, measured from its position at
            // the moment of the click.
            objScrollFrame.transform.GetChild(0).transform.GetComponent<RectTransform>().DOAnchorPosY(objScrollFrame.transform.GetChild(0).transform.GetComponent<RectTransform>().anchoredPosition.y - 300, 0.3f);
            return;
        }
        if(instanceID == btnDownFrame.GetInstanceID()){
            objScrollFrame.transform.GetChild(0).transform.GetComponent<RectTransform>().DOAnchorPosY(objScrollFrame.transform.GetChild(0).transform.GetComponent<RectTransform>().anchoredPosition.y + 300, 0.3f);
            return;
        }
    }
    /// <summary>
    /// Stamps one brush object per drag event. It does so only while the brush tab is open and a
    /// non-white brush color is picked.
    /// </summary>
    void OnDrag(int instanceID)
    {
        if(instanceID == btnColorbook.GetInstanceID() && objScrollBrush.activeSelf && brush_col != Color.white){
            Vector3 location = Input.mousePosition;
			// Projects the pointer 100 units in front of the main camera to get a world position
			// for the stamp.
			location.z = 100f;
            GameObject brush = Instantiate (pfbBrush, Camera.main.ScreenToWorldPoint(location), Quaternion.identity,  btnColorbook.transform.Find("MaskBrush"));
            brush.GetComponent<Image>().color = brush_col;
        }
    }
    /// <summary>
    /// Paints the piece under a tap, skipping transparent pixels, so overlapping pieces pass the
    /// tap down to the piece that is visibly there.
    /// </summary>
    void ColorSheet(PointerEventData data)
    {
        // Taps only paint while the color tab is open.
        if(!objScrollColor.activeSelf){
            return;
        }
        if(!btnDone.gameObject.activeSelf){
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_BUTTON_DONE, null));
        }
        List <RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        results.OrderBy(h => h.distance);
        // Walks the hits in the order RaycastAll returned them and paints the first one whose
        // pixel under the pointer is opaque.
        foreach(RaycastResult result in results){
            //If color the parent, escape.
            if(result.gameObject == btnColorbook.gameObject){
                return;
            }
            Vector2 localCursor;
            // If the point cannot be mapped into a hit's rectangle, the whole tap is dropped, not
            // just that hit.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(result.gameObject.GetComponent<RectTransform>(), data.position, data.pressEventCamera, out localCursor))
                return;
            RectTransform pixelRect = result.gameObject.GetComponent<RectTransform>();
            Texture2D myTexture2D = result.gameObject.GetComponent<Image>().sprite.texture;

            // Both branches add half the rect size, moving the origin from the rect's pivot to its
            // bottom-left corner (this assumes a centered pivot). Example: width 400 and
            // localCursor.x -100 give x = 100.
            float x = localCursor.x;
            float y = localCursor.y;
            if(localCursor.x < 0){
                    x = localCursor.x + pixelRect.rect.width/2;
            }else{
                    x += pixelRect.rect.width/2;
            }
            if(localCursor.y > 0){
                y = localCursor.y + pixelRect.rect.height/2;
            }else{
                y += pixelRect.rect.height/2;
            }
            // Converts to a texel by fraction of the rect. Example: x 100 of width 400 on a
            // 512-wide texture gives X = 25 * 5.12 = 128. GetPixel needs the sprite texture to be
            // readable.
            int X = (int)((x * 100 / pixelRect.rect.width) * myTexture2D.width/ 100);
            int Y = (int)((y * 100 / pixelRect.rect.height) * myTexture2D.height/ 100);
            
            if(myTexture2D.GetPixel(X, Y).a > 0.5f){
                result.gameObject.GetComponent<Image>().color = fill_col;
                break;
            }
        }
    }
    /// <summary>
    /// Toggles the colorbook based on whether objColorbookOptions is active. Showing slides the
    /// panels in from the left; hiding slides them out.
    /// </summary>
    void SwitchColorbook()
    {
        if(!objColorbookOptions.activeSelf){
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            Vector2 anchoredPosition = objColorbookOptions.GetComponent<RectTransform>().anchoredPosition;
            // Each panel is moved off-screen to x = -2500 and tweened back to its layout x over
            // 0.5 s with an overshoot ease.
            objColorbookOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, anchoredPosition.y);
            objColorbookOptions.GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, 0.5f).SetEase(Ease.OutBack);

            anchoredPosition = objColorbookSubOptions.GetComponent<RectTransform>().anchoredPosition;
            objColorbookSubOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, anchoredPosition.y);
            objColorbookSubOptions.GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, 0.5f).SetEase(Ease.OutBack);

            anchoredPosition = btnDelete.GetComponent<RectTransform>().anchoredPosition;
            btnDelete.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, anchoredPosition.y);
            btnDelete.GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, 0.5f).SetEase(Ease.OutBack);

            objColorbookOptions.SetActive(true);
            objColorbookSubOptions.SetActive(true);
            btnDelete.gameObject.SetActive(true);

            pnlColorbook.GetComponent<Image>().enabled = true;
            // A zero-length fade makes the panel fully opaque at once, undoing an earlier
            // fade-out.
            pnlColorbook.GetComponent<Image>().DOFade(1, 0);
            btnColorbook.gameObject.SetActive(true);
        }else{
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
            // Layout positions are saved before the slide-out so they can be restored after it.
            Vector2 optionsPosition = objColorbookOptions.GetComponent<RectTransform>().anchoredPosition;
            Vector2 subOptionsPosition = objColorbookSubOptions.GetComponent<RectTransform>().anchoredPosition;
            Vector2 deletePosition = btnDelete.GetComponent<RectTransform>().anchoredPosition;
            Vector2 colorbookPosition = btnColorbook.GetComponent<RectTransform>().anchoredPosition;
            objColorbookOptions.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
            objColorbookSubOptions.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
            btnDelete.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
            // Objects are deactivated only after the slide and the panel fade finish, and then go
            // back to their layout positions, from which the show branch slides them in again.
            btnColorbook.GetComponent<RectTransform>().DOAnchorPosY(2500, 0.5f).SetEase(Ease.InBack).OnComplete(()=>{
                pnlColorbook.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(()=>{
                    objColorbookOptions.SetActive(false);
                    objColorbookSubOptions.SetActive(false);
                    btnDelete.gameObject.SetActive(false);
                    btnColorbook.gameObject.SetActive(false);
                    objColorbookOptions.GetComponent<RectTransform>().anchoredPosition = optionsPosition;
                    objColorbookSubOptions.GetComponent<RectTransform>().anchoredPosition = subOptionsPosition;
                    btnDelete.GetComponent<RectTransform>().anchoredPosition = deletePosition;
                    btnColorbook.GetComponent<RectTransform>().anchoredPosition = colorbookPosition;
                });
            });
        }
    }
    /// <summary>
    /// Shows or hides the frame stage. The artwork is copied into the frame before objFrame is
    /// activated, because both blocks test the same inactive state.
    /// </summary>
    void SwitchColorbookFrame()
    {
        if(!objFrame.activeSelf){
            //COPY colorbook to frame
            Transform sheet = objFrame.transform.Find("Sheet");
            // Only active layers are copied, so a brush or sticker mask that was never turned on
            // is left out. Clones get the "(Clone)" suffix, which the lookups below use.
            foreach(Transform child in btnColorbook.transform){
                if(child.gameObject.activeSelf){
                    GameObject.Instantiate(child.gameObject, sheet);
                }
            }
            if(sheet.Find("MaskBrush(Clone)") != null){
                ResizeColorbookFrameElements("MaskBrush(Clone)");
            }
            if(sheet.Find("MaskSticker(Clone)") != null){
                ResizeColorbookFrameElements("MaskSticker(Clone)");
            }
        }


        if(!objFrame.activeSelf){
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));
            Vector2 anchoredPosition = objFrameOptions.GetComponent<RectTransform>().anchoredPosition;
            objFrameOptions.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, anchoredPosition.y);
            objFrameOptions.GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, 0.5f).SetEase(Ease.OutBack);

            anchoredPosition = objFrame.GetComponent<RectTransform>().anchoredPosition;
            // The frame rises from y = -2000 while the frame options and Save slide in from the
            // left.
            objFrame.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x, -2000);
            objFrame.GetComponent<RectTransform>().DOAnchorPosY(anchoredPosition.y, 0.5f).SetEase(Ease.OutBack);

            anchoredPosition = btnSave.GetComponent<RectTransform>().anchoredPosition;
            btnSave.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2500, anchoredPosition.y);
            btnSave.GetComponent<RectTransform>().DOAnchorPosX(anchoredPosition.x, 0.5f).SetEase(Ease.OutBack);

            objFrameOptions.SetActive(true);
            objFrame.SetActive(true);
        }else{
            MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
            objFrameOptions.GetComponent<RectTransform>().DOAnchorPosX(-2500, 0.5f).SetEase(Ease.InBack);
            // Save leaves toward x = 370, the same spot it enters from when a frame is picked.
            // Save and the options are deactivated only when the tween ends.
            btnSave.GetComponent<RectTransform>().DOAnchorPosX(370, 0.5f).SetEase(Ease.InBack).OnComplete(()=>{
                btnSave.gameObject.SetActive(false);
                objFrameOptions.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Scales a copied layer's children to fit the sheet. Positions and sizes are divided by
    /// colorbook width / copied-layer width. Example: a colorbook width of 1600 with a copied-layer
    /// width of 800 gives ratio 2, so a 250-unit sticker at (400, 100) becomes 125 units at (200,
    /// 50).
    /// </summary>
    void ResizeColorbookFrameElements(string parent_name){
		Transform sheet = objFrame.transform.Find("Sheet");
		foreach (Transform child in sheet.Find(parent_name)){
            
            float final_size_ratio = Mathf.Abs(btnColorbook.GetComponent<RectTransform>().rect.width / child.parent.GetComponent<RectTransform>().rect.width);
            Vector2 anchoredPosition = child.GetComponent<RectTransform>().anchoredPosition;
            child.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPosition.x / final_size_ratio, anchoredPosition.y / final_size_ratio);
            Vector2 sizeData = child.GetComponent<RectTransform>().sizeDelta;
            child.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeData.x / final_size_ratio, sizeData.y / final_size_ratio);
		}
	}
    /// <summary>
    /// Subscribes dragging for stickers that have no drag trigger yet. Checking for the trigger
    /// keeps an already-wired sticker from getting a second subscription.
    /// </summary>
    void AddStickerObservable(){
        foreach (Transform child in btnColorbook.transform.Find("MaskSticker")){
			if(child.GetComponent<ObservableDragTrigger>() == null){
                child.GetComponent<Button>().OnDragAsObservable().Subscribe(_ => { OnStickerDrag(child.gameObject); }).AddTo(disposables);
            }
		}
    }
    /// <summary>
    /// Drops the sticker at the pointer, projected 100 units in front of the main camera, so it
    /// follows the drag.
    /// </summary>
    void OnStickerDrag(GameObject sticker)
    {
        Vector3 location = Input.mousePosition;
			location.z = 100f;
        sticker.transform.position = Camera.main.ScreenToWorldPoint(location);
    }

    /// <summary>
    /// Entry point for the coloring stage. It sets the stage before the colorbook slides in and
    /// starts the hint after 1 s.
    /// </summary>
    public void ShowColorbook(){
        localStage = "ColoringStage";
        SwitchColorbook();
        this.Invoke("ShowTips", 1f);
        pnlColorbook.SetActive(true);
        btnHelp.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clears the stage so Done does nothing, then toggles the frame stage; if the frame is shown,
    /// this slides its options and Save away.
    /// </summary>
    public void HideColorbook(){
        localStage = string.Empty;
        SwitchColorbookFrame();
    }

    public void ShowTips(){
        // Picks the hint by what is shown: on the colorbook the hand moves from the first color
        // item to the sheet, and in the frame stage it bobs over the first frame item.
        if(btnColorbook.gameObject.activeSelf){
            Vector3 start_pos = objScrollColor.GetComponentInChildren<Button>().transform.position + new Vector3(0.5f, 0.5f, 0);
            Vector3 end_pos = btnColorbook.transform.position;
            rtHand.GetComponent<Image>().color = new Color(1,1,1,0);
            rtHand.anchoredPosition = start_pos;
            rtHand.gameObject.SetActive(true);
            // One pass lasts 11.5 s: 0.5 s fade-in, 0.5 s pause, 3 s of bobbing, 0.5 s pause, 0.5
            // s move, 0.5 s pause, 3 s of bobbing, 0.5 s pause, 0.5 s fade-out and a 2 s pause. It
            // repeats until HideTips.
            animSeq = DOTween.Sequence();
			animSeq.Append(rtHand.DOMove(start_pos, 0))
                .Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f)
			//Move Up Down
                .Append(rtHand.DOMoveY(start_pos.y + 0.3f, 0.5f).SetLoops(6, LoopType.Yoyo)).AppendInterval(0.5f)
            //Move to end pos
                .Append(rtHand.DOMove(end_pos, 0.5f)).AppendInterval(0.5f)
			//Move Up Down
                .Append(rtHand.DOMoveY(end_pos.y + 0.3f, 0.5f).SetLoops(6, LoopType.Yoyo)).AppendInterval(0.5f)
            //Fade out
                .Append(rtHand.GetComponent<Image>().DOFade(0, 0.5f)).AppendInterval(2f)
            //Init at the end
			    .SetLoops(-1, LoopType.Restart).Play();
        }else if(objFrame.gameObject.activeSelf){
            Vector3 start_pos = objScrollFrame.GetComponentInChildren<Button>().transform.position + new Vector3(0.5f, 0.5f, 0);
            rtHand.GetComponent<Image>().color = new Color(1,1,1,0);
            rtHand.anchoredPosition = start_pos;
            rtHand.gameObject.SetActive(true);
            // The frame hint drops the move and second bob, so one pass lasts 7 s: 0.5 + 0.5 + 3 +
            // 0.5 + 0.5 + 2. Six yoyo loops of 0.5 s make three up-down bobs.
            animSeq = DOTween.Sequence();
			animSeq.Append(rtHand.DOMove(start_pos, 0))
                .Append(rtHand.GetComponent<Image>().DOFade(1, 0.5f)).AppendInterval(0.5f)
			//Move Up Down
                .Append(rtHand.DOMoveY(start_pos.y + 0.3f, 0.5f).SetLoops(6, LoopType.Yoyo)).AppendInterval(0.5f)
            //Fade out
                .Append(rtHand.GetComponent<Image>().DOFade(0, 0.5f)).AppendInterval(2f)
            //Init at the end
			    .SetLoops(-1, LoopType.Restart).Play();
        }
    }
    /// <summary>
    /// Called by every OnClick, so any button press ends the hint loop.
    /// </summary>
    public void HideTips(){
		animSeq.Kill();
        rtHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// A value of 1 moves the list's first child up by 300 units over 0.3 s; any other value moves
    /// it down by 300.
    /// </summary>
    private void ScrollButton(GameObject objScroll, int value){
		switch (value) {
		default:
			objScroll.transform.GetChild (0).transform.GetComponent<RectTransform> ().DOAnchorPosY (objScroll.transform.GetChild (0).transform.GetComponent<RectTransform> ().anchoredPosition.y - 300, 0.3f);
			break;
		case 1:
			objScroll.transform.GetChild (0).transform.GetComponent<RectTransform> ().DOAnchorPosY (objScroll.transform.GetChild (0).transform.GetComponent<RectTransform> ().anchoredPosition.y + 300, 0.3f);
			break;
		}
    }
}
