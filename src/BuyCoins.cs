/*
 * Shows a five-slot popup for coin packs, buys the chosen pack through Google Play billing, has
 * the server verify the receipt, and then credits the player. Start fills the slot amounts and
 * prices and wires the clicks. Buy starts the store purchase, OnPurchaseSucceeded posts the
 * receipt, and the verification success path consumes the product and runs BuyCallback.
 * BuyCallback credits the amount, reports the award to stats and sets AppModel's
 * buyAfterCoinsPurchase flag. _selected_slot_id is shared by the slot clicks, the icon highlight,
 * Buy and BuyCallback.
 */
using UnityEngine;

public class BuyCoins : MonoBehaviour {

	public GameObject pop_ups_controller;
	public GameObject label_txt;
	public GameObject close_btn;
	public GameObject buy_btn;
	public GameObject slot_1_btn;
	public GameObject slot_2_btn;
	public GameObject slot_3_btn;
	public GameObject slot_4_btn;
	public GameObject slot_5_btn;
	/// <summary>
	/// Icon i is drawn at full color when i equals the selected slot id and is dimmed otherwise.
	/// </summary>
	public UISprite[] icons;

	private PopUpsControllerBase _pop_ups_controller;
	private UILabel _label_txt;
	private GameObject[] _slots;
	private string[] _infos;
	private string _sku;
	private RemoteManagerSimple _remote_manager_simple;
	private string _selected_slot_id = "0";
	/// <summary>
	/// Slot i maps to package id and SKU suffix 1 + i, so slots 0 to 4 use 1 to 5.
	/// </summary>
	private int _product_start_index = 1;

	private void Start() {
		_label_txt = label_txt.GetComponent<UILabel>();

		// Подключаем кнопку закрытия
		ClickSender close_cs = close_btn.GetComponent<ClickSender>();
		close_cs.MouseClick += CloseMe;

		// Подключаем кнопку покупки
		ClickSender buy_cs = buy_btn.GetComponent<ClickSender>();
		buy_cs.MouseClick += Buy;

		// Заполняем массив данными
		// но насколько они числовые, потому как в приложении не передаётся цена в формате валюты
		// тогда их придётся распарсить
		ParseSlotData();

		// A slot with no matching store entry shows "0" as its price.
		string price_value= "0";

		_slots = new GameObject[]{ slot_1_btn, slot_2_btn, slot_3_btn, slot_4_btn, slot_5_btn };

		for (int i=0;i<_slots.Length;i++) {
			// Выполнить поиск валюты и стоимости продукта, MP-414
			int ps = (_product_start_index + i);
			price_value = "0";

			string sku = AppConfig.Instance.PRODUCT_ID + ps.ToString();

			// The whole list is scanned, so the last entry with this productId sets the price.
			for (int j=0;j<AppModel.Instance.google_sku_info.Count;j++) {
				if (AppModel.Instance.google_sku_info[j].productId == sku) {
					price_value = AppModel.Instance.google_sku_info[j].price;
				}
			}

			// Отображаем стоимость продукта
			BuySlot bs = _slots[i].GetComponent<BuySlot>();
			// _infos[i] holds the pack's currency amount as text from ParseSlotData, or null if no
			// package has id 1 + i.
			bs.DressMe(_infos[i], price_value, "coins");

			ClickSender cs = _slots[i].GetComponent<ClickSender>();
			// создаём вторичный объект отвечающий за парсинг рабочим обработчиком

			cs.click_sender_event = new ClickSenderEvent();
			// This id is the string that SlotSelected stores and that Buy and BuyCallback parse
			// back into an index; slot 0 reports "0".
			cs.click_sender_event.id = "" + i;

			// Подключаем слот
			cs.MouseClick += SlotSelected;

			// Это выставление галочки в первом элементе
			if ("" + i == _selected_slot_id) {
				UICheckbox checkbox = _slots[i].GetComponent<UICheckbox>();
				checkbox.isChecked = true;
			}
		}

		// Applies the initial icon tint for the default slot "0".
		StartCoroutine(ShowSelectedSlot());
		_label_txt.text = TextUtil.Instance.GetText("label_addCoins");
		buy_cs.SetLabel(TextUtil.Instance.GetText("btn_buyNow"), string.Empty);
	}

