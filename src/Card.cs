/*
 * Drives one playing card in a stacked card table. It builds the visible face from a CardFace
 * child and counts the cards lying on top of it. It also tracks which obstacles (wax, infected,
 * sand, ice, wood, cobweb) and which cure, goal or key markers sit on it. Its collider and click
 * event are switched on only once nothing covers it and no blocking obstacle remains. Most methods
 * fetch the CardFace lazily from _card_face, so AddCardFace has to run before them. SetDepth
 * stacks every sprite upward from min_depth, while tween and iTween callbacks detach themselves
 * and then hide the card or hand it back to table.ReinitCard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Card state lives here, but drawing the number, colour and wood pieces is handed to the CardFace
/// instance created in AddCardFace.
/// </summary>
public class Card : MonoBehaviour {

	/// <summary>
	/// Card body sprite; its CardBody component swaps front and back art, and its colour is set to
	/// white or 0.75 gray by activity state.
	/// </summary>
	public UISprite card_front_pf;
	/// <summary>
	/// Prefab cloned by AddCardFace; InitCard also calls MakePixelPerfect on this prefab's own
	/// sprites.
	/// </summary>
	public CardFace card_face_cont_pf;
	public Goal goal_cont_pf;
	public WaxCureAnim wax_cure_anim_cont_pf;
	public Wax wax_cont_pf;
	public CardDisapAnim card_disap_anim;
	public CardMatchAnim card_match_anim;
	/// <summary>
	/// Prefabs from here down are added as children when an obstacle, cure marker or animation is
	/// switched on.
	/// </summary>
	public GameObject wax_cure_cont_pf;
	public GameObject infected_anim_cont_pf;
	public GameObject infected_cont_pf;
	public GameObject infected_cure_cont_pf;
	public GameObject sand_anim_cont_pf;
	public GameObject sand_cont_pf;
	public GameObject sand_cure_cont_pf;
	public GameObject ice_cont_pf;
	public GameObject ice_cure_cont_pf;
	public GameObject cobweb_anim_cont_pf;
	public GameObject cobweb_cont_pf;
	public GameObject knife_anim_cont_pf;
	public UISprite highlight;
	public GameObject key_pf;
	public GameObject viewfinder_pf;
	public GameObject flying_points_pf;

	/// <summary>
	/// Live face instance under this card; null until AddCardFace runs, and most methods below read
	/// it.
	/// </summary>
	GameObject _card_face;
	/// <summary>
	/// Cached CardFace of _card_face, filled on first use by whichever method needs it.
	/// </summary>
	CardFace _card_face_cs;

	//Not in prefab
	CardBody _card_body; 

	/// <summary>
	/// Single slot shared by the goal, wax cure and ice cure markers; whichever was turned on last
	/// is the one SetDepth layers.
	/// </summary>
	UISprite _cure;
	/// <summary>
	/// Single slot shared by wax, infected, sand, ice and cobweb; turning on a second obstacle
	/// repoints these references to the new one.
	/// </summary>
	UISprite _obstacle;
	GameObject _obstacle_cont;
	GameObject _ice_cure_go;
	GameObject _wax_cure_go;
	GameObject _key_go;
	GameObject _viewfinder_go;

	[HideInInspector]
	public TableWithCards table; //Parent table this card in. 
	[HideInInspector]
	public int id; //ID of the card. How we determine it.

	public delegate void SendClick(Card this_card);
	public event SendClick MouseOver;

	//These parameters may change.
	int _over_cards; //Num of cards that cover this. If over_cards >0; => inactive
	public bool activated; //Process mouse events.
	/// <summary>
	/// When set, OnClick raises no event and every cure and wood method returns without acting.
	/// </summary>
	public bool killed; //This card is selected, so we ignore some events.
	
	//Status of cards.
	bool _goal;
	bool _wax_cure;
	bool _wax;
	bool _infected_cure;
	bool _infected;
	bool _sand_cure;
	bool _sand;
	bool _ice_cure;
	[HideInInspector]
	public int iceCured;
	bool _ice;
	bool _cobweb;
	bool _wood;
	bool _wild;
	int _wood_stage;

	bool _highlight_mode;
	bool _key;
	
	public List<int> childs_ids;

	/// <summary>
	/// iks and igrek are the target local x and y that StartAnimation drops the card onto; rot is
	/// the resting z angle ShakeMeBack returns to.
	/// </summary>
	public float iks;
	public float igrek;
	public float rot;
	public int depth;
	public bool face_visible;
	public bool _ib_mode;
	public bool initially_face_visible;
	/// <summary>
	/// min_depth is the base depth last passed to SetDepth and max_depth the highest depth it used;
	/// delta_depth is their difference.
	/// </summary>
	public int min_depth;
	public int max_depth;
	public int delta_depth;
	public int prev_min_depth;
	/// <summary>
	/// Enabled only while the card is activated, so a covered or blocked card never receives
	/// clicks.
	/// </summary>
	public BoxCollider bc;
	public string booster;
	/// <summary>
	/// Set by StartAnimation so that only the finishing tween of the last dropped card unpauses the
	/// level.
	/// </summary>
	bool _last_card;

	// Use this for initialization
	void Start () {
		// Setup runs in a coroutine so that it can wait for the end of the frame.
		StartCoroutine(InitCard());
	}

	//Init all stuff
	IEnumerator InitCard(){

		// Everything below runs at the end of the frame rather than inside Start itself.
		yield return new WaitForEndOfFrame();

		//Mb standartize size of all cards
		bc.size = new Vector3(70f,110f,1f)*AppConfig.Instance.dialogsMulty;
		Vector3 c_position = bc.center;
		// Only the collider centre's z changes; x and y keep their prefab values.
		c_position.z=-1f;
		bc.center = c_position;
		
			_card_body = card_front_pf.GetComponent<CardBody>();
			card_front_pf.MakePixelPerfect();
			card_face_cont_pf.face_num_big.MakePixelPerfect();
			card_face_cont_pf.color_right.MakePixelPerfect();
			card_face_cont_pf.wild.MakePixelPerfect();
			card_face_cont_pf.uncovered_pf.MakePixelPerfect();

	}

	//================================================================================
	// INTERFACE VISUAL FUNCTIONS
	//================================================================================

	public bool IsKeyMode(){
		return _key;
	}
	
	public bool IsWoodMode(){
		return _wood;
	}

	/// <summary>
	/// True adds a key child; false destroys the key only if one was on.
	/// </summary>
	public void KeyMode(bool b){
		if(b){
			_key_go = NGUITools.AddChild(gameObject, key_pf);
		}else{
			if(_key){
				Destroy(_key_go);
			}
		}
		_key = b;
		// SetDepth reads _key and _key_go, so the flag must be stored before relayering.
		this.SetDepth(min_depth);
	}

	public void WildMode(bool b){
		_wild = b;
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		_card_face_cs.WildMode(b);
	}

	/// <summary>
	/// The viewfinder child is created once and then reused, with only its Animated flag updated on
	/// later calls; false destroys it and clears the reference.
	/// </summary>
	public void ViewfinderMode(bool b, bool animated = true){
		if(b){
			if(_viewfinder_go == null){
				_viewfinder_go = NGUITools.AddChild(gameObject, viewfinder_pf);
				_viewfinder_go.transform.localPosition+=new Vector3(0f,0f,-1f);
			}
			ViewFinderManager vfc = _viewfinder_go.GetComponent<ViewFinderManager>();
			vfc.Animated = animated;
		}else{
			if(_viewfinder_go!=null){
				Destroy(_viewfinder_go);
				_viewfinder_go = null;
			}
		}
	}
	
	public void UncoverPartMode(bool b){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		_card_face_cs.UncoverPartOfCard(b);
	}

	/// <summary>
	/// Must run before any method that reads _card_face; the back-reference to this card is set
	/// only when the cache was still empty.
	/// </summary>
	public void AddCardFace(string face){
		_card_face = NGUITools.AddChild(gameObject, card_face_cont_pf.gameObject);
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
			_card_face_cs.card = this;
		}
		_card_face_cs.SetFace(face);
	}

	public void SetBooster(string booster_name){
		booster = booster_name;
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		_card_face_cs.BoosterMode(booster);
	}
	
	public void ApplyColor(int color){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
			_card_face_cs.card = this;
		}
		_card_face_cs.ApplyColor(color);
	}
	
	public void ApplyFace(string face){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
			_card_face_cs.card = this;
		}
		_card_face_cs.SetFace(face);
	}

	/// <summary>
	/// Unlike Activate, this also counts a cobweb as making the card unclean.
	/// </summary>
	public bool IsClean(){
		if(!_wax && !_infected && !_sand && !_ice && !_wood && !_cobweb){
			return true;
		}else{
			return false;
		}
	}

	/// <summary>
	/// Activate card. Don't do anything in other cases.
	/// </summary>
	public void Activate(){
		// Activation is silently skipped while any card covers this one (for example _over_cards
		// of 1) or while wax, infected, sand, ice or wood remains; a cobweb alone does not block
		// it.
		if(_over_cards <1 && !_wax && !_infected && !_sand && !_ice && !_wood){
			activated = true;
			bc.enabled = true;


			if(card_front_pf!=null){ 
				// The front is brightened only when the face is showing; a face-down card keeps
				// its colour.
				if(face_visible){				
					card_front_pf.color = Color.white;
				}
			}
			
			if(_card_face_cs!=null){
				_card_face_cs.ActivateFace();
			}
		}
	}

	/// <summary>
	/// Deactivate card. Don't do anything in other cases.
	/// </summary>
	public void Deactivate(){
		// Runs unconditionally: it dims a face-up front to 0.75 gray, disables clicks and removes
		// any highlight.
		activated = false;
		bc.enabled = false;

		if(card_front_pf!=null){ 
			if(face_visible){				
				card_front_pf.color = new Color(0.75f,0.75f,0.75f);
			}
		}
		TurnHighlight(false);
		
		if(_card_face_cs!=null){
			_card_face_cs.DeactivateFace();
		}
	}

	/// <summary>
	/// At first init the face is set freely; afterwards an uncovered card cannot be turned face
	/// down.
	/// </summary>
	public void ShowFace(bool b, bool firstInit = false, bool saveInitialState = false){
		//if card can't be shown
			if(!firstInit && Over_cards <1 && !b){
				highlight.enabled = false;
				return;
			}
			
		//save initial state
		if(saveInitialState){
			initially_face_visible = b;
		}

		//General rules
		this.face_visible = b; //Mostly cover and uncover the card.
		highlight.enabled = false;

		if(_card_body == null){
			_card_body = card_front_pf.GetComponent<CardBody>();
		}


		if(b){
			_card_body.ShowCard("card_front_bg");
			if(card_front_pf!=null){ 
				// Uses the same blocking test as Activate, so a blocked face-up card is shown
				// gray.
				card_front_pf.color = (_over_cards <1 && !_wax && !_infected && !_sand && !_ice && !_wood)? Color.white : new Color(0.75f,0.75f,0.75f);
			}
			if(_card_face.gameObject!=null){
				NGUITools.SetActive(_card_face.gameObject, true);	
			}
		}else{
			_card_body.ShowCard("card_back_bg");
			if(card_front_pf!=null){ 
				// The back side is always drawn at full white.
				card_front_pf.color = Color.white;
			}
			if(_card_face.gameObject!=null){
				NGUITools.SetActive(_card_face.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Works alwayws, Turn card to gray
	/// </summary>
	public void GrayMe(bool b = true){
		// The 0.01 s tweens apply the colour almost at once; the wild sprite is recoloured only
		// when wild mode is on.
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		if(b){
			TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f, Color.gray);
			TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f, Color.gray);
			TweenColor.Begin(card_front_pf.gameObject, 0.01f, Color.gray);
			if(_wild){
				TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f, Color.gray);
			}
		}else{
			
			TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f, Color.white);
			TweenColor.Begin(card_front_pf.gameObject, 0.01f, Color.white);
			if(_wild){
				TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f, Color.white);
			}
		}
	}

	/// <summary>
	/// Works alwayws, Turn card to blackFF
	/// </summary>
	public void BlackMe(bool b = true){
		// Darker than GrayMe at 0.3 gray, and it also covers the left colour mark, the small
		// numbers and the number background.
		Color cur_color = new Color(0.3f,0.3f,0.3f,1f);		
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		if(b){
			TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f, cur_color);
			TweenColor.Begin(card_front_pf.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.color_left.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.face_num_small_right.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.face_num_small_left.gameObject, 0.01f, cur_color);
			TweenColor.Begin(_card_face_cs.num_front_bg.gameObject, 0.01f, cur_color);
			if(_wild){
				TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f, cur_color);
			}
		}else{
			
			TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f, Color.white);
			TweenColor.Begin(card_front_pf.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.face_num_big.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.color_right.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.color_left.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.face_num_small_right.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.face_num_small_left.gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_face_cs.num_front_bg.gameObject, 0.01f, Color.white);
			if(_wild){
				TweenColor.Begin(_card_face_cs.wild.gameObject, 0.01f, Color.white);
			}
		}
	}

	/// <summary>
	/// Called by NGUI on click; it forwards this card through MouseOver unless the card is killed
	/// or nothing has subscribed.
	/// </summary>
	void OnClick(){
		if(MouseOver != null && !killed){
			MouseOver(this);
		}
	}

	/// <summary>
	/// Add covering card. Increase over_cards.
	/// </summary>
	/// <returns>The covering card.</returns>
	public int AddCoveringCard(){
		// Returns the new count; the card is deactivated on every call, even if it was already
		// covered.
		_over_cards ++;
		Deactivate();
		return _over_cards;
	}

	/// <summary>
	/// Uncovers card. Decrease over_cards.
	/// </summary>
	public void UncoverCard(){
		// For example, a count of 2 becomes 1 and nothing else happens, while 1 becomes 0 and the
		// face is shown; Activate may still refuse if an obstacle remains.
		_over_cards --;
		if(_over_cards <1){
			ShowFace(true);
			Activate();
		}
	}

	/// <summary>
	/// Face of the card
	/// </summary>
	/// <returns>The face.</returns>
	public string getFace(){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		return _card_face_cs.getFace();
	}
	/// <summary>
	/// Color of the card
	/// </summary>
	/// <returns>The color.</returns>
	public int getColor(){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		return _card_face_cs.getColor();
	}

	public void TurnHighlight(bool b){
		_highlight_mode = b;
		highlight.enabled = b;
		if(b){
			highlight.MakePixelPerfect();
		}
	}

	/// <summary>
	/// A snapshot of face, colour and highlight flag, used together with SetMainProperties to move
	/// those values between cards.
	/// </summary>
	public MainCardProperties GetMainProperties(){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}

		MainCardProperties mcp = new MainCardProperties();
		mcp.color = _card_face_cs.getColor(); 
		mcp.face = _card_face_cs.getFace();
		mcp.highlight_mode = _highlight_mode;

		return mcp;
	}

	/// <summary>
	/// Restores the face and colour, but only stores the highlight flag without enabling the
	/// highlight sprite.
	/// </summary>
	public void SetMainProperties(MainCardProperties mcp){
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		_card_face_cs.SetFace(mcp.face);
		_card_face_cs.ApplyColor(mcp.color);
		_highlight_mode = mcp.highlight_mode;
	}

	/// <summary>
	/// Starting dropping down card.
	/// </summary>
	public void StartAnimation(float delay, bool last_card = false){
		// Drops the card from where it currently sits to (iks, igrek, 0); without a TweenPosition
		// the finish handler runs at once with null.
		_last_card = last_card;
		Vector3 from_position = transform.localPosition;
		Vector3 to_position = new Vector3(iks, igrek, 0f);

		TweenPosition tp = gameObject.GetComponent<TweenPosition>();
		if(tp!=null){
			tp.duration = AppConfig.Instance.Start_single_card_animation_duration;
			tp.delay = delay;
			tp.method = UITweener.Method.EaseIn;
			tp.from = from_position;
			tp.to = to_position;
			
			tp.onFinished += OnFinishedTransitionIn;
			tp.Reset();
			tp.enabled = true;
		}else{
			OnFinishedTransitionIn(null);
		}

	}
	/// <summary>
	/// Another function
	/// Shoudl finish dropping down animation
	/// </summary>
	public virtual void OnFinishedTransitionIn(UITweener tween){	
		
		// Only the real tween path detaches the handler and unpauses the level for the last card;
		// the null path skips both.
		if(tween!=null){
			tween.onFinished -= OnFinishedTransitionIn;
			if(_last_card){
				LevelModel.Instance.PauseLevel(false);
				_last_card = false;
			}
		}
		
		// The table is told to reinitialise this card on both paths.
		table.ReinitCard(gameObject);
	}

	/// <summary>
	/// Falls the down. ONE
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void FallDown(float delay){
		// Moves the card one screen height downward over 1 s; only a real tween hides it
		// afterwards.
		Vector3 to_position = transform.localPosition;
		Vector3 from_position = transform.localPosition;
		to_position.y -= Screen.height;
		

		TweenPosition tp = gameObject.GetComponent<TweenPosition>();
		if(tp!=null){
			tp.duration = 1f;
			tp.delay = delay;
			tp.method = UITweener.Method.EaseIn;
			tp.from = from_position;
			tp.to = to_position;
	
			tp.onFinished += OnFallDownFinished;
			tp.Reset();
			tp.enabled = true;
		}else{
			OnFallDownFinished(null);
		}
	}

	void OnFallDownFinished(UITweener tween){
		if(tween!=null){
			tween.onFinished -= OnFallDownFinished;
			NGUITools.SetActive(gameObject, false);
		}
	}

	/// <summary>
	/// Fades the away. ONE
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void FadeAway(float delay){
		// The face runs its own fade, while the card alpha goes to 0 over 0.5 s after the delay,
		// and the finish handler then hides the card.
		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		_card_face_cs.FadeAway(delay);
		
		TweenAlpha tw = gameObject.GetComponent<TweenAlpha>();
		if(tw!=null){
			tw.duration = 0.5f;
			tw.delay = delay;
			tw.to = 0f;            
	
			tw.onFinished += OnAlphaFinished;
			tw.enabled = true;
		}else{
			OnAlphaFinished(null);
		}
	}
	void OnAlphaFinished(UITweener tween){
		if(tween!=null){
			tween.onFinished -= OnAlphaFinished;
			NGUITools.SetActive(gameObject, false);
		}
	}

	/// <summary>
	/// False does nothing; true adds the goal child and points the shared _cure slot at its sprite.
	/// </summary>
	public void turnGoal(bool b){
		if(b){
			_goal = true;
			GameObject go = NGUITools.AddChild(gameObject, goal_cont_pf.gameObject);
			Goal cs = go.GetComponent<Goal>();
			_cure = cs.goal_pf.GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// Turn on wood mode. pieces -- how many pieces must be added
	/// </summary>
	public void TurnWood(int pieces, bool b = true){
		// Marks the card as wood, lets the face coroutine build the pieces and deactivates the
		// card if it was active.
		if(!killed){
			_wood = true;		
			if(_card_face_cs==null){
				_card_face_cs = _card_face.GetComponent<CardFace>();
			}
			StartCoroutine(_card_face_cs.TurnWood(pieces));
			
			if(this.activated){
				this.Deactivate();
			}
		}
	}

	/// <summary>
	/// Add the wood -- view update function. increase pieses of wood
	/// </summary>
	public void AddWood(int pieces){
		if(!killed){
			_wood = true;
			// Pieces are counted from 1, so for example pieces 3 animates woods[2].
			AddWoodDo(pieces-1);
					
			if(this.activated){
				this.Deactivate();
			}
		}
	}

	/// <summary>
	/// CureAllWood .
	/// </summary>
	public void CureAllWood(float delay = 0.01f){
		// The break sound plays at once, and the pieces are removed after the delay through Invoke
		// by method name.
		if(_wood && !killed){
			if(table!=null && table._pop_ups_controller!=null && table._pop_ups_controller.Audio_Source != null){
				table._pop_ups_controller.enableFakeAudio = true;
				table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-break"));
				table._pop_ups_controller.enableFakeAudio = false;
			}

			_wood = false;
			Invoke("KillWoodAnim", delay);		
		}
	}

	/// <summary>
	/// Cures the wood -- >animate one wood over
	/// </summary>
	/// <param name="piece">Piece.</param>
	public void CureWood(int piece){
		// Only piece 1 clears the wood flag, so only removing that last piece lets the card
		// activate.
		if(_wood && !killed){
			if(piece ==1){
				_wood = false;
			}
			CureWoodAnim(piece);
		}
	}

	/// <summary>
	/// Cures the wood A NIM.
	/// </summary>
	/// <param name="piece">Piece.</param>
	void CureWoodAnim(int piece){
		RemoveWood(piece-1);

		if(table!=null && table._pop_ups_controller!=null && table._pop_ups_controller.Audio_Source != null){
			table._pop_ups_controller.enableFakeAudio = true;
			table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-break"));
			table._pop_ups_controller.enableFakeAudio = false;
		}
		
		// While _wood is still true, for example after CureWood(3), this Activate call does
		// nothing.
		Activate();
	}

	void KillWoodAnim(){
		// Removes pieces 0 to quantity_of_wood_pieces-1, playing the break sound once per piece;
		// _wood was already cleared by CureAllWood.
		for (int i=0; i< LevelModel.Instance.level.quantity_of_wood_pieces; i++){
			CureWoodAnim (i+1);
		}
		
		Activate();	
	}

	/// <summary>
	/// True adds a wax cure marker into the shared _cure slot; false only hides the marker without
	/// destroying it.
	/// </summary>
	public void TurnWaxCure(bool b){
		if(b){
			_wax_cure = true;
			_wax_cure_go = NGUITools.AddChild(gameObject, wax_cure_cont_pf);
			WaxCure cs = _wax_cure_go.GetComponent<WaxCure>();
			_cure = cs.wax_cure_pf;
		}else{
			_wax_cure = false;
			if(_wax_cure_go!=null){
				NGUITools.SetActive(_wax_cure_go, false);
			}
		}
	}

	/// <summary>
	/// Adds the wax overlay, records it as the current obstacle and blocks the card.
	/// </summary>
	public void TurnWax(bool b){
		if(b){
			_wax = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, wax_cont_pf.gameObject);
			Wax cs = _obstacle_cont.GetComponent<Wax>();
			_obstacle = cs.wax_pf;
			_obstacle.MakePixelPerfect();
			Deactivate();
		}
	}

	/// <summary>
	/// Destroys the wax overlay and plays the cure animation near the top-left corner at (-43, 80,
	/// -1) scaled by dialogsMulty, then tries to activate.
	/// </summary>
	public void CureWax(){
		if(!killed){
			_wax = false;
			Destroy(_obstacle_cont);
			if(gameObject!=null && wax_cure_anim_cont_pf.gameObject!=null){
				GameObject wax_cure_cont = NGUITools.AddChild(gameObject, wax_cure_anim_cont_pf.gameObject);
				wax_cure_cont.transform.localScale = new Vector3(1.02f, 1.02f, 1.02f)*AppConfig.Instance.dialogsMulty;
				wax_cure_cont.transform.localRotation = Quaternion.identity;
				
				wax_cure_cont.transform.localPosition = new Vector3(-43f, 80f, -1f) * AppConfig.Instance.dialogsMulty;
			}
			Activate();
		}
	}

	public void TurnInfectedCure(bool b){
		if(b){
			_infected_cure = true;
		}else{
			_infected_cure = false;
		}
	}

	/// <summary>
	/// Adds the infection overlay, records its sprite as the current obstacle and blocks the card.
	/// </summary>
	public void TurnInfected(bool b){
		if(b){
			_infected = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, infected_cont_pf);
			GameObject go = _obstacle_cont.GetComponent<Infected>().infected_pf;
			
			_obstacle = go.GetComponent<UISprite>();
			Deactivate();
		}
	}

	/// <summary>
	/// Removes the overlay, plays the cure animation one unit nearer in z and tries to activate.
	/// </summary>
	public void CureInfected(){
		if(!killed){
			_infected = false;

			NGUITools.Destroy(_obstacle_cont);

			GameObject anim_cont = NGUITools.AddChild(gameObject, infected_anim_cont_pf);
			Vector3 anim_cont_position = anim_cont.transform.localPosition;			
			anim_cont_position.z = -1f;
			anim_cont.transform.localPosition = anim_cont_position;
			
			Activate();
		}
	}

	/// <summary>
	/// A score of 0 becomes 20, and jo overrides any score with 100.
	/// </summary>
	public void CardDisap(bool moveToTable, int score=0, bool jo = false){
		if(!killed){		
			if(score==0){
				score =  20;
			}

			if(jo){
				score = 100;
			}

			// Without moving, the end-of-flight effects run right away.
			if(!moveToTable){
				Hashtable sparams = new Hashtable();
				sparams.Add("slow",true);
				sparams.Add("score", score);
				CardDisapAnimFinished(sparams);
			}else{
				_card_face_cs.UncoverPartOfCard(false);
				ShowFace(false);

				Hashtable ht = new Hashtable();
				Vector3 where_to_go;
				where_to_go = new Vector3();
				where_to_go.z = transform.localPosition.z; //Save inital depth
				// x is random within plus or minus 0.35 of the screen width times pixelSize; y
				// lies 0.3 to 0.8 of 0.8 screen height above the card, so a 1000-pixel screen with
				// pixelSize 1 gives y plus 240 to 640.
				float min_distance = (Screen.width*0.35f*AppConfig.Instance.pixelSize);
				where_to_go.x = Random.Range(-min_distance, min_distance);

				float min_distance2 = (Screen.height*0.8f*AppConfig.Instance.pixelSize);
				where_to_go.y = Random.Range(transform.localPosition.y+0.3f*min_distance2, transform.localPosition.y+0.8f*min_distance2);

				// A jo card flies instead to a fixed point near the top centre, moves more slowly
				// and grows to 1.3 scale over 0.3 s.
				if(jo){
					where_to_go.x = -30 * AppConfig.Instance.dialogsMulty;
					where_to_go.y = Screen.height*0.5f*AppConfig.Instance.pixelSize;
				}

				ht.Add("position",where_to_go);
				ht.Add("islocal",true);
				ht.Add("easetype",iTween.EaseType.linear);
				ht.Add("speed",450f);
				if(jo){
					ht["speed"] = 330f;
				}
				// iTween calls CardDisapAnimFinished by name on this object and passes sparams,
				// carrying the score, as its argument.
				ht.Add("oncomplete","CardDisapAnimFinished");
				ht.Add("oncompletetarget",gameObject);

				Hashtable sparams = new Hashtable();
				sparams.Add("slow",false);
				sparams.Add("score", score);
				ht.Add("oncompleteparams",sparams);

				iTween.MoveTo(gameObject,ht);

				if(jo){
					ht = new Hashtable();
					ht.Add("scale",new Vector3(1.3f, 1.3f, 1f));
					ht.Add("time",0.3f);	
					iTween.ScaleTo(gameObject,ht);
				}


			}
		}
	}
	//==========
	//FROM MOVING TO TABLE
	//==========
	void CardDisapAnimFinished(Hashtable sparams){
		// Spawns the disappear effect and reparents it to the card's parent at the same world
		// spot, so it lives on after the card fades and hides.
		GameObject cont = NGUITools.AddChild(gameObject, card_disap_anim.gameObject);
		CardDisapAnim cs = cont.GetComponent<CardDisapAnim>();

		cs.card = this; 
		Vector3 pos = cont.transform.localPosition;
		pos.z = -1f;
		cont.transform.localPosition = pos;
		cont.transform.parent = gameObject.transform.parent;
		cont.transform.localRotation = Quaternion.identity;

		// Fading the card after 0.2 s leaves the effect and points visible on their own.
		FadeAway(0.2f);

		//add points
		GameObject points = NGUITools.AddChild(cont, flying_points_pf); 
		// Score text starts 40 units above the effect and rises another 60 over 0.7 s, and
		// RemovePoints then destroys it.
		points.transform.localPosition += new Vector3(0f, 40f*AppConfig.Instance.dialogsMulty, 0f);
		FlyingPoints fp_cs = points.GetComponent<FlyingPoints>();
		fp_cs.DressMe(sparams["score"].ToString());

		TweenPosition tw = TweenPosition.Begin(points, 0.7f, points.transform.localPosition +new Vector3(0f, 60f*AppConfig.Instance.dialogsMulty, 0f));
		tw.onFinished += RemovePoints;
	}

	/// <summary>
	/// Same effect layout as CardDisapAnimFinished, but it shows LevelModel's last added score and
	/// does not fade the card.
	/// </summary>
	public void CardMatchAnim(){
		GameObject cont = NGUITools.AddChild(gameObject, card_match_anim.gameObject);
		CardMatchAnim cs = cont.GetComponent<CardMatchAnim>();
		
		cs.card = this; 
		Vector3 pos = cont.transform.localPosition;
		pos.z = -1f;
		cont.transform.localPosition = pos;
		cont.transform.parent = gameObject.transform.parent;
		cont.transform.localRotation = Quaternion.identity;

		//add points
		GameObject points = NGUITools.AddChild(cont, flying_points_pf); 
		points.transform.localPosition += new Vector3(0f, 40f*AppConfig.Instance.dialogsMulty, 0f);
		FlyingPoints fp_cs = points.GetComponent<FlyingPoints>();
		fp_cs.DressMe(LevelModel.Instance.scoreLastAdded.ToString());
		
		TweenPosition tw = TweenPosition.Begin(points, 0.7f, points.transform.localPosition +new Vector3(0f, 60f*AppConfig.Instance.dialogsMulty, 0f));
		tw.onFinished += RemovePoints;
	}

	void RemovePoints(UITweener tween){
		if(tween!=null){
			tween.onFinished -= RemovePoints;
			NGUITools.SetActive(tween.gameObject, false);
			Destroy(tween.gameObject);
		}
	}

	public void TurnSandCure(bool b){
		_sand_cure = b;
	}

	public void TurnSand(bool b){
		if(b){
			_sand = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, sand_cont_pf);
			GameObject go = _obstacle_cont.GetComponent<Sand>().sand_pf;

			_obstacle = go.GetComponent<UISprite>();
			Deactivate();
		}
	}
	
	/// <summary>
	/// The sand overlay is faded to alpha 0 over 0.5 s rather than destroyed, and then activation
	/// is tried.
	/// </summary>
	public void CureSand(){
		if(!killed){
			_sand = false;
			TweenAlpha.Begin(_obstacle_cont, 0.5f, 0f);
			Activate();
		}
	}



	/// <summary>
	/// Each true call raises LevelModel.iceCures; false hides the marker but does not lower that
	/// count.
	/// </summary>
	public void TurnIceCure(bool b){
		if(b){
			_ice_cure = true;
			_ice_cure_go = NGUITools.AddChild(gameObject, ice_cure_cont_pf); //no need anim for ice cure
			IceCure cs = _ice_cure_go.GetComponent<IceCure>();
			_cure = cs.ice_cure_pf.GetComponent<UISprite>();

			LevelModel.Instance.iceCures ++;
		}else{
			_ice_cure = false;
			if(_ice_cure_go!=null){
				NGUITools.SetActive(_ice_cure_go, false);
			}
		}
	}

	/// <summary>
	/// Adds the ice overlay, records its sprite as the current obstacle and blocks the card.
	/// </summary>
	public void TurnIce(bool b){
		if(b){
			_ice = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, ice_cont_pf);
			Ice cs = _obstacle_cont.GetComponent<Ice>();
			_obstacle = cs.ice_pf.GetComponent<UISprite>();
			Deactivate();
		}
	}

	/// <summary>
	/// "all" melts the ice at once; any other value removes one layer, and Cure(1) reports whether
	/// the ice is now gone.
	/// </summary>
	public void CureIce(string cure_progress = "", bool tutorial = false){
		if(!killed){

				Ice ice_cs = _obstacle_cont.GetComponent<Ice>();
				bool was_cured = false;

				if(cure_progress == "all"){
					ice_cs.CureAnim();
					was_cured = true;
				}else{
					was_cured = ice_cs.Cure(1);
					if(was_cured){
						ice_cs.CureAnim();
					}
				}

				_ice = false;

				// Ice that is not fully cured restores the flag and keeps the card blocked.
				if(!was_cured){
					_ice = true;
					Deactivate();
				}

			if(!tutorial){
				// Outside tutorials a completed cure posts a deactivate_cure event for the
				// cure-all-frozen booster before activating.
				if(was_cured){
					GameEventArgs args = new GameEventArgs();
					args.action = "deactivate_cure";
					args.action_value = AppConfig.BOOST_CURE_ALL_FROZEN;
					LevelModel.Instance.Updated(args);
					Activate();
				}
			}
			
			// In tutorials Activate is called either way, but it still does nothing while _ice is
			// set.
			if(tutorial){
				Activate();
			}
		}
	}

	/// <summary>
	/// The card is not deactivated here, because a cobweb does not block Activate; only the
	/// layering is rebuilt.
	/// </summary>
	public void TurnCobweb(bool b){
		if(b){
			_cobweb = true;
			_obstacle_cont = NGUITools.AddChild(gameObject, cobweb_cont_pf);
			Cobweb cs = _obstacle_cont.GetComponent<Cobweb>();
			_obstacle = cs.cobweb_pf.GetComponent<UISprite>();
			SetDepth(min_depth);
		}
	}
	
	public void CureCobweb(){
		// The _cobweb check stops a second call from starting another knife animation.
		if(!killed && _cobweb){
			StartCoroutine(CureCobwebIE());
		}
	}

	/// <summary>
	/// Plays the knife animation above the card, waits 0.2 s, then destroys the web, plays its
	/// sound and tries to activate.
	/// </summary>
	private IEnumerator CureCobwebIE(){
		GameObject knife_anim_cont = NGUITools.AddChild(gameObject, knife_anim_cont_pf);
		knife_anim_cont.transform.localPosition = new Vector3(-70.3f,116.11f,-5f)*AppConfig.Instance.dialogsMulty;
		knife_anim_cont.transform.localScale = new Vector3(0.52f,0.52f,0.52f)*AppConfig.Instance.dialogsMulty;

		KnifeAnim knifeAnim = knife_anim_cont.GetComponent<KnifeAnim>();
		knifeAnim.GAFMovie.gotoAndPlay(0);

		yield return new WaitForSeconds(0.2f);


		_cobweb = false;
		Destroy(_obstacle_cont);
		
		if(table!=null && table._pop_ups_controller!=null && table._pop_ups_controller.Audio_Source != null){
			table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("cobweb"));
		}

		Activate();
	}

	/// <summary>
	/// Dimming tints the whole card to 0.7 gray; undimming also whitens the card body sprite
	/// directly.
	/// </summary>
	public void DimMe(bool b){
		if(b){
			Color cur_color = new Color(0.7f, 0.7f, 0.7f, 1f);
			TweenColor.Begin(gameObject, 0.01f, cur_color);
			if(_card_face_cs==null){
				_card_face_cs = _card_face.GetComponent<CardFace>();
			}
			_card_face_cs.DimMe(true);

		}else{
			TweenColor.Begin(gameObject, 0.01f, Color.white);
			TweenColor.Begin(_card_body.gameObject, 0.01f, Color.white);
			if(_card_face_cs==null){
				_card_face_cs = _card_face.GetComponent<CardFace>();
			}
			_card_face_cs.DimMe(false);
		}
	}

	/// <summary>
	/// The shake chains rotation tweens at offsets of -10, +20, -20 and +15 from a base taken from
	/// the card's local z, over 0.1, 0.2, 0.2 and 0.1 s, then returns to rot.
	/// </summary>
	public void ShakeMe(){
		float rotZ = gameObject.transform.localPosition.z - 10f;
		TweenRotation tr1 = TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 0f, rotZ));
		tr1.onFinished += ShakeMe2;
	}
	
	/// <summary>
	/// Each step detaches its own handler before starting the next tween, so the chain runs once
	/// per ShakeMe call.
	/// </summary>
	void ShakeMe2(UITweener ui_tween){
		float rotZ = gameObject.transform.localPosition.z + 20f;
		ui_tween.onFinished -= ShakeMe2;
		TweenRotation tr1 = TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 0f, rotZ));
		tr1.onFinished += ShakeMe3;
	}
	
	void ShakeMe3(UITweener ui_tween){
		float rotZ = gameObject.transform.localPosition.z - 20f;
		ui_tween.onFinished -= ShakeMe3;
		TweenRotation tr1 = TweenRotation.Begin(gameObject, 0.2f, Quaternion.Euler(0f, 0f, rotZ));
		tr1.onFinished += ShakeMe4;
	}
	
	void ShakeMe4(UITweener ui_tween){
		float rotZ = gameObject.transform.localPosition.z + 15f;
		ui_tween.onFinished -= ShakeMe4;
		TweenRotation tr1 = TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 0f, rotZ));
		tr1.onFinished += ShakeMeBack;
	}

	void ShakeMeBack(UITweener ui_tween){
		ui_tween.onFinished -= ShakeMeBack;
		TweenRotation tr1 = TweenRotation.Begin(gameObject, 0.1f, Quaternion.Euler(0f, 0f, rot));
	}

	public bool Goal(){
		return _goal;
	}
	
	public bool Wax_cure(){
		return _wax_cure;
	}

	public bool Infected_cure(){
		return _infected_cure;
	}

	public bool Sand_cure(){
		return _sand_cure;
	}

	public bool Ice_cure(){
		return _ice_cure;
	}

	public bool Cobweb(){
		return _cobweb;
	}

	public bool Wild(){
		return _wild;
	}

	public bool Key {
		get {
			return _key;
		}
	}

	/// <summary>
	/// Layout: highlight at my_depth, front at +1, face from +2 up to the face's max; wax cure,
	/// goal, obstacle and key sit at the face max, the wax circle one above it and the ice cure one
	/// below the base.
	/// </summary>
	public void SetDepth(int my_depth){ //depth from 1 to 5
		
		//Rebuild
		
		prev_min_depth = min_depth;

		UISprite card_front_uis = card_front_pf.GetComponent<UISprite>();
		card_front_uis.depth = my_depth + 1;
		highlight.depth = my_depth;

		if(_card_face_cs==null){
			_card_face_cs = _card_face.GetComponent<CardFace>();
		}
		_card_face_cs.SetDepth(my_depth + 2);
		
		min_depth = my_depth;
		max_depth = _card_face_cs.max_depth;

		// Each extra layer raises max_depth by one; for example a base of 10, a face max of 15 and
		// wax give 15, then 16, then 17, so delta_depth is 7.
		if(_wax_cure || _goal){
			_cure.depth = _card_face_cs.max_depth;
			max_depth++;
		}
		if(_ice_cure){
			_cure.depth = min_depth -1;
		}

		if(_wax || _infected || _sand || _ice || _cobweb){
			_obstacle.depth = _card_face_cs.max_depth;
			max_depth++;
			if(_wax){
				Wax wax_cont_cs = _obstacle.transform.parent.GetComponent<Wax>();
				wax_cont_cs.wax_circle.depth = _card_face_cs.max_depth+1;
				wax_cont_cs.wax_decor_b.depth = _card_face_cs.max_depth;
				wax_cont_cs.wax_decor_t.depth = _card_face_cs.max_depth;
				wax_cont_cs.wax_decor_l.depth = _card_face_cs.max_depth;
				wax_cont_cs.wax_decor_r.depth = _card_face_cs.max_depth;
				max_depth++;
			}
		}

		if(_key){
			KeyIcon ki = _key_go.GetComponent<KeyIcon>();
			ki.key_sprite.depth = _card_face_cs.max_depth;
			max_depth++;
		}

		delta_depth = max_depth - min_depth;
		card_front_pf.MakePixelPerfect();
	}


	public int Over_cards {
		get {
			return _over_cards;
		}
	}

	/// <summary>
	/// A null argument leaves the container unchanged and returns the current one.
	/// </summary>
	public GameObject AddObstacle(GameObject obstacle){
		if(obstacle!=null){
			_obstacle_cont = NGUITools.AddChild(gameObject, obstacle);
		}
		return _obstacle_cont;
	}
	
	//=============
	//Animations 
	//=============
	
	//add one wood
	void AddWoodDo(int num){
		if(table!=null && table._pop_ups_controller!=null && table._pop_ups_controller.Audio_Source != null){
			table._pop_ups_controller.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("wood-repair"));
		}

		// An out-of-range index is reported to stats with the index in the message.
		if(num>=_card_face_cs.cardWood.woods.Length){
			AppModel.Instance.SendStats_error("Card", "[Card] [AddWood] Error. Num ["+num+"] is not found in woods.");
		}

		NGUITools.SetActive(_card_face_cs.cardWood.woods[num].gameObject, true);
		
		Vector3 from_start = _card_face_cs.cardWood.woods[num].transform.localPosition;
		_card_face_cs.cardWood.woods[num].transform.localPosition += new Vector3(50f, -70f, 0f) * AppConfig.Instance.dialogsMulty;
		
		Hashtable ht_ani = new Hashtable();
		ht_ani.Add("position", from_start);
		ht_ani.Add("time",1.5f);
		ht_ani.Add("isLocal", true);
		ht_ani.Add("easetype", iTween.EaseType.easeOutCirc);  
		
		//call function fo rthis
		ht_ani.Add("oncomplete", "AddFinished");
		// When the slide ends, AddFinished is called on the wood container with the piece index.
		ht_ani.Add("oncompletetarget",_card_face_cs.cardWood.gameObject);
		ht_ani.Add("oncompleteparams", num);
		
		iTween.MoveTo(_card_face_cs.cardWood.woods[num].gameObject, ht_ani);
		
		//alpha to full 100% for fast kids -- for fast!!
		TweenAlpha tween_alpha = TweenAlpha.Begin(_card_face_cs.cardWood.woods[num].gameObject, 1 , 1f);
		
		_card_face_cs.cardWood.woods[num].enabled = true;
	}
	
	/// <summary>
	/// Slides the piece by (-50, 70) scaled over 1.5 s and fades it out over 1 s, starting 0.5 s
	/// later.
	/// </summary>
	void RemoveWood(int num){
		
		//activate first
		if(num>=_card_face_cs.cardWood.woods.Length){
			AppModel.Instance.SendStats_error("Card", "[Card] [RemoveWood] Error. Num ["+num+"] is not found in woods.");
		}
		
		NGUITools.SetActive(_card_face_cs.cardWood.woods[num].gameObject, true);
		
		Hashtable ht_ani = new Hashtable();
		ht_ani.Add("position", _card_face_cs.cardWood.woods[num].gameObject.transform.localPosition + new Vector3(-50f, 70f, 0f) * AppConfig.Instance.dialogsMulty);
		ht_ani.Add("time",1.5f);
		ht_ani.Add("isLocal", true);
		ht_ani.Add("easetype", iTween.EaseType.easeInCubic); 
		
		//call function fo rthis
		ht_ani.Add("oncomplete", "RemoveFinished");
		ht_ani.Add("oncompletetarget",_card_face_cs.cardWood.gameObject);
		
		// RemoveFinished receives both the piece index and its position before the slide.
		Hashtable sec_htani = new Hashtable();
		sec_htani.Add("num", num);
		sec_htani.Add("pos", _card_face_cs.cardWood.woods[num].gameObject.transform.localPosition);
		ht_ani.Add("oncompleteparams", sec_htani);
		
		iTween.MoveTo(_card_face_cs.cardWood.woods[num].gameObject, ht_ani);
		
		StartCoroutine(StartAlphaTween(_card_face_cs.cardWood.woods[num].gameObject, 0.5f, 1f, 0f));
		
		_card_face_cs.cardWood.woods[num].enabled = true;
	}
	
	/// <summary>
	/// Waits the given delay and then starts an alpha tween to toAlpha over the given duration.
	/// </summary>
	IEnumerator StartAlphaTween(GameObject go, float delay, float duration, float toAlpha){
		yield return new WaitForSeconds(delay);
		TweenAlpha.Begin(go, duration, toAlpha);
	}

	void OnDisable(){
	}
}
