/*
 * Runs a staged cleaning mini-game made of garbage sorting, floor and wall cleaning, product
 * sorting and fridge sorting, and reports progress to the rest of the game only through
 * MessageBroker events for sounds, finished stages and scene loads. Outside code picks the stage
 * with SetCurrentStage and SetPrevStage, then calls CallShowStage or CallHideStage. OnEnable
 * gathers the interactive buttons from the hierarchy and sends all their UniRx pointer and drag
 * streams into shared handlers that look up the source by instance ID. Those handlers share
 * currentlyDragged, isDragging, isAnimating and startPos, so begin-drag, drag and end-drag for one
 * button must run in that order. A repeating ten-second timer compares the progress counters
 * between ticks and calls ShowTips when nothing has changed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;

public class CleaningGameView : MonoBehaviour {

	/// <summary>
	/// Hidden by HideStage when the previous stage was Sorting.
	/// </summary>
	public GameObject objCanvasCleaning;
	/// <summary>
	/// Turned on for FridgeSorting, and used as the temporary parent of a scroll product while it
	/// is dragged.
	/// </summary>
	public GameObject objCanvasSorting;

	[Header("Menu")]
	public Button btnHome;
	public Button btnHelp;
	/// <summary>
	/// Its active state decides whether SwitchButtonDone slides it in or slides it out.
	/// </summary>
	public Button btnDone;

	[Header("Marie")]
	public SpeakerView viewSpeaker;
	public GameObject objMarie;

	[Header("Sorting")]
	public GameObject objSortingProducts;
	public GameObject objSortingScrollProducts;

	[Header("Garbage Sorting Stage")]
	public Button btnBasket;
	public Button btnBucket;
	/// <summary>
	/// Child 0 holds the items that belong in btnBasket and child 1 holds the items that belong in
	/// btnBucket.
	/// </summary>
	public GameObject objTrash;

	[Header("Floor Cleaning Stage")]
	public Button btnMop;
	public Button btnWaterBucket;
	public GameObject objWaterBucket;
	public GameObject objDirtFloor;
	/// <summary>
	/// Start sets dirtFloorAmount from the length of this array, so every entry counts as one patch
	/// that must be cleaned.
	/// </summary>
	public Button[] dirtFloor;

	[Header("Wall Cleaning Stage")]
	public Button btnTowel;
	public GameObject objDirtWall;
	/// <summary>
	/// Its length is also the divisor for the towel overlay alpha in OnPointerEnter.
	/// </summary>
	public Button[] dirtWall;

	[Header("Tips")]
	public RectTransform rtHand;
	/// <summary>
	/// These are only ever faded out and hidden, inside HideTips.
	/// </summary>
	public RectTransform[] rtArrow;

	[Header("Sparkling")]
	public GameObject objSparkling;
	/// <summary>
	/// Moved to the position of each success and played again there.
	/// </summary>
	public ParticleSystem smallSparks;

	[Header("Fridge Sorting Stage")]
	public GameObject objFridgeProduct;
	public GameObject objScrollProduct;

	/// <summary>
	/// Almost every handler checks this field, so the same gesture has a different effect in each
	/// stage.
	/// </summary>
	private CleaningStage currentStage = CleaningStage.None;
	private CleaningStage prevStage = CleaningStage.None;
	/// <summary>
	/// The button that the last accepted begin-drag picked up. The drag and end-drag branches for
	/// trash, mop and towel act only while it matches. A fridge slot clears it after one accepted
	/// drop.
	/// </summary>
	private Button currentlyDragged = null;
	/// <summary>
	/// Any begin-drag sets this to true and any end-drag sets it to false. Hover fault sounds and
	/// IsTipRequired read it.
	/// </summary>
	private bool isDragging = false;

	/// <summary>
	/// Holds the tip loop. AnimateSparkling also assigns each sparkle loop to it, so after the
	/// sparkles start it refers only to the last one created.
	/// </summary>
	private Sequence animSeq;
	private Sequence animSeq2;
	/// <summary>
	/// Blocks new trash, mop-return and scroll-product actions while a tween started by one of them
	/// is still running.
	/// </summary>
	private bool isAnimating = false;
	private bool isAnimating2 = false;
	/// <summary>
	/// The progress counter seen on the previous timer tick. Starting at -1 means the first tick
	/// only records a value and never shows a tip.
	/// </summary>
	private int lastTipCounterHelper = -1;
	private bool isHelpTurnedOn = false;

	/// <summary>
	/// sortedProductsAmount and productAmount count up to their list sizes. trashAmount,
	/// dirtFloorAmount and dirtWallAmount count down to zero.
	/// </summary>
	private int sortedProductsAmount = 0;
	private int trashAmount = 0;
	/// <summary>
	/// Set when the mop first touches the water bucket. Until then, floor patches ignore the mop.
	/// </summary>
	private bool isMopWet = false;
	private int dirtFloorAmount = 0;
	private int dirtWallAmount = 0;
	private int productAmount = 0;

	/// <summary>
	/// The sibling index of a scroll product when its drag began, used to put it back in the same
	/// place.
	/// </summary>
	private int productChildNum;

	private List<Button> sortingProducts = new List<Button>();
	private List<Button> scrollSortingProducts = new List<Button>();
	private List<Button> trashBasket = new List<Button>();
	private List<Button> trashBucket = new List<Button>();

	/// <summary>
	/// Holds the world position that a dragged item returns to. ShowTips also overwrites it with
	/// the hand start position in the Sorting and FridgeSorting stages.
	/// </summary>
	private Vector3 startPos = Vector3.zero;
	/// <summary>
	/// The sizeDelta of a scroll product before its drag resized it.
	/// </summary>
	private Vector2 startSize = Vector2.zero;

	private List<Button> fridgeProducts = new List<Button>();
	private List<Button> scrollProducts = new List<Button>();

	/// <summary>
	/// Owns every subscription made in OnEnable, so that OnDisable can end all of them in one call.
	/// </summary>
	private CompositeDisposable disposables;

	/// <summary>
	/// Sets the dirt counts once. Unlike trashAmount, they are not recomputed in OnEnable.
	/// </summary>
	void Start () {
		dirtFloorAmount = dirtFloor.GetLength (0);
		dirtWallAmount = dirtWall.GetLength (0);
	}

	void OnEnable() {
		// A fresh container is needed on each enable, because OnDisable disposes the previous one
		// and a disposed CompositeDisposable disposes anything added to it later.
		disposables = new CompositeDisposable ();

		// Every menu button sends its own instance ID to OnClick, which works out which button was
		// pressed.
		btnHome.OnClickAsObservable ()
			.Subscribe (_ => OnClick(btnHome.GetInstanceID ()))
			.AddTo (disposables);

		btnHelp.OnClickAsObservable ()
			.Subscribe (_ => OnClick(btnHelp.GetInstanceID ()))
			.AddTo (disposables);

		btnDone.OnClickAsObservable ()
			.Subscribe (_ => OnClick(btnDone.GetInstanceID ()))
			.AddTo (disposables);

		trashBasket.Clear ();
		trashBucket.Clear ();
		// GetComponentsInChildren without includeInactive skips trash items that are already
		// hidden, so those are left out of the lists and of trashAmount.
		foreach (Button btn in objTrash.transform.GetChild (0).GetComponentsInChildren<Button> ()) {
			trashBasket.Add (btn);
		}
		foreach (Button btn in objTrash.transform.GetChild (1).GetComponentsInChildren<Button> ()) {
			trashBucket.Add (btn);
		}
		// trashAmount is taken from the lists each time the object is enabled.
		trashAmount = trashBasket.Count + trashBucket.Count;

		// Each garbage item routes all five pointer phases to the shared handlers, each
		// subscription passing that item's own ID.
		foreach(Button btn in trashBasket) {
			btn.OnPointerDownAsObservable()
				.Subscribe (_ => OnPointerDown(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnPointerUpAsObservable()
				.Subscribe (_ => OnPointerUp(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnBeginDragAsObservable()
				.Subscribe (_ => OnBeginDrag(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnDragAsObservable()
				.Subscribe (_ => OnDrag(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnEndDragAsObservable()
				.Subscribe (_ => OnEndDrag(btn.GetInstanceID ()))
				.AddTo (disposables);
		}

		foreach(Button btn in trashBucket) {
			btn.OnPointerDownAsObservable()
				.Subscribe (_ => OnPointerDown(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnPointerUpAsObservable()
				.Subscribe (_ => OnPointerUp(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnBeginDragAsObservable()
				.Subscribe (_ => OnBeginDrag(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnDragAsObservable()
				.Subscribe (_ => OnDrag(btn.GetInstanceID ()))
				.AddTo (disposables);

			btn.OnEndDragAsObservable()
				.Subscribe (_ => OnEndDrag(btn.GetInstanceID ()))
				.AddTo (disposables);
		}

		// Hovering over the basket compares the event system's selected object with both lists. A
		// basket item is accepted through OnPointerEnter, and a bucket item dragged here only
		// plays the fault sounds. Hover events can reach the bins because OnBeginDrag turns off
		// blocksRaycasts on the dragged item.
		btnBasket.OnPointerEnterAsObservable()
			.Subscribe (data => {
				foreach(Button btn in trashBasket) {
					if(data.selectedObject == btn.gameObject) {
						OnPointerEnter(btn.GetInstanceID ());
						break;
					}
				}
				foreach(Button btn in trashBucket) {
					if(data.selectedObject == btn.gameObject && isDragging) {
						MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Fault"));
						MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_FAIL_SOUND, null));
						break;
					}
				}
			})
			.AddTo (disposables);
		// The mirror image of the basket handler: bucket items are accepted and basket items
		// dropped here play the fault sounds.
		btnBucket.OnPointerEnterAsObservable()
			.Subscribe (data => {
				foreach(Button btn in trashBucket) {
					if(data.selectedObject == btn.gameObject) {
						OnPointerEnter(btn.GetInstanceID ());
						break;
					}
				}
				foreach(Button btn in trashBasket) {
					if(data.selectedObject == btn.gameObject && isDragging) {
						MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Fault"));
						MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_FAIL_SOUND, null));
						break;
					}
				}
			})
			.AddTo (disposables);

		// The mop only uses the drag phases. Its cleaning happens through hover events on the
		// bucket and on the floor patches.
		btnMop.OnBeginDragAsObservable()
			.Subscribe (_ => OnBeginDrag(btnMop.GetInstanceID ()))
			.AddTo (disposables);
		btnMop.OnDragAsObservable()
			.Subscribe (_ => OnDrag(btnMop.GetInstanceID ()))
			.AddTo (disposables);
		btnMop.OnEndDragAsObservable()
			.Subscribe (_ => OnEndDrag(btnMop.GetInstanceID ()))
			.AddTo (disposables);

		// The !isMopWet check means only the first pass over the bucket starts the wetting
		// sequence.
		btnWaterBucket.OnPointerEnterAsObservable ()
			.Subscribe (data => {
				if(data.selectedObject == btnMop.gameObject && !isMopWet) {
					OnPointerEnter(btnMop.GetInstanceID());
				}
			})
			.AddTo (disposables);

		// A floor patch reacts only while the mop is the selected object. OnPointerEnter then also
		// requires a wet mop and the FloorCleaning stage.
		foreach(Button btn in dirtFloor) {
			btn.OnPointerEnterAsObservable ()
				.Subscribe (data => {
					if(data.selectedObject == btnMop.gameObject) {
						OnPointerEnter(btn.GetInstanceID());
					}
				})
				.AddTo (disposables);
		}

		// The towel uses drag phases only. Wall patches react to it through their hover handlers
		// below.
		btnTowel.OnBeginDragAsObservable()
			.Subscribe (_ => OnBeginDrag(btnTowel.GetInstanceID ()))
			.AddTo (disposables);
		btnTowel.OnDragAsObservable()
			.Subscribe (_ => OnDrag(btnTowel.GetInstanceID ()))
			.AddTo (disposables);
		btnTowel.OnEndDragAsObservable()
			.Subscribe (_ => OnEndDrag(btnTowel.GetInstanceID ()))
			.AddTo (disposables);

		foreach(Button btn in dirtWall) {
			btn.OnPointerEnterAsObservable ()
				.Subscribe (data => {
					if(data.selectedObject == btnTowel.gameObject) {
						OnPointerEnter(btn.GetInstanceID());
					}
				})
				.AddTo (disposables);
		}

		// These lists are cleared and filled again on every OnEnable, so disabling and enabling
		// again neither duplicates the entries nor their subscriptions.
		fridgeProducts.Clear ();
		scrollProducts.Clear ();
		// includeInactive is true here, so slots and products that start hidden are still
		// collected. The completion check compares productAmount with fridgeProducts.Count.
		foreach (Button btn in objFridgeProduct.GetComponentsInChildren<Button> (true)) {
			fridgeProducts.Add (btn);
		}
		foreach (Button btn in objScrollProduct.GetComponentsInChildren<Button> (true)) {
			scrollProducts.Add (btn);
		}

		// Scroll products are dragged. The fridge slots they are dropped on are hover targets.
		foreach(Button btn in scrollProducts) {
			btn.OnBeginDragAsObservable()
				.Subscribe (_ => OnBeginDrag(btn.GetInstanceID ()))
				.AddTo (disposables);
			btn.OnDragAsObservable()
				.Subscribe (_ => OnDrag(btn.GetInstanceID ()))
				.AddTo (disposables);
			btn.OnEndDragAsObservable()
				.Subscribe (_ => OnEndDrag(btn.GetInstanceID ()))
				.AddTo (disposables);
		}

		// A slot accepts only the scroll product that is being dragged and has the same name.
		// Clearing currentlyDragged right after stops further hovers during the same drag from
		// counting it again.
		foreach(Button btn in fridgeProducts) {
			btn.OnPointerEnterAsObservable ()
				.Subscribe (data => {
					foreach (Button scrollBtn in scrollProducts) {
						if(currentlyDragged == scrollBtn && currentlyDragged.gameObject.name == btn.gameObject.name) {
							OnPointerEnter(scrollBtn.GetInstanceID());
							currentlyDragged = null;
							break;
						}
					}
				})
				.AddTo (disposables);
		}

		// Sorting items are gathered including inactive ones, so sortingProducts.Count is the
		// fixed target for sortedProductsAmount.
		sortingProducts.Clear ();
		scrollSortingProducts.Clear ();
		foreach(Button btn in objSortingProducts.GetComponentsInChildren<Button> (true)) {
			sortingProducts.Add (btn);
		}
		foreach(Button btn in objSortingScrollProducts.GetComponentsInChildren<Button> (true)) {
			scrollSortingProducts.Add (btn);
		}
		// Sorting is done by tapping, not dragging, so only click events are subscribed.
		foreach(Button btn in sortingProducts) {
			btn.OnPointerClickAsObservable()
				.Subscribe (_ => OnPointerClick(btn.GetInstanceID ()))
				.AddTo (disposables);
		}

		// Timer followed by Repeat calls IsTipRequired about every ten seconds for as long as the
		// object stays enabled.
		Observable
			.Timer (TimeSpan.FromSeconds (10))
			.Repeat () 
			.Subscribe (_ => IsTipRequired())
			.AddTo (disposables);
	}

	void OnDisable() {
		// Ends every button subscription and the tip timer together.
		disposables.Dispose ();
	}
	public void SetCurrentStage(CleaningStage stage) {
		this.currentStage = stage;
	}

	public void SetPrevStage(CleaningStage stage) {
		this.prevStage = stage;
	}

	/// <summary>
	/// Greeting shows its content after one second through Invoke by method name, so renaming
	/// ShowStage breaks that string. Other stages show at once and then call ShowTips, which draws
	/// a hand only for Sorting and FridgeSorting.
	/// </summary>
	public void CallShowStage() {
		if (currentStage == CleaningStage.Greeting)
			Invoke ("ShowStage", 1);
		else {
			ShowStage ();
			ShowTips ();
		}
	}
	/// <summary>
	/// HideStage acts only when prevStage is Sorting, so SetPrevStage must be called first.
	/// </summary>
	public void CallHideStage() {
		HideStage ();
	}

	/// <summary>
	/// Invoke calls this method by its name in two places, with delays of 3 and 0.5 seconds.
	/// Greeting and Sorting get their own text and voice, and every other stage gets a silent
	/// "Great".
	/// </summary>
	public void ShowSpeechBubble() {
		if (currentStage == CleaningStage.Greeting) {
			viewSpeaker.SetSpeaker ("LetsCleanUp", objMarie, "Voice_Aha");
		}		else if (currentStage == CleaningStage.Sorting) {
			viewSpeaker.SetSpeaker ("LetsSortAll", objMarie, "Voice_Aha");
		}		else {
			viewSpeaker.SetSpeaker ("Great", objMarie, string.Empty);
		}
		viewSpeaker.ShowSpeaker ();
	}

	/// <summary>
	/// Only the Congratulation stage waits for the Done button. Every other stage finishes at once
	/// through DoneClick.
	/// </summary>
	public void CheckStage() {
		if (currentStage == CleaningStage.Congratulation) {
			SwitchButtonDone ();
		}		else {
			DoneClick ();
		}
	}

	/// <summary>
	/// When hidden, the button is placed at anchored x 370 and slides back to its stored x with
	/// OutBack. When shown, it slides out to 370, is reset to its stored x and deactivated, and
	/// then DoneClick runs. Resetting the position keeps the next slide-in target stable. Turning
	/// raycastTarget off during the exit keeps a second tap from starting another exit.
	/// </summary>
	public void SwitchButtonDone() {
		if (!btnDone.gameObject.activeSelf) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemIn"));

			btnDone.GetComponent<Image> ().raycastTarget = true;
			Vector2 startPos = btnDone.GetComponent<RectTransform> ().anchoredPosition;
			btnDone.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (370, startPos.y);
			btnDone.gameObject.SetActive (true);
			btnDone.GetComponent<RectTransform> ().DOAnchorPosX (startPos.x, 0.5f).SetEase (Ease.OutBack);
		} else {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Success"));
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));

			btnDone.GetComponent<Image> ().raycastTarget = false;
			Vector2 startPos = btnDone.GetComponent<RectTransform> ().anchoredPosition;
			btnDone.GetComponent<RectTransform> ().DOAnchorPosX (370, 0.5f).SetEase (Ease.InBack).OnComplete(() => {
				btnDone.GetComponent<RectTransform> ().anchoredPosition = startPos;
				btnDone.gameObject.SetActive (false);
				DoneClick();
			});
		}
	}

	/// <summary>
	/// Greeting, Sorting and FridgeSorting each publish their own finished event, and
	/// Congratulation asks for the Menu scene. Any other stage publishes nothing from here.
	/// </summary>
	public void DoneClick() {
		if (currentStage == CleaningStage.Greeting) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.Greeting));
		}		else if (currentStage == CleaningStage.Sorting) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.Sorting));
		}		else if (currentStage == CleaningStage.FridgeSorting) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.FridgeSorting));
		}		else if (currentStage == CleaningStage.Congratulation) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
		}
	}

	private void ShowStage() {
		// Stops a running tip loop before the stage content changes.
		animSeq.Kill ();
		switch (currentStage)
		{
		case CleaningStage.Greeting:
			ShowSpeechBubble ();
			break;
		case CleaningStage.Sorting:
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_Ne_Beda"));

			// The scroll panel is moved 500 units up and drops back with OutBack. For example, a
			// start y of -200 is set to 300 and then tweened back to -200. The panel is turned on
			// in OnPlay, so it appears as the drop begins.
			RectTransform rtScrollItems = objSortingScrollProducts.GetComponent<RectTransform> ();
			Vector2 scrollItemStartPos = rtScrollItems.anchoredPosition;
			rtScrollItems.anchoredPosition = new Vector2 (scrollItemStartPos.x, scrollItemStartPos.y + 500);
			rtScrollItems.DOAnchorPosY (scrollItemStartPos.y, 0.5f).SetEase (Ease.OutBack).OnPlay(() => {
				objSortingScrollProducts.SetActive(true);
			}); 
			break;
		case CleaningStage.FridgeSorting:
			objCanvasSorting.SetActive (true);
			break;
		// Starts the sparkle effect and shows the speech bubble three seconds later.
		case CleaningStage.Congratulation:
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_ura"));
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "CleanSparkle"));
			objSparkling.SetActive(true);
			AnimateSparkling ();
			Invoke ("ShowSpeechBubble", 3);
			break;
		}
	}

	/// <summary>
	/// Only leaving the Sorting stage turns off the cleaning canvas.
	/// </summary>
	private void HideStage () {
		if (prevStage == CleaningStage.Sorting) {
			objCanvasCleaning.SetActive (false);
		}
	}

	/// <summary>
	/// HideTips runs first, so any earlier loops are killed and the hand starts transparent.
	/// isHelpTurnedOn becomes true even in stages with no tip case, which keeps IsTipRequired from
	/// calling ShowTips again until HideTips runs.
	/// </summary>
	public void ShowTips() {
		HideTips ();
		isHelpTurnedOn = true;

		animSeq = DOTween.Sequence ();
		animSeq2 = DOTween.Sequence ();

		switch (currentStage) {
		case CleaningStage.Sorting:
			rtHand.gameObject.SetActive (true);

			// The hand is anchored at the first active sorting item, offset by 0.35 world units
			// right and up. If no item is active, it reuses the previous startPos.
			foreach(Button btn in sortingProducts) {
				if (btn.gameObject.activeSelf) {
					this.startPos = btn.transform.position;
					this.startPos += new Vector3 (0.35f, 0.35f, 0f);
					break;
				}
			}

			// One loop lasts 7 seconds: 0.5 s fade in, 0.5 s pause, three 0.35-unit bobs of 1 s
			// each, 0.5 s pause, 0.5 s fade out and 2 s pause. SetLoops(-1) repeats it until it is
			// killed.
			animSeq.Append (rtHand.DOMove(this.startPos, 0));
			animSeq.Append (rtHand.GetComponent<Image> ().DOFade (1, 0.5f)).AppendInterval (0.5f);
			animSeq.Append (rtHand.DOMove (this.startPos + new Vector3 (0f, 0.35f, 0f), 0.5f));		
			animSeq.Append (rtHand.DOMove (this.startPos, 0.5f));
			animSeq.Append (rtHand.DOMove (this.startPos + new Vector3 (0f, 0.35f, 0f), 0.5f));		
			animSeq.Append (rtHand.DOMove (this.startPos, 0.5f));
			animSeq.Append (rtHand.DOMove (this.startPos + new Vector3 (0f, 0.35f, 0f), 0.5f));		
			animSeq.Append (rtHand.DOMove (this.startPos, 0.5f)).AppendInterval (0.5f);
			animSeq.Append (rtHand.GetComponent<Image> ().DOFade (0, 0.5f)).AppendInterval (2f);
			animSeq.Play ().SetLoops (-1);
			break;
		case CleaningStage.FridgeSorting:
			rtHand.gameObject.SetActive (true);
			// The hand starts at the grandparent of the scroll product holder and makes one jump
			// 300 units high to anchored position zero. One loop lasts 3.5 seconds.
			this.startPos = objScrollProduct.transform.parent.parent.position;
			animSeq.Append (rtHand.DOMove(this.startPos, 0));
			animSeq.Append (rtHand.GetComponent<Image> ().DOFade (1, 0.5f)).AppendInterval (0.5f);

			animSeq.Append (rtHand.DOJumpAnchorPos (Vector2.zero, 300, 1, 1)).AppendInterval(0.5f);
			animSeq.Append (rtHand.GetComponent<Image> ().DOFade (0, 0.5f)).AppendInterval (0.5f);
			animSeq.Play ().SetLoops (-1);
			break;
		}
	}

	public void HideTips() {
		isHelpTurnedOn = false;
		animSeq.Kill ();
		animSeq2.Kill ();
		// Duration-zero fades make the hand and arrows transparent at once, so the next fade-in
		// starts from alpha zero.
		rtHand.GetComponent<Image> ().DOFade (0, 0);
		rtHand.gameObject.SetActive (false);
		foreach (RectTransform rect in rtArrow) {
			rect.GetComponent<Image> ().DOFade (0, 0);
			rect.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Identifies the pressed menu button by instance ID. The help button toggles tips on and off
	/// based on isHelpTurnedOn.
	/// </summary>
	private void OnClick(int instanceID) {
		if (instanceID == btnHome.GetInstanceID ()) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOAD_SCENE, "Menu"));
		}		else if (instanceID == btnHelp.GetInstanceID ()) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
			if (!isHelpTurnedOn) {
				ShowTips ();
			} else {
				HideTips ();
			}
		}		else if (instanceID == btnDone.GetInstanceID ()) {
			SwitchButtonDone();
		}
	}
	/// <summary>
	/// Only the first four active scroll targets, counted in order, can accept a tapped item, since
	/// counter must stay below 5. If the matching target is the fifth active one, the tap does
	/// nothing. isAnimating blocks taps until the current fly-in is complete.
	/// </summary>
	private void OnPointerClick(int instanceID) {
		HideTips ();

		foreach(Button btn in sortingProducts) {
			if (instanceID == btn.GetInstanceID() && !isAnimating) {
				int counter = 0;
				foreach(Button btnScroll in scrollSortingProducts) {
					if(btnScroll.gameObject.activeInHierarchy) {
						counter++;
						if(btnScroll.name == btn.name && counter < 5) {
							isAnimating = true;
							sortedProductsAmount++;

							smallSparks.gameObject.transform.position = btn.gameObject.transform.position;
							smallSparks.Play();
							MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));

							// A parent whose name contains "Shadow" has its image hidden as soon
							// as the item leaves.
							if (btn.transform.parent.gameObject.name.Contains("Shadow")) {
								btn.transform.parent.GetComponent<Image>().enabled = false;
							}

							// This local sequence has the same name as the animSeq field but is
							// separate from it, so the tip loop is not affected. The item jumps to
							// its target over 1 s while it rotates upright and resizes to the
							// target's size, pauses 0.25 s, and then both images fade out over 0.5
							// s.
							Sequence animSeq = DOTween.Sequence ();
							animSeq.Append(btn.transform.DOJump(btnScroll.transform.position, 1, 1, 1));
							animSeq.Join (btn.transform.DORotate (Vector3.zero, 0.5f));
							animSeq.Join (btn.GetComponent<RectTransform> ().DOSizeDelta (btnScroll.GetComponent<RectTransform> ().sizeDelta, 1)).AppendInterval(0.25f);
							animSeq.Append (btn.GetComponent<Image>().DOFade(0,0.5f));
							animSeq.Join (btnScroll.GetComponent<Image>().DOFade(0,0.5f));

							animSeq.OnComplete (() => {
								isAnimating = false;
								btn.gameObject.SetActive (false);
								btnScroll.gameObject.SetActive (false);
								// The last sorted item slides the scroll panel up by 500 over 0.25
								// s, then hides it, and brings up the speech bubble after 0.5 s.
								if (sortedProductsAmount == sortingProducts.Count) {
									MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Voice_ura"));

									RectTransform rtScrollItems = objSortingScrollProducts.GetComponent<RectTransform> ();
									Vector2 scrollItemStartPos = rtScrollItems.anchoredPosition;
									rtScrollItems.DOAnchorPosY (scrollItemStartPos.y + 500, 0.25f).SetEase (Ease.InBack).OnComplete (() => {
										objSortingScrollProducts.SetActive (false);
									});
									Invoke("ShowSpeechBubble", 0.5f);
								}
							});

						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Works out what the hovered ID belongs to by checking the lists in a fixed order, and the
	/// first match returns. The wetting sequence and the scroll-product branch come last and do not
	/// return.
	/// </summary>
	private void OnPointerEnter(int instanceID) {
		foreach(Button btn in dirtFloor) {
			// The floor is cleaned only with a wet mop in its own stage. Other passes over a patch
			// fall through to the later checks without effect.
			if (instanceID == btn.GetInstanceID() && isMopWet && currentStage == CleaningStage.FloorCleaning) {
				Color color = btn.GetComponent<Image>().color;
				// Each accepted pass lowers alpha by 0.1, so a fully opaque patch takes about ten
				// passes. It is removed once alpha drops below 0.1.
				color.a -= 0.1f;
				btn.GetComponent<Image>().color = color;
				if (color.a < 0.1f) {
					btn.gameObject.SetActive(false);
					dirtFloorAmount -= 1;
					smallSparks.gameObject.transform.position = btn.gameObject.transform.position;
					smallSparks.Play();
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null));
				}

				// Checked on every accepted pass, so the stage finishes on the pass that removes
				// the last patch.
				if (dirtFloorAmount <= 0) {
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.FloorCleaning));
				}
				return;
			}
		}
		foreach(Button btn in dirtWall) {
			// Unlike the floor, wall patches need no wetting step. Hovering with the towel in
			// WallCleaning is enough.
			if (instanceID == btn.GetInstanceID() && currentStage == CleaningStage.WallCleaning) {
				Color color = btn.GetComponent<Image>().color;
				color.a -= 0.1f;
				btn.GetComponent<Image>().color = color;
				if (color.a < 0.1f) {
					btn.gameObject.SetActive(false);
					dirtWallAmount -= 1;
					Color colorBtn = btnTowel.transform.GetChild(0).GetComponent<Image>().color;
					// Each cleaned wall patch sets the towel overlay alpha to the fraction already
					// cleaned. With 4 patches, the alpha is 0.25, then 0.5, then 0.75, then 1.
					colorBtn.a = 1 - (float)dirtWallAmount / (float)dirtWall.GetLength(0);
					btnTowel.transform.GetChild(0).GetComponent<Image>().color = colorBtn;

					smallSparks.gameObject.transform.position = btn.gameObject.transform.position;
					smallSparks.Play();
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null));
				}

				if (dirtWallAmount <= 0) {
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.WallCleaning));
				}

				return;
			}
		}

		foreach(Button btn in trashBasket) {
			// The activeSelf check keeps an item that is already dropped from being counted twice.
			// The item jumps to local (-1050, -640) with height 400 over 0.7 s while shrinking to
			// 0.3 over 1 s. It then tints to 20% alpha over 0.3 s, clears the bin highlight
			// through OnPointerUp and hides.
			if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf) {
				isAnimating = true;
				btn.GetComponent<RectTransform> ().DOScale (new Vector2 (0.3f, 0.3f), 1);
				btn.GetComponent<RectTransform> ().DOLocalJump (new Vector2 (-1050, -640), 400, 1, 0.7f).OnComplete (() => {
					btn.GetComponent<Image>().DOColor(new Color(1f,1f,1f,0.2f),0.3f).OnComplete(() => {
						OnPointerUp(btn.GetInstanceID());
						btn.gameObject.SetActive(false);
						isAnimating = false;
					});
				});
				// trashAmount drops when the drop is accepted, so the finished event can be
				// published before the last item's animation ends.
				trashAmount -= 1;
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemJump"));
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null));
				if(trashAmount <= 0) {
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.GarbageSorting));
				}
				return;
			}
		}
		foreach(Button btn in trashBucket) {
			if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf) {
				isAnimating = true;
				btn.GetComponent<RectTransform> ().DOScale (new Vector2 (0.3f, 0.3f), 1);
				// Same flow as the basket, but the jump goes to local (1090, -550).
				btn.GetComponent<RectTransform> ().DOLocalJump (new Vector2 (1090, -550), 400, 1, 0.7f).OnComplete (() => {
					btn.GetComponent<Image>().DOColor(new Color(1f,1f,1f,0.2f),0.3f).OnComplete(() => {
						OnPointerUp(btn.GetInstanceID());
						btn.gameObject.SetActive(false);
						isAnimating = false;
					});
				});
				trashAmount -= 1;
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemJump"));
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null));
				if(trashAmount <= 0) {
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STAGE_FINISHED, CleaningStage.GarbageSorting));
				}
				return;
			}
		}

		// isMopWet is set before the tweens, so further passes over the bucket are ignored. The
		// mop rises 2 units above the bucket, dips in while scaling to 0.6, rises again while
		// scaling back to 1, and returns to startPos, where its drag began. After that, the bucket
		// slides out to anchored x 2700.
		if(instanceID == btnMop.GetInstanceID()) {
			isAnimating = true;
			isMopWet = true;
			HideTips ();

			Sequence seq = DOTween.Sequence ();

			Vector3 deltaPos = btnWaterBucket.transform.position;
			deltaPos.y += 2f;

			seq.Append (btnMop.transform.DOMove (deltaPos, 0.25f).OnComplete (() => {
				objWaterBucket.SetActive(true);
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "WaterDrop"));
			}));
			seq.Append (btnMop.transform.DOMove (btnWaterBucket.transform.position, 0.25f).OnComplete (() => {
				btnMop.transform.GetChild (0).GetChild (0).gameObject.SetActive (true);
			}));
			seq.Join (btnMop.transform.DOScale (new Vector3 (0.6f, 0.6f, 1), 0.25f));

			seq.Append (btnMop.transform.DOMove (deltaPos, 0.5f).OnComplete (() => {
				objWaterBucket.SetActive (false);
			}));
			seq.Join (btnMop.transform.DOScale (new Vector3 (1, 1, 1), 0.5f));

			seq.Append (btnMop.transform.DOMove (startPos, 0.5f).OnComplete (() => {
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ItemOut"));
			}));
			seq.Append (btnWaterBucket.GetComponent<RectTransform>().DOAnchorPosX(2700, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
				btnWaterBucket.gameObject.SetActive(false);
				ShowTips ();
				// Raycasts are turned back on here because OnEndDrag skips the mop while
				// isAnimating is true.
				btnMop.GetComponent<CanvasGroup>().blocksRaycasts = true;
				isAnimating = false;
				seq.Kill ();
			}));
			seq.Play ();
		}

		foreach(Button btn in scrollProducts) {
			if(instanceID == btn.GetInstanceID()) {
				// The fridge slot is found by GameObject name. A product with no matching slot is
				// not counted.
				Button product = fridgeProducts.Find( p => p.gameObject.name == btn.gameObject.name);
				if(product != null) {
					isAnimating = true;
					// The product moves to its slot over 0.3 s. The slot's first child is shown
					// and the dragged copy is hidden.
					btn.transform.DOMove (product.transform.position, 0.3f).OnComplete(() => {
						product.transform.GetChild(0).gameObject.SetActive(true);
						btn.gameObject.SetActive(false);
						isAnimating = false;
					});
					
					productAmount++;
					smallSparks.gameObject.transform.position = product.transform.position;
					smallSparks.Play();
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Sparkle"));
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SUCCESS_SOUND, null));
					// Uses >=, so extra placements cannot skip the finish. The scroll panel,
					// objScrollProduct's grandparent, is hidden after DoneClick publishes the stage.
					if(productAmount >= fridgeProducts.Count) {
						DoneClick();
						objScrollProduct.transform.parent.parent.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	/// <summary>
	/// Any press plays a click. Garbage items also light the highlight on their own bin.
	/// </summary>
	private void OnPointerDown(int instanceID) {
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));

		foreach(Button btn in trashBasket) {
			if (instanceID == btn.GetInstanceID()) {
				btnBasket.transform.GetChild (0).gameObject.SetActive (true);
				return;
			}
		}
		foreach(Button btn in trashBucket) {
			if (instanceID == btn.GetInstanceID()) {
				btnBucket.transform.GetChild (0).gameObject.SetActive (true);
				return;
			}
		}
	}
	/// <summary>
	/// Turns off the bin highlight. It is also called at the end of a successful drop animation,
	/// because the item is hidden before a normal release would reach it.
	/// </summary>
	private void OnPointerUp(int instanceID) {
		foreach(Button btn in trashBasket) {
			if (instanceID == btn.GetInstanceID()) {
				btnBasket.transform.GetChild (0).gameObject.SetActive (false);
				return;
			}
		}
		foreach(Button btn in trashBucket) {
			if (instanceID == btn.GetInstanceID()) {
				btnBucket.transform.GetChild (0).gameObject.SetActive (false);
				return;
			}
		}
	}
	/// <summary>
	/// Tips are hidden and isDragging is set on every begin-drag, even one that no branch accepts.
	/// </summary>
	private void OnBeginDrag(int instanceID) {
		HideTips ();
		isDragging = true;
		foreach(Button btn in trashBasket) {
			if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf) {
				startPos = btn.transform.position;
				// With raycasts off, pointer-enter events reach the bin under the dragged item.
				// The Animator is turned off so the 1.5 scale is not overwritten while dragging.
				btn.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				currentlyDragged = btn;
				btn.GetComponent<Animator> ().enabled = false;
				btn.transform.DOScale (new Vector3 (1.5f, 1.5f, 1.5f), 0);
				return;
			}
		}
		foreach(Button btn in trashBucket) {
			if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf) {
				startPos = btn.transform.position;
				btn.GetComponent<CanvasGroup> ().blocksRaycasts = false;
				currentlyDragged = btn;
				btn.GetComponent<Animator> ().enabled = false;
				btn.transform.DOScale (new Vector3 (1.5f, 1.5f, 1.5f), 0);
				return;
			}
		}

		// The cleaning loop sound starts only if the mop is already wet. A dry mop is dragged
		// silently.
		if(instanceID == btnMop.GetInstanceID()) {
			startPos = btnMop.transform.position;
			btnMop.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			currentlyDragged = btnMop;

			if (isMopWet) {
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Cleaning"));
			}		}
		if(instanceID == btnTowel.GetInstanceID()) {
			startPos = btnTowel.transform.position;
			btnTowel.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			currentlyDragged = btnTowel;
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_CONT_SOUND, "Cleaning"));
		}

		foreach(Button btn in scrollProducts) {
			if(instanceID == btn.GetInstanceID()) {
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));
				startPos = btn.transform.position;
				btn.GetComponent<CanvasGroup>().blocksRaycasts = false;
				currentlyDragged = btn;
				// The product is moved under the sorting canvas so it can travel outside its
				// scroll list. Its sibling index and size are saved so OnEndDrag can restore both.
				productChildNum = btn.transform.GetSiblingIndex();
				btn.transform.SetParent(objCanvasSorting.transform);
				startSize = btn.GetComponent<RectTransform>().sizeDelta;
				Button product = fridgeProducts.Find( p => p.gameObject.name == btn.gameObject.name);
				if(product != null) {
					Vector2 newSize = Vector2.zero;
					// Bread uses a fixed 315 x 555 size. Every other product takes the sizeDelta
					// of its fridge slot.
					if(product.gameObject.name == "Bread"){
						newSize = new Vector2(315, 555);
					}		
					else{
						newSize = product.GetComponent<RectTransform>().sizeDelta;
					}
					btn.GetComponent<RectTransform>().DOSizeDelta(newSize, 0.5f);
				}
			}
		}
	}
	/// <summary>
	/// Each branch moves the item to the pointer by projecting the mouse position onto the plane
	/// 100 units in front of the main camera.
	/// </summary>
	private void OnDrag(int instanceID) {
		foreach(Button btn in trashBasket) {
			if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf && btn == currentlyDragged) {
				Vector3 mousePos = Input.mousePosition;
				mousePos.z = 100;
				btn.transform.position = Camera.main.ScreenToWorldPoint(mousePos);
				return;
			}
		}
		foreach(Button btn in trashBucket) {
			if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf && btn == currentlyDragged) {
				Vector3 mousePos = Input.mousePosition;
				mousePos.z = 100;
				btn.transform.position = Camera.main.ScreenToWorldPoint(mousePos);
				return;
			}
		}

		// The mop and towel follow the pointer only in their own stages, so dragging them in
		// another stage does nothing.
		if(instanceID == btnMop.GetInstanceID() && btnMop == currentlyDragged && currentStage == CleaningStage.FloorCleaning) {
			Vector3 mousePos = Input.mousePosition;
			mousePos.z = 100;
			btnMop.transform.position = Camera.main.ScreenToWorldPoint(mousePos);
		}
		if(instanceID == btnTowel.GetInstanceID() && btnTowel == currentlyDragged && currentStage == CleaningStage.WallCleaning) {
			Vector3 mousePos = Input.mousePosition;
			mousePos.z = 100;
			btnTowel.transform.position = Camera.main.ScreenToWorldPoint(mousePos);
		}

		// Scroll products are moved whenever no tween is running, without checking
		// currentlyDragged.
		foreach(Button btn in scrollProducts) {
			if(instanceID == btn.GetInstanceID() && !isAnimating) {
				Vector3 mousePos = Input.mousePosition;
				mousePos.z = 100;
				btn.transform.position = Camera.main.ScreenToWorldPoint(mousePos);
			}
		}
	}
	/// <summary>
	/// isDragging is cleared first, so the hover handlers stop playing fault sounds as soon as any
	/// drag ends.
	/// </summary>
	private void OnEndDrag(int instanceID) {
		isDragging = false;
		// Garbage items snap back only in GarbageSorting. The position, scale, Animator and
		// raycast changes from begin-drag are undone. After an accepted drop, isAnimating is true
		// and this branch is skipped.
		if (currentStage == CleaningStage.GarbageSorting) {
			foreach(Button btn in trashBasket) {
				if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf && btn == currentlyDragged) {
					btn.transform.DOMove (startPos, 0.3f);
					btn.GetComponent<Animator> ().enabled = true;
					btn.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.3f);
					btn.GetComponent<CanvasGroup> ().blocksRaycasts = true;
					return;
				}
			}
			foreach(Button btn in trashBucket) {
				if(instanceID == btn.GetInstanceID() && !isAnimating && btn.gameObject.activeSelf && btn == currentlyDragged) {
					btn.transform.DOMove (startPos, 0.3f);
					btn.GetComponent<Animator> ().enabled = true;
					btn.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.3f);
					btn.GetComponent<CanvasGroup> ().blocksRaycasts = true;
					return;
				}
			}
		}

		{
			// A dry mop returns with fault sounds. A wet mop stops the cleaning loop instead.
			if (instanceID == btnMop.GetInstanceID() && !isAnimating) {
				btnMop.transform.DOMove (startPos, 0.3f);
				btnMop.GetComponent<CanvasGroup> ().blocksRaycasts = true;
				if (!isMopWet) {
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "Fault"));
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_FAIL_SOUND, null));
				}				else {
					MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
				}
			}
		}
		{
			if(instanceID == btnTowel.GetInstanceID()) {
				btnTowel.transform.DOMove(startPos, 0.3f);
				btnTowel.GetComponent<CanvasGroup>().blocksRaycasts = true;
				MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STOP_CONT_SOUND, null));
			}
		}

		// The product shrinks back to startSize and moves to startPos. Only after that move is it
		// put back under the first child of objScrollProduct at its saved sibling index.
		foreach(Button btn in scrollProducts) {
			if(instanceID == btn.GetInstanceID() && !isAnimating) {
				currentlyDragged = null;
				btn.GetComponent<RectTransform>().DOSizeDelta(startSize, 0.5f);
				btn.transform.DOMove(startPos, 0.3f).OnComplete(() => {
					btn.transform.SetParent(objScrollProduct.transform.GetChild(0));
					btn.transform.SetSiblingIndex(productChildNum);
				});

				btn.GetComponent<CanvasGroup>().blocksRaycasts = true;
			}
		}
	}

	/// <summary>
	/// While help is on, or an item is being dragged, no tip is forced, and dragging also hides
	/// tips. Otherwise, a counter that did not change between two ticks calls ShowTips. For
	/// example, trashAmount is 5 at one tick and still 5 ten seconds later.
	/// </summary>
	private void IsTipRequired() {
		if (isHelpTurnedOn || isDragging) {
			if (isDragging) {
				HideTips ();
			}			return;
		}
		switch (currentStage) {
		case CleaningStage.GarbageSorting:
			if (lastTipCounterHelper == trashAmount) {
				ShowTips ();
			}			else {
				lastTipCounterHelper = trashAmount;
			}
			break;
		case CleaningStage.FloorCleaning:
			if (lastTipCounterHelper == dirtFloorAmount) {
				ShowTips ();
			}			else {
				lastTipCounterHelper = dirtFloorAmount;
			}
			break;
		case CleaningStage.WallCleaning:
			if (lastTipCounterHelper == dirtWallAmount) {
				ShowTips ();
			}			else {
				lastTipCounterHelper = dirtWallAmount;
			}
			break;
		}
	}

	/// <summary>
	/// GetComponentInChildren finds objSparkling's own RectTransform, so the loop walks its direct
	/// children, and the equality check skips the root. Each child first fades and shrinks to zero
	/// over 0.2 s. It then loops with its own random scale from 0.5 to 3, rotation from 0 to 360
	/// and lead-in delay from 1 to 2 s, all chosen once.
	/// </summary>
	private void AnimateSparkling() {

		foreach (RectTransform rt in objSparkling.GetComponentInChildren<RectTransform> ().transform) {
			if (rt != objSparkling.GetComponent<RectTransform>()) {
				rt.GetComponent<Image> ().DOColor (new Color(1,1,1,0), 0.2f);
				rt.DOScale(new Vector2 (0, 0), 0.2f).OnComplete(() =>{
					animSeq = DOTween.Sequence ();
					float scale = UnityEngine.Random.Range(0.5f,3f);
					float rotation = UnityEngine.Random.Range(0f,360f);
					float delay = UnityEngine.Random.Range(1f,2f);
					animSeq.Append (rt.DOScale(new Vector2 (scale, scale), 0.5f));
					animSeq.Join (rt.DORotate(new Vector3(0, 0, rotation), 0.5f, RotateMode.Fast));
					animSeq.Join (rt.GetComponent<Image> ().DOColor (new Color(1,1,1,1), 0.5f));
					animSeq.Append (rt.DOScale(new Vector2 (0, 0), 0.5f));
					animSeq.Join (rt.DORotate(new Vector3(0, 0, 0), 0.5f, RotateMode.Fast));
					animSeq.Join (rt.GetComponent<Image> ().DOColor (new Color(1,1,1,0), 0.5f));
					// The interval is part of the sequence, so the random delay comes back at the
					// start of every loop, not just the first.
					animSeq.PrependInterval (delay);
					animSeq.Play ().SetLoops (-1);
					animSeq.OnPlay (() => {
						objSparkling.SetActive (true);
					});
				});
			}
		}
	}
}
