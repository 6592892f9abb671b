/*
 * Daily bonus panel. On Start it labels five day slots with rising coin amounts and grays the days
 * past the player's consecutive-day count. It takes the last lit slot's amount as the reward and
 * sends it to the server right away through a RemoteManager on the same GameObject. The Close and
 * Collect buttons both run CollectAndClose, which flies three coins off screen. When the last coin
 * lands, FinishCoinsFly credits the reward, notifies PlayerModel listeners and hides the panel.
 */
using System;
using System.Collections;
using UnityEngine;

public class BonusDaily : MonoBehaviour
{
	public GameObject pop_ups_controller_go;
	public GameObject label_txt_go;
	public GameObject close_btn_go;
	public GameObject collect_btn_go;

	public GameObject slot_1_go;
	public GameObject slot_2_go;
	public GameObject slot_3_go;
	public GameObject slot_4_go;
	public GameObject slot_5_go;

	public GameObject doub_daily_go;

	public GameObject coinPrefab;

	private PopUpsControllerBase _pop_ups_controller;
	private UILabel _label_txt;

	private int _consecutive_days;

	private GameObject[] _slotes;

	private int _total_cash;
	private int _total_coins;

	private RemoteManager _remote_manager;

	public BonusDaily()
	{
	}

	private void Start()
	{
		_label_txt = label_txt_go.GetComponent<UILabel>();

		// Slot order matches day number: index 0 is day 1.
		_slotes = new GameObject[] {slot_1_go, slot_2_go, slot_3_go, slot_4_go, slot_5_go};

		ClickSender cs_close = close_btn_go.GetComponent<ClickSender>();
		cs_close.MouseClick += CollectAndClose;

		ClickSender cs_collect = collect_btn_go.GetComponent<ClickSender>();
		cs_collect.MouseClick += CollectAndClose;

		_label_txt.text = TextUtil.Instance.GetText("label_bonus");
		_label_txt.MakePixelPerfect();

		cs_collect.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"), string.Empty);

		_consecutive_days = AppModel.Instance.consecutive_days;

		// Counts above 5 are treated as 5, the number of slots.
		if (_consecutive_days >= 5)
		{
			_consecutive_days = 5;
		}

		// Slot i shows DAY_COINS_BONUS * i coins. Each lit slot overwrites _total_coins, so it
		// ends as the last lit day's amount. For example, with a bonus of 100 and 3 days, slots 4
		// and 5 are grayed and the reward is 300. With 0 days every slot is grayed and the reward
		// stays 0.
		for (int i = 1; i < 6; i++)
		{
			DailyBonusSlot _current_slot = _slotes[i-1].GetComponent<DailyBonusSlot>();
			UILabel _current_label = _current_slot.label_3_txt_go.GetComponent<UILabel>();
			_current_label.text = string.Empty + (AppConfig.Instance.DAY_COINS_BONUS * i);

			if (i > _consecutive_days)
			{
				_current_slot.GrayMe(true);
			}
			else
			{
				_current_slot.GrayMe(false);
				
				_total_coins = AppConfig.Instance.DAY_COINS_BONUS * i;
			}
		}

		// The second SetLabel call repeats the caption, now with the reward amount.
		cs_collect.SetLabel(TextUtil.Instance.GetText("btn_collectBonus"), string.Empty + _total_coins);

		// The server request goes out here, before either button is pressed.
		this.AddCashCoins(_total_cash, _total_coins);
	}
	
	private void Show()
	{
		if(this._pop_ups_controller == null)
		{
			this._pop_ups_controller = this.pop_ups_controller_go.GetComponent<PopUpsControllerBase>();
		}
		
		StartCoroutine(this.ShowIE());
	}
	
	private IEnumerator ShowIE()
	{
		// Starts half a screen width to the right, scaled by pixelSize. After the frame ends it
		// slides to the local origin in 0.3 seconds.
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, 0, -15);
		
		yield return new WaitForEndOfFrame();
		
		Hashtable settings = new Hashtable();
		settings.Add("position", new Vector3(0, 0, -15));
		settings.Add("islocal", true);
		settings.Add("time", 0.3f); 
		settings.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(gameObject, settings);
	}

	private void AddCashCoins(int cash, int coins)
	{
		// The RemoteManager is fetched and given the AMF headers and gateway URL only on the first
		// call; later calls reuse it.
		if (_remote_manager == null)
		{
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}

		Amf.Amf3Array arr = new Amf.Amf3Array();
		// The request carries a single argument, the coin count.
		arr.DenseArray.Add(coins);
		AMFRequest req = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.ADD_CASH_COINS_METHOD, arr);
		req.successHandler += OnAddCoinsSuccess;
		req.failHandler += OnAddCoinsFail;
		_remote_manager.Call(req);
	}
	
	private void OnAddCoinsSuccess(object data)
	{
		if (data != null)
		{
			object content = ((AMFResponse)data).body.Content;
		}
	}
	
	private void OnAddCoinsFail(object data)
	{
		// On failure the connection_problem panel is shown.
		Debug.Log("[BonusDaily] [OnAddCoinsFail] data = "+data);
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}

	private void OnBuy(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("button-click"));
		}
		_pop_ups_controller.ShowPanel(cse);
	}

	private void CollectAndClose(ClickSenderEvent cse = null)
	{
		if(_pop_ups_controller.Audio_Source)
		{
			_pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("buy"));
		}
		
		ClickSender button_cs = collect_btn_go.GetComponent<ClickSender>();
		button_cs.is_locked = true;

		Vector3 from = collect_btn_go.transform.localPosition; from.z = -50;

		// The target is half a screen width left and 0.7 of a screen height up from the centre,
		// scaled by pixelSize. Both ends use z -50.
		Vector3 target = new Vector3 (-Screen.width * 0.5f, Screen.height * 0.7f, 0) * AppConfig.Instance.pixelSize;
		target.z = -50;

		GameObject tmpCoin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		tmpCoin.GetComponent<UISprite>().MakePixelPerfect();
		tmpCoin.transform.localPosition = from;

		Hashtable settings = new Hashtable();
		settings.Add("position", target);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		iTween.MoveTo(tmpCoin, settings);

		tmpCoin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		tmpCoin.GetComponent<UISprite>().MakePixelPerfect();
		tmpCoin.transform.localPosition = from;

		settings = new Hashtable();
		settings.Add("position", target);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		settings.Add("delay", 0.1f);
		iTween.MoveTo(tmpCoin, settings);

		tmpCoin = NGUITools.AddChild(transform.parent.gameObject, coinPrefab);
		tmpCoin.GetComponent<UISprite>().MakePixelPerfect();
		tmpCoin.transform.localPosition = from;

		settings = new Hashtable();
		settings.Add("position", target);
		settings.Add("islocal", true);
		settings.Add("time", 0.5f);
		settings.Add("delay", 0.2f);
		// The coins leave with delays of 0, 0.1 and 0.2 seconds. Only this last one has
		// oncomplete, so FinishCoinsFly runs once on this GameObject, when it arrives.
		settings.Add("oncomplete", "FinishCoinsFly");
		settings.Add("oncompletetarget", gameObject);
		iTween.MoveTo(tmpCoin, settings);
	}

	private void FinishCoinsFly()
	{
		// The reward is added to cash, then Updated raises DataUpdate before the panel is
		// deactivated.
		PlayerModel.Instance.player.cash += _total_coins;
		PlayerModel.Instance.Updated();
		
		NGUITools.SetActive(this.gameObject, false);
		
	}
}