	private void Show() {
		// _pop_ups_controller is set only here, and every click and result handler uses it, so
		// Show has to run before any interaction.
		if (_pop_ups_controller == null) _pop_ups_controller = pop_ups_controller.GetComponent<PopUpsControllerBase>();
		StartCoroutine(ShowIE());
	}

	private System.Collections.IEnumerator ShowIE() {
		// Starts half a scaled screen width to the right, then tweens to local x = 0 in 0.3 s.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -40);
		yield return new WaitForEndOfFrame();		// <-- это грязный хак, который позволяет получить актуальные данные рамки, которая обновляется в следующем кадре

		System.Collections.Hashtable settings = new System.Collections.Hashtable();
		settings.Add("position", new Vector3(0, 0, -40));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f);
		settings.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(gameObject, settings);
	}

	private void Buy(ClickSenderEvent cse) {
		// Проиграть звук покупки
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));

		// The overlay is faded out again by the verification handlers or by OnPurchaseFailed.
		_pop_ups_controller.waiting.FadeInNoBack();

		// В этот раз используется только наращиваемый хвост
		int ps = int.Parse(_selected_slot_id) + _product_start_index;
		string product_id = ps.ToString();
		_sku = AppConfig.Instance.PRODUCT_ID + product_id;
		// The handlers are attached before the purchase starts, and both are removed in whichever
		// purchase handler runs.
		Prime31.GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		Prime31.GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
		Prime31.GoogleIAB.purchaseProduct(_sku);
	}

	private void OnPurchaseSucceeded(Prime31.GooglePurchase google_purchase) {
		Prime31.GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		Prime31.GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;

		WWWForm wwwForm = new WWWForm();

		// создание хэша для гостевого и юзерского стиля
		string url, hash;

		// Keeps the text after the last dot, so "a.b.c3" gives "c3"; with no dot, the whole
		// product id is used.
		int dot_position = google_purchase.productId.LastIndexOf(".");
		string product_store_id = google_purchase.productId.Substring(dot_position+1);	

		string pack_id;

		// Guests send their device id to the mobile endpoint. Other users send user id and access
		// token. Each is hashed with API_SECRET through Md5Sum.
		if (AppModel.Instance.user_type == "guest") {
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidMobilePayments/format/xml";
			hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.device_id + AppConfig.Instance.API_SECRET);

			pack_id = AppModel.Instance.ProductStoreIdToServerId(product_store_id);

			wwwForm.AddField("device_id", PlayerModel.Instance.device_id);
			wwwForm.AddField("hash", hash);
			wwwForm.AddField("order_id", (!string.IsNullOrEmpty(google_purchase.orderId) ? google_purchase.orderId : string.Empty));
			wwwForm.AddField("package_id", pack_id);
			wwwForm.AddField("json_sig", google_purchase.originalJson);
			wwwForm.AddField("signature", google_purchase.signature);
		} else {
			url = AppConfig.Instance.REST_API_BASE_URL + "/verifyAndroidPayments/format/xml";
			hash = AppConfig.Instance.Md5Sum(PlayerModel.Instance.player.user_id + FacebookController.Instance.GetAccessToken() + AppConfig.Instance.API_SECRET);

			pack_id = AppModel.Instance.ProductStoreIdToServerId(product_store_id);

			wwwForm.AddField("token", FacebookController.Instance.GetAccessToken());
			wwwForm.AddField("uid", PlayerModel.Instance.player.user_id);
			wwwForm.AddField("hash", hash);
			wwwForm.AddField("order_id", (!string.IsNullOrEmpty(google_purchase.orderId) ? google_purchase.orderId : string.Empty));
			wwwForm.AddField("package_id", pack_id);
			wwwForm.AddField("json_sig", google_purchase.originalJson);
			wwwForm.AddField("signature", google_purchase.signature);
		}

		// The request component is fetched once from this GameObject and reused.
		if (_remote_manager_simple == null) {
			_remote_manager_simple = gameObject.GetComponent<RemoteManagerSimple>();
		}

		_remote_manager_simple.form = wwwForm;
		_remote_manager_simple.url = url;

		// Both callbacks unsubscribe both handlers, so each purchase keeps exactly one pair
		// attached.
		_remote_manager_simple.SuccesHandler += OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler += OnVerifyApiCallFail;
		_remote_manager_simple.Call();
	}

	private void OnVerifyApiCallSuccess(string data) {
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnVerifyApiCallFail;
		// Consumed only after the server accepts the receipt, so the pack can be bought again.
		Prime31.GoogleIAB.consumeProduct(_sku);
		BuyCallback(true);

		// Проиграть звук покупки
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));

		_pop_ups_controller.waiting.FadeOutNoBack( 0.04f, 0.0f );
	}

	private void OnVerifyApiCallFail(string data) {
		_remote_manager_simple.SuccesHandler -= OnVerifyApiCallSuccess;
		_remote_manager_simple.FailHandler -= OnVerifyApiCallFail;

		AppConfig.Instance.popupsController.ShowPanel("connection_problem");

		_pop_ups_controller.waiting.FadeOutNoBack( 0.04f, 0.0f );
	}

	/// <summary>
	/// A failed store purchase hides the overlay and closes the popup without showing the error
	/// panel that a failed verification shows.
	/// </summary>
	private void OnPurchaseFailed(string error, int responce) {
		Prime31.GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		Prime31.GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;

		_pop_ups_controller.waiting.FadeOutNoBack( 0.04f, 0.0f );
		CloseMe();
	}

	private void BuyCallback(bool res) {
		if (res) {
			// For slot "0" this reads _infos[0], the currency of package 1; that amount goes to
			// player.cash and is then published through Updated.
			int index = int.Parse(_selected_slot_id);

			PlayerModel.Instance.player.cash += int.Parse(_infos[index]);
			PlayerModel.Instance.Updated();

			// В данном случае нужно отправить покупку коинов в статистику
			// отправка в статистику покупки, произведенной с предложения (опционально)
			// [device_id], [package_id], [pack_id], [price], [qty_before], [qty_after], [qty_bought], [receipt], [purchase_action_type], [action_data], [side]
			// https://developers.facebook.com/docs/analytics/gaming/examples/#mobileApp

			// обработка симсвола из _sku
			int dot_position = _sku.LastIndexOf(".");
			string product_id = AppModel.Instance.ProductStoreIdToServerId(_sku.Substring(dot_position+1));	

			// Reports the award as "coins" with the same amount that was just credited.
			AppModel.Instance.SendStats_purchase_award("coins", int.Parse(_infos[index]));

			// The flag is set before the popup closes, so it is already in place by the time the
			// level is unpaused.
			AppModel.Instance.buyAfterCoinsPurchase = true;

			// Закрыть окно
			CloseMe();
		}
	}

	private void SlotSelected(ClickSenderEvent cse) {
		// Clicks that carry no event data leave the selection unchanged.
		if (cse == null) return;
		// Проиграть звук смены слота
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("booster-selection"));

		_selected_slot_id = cse.id;
		StartCoroutine(ShowSelectedSlot());
	}

	private System.Collections.IEnumerator ShowSelectedSlot() {
		// Waits for the frame to end before tinting; the selected icon becomes white and the rest
		// become 0.75 gray.
		yield return new WaitForEndOfFrame();
		for (int i=0;i<icons.Length;i++) {
			Color c = (i.ToString() == _selected_slot_id) ? Color.white : new Color(0.75f, 0.75f, 0.75f);
			icons[i].color = c;
		}
	}

	/// <summary>
	/// cse defaults to null so purchase code can call this directly. It deactivates the popup and
	/// unpauses the level.
	/// </summary>
	private void CloseMe(ClickSenderEvent cse = null) {
		// Проиграть звук закрытия
		if (_pop_ups_controller.Audio_Source) _pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));

		NGUITools.SetActive(gameObject, false);

		LevelModel.Instance.PauseLevel(false);											// Включить уровень
	}

	private void ParseSlotData() {
		// Sized to the package count rather than to five, while Start and BuyCallback read only
		// entries 0 to 4, one per slot.
		_infos = new string[AppModel.Instance.packages.Count];

		for (int i=0;i<_infos.Length;i++) {
			int ps = (_product_start_index + i);

			for (int j=0;j<AppModel.Instance.packages.Count;j++) {
				// Stops at the first package with id 1 + i, so an earlier duplicate wins.
				if (AppModel.Instance.packages[j].id .Equals( ps )) {
					
					_infos[i] = (AppModel.Instance.packages[j].currency).ToString();

					break;
				}
			}
		}
	}
}
