/*
 * Turns NGUI press and click messages into events. A press released within 0.6 seconds is a click.
 * A longer one fires a hold once from Update while still down, then a second hold with action "up"
 * on release. Every event gets the same ClickSenderEvent instance, so values written to it stay
 * for later events. Label text given to SetLabel before Start is kept and applied once the labels
 * are found.
 */
using UnityEngine;

public class ClickSender : MonoBehaviour {

	public GameObject label_go;
	public GameObject label_2_go;
	public GameObject colliding_sprite;
	
	public string id;
	public int id_int;
	public bool is_locked;
	
	public delegate void SendClick(ClickSenderEvent cse);
	public event SendClick MouseClick;
	
	public delegate void SendHold(ClickSenderEvent cse);
	public event SendHold MouseHold;
	
	public delegate void SendPress (ClickSenderEvent cse);
	public event SendPress Press;
	
	public ClickSenderEvent click_sender_event = new ClickSenderEvent();
	
	private UILabel _label;
	private UILabel _label_2;
	private string _label_value;
	private string _label_value_2;
	
	private float _pressed_time;
	private bool _is_down;
	private const float TIME_BORDER = 0.6f;
	private bool _hold_sent;
	
	void Start ()
	{
		_pressed_time = 0;
		_is_down = false;
		_hold_sent = false;
		
		if (click_sender_event.clicked_game_object == null) {
			click_sender_event.clicked_game_object = this.gameObject;
		}
		if (label_go != null) {
			_label = label_go.GetComponent<UILabel>();
			_label.text = _label_value;
			_label.MakePixelPerfect();
		}
		if (label_2_go != null) {
			_label_2 = label_2_go.GetComponent<UILabel>();
			_label_2.text = _label_value_2;
		}
		if(colliding_sprite != null){
			BoxCollider bc = this.gameObject.GetComponent<BoxCollider>();
			bc.size = colliding_sprite.transform.localScale;
			// The collider takes the sprite's scale as its size and sits one unit behind the
			// sprite.
			bc.center = colliding_sprite.transform.localPosition- new Vector3(0,0,1f);
		}
		
	}
	
	
	void Update () {
		if (_is_down) {
			_pressed_time += Time.deltaTime;
			// _hold_sent makes the hold fire once per press, however long the press lasts.
			if (_pressed_time > TIME_BORDER && !_hold_sent) {
				_hold_sent = true;
				if (MouseHold != null) {
					MouseHold(click_sender_event);
				}
				
			}
		}
	}
	
	public void SetLabel(string text, string text_2 = "") {
		
		// Stored so that Start can apply the text if the labels have not been looked up yet.
		_label_value = text;
		_label_value_2 = text_2;
		
		if (_label != null) {
			_label.text = text;	
		}
		
		if (_label_2 != null) {
			_label_2.text = text_2;
		}
		
	}
	
	public void SetHitArea(Vector3 scale, Vector3 position) {
		
		BoxCollider bc = this.gameObject.GetComponent<BoxCollider>();
		bc.size = scale;
		bc.center = position;
		
	}
	
	public void DoubleHitArea() {
		BoxCollider bc = this.gameObject.GetComponent<BoxCollider>();
		// Each call doubles every dimension again: 100 by 40 becomes 200 by 80, then 400 by 160.
		bc.size = 2.0f * bc.size;
		
	}
	
	void OnClick()
	{
		
		// The inspector id is copied into the event only if the event has no positive id yet.
		if (id_int > 0 && click_sender_event.id_int < 1) {
			click_sender_event.id_int = id_int;
		}
		
		if (_pressed_time < TIME_BORDER)
		{
			// is_locked blocks clicks only; holds and press events still go out.
			if (MouseClick != null && !is_locked)
			{
				MouseClick(click_sender_event); 
			}
		}else{
			// A long press ends with an "up" hold, which BoosterSelector uses to remove its tip.
			if (MouseHold != null)
			{
				click_sender_event.action = "up";
				MouseHold(click_sender_event);
			}
		}
		
		// Reset here and on the next press down, not on release, so the click can read the press
		// length first; a press released off the object gets no click.
		_pressed_time = 0f;
		_hold_sent = false;
		
	}
	
	void OnPress(bool isDown)
	{
		_is_down = isDown;
		if (isDown) {
			_pressed_time = 0f;
			_hold_sent = false;
		}
		
		// bool_var tells Press handlers whether this is a press down or a release.
		click_sender_event.bool_var = isDown;
		
		if (Press != null)
		{
				Press(click_sender_event);
		}
	}
}
