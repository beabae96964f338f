/*
 * Drives the store screen: the product buttons, a parental arithmetic check before buying, and a
 * warning panel. All button clicks funnel into OnClick by instance id. A product click records
 * productToBuy and opens the confirmation popup, and a correct answer publishes
 * EVENT_STORE_PURCHASE_PRODUCT. StoreController calls the public methods to lock bought products,
 * set prices and disable the store, while PlayerPrefs flags decide which products appear owned.
 * Locking and unlocking restyle a product's card through child objects found by name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

//StoreView = StoreController parent
public class StoreView : MonoBehaviour
{
	//inspector references
	[Header("Products")]
	public Button btnNoAds;
	public Button btnDecorationPack;
	public Button btnDishWashingPack;
	public Button btnCookingLollipopsPack;
	public Button btnGuestMeetingPack;
	public Button btnGetEverything;

	[Header("Confirmation popup")]
	public GameObject pnlConfirm;
	public Text txtQuestion;
	public Text txtAnswer;
	public Button btnOk;
	public Button btnCancel;

	[Header("Warning")]
	public GameObject pnlWarning;
	public Text txtWarning;
	public Button btnCloseStore;

	//private data members
	private StoreProduct productToBuy = StoreProduct.None;
	/// <summary>
	/// Expected result of the current confirmation question; it is replaced each time
	/// ShowConfirmation runs.
	/// </summary>
	private int answer;	
	private CompositeDisposable disposables;

	private void OnEnable()
	{
		//Subscribe onClick events
		disposables = new CompositeDisposable();
		// Each subscription passes its own button's instance id, which OnClick compares against
		// the same buttons to pick the action.
		btnNoAds.OnClickAsObservable().Subscribe(_ => OnClick(btnNoAds.GetInstanceID())).AddTo(disposables);
		btnDecorationPack.OnClickAsObservable().Subscribe(_ => OnClick(btnDecorationPack.GetInstanceID())).AddTo(disposables);
		btnDishWashingPack.OnClickAsObservable().Subscribe(_ => OnClick(btnDishWashingPack.GetInstanceID())).AddTo(disposables);
		btnCookingLollipopsPack.OnClickAsObservable().Subscribe(_ => OnClick(btnCookingLollipopsPack.GetInstanceID())).AddTo(disposables);
		btnGuestMeetingPack.OnClickAsObservable().Subscribe(_ => OnClick(btnGuestMeetingPack.GetInstanceID())).AddTo(disposables);
		btnGetEverything.OnClickAsObservable().Subscribe(_ => OnClick(btnGetEverything.GetInstanceID())).AddTo(disposables);
		btnOk.OnClickAsObservable().Subscribe(_ => OnClick(btnOk.GetInstanceID())).AddTo(disposables);
		btnCancel.OnClickAsObservable().Subscribe(_ => OnClick(btnCancel.GetInstanceID())).AddTo(disposables);
		btnCloseStore.OnClickAsObservable().Subscribe(_ => OnClick(btnCloseStore.GetInstanceID())).AddTo(disposables);
	}

	private void OnDisable()
	{
		//Dispose subscriptions
		disposables.Dispose();
	}

	private void OnClick(Int32 instanceID)
	{
		// The click sound is requested before dispatch, so it is requested for every button,
		// including Ok and Cancel.
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_PLAY_SOUND, "ButtonClick"));

		if (instanceID == btnNoAds.GetInstanceID()) {			
			ShowConfirmation();
			// productToBuy is only read when Ok is pressed, so it persists through wrong answers,
			// which draw a new question but keep this product.
			productToBuy = StoreProduct.NoAds;
		}
		else if (instanceID == btnDecorationPack.GetInstanceID()) {
			ShowConfirmation();
			productToBuy = StoreProduct.DecorationPack;
		}
		else if (instanceID == btnDishWashingPack.GetInstanceID()) {
			ShowConfirmation();
			productToBuy = StoreProduct.DishWashingPack;
		}
		else if (instanceID == btnGuestMeetingPack.GetInstanceID()) {
			ShowConfirmation();
			productToBuy = StoreProduct.GuestMeetingPack;
		}
		else if (instanceID == btnCookingLollipopsPack.GetInstanceID()) {
			ShowConfirmation();
			productToBuy = StoreProduct.CookingLollipopsPack;
		}
		else if (instanceID == btnGetEverything.GetInstanceID()) {
			ShowConfirmation();
			productToBuy = StoreProduct.Everything;
		}
		else if (instanceID == btnOk.GetInstanceID()) {
			CheckConfirmation();
		}
		else if (instanceID == btnCancel.GetInstanceID()) {
			AnimatePopupClose(pnlConfirm);
		}
		else if (instanceID == btnCloseStore.GetInstanceID()) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_SWITCH_STORE, null));
			AnimatePopupClose(pnlWarning);
		}
	}

	public void SetLocalPrice(StoreProduct product, string price)
	{
		Button btn = GetButtonByProductName(product);
		// Expects a direct child named txtPrice with a Text component under the product's button.
		btn.transform.Find("txtPrice").GetComponent<Text>().text = price;
	}

	public void LockPurchase(StoreProduct product)
	{
		LockProduct(GetButtonByProductName(product));
	}

	public void DisableStore(string msg)
	{		
		AnimatePopupOpen(pnlWarning);
		// The warning Text's object name is overwritten with msg, such as StoreUnavailable or
		// CheckInternet, and the Text itself is sent with EVENT_LOCALIZE_TEXT, so the receiver
		// sees the renamed object.
		txtWarning.gameObject.name = msg;
		MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_LOCALIZE_TEXT, txtWarning));	
		// All six products are locked regardless of ownership; only SetPurchaseAvailability
		// unlocks them again.
		LockProduct(btnCookingLollipopsPack);
		LockProduct(btnGuestMeetingPack);
		LockProduct(btnDishWashingPack);
		LockProduct(btnNoAds);
		LockProduct(btnDecorationPack);
		LockProduct(btnGetEverything);
	}

	public void SetPurchaseAvailability()
	{
		// Hides any earlier warning. Each product is then locked when its PlayerPrefs flag equals
		// 1 and unlocked otherwise, and a missing key reads as 0.
		pnlWarning.SetActive(false);

		if (PlayerPrefs.GetInt("LevelLollipops", 0) == 1)
			LockProduct(btnCookingLollipopsPack);
		else
			UnlockProduct(btnCookingLollipopsPack);

		if (PlayerPrefs.GetInt("LevelGuestMeeting", 0) == 1)
			LockProduct(btnGuestMeetingPack);
		else
			UnlockProduct(btnGuestMeetingPack);

		if (PlayerPrefs.GetInt("LevelDishWashing", 0) == 1)
			LockProduct(btnDishWashingPack);
		else
			UnlockProduct(btnDishWashingPack);

		if (PlayerPrefs.GetInt("DisableAds", 0) == 1)
			LockProduct(btnNoAds);
		else
			UnlockProduct(btnNoAds);

		if (PlayerPrefs.GetInt("DecorationPack", 0) == 1)
			LockProduct(btnDecorationPack);
		else
			UnlockProduct(btnDecorationPack);

		if (IsEverythingAvailable() == true)
			LockProduct(btnGetEverything);
		else
			UnlockProduct(btnGetEverything);
	}

	//Check if everything is already available
	//Return: true if all purchasable items are already bought or the EverithingPack was bought, false otherwise
	private bool IsEverythingAvailable()
	{
		if (PlayerPrefs.GetInt("EverythingAvailable", 0) == 1)
			return true;

		if (PlayerPrefs.GetInt("LevelLollipops", 0) == 1 &&
		    PlayerPrefs.GetInt("LevelGuestMeeting", 0) == 1 &&
		    PlayerPrefs.GetInt("LevelDishWashing", 0) == 1 &&
		    PlayerPrefs.GetInt("DisableAds", 0) == 1 &&
		    PlayerPrefs.GetInt("DecorationPack", 0) == 1) {
			return true;
		}

		return false;			
	}

	//Makes product button non-interactable and grays it out
	private void LockProduct(Button btnProduct) 
	{
		// Styling works on the button's parent card and on children found by exact name. A name
		// ending in '*' is matched literally, and these lookups are null-checked, so a card that
		// lacks a part is still locked.
		GameObject parent = btnProduct.transform.parent.gameObject;
			
		parent.GetComponent<Image>().enabled = true;
		btnProduct.GetComponent<Button>().interactable = false;
		//disable shine effect
		if (parent.transform.Find(parent.name + "*") != null)
			parent.transform.Find(parent.name + "*").gameObject.SetActive(false);
		if (parent.transform.Find("imgIcon") != null && parent.transform.Find("imgIcon").Find("imgIcon*") != null)
			parent.transform.Find("imgIcon").Find("imgIcon*").gameObject.SetActive(false);
		if (btnProduct.transform.Find("btnBuy*") != null)
			btnProduct.transform.Find("btnBuy*").gameObject.SetActive(false);
		//make price outline gray
		if (btnProduct.transform.Find("txtPrice") != null)
			btnProduct.transform.Find("txtPrice").GetComponent<Outline>().effectColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		// Every Text on the card except txtPrice turns the same gray as the price outline; the
		// price keeps its text color, and only its outline changes.
		foreach(Text txt in parent.transform.GetComponentsInChildren<Text>()) {
			if (txt.name != "txtPrice")
				//make text gray
				txt.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
	}	

	//Makes product button interactable and restores its colors
	private void UnlockProduct(Button btnProduct) 
	{
		GameObject parent = btnProduct.transform.parent.gameObject;

		parent.GetComponent<Image>().enabled = false;
		btnProduct.interactable = true;
		//enable shine effect
		if (parent.transform.Find(parent.name + "*") != null)
			parent.transform.Find(parent.name + "*").gameObject.SetActive(true);
		if (parent.transform.Find("imgIcon") != null && parent.transform.Find("imgIcon").Find("imgIcon*") != null)
			parent.transform.Find("imgIcon").Find("imgIcon*").gameObject.SetActive(true);
		if (btnProduct.transform.Find("btnBuy*") != null)
			btnProduct.transform.Find("btnBuy*").gameObject.SetActive(true);
		//set price outline according to price button color
		if (btnProduct.transform.Find("txtPrice") != null && btnProduct.transform.Find("btnBuy*") != null) {
			// The outline color follows the buy button's sprite name. A name containing green or
			// pink gets its matching value, and any other sprite keeps the outline it already has,
			// such as the gray left by an earlier lock.
			if (btnProduct.transform.Find("btnBuy*").GetComponent<Image>().sprite.name.Contains("green"))
				btnProduct.transform.Find("txtPrice").GetComponent<Outline>().effectColor = new Color(0.59215686274f, 0.80784313725f, 0.21568627450f, 1f);
			else if (btnProduct.transform.Find("btnBuy*").GetComponent<Image>().sprite.name.Contains("pink"))				
				btnProduct.transform.Find("txtPrice").GetComponent<Outline>().effectColor = new Color(0.88627450980f, 0.34117647058f, 0.57254901961f, 1f);		
		}
		//set description text color according to title text color
		foreach(Text txt in parent.transform.GetComponentsInChildren<Text>()) {
			if (txt.name != "txtPrice") {
				// Text color is chosen from the sprite name of the card's child named like the
				// card plus '*': a name containing blue is checked before pink, and anything else
				// falls to the third color.
				if (parent.transform.Find(parent.name + "*").GetComponent<Image>().sprite.name.Contains("blue"))					
					txt.color = new Color(0.30980392156f, 0.65098039215f, 1f, 1f);
				else if (parent.transform.Find(parent.name + "*").GetComponent<Image>().sprite.name.Contains("pink"))					
					txt.color = new Color(0.96078431372f, 0.34901960784f, 0.45490196078f, 1f);
				else 
					txt.color = new Color(0.68235294117f, 0.51372549019f, 0.72941176470f, 1f);				
			}
		}
	}

	//Show parental confirmation
	private void ShowConfirmation()
	{
		// The input field is the parent of txtAnswer, so clearing it removes the previous answer
		// before each new question.
		txtAnswer.transform.parent.GetComponent<InputField>().text = String.Empty;
		// Integer Random.Range excludes its maximum, so both operands run from 1 to 9 and the
		// operator choice is 0 or 1. Subtraction can go negative: 3 and 7 show 3-7=? and expect
		// -4.
		int firstNumber = UnityEngine.Random.Range(1, 10);
		int secondNumber = UnityEngine.Random.Range(1, 10);
		string operation = String.Empty;
		switch (UnityEngine.Random.Range(0, 2)) {
		case 0:
			operation = "+";
			answer = firstNumber + secondNumber;
			break;
		case 1:
			operation = "-";
			answer = firstNumber - secondNumber;
			break;
		}
		txtQuestion.text = firstNumber + String.Empty + operation + String.Empty + secondNumber + "=?";
		btnOk.interactable = true;
		AnimatePopupOpen(pnlConfirm);
	}
	
	//Check if parent was correctly answered a math quesion
	private void CheckConfirmation()
	{
		// Compares the typed text exactly with the number's string form, so typing 07 for 7 fails
		// and draws a new question.
		if (txtAnswer.text == this.answer.ToString()) {
			MessageBroker.Default.Publish(MessageBase.Create(this, MessageData.EVENT_STORE_PURCHASE_PRODUCT, productToBuy));
			// Ok is disabled so that further presses during the close animation cannot publish the
			// purchase again; ShowConfirmation re-enables it.
			btnOk.interactable = false;
			AnimatePopupClose(pnlConfirm);
		} else ShowConfirmation();
	}

	//Get desired button for purchase control
	private Button GetButtonByProductName(StoreProduct product)
	{
		Button btn = null;
		switch (product) {
		case StoreProduct.CookingLollipopsPack:
			btn = btnCookingLollipopsPack;
			break;
		case StoreProduct.GuestMeetingPack:
			btn = btnGuestMeetingPack;
			break;
		case StoreProduct.DishWashingPack:
			btn = btnDishWashingPack;
			break;
		case StoreProduct.NoAds:
			btn = btnNoAds;
			break;
		case StoreProduct.DecorationPack:
			btn = btnDecorationPack;
			break;
		case StoreProduct.Everything:
			btn = btnGetEverything;
			break;
		}
		// Returns null for StoreProduct.None or any value not listed.
		return btn;		
	}

	//Animation for popups appearance
	//Params: popup - popup object
	private void AnimatePopupOpen(GameObject popup) 
	{
		Transform panel = popup.transform.GetChild(0);
		// Killing tweens on the panel first stops a running close animation, whose OnComplete
		// would otherwise deactivate the popup that was just opened.
		DOTween.Kill(panel);
		// The popup's first child is the animated panel. It starts at zero scale and grows to full
		// size over 0.3 seconds with an OutBack overshoot of 1.25.
		panel.transform.localScale = new Vector3(0f, 0f, 0f);
		popup.SetActive(true);
		panel.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack, 1.25f);
	}

	//Animation for popups closing
	//Params: popup - popup object
	private void AnimatePopupClose(GameObject popup) 
	{		
		Transform panel = popup.transform.GetChild(0);		
		// The popup is deactivated only when the shrink finishes, so it stays active for those 0.3
		// seconds.
		panel.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack, 1.25f).OnComplete(() => { popup.SetActive(false); });
	}	
}
