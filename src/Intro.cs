/*
 * Runs the level-selection map. The map is a horizontal strip of 57 background slices, with level
 * markers, chests and area claims built from JSON resources and server data. Start shows a waiting
 * overlay and runs Init. Init starts CreateMapNew and RefreshMap side by side. CreateMapNew sizes
 * the map and then waits until CreateLevelPlaceholdersByPack has set _current_level_placeholder;
 * after that it centres on that marker and loads its slice. UpdateSlices, when invoked, keeps
 * loaded only the slices within three of the visible one and builds more level packs as the view
 * moves. Area claims and life refreshes go through one lazily configured RemoteManager, and their
 * handlers write into PlayerModel, AppModel and ChronoModel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Amf;
using System;

public class Intro : MonoBehaviour {

	public        GameObject       pop_ups_controller;
	public        GameObject       texture_container;
	public        GameObject       top_left_anchor;
	public        GameObject       hud;

	public        GameObject       btn_pf;

	public        GameObject       coin_pf;
	public        GameObject       cash_pf;
	public        GameObject       levelPlaceHolder_pf;
	public        GameObject       levelAvatar;
	public        GameObject       placeholdersPack_pf;
	public        GameObject       gate_pf;
	public        GameObject       chest_pf;
	public        GameObject       jeep_pf;

	public        Transform        levelsContainer;
	public        Transform        chestsContainer;
	public        Transform        gatesContainer;

	public        GameObject       moreLevelsSign;

	public        int              min_depth;
	public        int              max_depth;

	private       BoxCollider      mapCollider;

	private       GameObject       _btn;

	private       PopUpsController _pop_ups_controller_cs;

	/// <summary>
	/// Maps a 1-based slice number to its background widget. A null value reserves a slice whose
	/// load was already tried, so UpdateSlices does not retry a missing file while it stays in
	/// range.
	/// </summary>
	private       Dictionary<int, UITexture> _map_backgrounds;
	
	/// <summary>
	/// HideInInspector applies only to map_tex_width; map_tex_height on the next line stays visible
	/// in the inspector.
	/// </summary>
	[HideInInspector]
	public        float            map_tex_width;
	public        float            map_tex_height;
	
	/// <summary>
	/// Full strip width in local units: 56 whole slices plus lastMapPart of the last one.
	/// </summary>
	public        float            mapWidth;
	/// <summary>
	/// Running total of the slices that exist, each counted one unit narrower because neighbouring
	/// slices overlap by one unit.
	/// </summary>
	public        float            mapWidthReal;
	/// <summary>
	/// Running total of the widths of slices with no image available.
	/// </summary>
	public        float            mapNotLoadedWidth;	
	
	/// <summary>
	/// Half a slice width. Slice i (0-based) is treated as covering its centre i*width plus or
	/// minus this value.
	/// </summary>
	public        float            mapPositionCorrector;
	
	private       Transform        tr;
	
	/// <summary>
	/// Slices are numbered 1 to 57. Slices 1 and 2 come from Resources; every other slice is read
	/// from persistent storage.
	/// </summary>
	private       int              _parts_quantity = 57;
	/// <summary>
	/// Markers for unlocked levels (up to max_level), keyed by level number.
	/// </summary>
	private       Dictionary<int, LevelPlaceholder> 
					               _levels;
	/// <summary>
	/// Markers for locked levels that only show a friend's photo. EnableNextLevel destroys one of
	/// these when that level unlocks.
	/// </summary>
	private       Dictionary<int, LevelPlaceholder> 
					               _levelsFriends;
	private       Dictionary<string, Gate> 
					               _gates;
	private       Dictionary<string, Chest> 
					               _chests;

	private       LevelPlaceholder _current_level_placeholder;
	/// <summary>
	/// Marker with the highest level_id built so far. It is the fallback when the current level's
	/// marker is not in the first pack.
	/// </summary>
	private       LevelPlaceholder _max_level_placeholder;
	
	private       float            _touch_start_distance;
	private       float            _start_scale;
	private       Vector3          _start_position;
	
	/// <summary>
	/// While true, StartLevel ignores marker clicks.
	/// </summary>
	private       bool             _double_touch;
	
	/// <summary>
	/// Coins thrown from a chest, in throw order. CollectCoins takes them from the front.
	/// </summary>
	private       List<GameObject> _coins_award = new List<GameObject>();
	private       List<GameObject> _cash_award = new List<GameObject>();
	
	private       int              _query_inventory_tries;
	
	/// <summary>
	/// Level whose marker shows the player's photo; set by CreateLevelPlaceholdersByPack.
	/// </summary>
	private       int              currentLevelNum;
	
	/// <summary>
	/// Scale from levels-file coordinates to map units; also used to scale the jeep.
	/// </summary>
	private       float            placeHoldersMulty;
	/// <summary>
	/// Scale applied to marker positions: placeHoldersMulty with a small per-device factor.
	/// </summary>
	private       float            mapMulty;
	
	/// <summary>
	/// Slice seen at the previous UpdateSlices check. Comparing it with the new slice gives the
	/// direction for building more level packs.
	/// </summary>
	private       int              previousMapSlice;
	
	/// <summary>
	/// Lowest and highest area numbers whose level packs are built.
	/// AddCreateLevelPlaceholdersByPack moves them to 0 and maxAreaNum+1 once it has built
	/// everything in that direction.
	/// </summary>
	private       int              levelsAddedTop;
	private       int              levelsAddedBottom;
	
	[HideInInspector]
	public        bool             mapInited;
			
	private       Vector3          oldMapPosition;
	
	private       RemoteManager _remote_manager;
	
	/// <summary>
	/// Fraction of a full slice width that the last slice occupies; 1.0 means a whole slice.
	/// </summary>
	private       float            lastMapPart            = 1.0f;
	/// <summary>
	/// UpdateSlices runs at most once per mapTestDelta seconds of real time. Starting at -1 lets
	/// the first check through.
	/// </summary>
	private       float            lastMapTest            = -1f;
	private       float            mapTestDelta           = 0.5f;
		
	void Start () {
		tr = transform;
		
		_levelsFriends = new Dictionary<int, LevelPlaceholder>();
		
		AppConfig.Instance.Console();
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsController>();
		
		// Shows the waiting overlay at once and starts its fade before any map work begins.
		NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);
		_pop_ups_controller_cs.waiting.isActive = true;
		_pop_ups_controller_cs.waiting.FadeOut(0.04f, 2.0f);
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		// Waits for the end of the first frame, so the scene's other components have run Start
		// before the models are read.
		yield return new WaitForEndOfFrame();
		
		_map_backgrounds = new Dictionary<int, UITexture>();
		
		mapCollider = texture_container.gameObject.GetComponent<BoxCollider>();

		// Level numbers must be at least 1. Area sums and list lookups at level-1 fail for 0.
		if (PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if (PlayerModel.Instance.player.current_level < 1) {
			PlayerModel.Instance.player.current_level = 1;
		}

		if (AppModel.Instance.user_type == "fb") {
			FacebookController.Instance.GetActualGifts();
		}

		
		// StartCoroutine runs CreateMapNew up to its first yield, so map_tex_width and
		// map_tex_height are already set when FindPlaceHolders reads them on the next line.
		StartCoroutine(CreateMapNew());
		
		FindPlaceHolders();
		// FindPlaceHolders must run first: it creates _levels and computes mapMulty, which the
		// placeholder creation uses.
		StartCoroutine(RefreshMap());

		Panels();
	}
	
	/// <summary>
	/// Only drops the dictionary references; the map objects themselves are not destroyed here.
	/// </summary>
	public void Clean() {
		_levels = null;
		_levelsFriends = null;
		_gates = null;
		_chests = null;
		_map_backgrounds = null;
	}
	
	/// <summary>
	/// Shows at most one panel, in priority order. For example, with RATE_US_LEVELS_DELTA 5,
	/// ratedUs 0, max_level 11 and current level 10, (11-1)%5 is 0, so the rate panel opens.
	/// </summary>
	public void Panels() {
		if (AppModel.Instance.try_again) {
			AppModel.Instance.try_again = false;
			StartLevel(LevelModel.Instance.current_level);
		} else if (PlayerModel.Instance.ratedUs == 0 && LevelModel.Instance.current_level == PlayerModel.Instance.player.max_level - 1 && (PlayerModel.Instance.player.max_level - 1) % AppConfig.Instance.RATE_US_LEVELS_DELTA == 0) {
			_pop_ups_controller_cs.ShowPanel("rate_us");
		} else if (AppModel.Instance.is_bonus) {
			_pop_ups_controller_cs.ShowPanel("bonus_daily");
			AppModel.Instance.is_bonus = false;
		} else if (AppModel.Instance.show_promo) {
			AppModel.Instance.show_promo = false;
			_pop_ups_controller_cs.ShowPanel("cross_promo");
		}else if (AppModel.Instance.show_fb_login) {
			ClickSenderEvent cse = new ClickSenderEvent();
			cse.panel_id = "facebook_login";
			_pop_ups_controller_cs.ShowPanel(cse);
		}
		
		// The login prompt is cleared whichever branch ran, so it is offered on one visit at most.
		AppModel.Instance.show_fb_login = false;
	}
	
	public IEnumerator RefreshMap() {
		yield return new WaitForEndOfFrame();		

		// Runs as a coroutine, so the gates and chests below are handled a frame or two later
		// without waiting for every pack to be built.
		StartCoroutine(CreateLevelPlaceholdersByPack());
		
		yield return new WaitForEndOfFrame();
		CreateGates();
		
		yield return new WaitForEndOfFrame();
		CreateChests();
	}
	
	IEnumerator CreateMapNew() {
		// One device name reuses another device's bundled image folder.
		string suffix = retinaProAtlasController.realDeviceName;
		
		if(suffix == "iPhone@2x"){
			suffix = "iPad";
		}
		
		// Slice 1 is measured to size every slice, so all slices are taken to share its
		// dimensions.
		Texture2D assetPic1 = (Texture2D)Resources.Load("MapBackgrounds/"+suffix+"/map_1", typeof(Texture2D));
		
		map_tex_width = assetPic1.width * AppConfig.Instance.pixelSize;
		map_tex_height = assetPic1.height * AppConfig.Instance.pixelSize;
		
		// стретчиим карту по высоте экрана
		float corrector = AppConfig.Instance.screenHeight / map_tex_height;
		map_tex_width = map_tex_width * corrector;
		map_tex_height = map_tex_height * corrector;
		
		// Example with width 1536 and pixelSize 1: 56*1536 + 1.0*1536 = 87552.
		mapWidth = ((_parts_quantity-1) * map_tex_width * AppConfig.Instance.pixelSize) + (lastMapPart*map_tex_width*AppConfig.Instance.pixelSize);				
		
		// The collider is one unit narrower per slice, matching the one-unit slice overlap. With
		// this size and centre, its left edge falls at minus half a slice width, half a slice left
		// of slice 1's centre at 0.
		mapCollider.size = new Vector3(mapWidth - _parts_quantity * 1, map_tex_height * AppConfig.Instance.pixelSize, 0);
		mapCollider.center = new Vector3((mapWidth - map_tex_width*AppConfig.Instance.pixelSize - _parts_quantity * 1) * 0.5f, 0, 0);
		
		mapPositionCorrector = map_tex_width * 0.5f;
		
		// Polls every frame until CreatePackLevels or the fallback in
		// CreateLevelPlaceholdersByPack has set the current marker.
		while(_current_level_placeholder == null){
			yield return new WaitForEndOfFrame();
		}
		
		// выбираем, в каком куске навигатора находится текущий левел
		Vector3 placeHolderPosition = _current_level_placeholder.tr.localPosition;
		int selectedBackgroundNum = -1;
		// Picks the 0-based slice whose centre band holds the marker's x. With width 1536, x =
		// 2000 falls in 768..2304, giving i = 1; after the increment below, that is slice 2.
		for(var i=0; i<_parts_quantity ;i++){
			if(placeHolderPosition.x >= map_tex_width*i*AppConfig.Instance.pixelSize - mapPositionCorrector &&
				placeHolderPosition.x <  map_tex_width*i*AppConfig.Instance.pixelSize + mapPositionCorrector){
				selectedBackgroundNum = i;
				break;
			}				
		}
		
		// A marker outside every band is reported, and the map falls back to the first slice.
		if (selectedBackgroundNum == -1) {
			AppModel.Instance.SendStats_error("map", "Cannot find background for current level placeholder [" + _current_level_placeholder.level_id + "]");
			selectedBackgroundNum = 0;
		}
		
		selectedBackgroundNum++;
		
		// подгружаем часть текстуры
		AddMapBackground(selectedBackgroundNum);			
		
		previousMapSlice = selectedBackgroundNum;
		
		// процессим позицию карты в центр
		
		Vector3 center_point = new Vector3(0.0f,0.0f,0.0f);
		// Shifts this object by the marker's negative x plus half a slice, bringing the current
		// level into view.
		center_point.x = -placeHolderPosition.x + mapPositionCorrector;
		center_point.y = 0.0f;
		
		tr.localPosition = center_point;

		yield return new WaitForEndOfFrame();
		
		int currentBackgroundNum = selectedBackgroundNum;
		
		// The other slices only update the width totals here and create no objects. UpdateSlices
		// loads the nearby ones later.
		for(var s=1; s<=_parts_quantity; s++){			
			if(s != currentBackgroundNum){			
				if(GetMapBackgroudFake(s)) {
					AddMapBackgroundFake(s, false);
				}
				else {
					AddMapBackgroundFake(s, true);	
				}
			}
		}
		
		mapInited = true;
		Debug.Log("MAP INITED "+mapWidthReal);
	}
	
	public void UpdateSlices() {
		// Acts only when the map has moved and the throttle interval has passed.
		if (oldMapPosition != tr.localPosition) {
			if (lastMapTest + mapTestDelta < Time.realtimeSinceStartup) {
				oldMapPosition = tr.localPosition;
				lastMapTest = Time.realtimeSinceStartup;
	
				int slice = GetCurrentSlice();
				
				bool slicesHasChanged = false;
				
		        if (_map_backgrounds != null) {
					for (var i=1; i<=_parts_quantity; i++) {
						// Keeps slices within three of the visible one. With slice 10 visible,
						// slices 7 to 13 stay and all others are released.
						if (Mathf.Abs(slice - i) > 3) {
							if (_map_backgrounds.ContainsKey(i)) {
								// An absent slice keeps its reserved null entry: nothing to destroy.
								if (_map_backgrounds[i] != null) {
									// Slices 1 and 2 use bundled Resources textures, which are
									// left alone. Textures created by GetMapBackground are
									// destroyed so their memory is freed.
									if (i > 2) {
										UITexture myTex = _map_backgrounds[i];
										Destroy(myTex.material.mainTexture);
									}
									Destroy(_map_backgrounds[i].gameObject);
								}
								_map_backgrounds.Remove(i);
									
								slicesHasChanged = true;
							}
						}
						else {
							if (!_map_backgrounds.ContainsKey(i)) {
								// Reserves the slot before loading. If no file exists, the null
								// entry stays and the load is not repeated on later checks.
								_map_backgrounds.Add(i, null);
								// Passing false keeps mapWidthReal and mapNotLoadedWidth
								// unchanged, since CreateMapNew already counted every slice.
								AddMapBackground(i, false);
							}
						}
					}	
				}
				
				// A higher slice number loads the areas above those already built; a lower one
				// loads the areas below.
				if (previousMapSlice < slice) {
					StartCoroutine(AddCreateLevelPlaceholdersByPack(1));
				}
				else if (previousMapSlice > slice) {
					StartCoroutine(AddCreateLevelPlaceholdersByPack(-1));
				}
				
				previousMapSlice = slice;
				
				if (slicesHasChanged) {
					// Waits a frame so the Destroy calls have completed before unused assets are
					// collected.
					StartCoroutine(unloadSliceTextures());
				}	
			}
		}
	}
	
	private int GetCurrentSlice() {
		// Example with width 1536, pixelSize 1 and corrector 768: x = -3000 gives |-3768|/1536 =
		// 2.45, which rounds to 2, so slice 3.
		int newMapSlice = Mathf.RoundToInt(Mathf.Abs(tr.localPosition.x - mapPositionCorrector)/(map_tex_width*AppConfig.Instance.pixelSize));
	 	return newMapSlice+1;
	}
	
	IEnumerator unloadSliceTextures() {		
		yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets();	
	}
	
	private bool GetMapBackgroudFake(int pic_id){
				
		// The first two slices are bundled with the app, so they count as present without any file
		// check.
		if(pic_id == 1 || pic_id == 2){
			return true;	
		}
		
		string realDeviceName = retinaProAtlasController.realDeviceName;
		string persistentDataPath = Application.persistentDataPath;
		
		string LinkPathCurrent = Path.Combine(persistentDataPath, "MapBackgrounds_07_2015");
		LinkPathCurrent = Path.Combine(LinkPathCurrent, realDeviceName);
		// These five slice ids use a file name with a trailing underscore; every other id uses
		// map_<id>.jpg.
		if(pic_id == 23){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_23_.jpg");
		}else if(pic_id == 33){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_33_.jpg");
		}else if(pic_id == 34){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_34_.jpg");
		}else if(pic_id == 35){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_35_.jpg");
		}else if(pic_id == 43){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_43_.jpg");
		}else{
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_"+pic_id+".jpg");
		}
				
		if(File.Exists(LinkPathCurrent)){								
			return true;
		}
		
		return false;
				
	}
	
	private Texture2D GetMapBackground(int pic_id){
		
		string realDeviceName = retinaProAtlasController.realDeviceName;
		string persistentDataPath = Application.persistentDataPath;
		
		// Builds the same path as GetMapBackgroudFake, so both agree on which slices exist.
		string LinkPathCurrent = Path.Combine(persistentDataPath, "MapBackgrounds_07_2015");
		LinkPathCurrent = Path.Combine(LinkPathCurrent, realDeviceName);
		if(pic_id == 23){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_23_.jpg");
		}else if(pic_id == 33){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_33_.jpg");
		}else if(pic_id == 34){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_34_.jpg");
		}else if(pic_id == 35){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_35_.jpg");
		}else if(pic_id == 43){
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_43_.jpg");
		}else{
			LinkPathCurrent = Path.Combine(LinkPathCurrent, "map_"+pic_id+".jpg");
		}
		
		Texture2D result = null;
		
		if(File.Exists(LinkPathCurrent)){
			byte[] imageBytes = File.ReadAllBytes(LinkPathCurrent);	
			if(imageBytes.Length > 0){
				// The 256x256 size is replaced by LoadImage with the image's own size. Starting
				// from DXT1 makes Unity compress the decoded image.
				result = new Texture2D(256, 256, TextureFormat.DXT1, false);				
				result.filterMode = FilterMode.Bilinear;			
				result.LoadImage(imageBytes);					
				result.Apply();
			}else{
				Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot read file [pathTofile] "+LinkPathCurrent);
			}
		}else{
			Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot load map background from persistent data by link ["+LinkPathCurrent+"]");			
		}
		
		// Returns null when the file is missing or empty. Callers then treat the slice as not
		// loaded.
		return result;
	}		
	
	private void AddMapBackgroundFake(int num, bool notLoaded = false){
					
		float resultWidth = map_tex_width;
		float resultHeight = map_tex_height;		
				
		resultWidth = resultWidth * AppConfig.Instance.pixelSize;		
		resultHeight = resultHeight * AppConfig.Instance.pixelSize;						
		
		// A slice that is not loaded contributes no width to the real map and is added to the
		// not-loaded total instead.
		if(notLoaded){
			resultWidth = 0;
		}
		
		
		// The last slice counts only lastMapPart of a full slice width.
		if(num == _parts_quantity){					
			resultWidth = resultWidth * lastMapPart;			
			if(resultWidth == 0){				
				mapNotLoadedWidth += map_tex_width*lastMapPart*AppConfig.Instance.pixelSize;
			}			
		}else{						
			if(resultWidth == 0){				
				mapNotLoadedWidth += map_tex_width*AppConfig.Instance.pixelSize;				
			}						
		}		
			
		if(resultWidth != 0){			
			// Each present slice adds its width less one unit for the overlap with its neighbour.
			mapWidthReal += resultWidth-1;
		}
		
	}
	
	private void AddMapBackground(int num, bool addGlobalSize = true){
		Texture2D mapBG = null;
		
		if(num == 1 || num == 2){						
			string suffix = retinaProAtlasController.realDeviceName;
			
			if(suffix == "iPhone@2x"){
				suffix = "iPad";
			}
			
			mapBG = (Texture2D)Resources.Load("MapBackgrounds/"+suffix+"/map_"+num.ToString(), typeof(Texture2D));
		}else{
			mapBG = GetMapBackground(num);
		}
		
		float resultWidth = 0;
		float resultHeight = 0;
		
		if(mapBG != null){
			resultWidth = mapBG.width * AppConfig.Instance.pixelSize;		
			resultHeight = mapBG.height * AppConfig.Instance.pixelSize;
			
			// Unlike CreateMapNew, the target height here already includes pixelSize, so the
			// slice's height becomes screenHeight * pixelSize.
			float corrector = (AppConfig.Instance.screenHeight * AppConfig.Instance.pixelSize) / resultHeight;
			resultWidth = resultWidth * corrector;
			resultHeight = resultHeight * corrector;			
		}
		
		if(mapBG == null && num == _parts_quantity){
			resultWidth = resultWidth * lastMapPart;
			if(resultWidth == 0){
				if(addGlobalSize) {
			    	mapNotLoadedWidth += map_tex_width*lastMapPart;
			    }
			}
		}else{
			// A slice without an image creates no widget, and any null reservation in
			// _map_backgrounds stays.
			if(resultWidth == 0){
				if(addGlobalSize) {
				    mapNotLoadedWidth += map_tex_width;
				}
			}
		}
		
		if(resultWidth != 0){
			Vector3 position = new Vector3(0.0f,0.0f,0.0f);
			// Each slice after the first moves one more unit left so neighbours overlap. With
			// width 1536, slice 3 lands at 2*1536 - 1 = 3071.
			position.x = (num-1)*map_tex_width*AppConfig.Instance.pixelSize;
			
			if(num>1){
				position.x = position.x - (num-2);
			}
			
			// Each slice gets its own z: slice 1 gets 56 and slice 57 gets 0.
			position.z = _parts_quantity-num;
			
			UITexture tex = NGUITools.AddWidget<UITexture> (texture_container);
		    tex.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			if(mapBG != null){
		   		tex.material.mainTexture = mapBG;
			}
			tex.name = "Background" + num;
			tex.transform.localScale = new Vector3(resultWidth, resultHeight, 0.0f);
			tex.transform.localPosition = position;

			// Replaces the null reservation that UpdateSlices added for this slice.
			if (_map_backgrounds.ContainsKey(num)) {
				_map_backgrounds.Remove(num);
			}
			_map_backgrounds.Add(num, tex);
		
			if(addGlobalSize) {
	    		mapWidthReal += resultWidth-1;
			}
		}
	}

	private void FindPlaceHolders() {
		
		// Map height, in units, that the x and y values in the levels file were laid out for
		// (822).
		float levelsMapHeight = 1280 - 458;
		// The x and y values in the levels file are scaled by the map height relative to
		// levelsMapHeight, so markers follow the stretched background.
		placeHoldersMulty = AppConfig.Instance.pixelSize * map_tex_height / levelsMapHeight;
		
		if(retinaProAtlasController.currentDeviceName == "android720"){
			mapMulty = placeHoldersMulty;
		}else if(retinaProAtlasController.currentDeviceName == "android600"){
			mapMulty = 0.9995f*placeHoldersMulty;
		}else if(retinaProAtlasController.currentDeviceName == "android1080"){
			mapMulty = 0.9995f*placeHoldersMulty;
		}else if(retinaProAtlasController.currentDeviceName == "iPhone@2x"){
			mapMulty = 0.9985f*placeHoldersMulty;
		}else if(retinaProAtlasController.currentDeviceName == "iPad@2x"){
			mapMulty = 0.999f*placeHoldersMulty;
		}else{
			mapMulty = placeHoldersMulty;
		}
		
		// Fresh dictionaries, so the lookups by level number start empty on each map build.
		_levels = new Dictionary<int, LevelPlaceholder>();
		_gates = new Dictionary<string, Gate>();
		_chests = new Dictionary<string, Chest>();
		
		// When pixelSize is not 1, the backgrounds and the marker, gate and chest containers all
		// shift left by half the scaled map height, so they stay aligned with each other.
		if (AppConfig.Instance.pixelSize != 1.0f) {
			
			  texture_container.transform.localPosition +=	new Vector3(-AppConfig.Instance.pixelSize*map_tex_height*0.5f,0.0f,texture_container.transform.localPosition.z);
			  
			  levelsContainer.localPosition += new Vector3(-AppConfig.Instance.pixelSize*map_tex_height * 0.5f, 0.0f, -1.0f);
			  gatesContainer.localPosition += new Vector3(-AppConfig.Instance.pixelSize * map_tex_height * 0.5f, 0.0f, -1.0f);
			  chestsContainer.localPosition += new Vector3(-AppConfig.Instance.pixelSize * map_tex_height * 0.5f, 0.0f, -1.0f);			
		}
	}
	
	private void EnableNextLevel(){
		// Runs after a successful area claim, once max_level has already been raised.
		TextAsset levels_data = Resources.Load("levels") as TextAsset;
        JSONObject levels_libraryJSON = new JSONObject(levels_data.text);
        
		foreach (JSONObject vo in levels_libraryJSON["levels"].list) {
		
			int num = (int)vo["num"].n;
			int areaNum = num / 10;
			
			if ((areaNum*10) != num) {
				areaNum++;
			}
			
			// The previous top level gets the normal look; its marker must already be in _levels.
			if (num == (PlayerModel.Instance.player.max_level - 1)) {
				_levels[num].LookNormal();
			}			
			else if (num == PlayerModel.Instance.player.max_level) {
				// Builds a marker for the newly unlocked level and keeps it hidden until the jeep
				// animation in ShowBaloon.
				GameObject levelPlaceHolder = NGUITools.AddChild (levelsContainer.gameObject, levelPlaceHolder_pf);
				Vector3 level_pos = new Vector3(vo["x"].n*mapMulty,vo["y"].n*mapMulty,-1.0f);			
				levelPlaceHolder.transform.localPosition = level_pos;
				
				LevelPlaceholder placeholderCS = levelPlaceHolder.GetComponent<LevelPlaceholder>();
				
				// A friend-photo marker for this level is replaced by the player's own marker.
				if(_levelsFriends.ContainsKey(num) && _levelsFriends[num].gameObject != null){
					Destroy(_levelsFriends[num].gameObject);
				}

				_levels[num] = placeholderCS;
				placeholderCS.SetLevelId(num);
				
				placeholderCS.MouseClick += StartLevel;
				
				placeholderCS.LookNew();
				
				placeholderCS.ShowPhoto(PlayerModel.Instance.player.photo_Path, PlayerModel.Instance.player);
				NGUITools.SetActive(placeholderCS.gameObject, false);
				
				StartCoroutine(ShowBaloon(num));
			}				
		}
	}
	
	IEnumerator AddCreateLevelPlaceholdersByPack(int direction) {
		
		// Area number is the level number divided by 10, rounded up: level 25 gives 2, bumped to
		// 3; level 30 stays 3.
		int maxLevelNum = PlayerModel.Instance.player.max_level;
		int maxAreaNum = maxLevelNum / 10;
		
		if ((maxAreaNum*10) != maxLevelNum) {
			maxAreaNum++;
		}
		
		// Stops once the first area (or everything below) is already built, or the top reaches the
		// player's max area.
		if (direction < 0 && levelsAddedBottom <= 1) {
			yield break;
		} else if (direction > 0 && levelsAddedTop >= maxAreaNum) {
			yield break;
		}
		
		TextAsset levels_data = Resources.Load("levels") as TextAsset;
        JSONObject levels_libraryJSON = new JSONObject(levels_data.text);
        
        int startAreaNum = 0;
        int endAreaNum = 0;
        
        if (direction < 0) {
	        // Builds every remaining pack in this direction in one pass. For example, with bottom
	        // at 3, areas 2 and 1 are built and bottom becomes 0, so later calls return at once.
	        startAreaNum = levelsAddedBottom - 1;
	        endAreaNum = 0;
	        
	        levelsAddedBottom = endAreaNum;
        } else {
	        startAreaNum = levelsAddedTop + 1;
	        endAreaNum = maxAreaNum+1;
	        
	        levelsAddedTop = endAreaNum;
        }
        
        float startDelay = 0.1f;
        
        int workAreaNum = startAreaNum;
        
        while (workAreaNum != endAreaNum) {
	        CreatePackLevels(workAreaNum, levels_libraryJSON);
	        // Spreads the pack creation over frames, one pack every 0.1 seconds.
	        yield return new WaitForSeconds(startDelay);
	        workAreaNum += direction;
        }
        
	}
	
	IEnumerator CreateLevelPlaceholdersByPack() {
		
		TextAsset levels_data = Resources.Load("levels") as TextAsset;
        JSONObject levels_libraryJSON = new JSONObject(levels_data.text);
        
        currentLevelNum = PlayerModel.Instance.player.current_level;

		// On the first map load, the view centres on the highest unlocked level instead of the
		// last level played.
		if (AppConfig.Instance.mapFirstLoad) {
			currentLevelNum = PlayerModel.Instance.player.max_level;
			AppConfig.Instance.mapFirstLoad = false;
		}

		int currentAreaNum = currentLevelNum / 10;
		
		if ((currentAreaNum*10) != currentLevelNum) {
			currentAreaNum++;
		}
				
		int maxLevelNum = PlayerModel.Instance.player.max_level;
		int maxAreaNum = maxLevelNum / 10;
		
		if ((maxAreaNum*10) != maxLevelNum) {
			maxAreaNum++;
		}
		
		// Builds two areas on each side of the current one, within 1..maxAreaNum. Example: current
		// level 37 (area 4) with max_level 45 (max area 5) builds areas 2 to 5.
		int startAreaNum = currentAreaNum - 2;
		int endAreaNum = currentAreaNum + 2;
		
		if (startAreaNum < 1) {
			startAreaNum = 1;
		}
		
		if (endAreaNum > maxAreaNum) {
			endAreaNum = maxAreaNum;
		}	
		
		levelsAddedBottom = startAreaNum;
		levelsAddedTop = endAreaNum;
		
		int createdCounter = 0;	
				
		float startDelay = 0.1f;
				
		// Builds from the highest area down, one pack per frame.
		for (int workAreaNum=endAreaNum; workAreaNum>=startAreaNum; workAreaNum--) {
			CreatePackLevels(workAreaNum, levels_libraryJSON);
			
			// If the first (highest) pack did not hold the current level, the highest marker
			// stands in, so CreateMapNew can stop waiting.
			if (createdCounter == 0 && _current_level_placeholder == null) {
				_current_level_placeholder = _max_level_placeholder;
			}
			
			yield return new WaitForEndOfFrame();
			createdCounter++;
		}
		
		// The friend markers for locked levels are added a second after the unlocked packs.
		yield return new WaitForSeconds(1f);
		
		// The levels list is 0-based, so level i reads entry i-1. The loop runs from max_level+1
		// up to the last level in the file.
		for (int i=(PlayerModel.Instance.player.max_level+1); i<=levels_libraryJSON["levels"].list.Count; i++) {
			if (PlayerModel.Instance.friendsToLevels.ContainsKey(i)) {
				
				GameObject levelPlaceHolder = NGUITools.AddChild (levelsContainer.gameObject, levelPlaceHolder_pf);
				LevelPlaceholder placeholderCS = levelPlaceHolder.GetComponent<LevelPlaceholder>();
				
				// Only the first marker created for a level is recorded for later replacement.
				if(!_levelsFriends.ContainsKey(i)) {
					_levelsFriends[i] = placeholderCS;
				}
				
				JSONObject jsonLevelData = levels_libraryJSON["levels"].list[i-1];
				
				// The whole vector is scaled, so z is reset to -1 afterwards to keep markers in
				// front.
				Vector3 level_pos = new Vector3(jsonLevelData["x"].n, jsonLevelData["y"].n,0)*mapMulty;
				level_pos.z = -1.0f;
				
				placeholderCS.transform.parent = levelsContainer;
				placeholderCS.transform.localPosition = level_pos;								
				
				// The optional t field sets the avatar side: l, r or b; any other value leaves the
				// default.
				if (jsonLevelData["t"] != null) {
					if (jsonLevelData["t"].str == "l") {
						placeholderCS.avatarPosition = AvatarPosition.Left;
					}
					
					if (jsonLevelData["t"].str == "r") {
						placeholderCS.avatarPosition = AvatarPosition.Right;
					}
					
					if (jsonLevelData["t"].str == "b") {
						placeholderCS.avatarPosition = AvatarPosition.Bottom;
					}
				}
				
				placeholderCS.LookDisabled();
				placeholderCS.SetLevelId(i);				
				placeholderCS.ShowPhoto(PlayerModel.Instance.friendsToLevels[i].photo_Path, PlayerModel.Instance.friendsToLevels[i]);
			}
		}
	}
	
	void CreatePackLevels(int workAreaNum, JSONObject levels_libraryJSON) {
	
		// Area n covers levels 10n-9 to 10n, so area 3 covers 21 to 30, cut off at max_level.
		int startAreaLevelNum = (workAreaNum*10)-9;
		int endAreaLevelNum = workAreaNum*10;				
		
		if (endAreaLevelNum > PlayerModel.Instance.player.max_level) {
			endAreaLevelNum = PlayerModel.Instance.player.max_level;
		}
		
		GameObject placeholdersPack = NGUITools.AddChild (levelsContainer.gameObject, placeholdersPack_pf);
		// The pack prefab is only a source of ready-made markers. It is placed off screen, and
		// each marker used is moved under levelsContainer.
		placeholdersPack.transform.localPosition = new Vector3(Screen.width * 2, 0, 0);
		
		PlaceholdersPackManager packManager = placeholdersPack.GetComponent<PlaceholdersPackManager>();
		
		int workPackLevelNum = 0;
		
		for (int i=startAreaLevelNum; i<=endAreaLevelNum; i++) {
			
			// Markers are taken from the pack in order, so the prefab must hold at least ten.
			LevelPlaceholder placeholderCS = packManager.levels[workPackLevelNum];
			placeholderCS.transform.parent = levelsContainer;

			if(levels_libraryJSON["levels"].list.Count > i-1) {
			    JSONObject jsonLevelData = levels_libraryJSON["levels"].list[i-1];
				
				Vector3 level_pos = new Vector3(jsonLevelData["x"].n*mapMulty, jsonLevelData["y"].n*mapMulty, -1.0f);								
				placeholderCS.transform.localPosition = level_pos;
				
				if (jsonLevelData["t"] != null) {
					if (jsonLevelData["t"].str == "l") {
						placeholderCS.avatarPosition = AvatarPosition.Left;
					}
					
					if (jsonLevelData["t"].str == "r") {
						placeholderCS.avatarPosition = AvatarPosition.Right;
					}
					
					if (jsonLevelData["t"].str == "b") {
						placeholderCS.avatarPosition = AvatarPosition.Bottom;
					}
				}
			}else{
				Debug.LogWarning("Level "+i+" is not in levels.txt file");
			}
			
			NGUITools.SetActive(placeholderCS.gameObject, true);
			
			_levels[i] = placeholderCS;
			placeholderCS.SetLevelId(i);
			
			placeholderCS.MouseClick += StartLevel;
			
			if (i == PlayerModel.Instance.player.max_level) {				
				// Stars are keyed by level number minus one. Stars recorded for the max level mean
				// it is already completed.
				if(PlayerModel.Instance.player.stars.ContainsKey(i-1)){
					placeholderCS.ShowStars(PlayerModel.Instance.player.stars[i-1]);
					placeholderCS.LookNormal();
					
					// When the batching limit equals max_level, the more-levels sign goes at the
					// next level's spot, or 100 file units right of the last level if the file has
					// no next entry.
					if(AppConfig.Instance.LEVEL_BATCHING_MAX > 0 && AppConfig.Instance.LEVEL_BATCHING_MAX == PlayerModel.Instance.player.max_level){						
						if(levels_libraryJSON["levels"].list.Count > i) {
							JSONObject jsonLevelData = levels_libraryJSON["levels"].list[i];							
							moreLevelsSign.transform.localPosition = new Vector3(jsonLevelData["x"].n, jsonLevelData["y"].n,10.0f)*mapMulty;
						}else{							
							JSONObject jsonLevelDataPrev = levels_libraryJSON["levels"].list[i-1];
							moreLevelsSign.transform.localPosition = new Vector3(jsonLevelDataPrev["x"].n+100, jsonLevelDataPrev["y"].n,10.0f)*mapMulty;
						}
						NGUITools.SetActive(moreLevelsSign, true);
					}
										
				}else{
					placeholderCS.ShowStars(0);
					placeholderCS.LookNew();
					// A newly reached level after level 1 stays hidden until ShowBaloon's jeep
					// reveals it.
					if(LevelModel.Instance.has_advanced_level && i >= 2){
						NGUITools.SetActive(placeholderCS.gameObject, false);
						StartCoroutine(ShowBaloon(i));	
					}										
				}					
			} else {
				if(PlayerModel.Instance.player.stars.ContainsKey(i-1)) {
					placeholderCS.ShowStars(PlayerModel.Instance.player.stars[i-1]);
				}
				
				placeholderCS.LookNormal();				
			}
			
			// The player's photo marks the current level; friends' photos mark other levels only.
			if(i == currentLevelNum){
				placeholderCS.ShowPhoto(PlayerModel.Instance.player.photo_Path, PlayerModel.Instance.player);
				_current_level_placeholder = placeholderCS;				
			}else{
				if(PlayerModel.Instance.friendsToLevels.ContainsKey(i)) {
					placeholderCS.ShowPhoto(PlayerModel.Instance.friendsToLevels[i].photo_Path, PlayerModel.Instance.friendsToLevels[i]);					
				}			
			}
			
			if(_max_level_placeholder == null){
				_max_level_placeholder = placeholderCS;
			}else{
				if(_max_level_placeholder.level_id < placeholderCS.level_id){
					_max_level_placeholder = placeholderCS;
				}				
			}
			
			workPackLevelNum++;
		}
	}
	
	private void CreateGates() {
		if (PlayerModel.Instance.player != null && PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if (AppModel.Instance.areas_library == null) {
			Debug.LogWarning("AppModel.Instance.areas_library is NULL");
			return;
		}
		
		// Resets the gates dictionary; the loop below claims the next area rather than building
		// gate objects.
		_gates = new Dictionary<string, Gate>();
		
		TextAsset gates_data = Resources.Load("gates") as TextAsset;
        JSONObject gates_libraryJSON = new JSONObject(gates_data.text);                
        
		foreach (JSONObject vo in gates_libraryJSON["gates"].list) {
			int num = (int)vo["num"].n;
			
			// Stops at the first gate whose area number is beyond the known areas.
			if (AppModel.Instance.areas_library.Count <= (num-1)) {
				break;
			}
			
			AreaVO currentArea = AppModel.Instance.areas_library[num-1];
			
			if (currentArea.owned) {
				AreaVO nextArea = null;
				
				if (AppModel.Instance.areas_library.Count > num) {
					nextArea = AppModel.Instance.areas_library[num];
				}
				
				bool trigger_nextArea = false;
				
				if (nextArea != null && nextArea.owned) {
					trigger_nextArea = true;
				}else{
					trigger_nextArea = false;
				}
				
				// Claims the next area only when it is not owned, the player stands on the last
				// level of this area with at least one star, and the batching limit (0 meaning
				// none) is above max_level.
				if(!trigger_nextArea){
					if(
						currentArea.levels_library.Count > 0 &&
						PlayerModel.Instance.player.max_level == currentArea.levels_library[currentArea.levels_library.Count-1].number &&
						PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.max_level-1)){
						if(PlayerModel.Instance.player.stars[PlayerModel.Instance.player.max_level-1] > 0){
							if(AppConfig.Instance.LEVEL_BATCHING_MAX == 0 || (AppConfig.Instance.LEVEL_BATCHING_MAX > 0 && AppConfig.Instance.LEVEL_BATCHING_MAX > PlayerModel.Instance.player.max_level)){
								ClaimArea(null);
							}
						}
					}
				}
			}
		}
	}
	
	private void CreateChests() {

		TextAsset chests_data = Resources.Load("chests") as TextAsset;
        JSONObject chests_libraryJSON = new JSONObject(chests_data.text);				
        
		foreach (JSONObject vo in chests_libraryJSON["chests"].list) {
			int num = (int)vo["num"].n;
			
			// Chests appear only for owned areas that have a TREASURES entry.
			if (num <= AppConfig.Instance.TREASURES.Count && AppModel.Instance.areas_library[num-1].owned) {
				GameObject chestObj = NGUITools.AddChild (levelsContainer.gameObject, chest_pf);
				Vector3 chestPos = new Vector3(vo["x"].n, vo["y"].n,0)*mapMulty;
				chestPos.z = -1.0f;
				chestObj.transform.localPosition = chestPos;
				
				Chest chestCS = chestObj.GetComponent<Chest>();
				
				chestCS.Descripion(AppConfig.Instance.TREASURES[num-1].stars);
				
				chestCS.Unlock();
				// A chest opens once the player's total stars reach its requirement.
				if (PlayerModel.Instance.player.overall_stars >= AppConfig.Instance.TREASURES[num-1].stars) {
					chestCS.Open();
				}
				
				_chests[num.ToString()] = chestCS;
				
				if (LevelModel.Instance.is_treasure_won) {
					TreasureVO treasure = AppConfig.Instance.TREASURES[num-1];
					
					// A won treasure is thrown from the first chest whose requirement is within
					// three stars of the player's total. Example: requirement 30 matches totals 27
					// to 33. Clearing the flag and breaking limits this to one chest.
					if ((treasure.stars -3) <= PlayerModel.Instance.player.overall_stars && (treasure.stars + 3) >= PlayerModel.Instance.player.overall_stars) {
						StartCoroutine(ThrowTreasue(chestCS, treasure));
						LevelModel.Instance.is_treasure_won = false;
						break;
					}
				}
			}
		}
	}
	
	IEnumerator ShowBaloon(int maxLevelNum) {
		// Waits a second so the markers exist before the jeep runs between them.
		yield return new WaitForSeconds(1);

		GameObject jeep = NGUITools.AddChild(levelsContainer.gameObject, jeep_pf);
		jeep.transform.localScale *= placeHoldersMulty;
		JeepAnimation ja = jeep.GetComponent<JeepAnimation>();
		// Expects markers for both this level and the one before it in _levels.
		ja.RunJeep(_levels[maxLevelNum].transform, _levels[maxLevelNum-1].transform);
		
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("jeep"));
		}
		
		// Clears the flag so the next map build does not hide and animate the level again.
		LevelModel.Instance.has_advanced_level = false; 
	}
	
	IEnumerator ThrowTreasue(Chest chest, TreasureVO treasure) {
		yield return new WaitForSeconds(2);

		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("chest"));
		}
		
		// Throws one coin object per five coins of the award; for example, 50 coins gives 10
		// throws.
		float coins = treasure.coins / 5;
		
		for (int i = 0; i < coins; i++) {
			ThrowCoins(5, chest.transform.localPosition, false);
		}
		
		Vector3 pos = chest.gameObject.transform.localPosition;
		
		// Moves the map so the chest sits half a screen width (scaled by dialogsMulty) from the
		// left, bringing the coins into view.
		Vector3 center_point = new Vector3(-pos.x, -chest.gameObject.transform.localPosition.y, 0);
		center_point.x = center_point.x + Screen.width * 0.5f *  AppConfig.Instance.dialogsMulty;
		
		gameObject.transform.localPosition = center_point;
	}
		
	private void ThrowCoins(int coins, Vector3 point, bool spent = true) {		
		GameObject coin = NGUITools.AddChild (levelsContainer.gameObject, coin_pf);
		
		_coins_award.Add(coin);
		
		coin.transform.localPosition = point;
		
		int mul = 1;
		
		// Coins on the right of the origin fly left, and coins on the left fly right.
		if (point.x > 0) {
			mul = -1;
		}

		// First hop: 40 to 60 units sideways and 20 to 40 up, over 0.1 seconds.
		Vector3 next_point = new Vector3 (UnityEngine.Random.Range((point.x + 40*mul), (point.x + 60*mul)), UnityEngine.Random.Range ((point.y + 20), (point.y + 40)), 0);

		TweenPosition tween = coin.GetComponent<TweenPosition> ();
		
		if (tween != null) {
			tween.duration = 0.1f;
			tween.delay  = 0;
			tween.method = UITweener.Method.EaseIn;
			tween.from   = point;
			tween.to	 = next_point;
        	tween.onFinished += OnThrowCoinFinished;
			
			tween.Reset();
			tween.enabled = true;
		}  else {
			OnThrowCoinFinished(null);
		}
	}
	
	void OnThrowCoinFinished(UITweener tween) {
		
		TweenPosition tween_cs = tween.gameObject.GetComponent<TweenPosition>();
		
		Vector3 current_point = tween_cs.gameObject.transform.localPosition;
		
		int mul = 1;
		
		if (current_point.x > 0) {
			mul = -1;
		}
		
		// Second hop: 40 to 60 more units sideways and 20 to 40 down.
		Vector3 next_point = new Vector3 (UnityEngine.Random.Range((current_point.x + 40*mul), (current_point.x + 60*mul)), UnityEngine.Random.Range ((current_point.y - 20), (current_point.y - 40)), 0);
		
        if (tween_cs != null) {
			// Unhooks this handler before hooking the next one, so the same tween does not run
			// this step again when it finishes.
			tween.onFinished -= OnThrowCoinFinished;
				
			tween_cs.duration = 0.1f;
			tween_cs.delay  = 0;
			tween_cs.method = UITweener.Method.EaseIn;
			tween_cs.from   = current_point;
			tween_cs.to	 = next_point;
			tween_cs.onFinished += OnThrowCoinOut;
			
			tween_cs.Reset();
			tween_cs.enabled = true;
        } else {
			OnThrowCoinOut(null);
		}
	}
	
	void OnThrowCoinOut(UITweener tween) {
		if (tween != null) {
			tween.onFinished -= OnThrowCoinOut;
			
			// Each landed coin schedules one collection three seconds later. Each collection takes
			// one coin from the queue, so coins leave in throw order.
			Invoke("CollectCoinsInvoke", 3.0f);
		}
	}
	
	void CollectCoinsInvoke() {
		CollectCoins(null);
	}
	
	void CollectCoins(ClickSenderEvent cse) {
		
		// если пришел не пустой cse - пихаем ту монетку, которую схавал юзер
		GameObject takenCoin = null;
		
		// A click event collects the clicked coin. Otherwise the oldest queued coin is removed and
		// collected.
		if(cse != null){
			takenCoin = cse.clicked_game_object;
		}else if (_coins_award.Count > 0) {
			takenCoin = _coins_award[0];
			_coins_award.RemoveAt(0);
		}
		
		if (takenCoin != null) {
			TweenPosition tween_cs = takenCoin.GetComponent<TweenPosition>();
		
			Vector3 current_point = tween_cs.gameObject.transform.localPosition;
			
			// Moves the coin half a screen left and half a screen up from where it lies, fading it
			// out over one second.
			float screenLeft = current_point.x - Screen.width*0.5f*AppConfig.Instance.pixelSize;
			float screenTop = current_point.y + Screen.height*0.5f*AppConfig.Instance.pixelSize;
			
			Vector3 next_point = new Vector3 (screenLeft, screenTop, 0);
			
			TweenAlpha.Begin(takenCoin, 1f, 0f);
			
	        if (tween_cs != null) {
				tween_cs.duration = 1;
				tween_cs.method = UITweener.Method.EaseIn;
				tween_cs.from   = current_point;
				tween_cs.to	 = next_point;
				tween_cs.onFinished += OnCollectCoinsFinish;
				
				tween_cs.Reset();
				tween_cs.enabled = true;
	        } else {
				OnCollectCoinsFinish(null);
			}
		}
	}
	
	void OnCollectCoinsFinish(UITweener tween) {
		
		if (tween != null) {
			tween.onFinished -= OnCollectCoinsFinish;
			
			// Each collected coin adds 5 to cash. For example, ten coins add 50.
			PlayerModel.Instance.player.cash += 5;
			PlayerModel.Instance.Updated();
		}
	}
	
	/// <summary>
	/// Tweens this object to a local point over 0.4 seconds. iTween then sends PlayerCanContinue by
	/// name to this object.
	/// </summary>
	private void ZoomToPoint(Vector3 point){
		Hashtable ht = new Hashtable();
		
		ht.Add("position", point);
		ht.Add("islocal", true);
		ht.Add("time", 0.4f);
		ht.Add("easetype", iTween.EaseType.linear);
		ht.Add("oncomplete", "PlayerCanContinue");
		ht.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(gameObject, ht);
	}
	
	private void PlayerCanContinue(){
			
	}
	
	public void UpdateLivesFromServer() {
		// The RemoteManager is configured for AMF on first use; ClaimArea shares the same setup.
		if (_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader ("Content-Type", "application/x-amf");
			_remote_manager.AddHeader ("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		Amf3Array data = new Amf3Array();		
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, data);
		request.successHandler += OnRefreshLivesSuccess;
		request.failHandler += OnRefreshLivesFail;
		
		_remote_manager.Call(request);
	}
	
	private void OnRefreshLivesSuccess(object data) {
		if (data != null) {
			object o = ((AMFResponse)data).body.Content;
			
			// The server's lives value can be fractional. The whole part is the usable lives.
			double lives = System.Math.Floor((double)Resolver.Resolve(o, "lives"));
			
			PlayerModel.Instance.player.lives = (int) lives;
			PlayerModel.Instance.player.life_slots = (int) Resolver.Resolve(o, "lifeSlots");
			
			// Example: lives 2.25 with LIFE_REFILL_TIME 1800 means 450 of the refill has passed,
			// so the next life comes 1350 after current_time.
			if(PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
				double time_refill = ((double) Resolver.Resolve(o, "lives") - (int)lives)*AppConfig.Instance.LIFE_REFILL_TIME;
				time_refill = AppConfig.Instance.LIFE_REFILL_TIME - time_refill;
				time_refill = System.Math.Round(time_refill);
				time_refill = ChronoModel.Instance.current_time+time_refill;				
				ChronoModel.Instance.life_refill_time = (int) time_refill;
			} else {
				ChronoModel.Instance.life_refill_time = 0;
			}
			
			int free_lifes = 0;
			var sFreeLives = Resolver.Resolve(o, "freeLives").ToString();
			// A freeLives value that does not parse as an integer becomes 0.
			Int32.TryParse(sFreeLives, out free_lifes);
			ChronoModel.Instance.SetUnlimitedLivesTime(free_lifes);
			
			ChronoModel.Instance.InitTimer();
		}
		
		// Listeners are notified even when the response had no data.
		PlayerModel.Instance.Updated();
	}
	
	private void OnRefreshLivesFail(object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	void ClaimArea(ClickSenderEvent cse) {
		// An area number used as an index here picks the area after the one holding max_level,
		// since OnClaimAreaSuccess treats area numbers as 1-based.
		LevelVO lastLevel = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];		
		
		AreaVO currentArea = null;
		// If no next area exists, a message and the more-levels sign are shown, and no request is
		// sent.
		if (AppModel.Instance.areas_library.Count > lastLevel.area) {
			currentArea = AppModel.Instance.areas_library[lastLevel.area];
		}else{
			
			_pop_ups_controller_cs.ShowPanel("simple_message");

			TextAsset levels_data = Resources.Load("levels") as TextAsset;
		    JSONObject levels_libraryJSON = new JSONObject(levels_data.text);

			if(levels_libraryJSON["levels"].list.Count > PlayerModel.Instance.player.max_level) {
			    JSONObject jsonLevelData = levels_libraryJSON["levels"].list[PlayerModel.Instance.player.max_level];
				moreLevelsSign.transform.localPosition = new Vector3(jsonLevelData["x"].n, jsonLevelData["y"].n,10.0f)*mapMulty;				
			}else{
				JSONObject jsonLevelDataPrev = levels_libraryJSON["levels"].list[PlayerModel.Instance.player.max_level-1];
				moreLevelsSign.transform.localPosition = new Vector3(jsonLevelDataPrev["x"].n+100, jsonLevelDataPrev["y"].n,10.0f)*mapMulty;
			}
			NGUITools.SetActive(moreLevelsSign, true);
			return;
		}
		
		if (_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader ("Content-Type", "application/x-amf");
			_remote_manager.AddHeader ("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		Amf3Array data = new Amf3Array();
		// The request sends the number of the area being claimed.
		data.DenseArray.Add(currentArea.number);
		
		AMFRequest request = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.CLAIM_AREA_METHOD, data);
						
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationUnlock"));
		}
		
		request.successHandler += OnClaimAreaSuccess;
		request.failHandler += OnClaimAreFail;
		
		_remote_manager.Call(request);
	}
	
	void OnClaimAreaSuccess(object data) {
		if (PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if (data != null) {
			object o = ((AMFResponse)data).body.Content;
			
			Amf3Array nextAreaLevels = (Amf3Array) Resolver.Resolve(o, "nextAreaLevels");
			int length = nextAreaLevels.DenseArray.Count;
			
			LevelVO vo = null;
			
			LevelVO lastLevel = null;
			
			if (AppModel.Instance.levels_library.Count > 0) {
				lastLevel = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count - 1];
			}
			
			AreaVO currentArea = null;
			
			for (int i = 0; i<length; i++) {
				Amf3Object item = (Amf3Object) nextAreaLevels.DenseArray[i];
				
				vo = new LevelVO();				
				vo.FillData(item);
				
				// Adds only levels beyond the last known one, so a repeated response adds nothing
				// twice.
				if (lastLevel == null || vo.number > lastLevel.number) {
					AppModel.Instance.levels_library.Add(vo);
					currentArea = AppModel.Instance.areas_library[vo.area - 1];
					
					if (currentArea != null) {
						currentArea.levels_library.Add(vo);
					}
				}
			}
			
		}
		
		// The area after max_level's area is marked owned. max_level must be raised before
		// EnableNextLevel, which builds the marker for the new top level.
		LevelVO lastLevelActive = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level - 1];		
		
		AreaVO currentAreaActive = AppModel.Instance.areas_library[lastLevelActive.area];

		currentAreaActive.owned = true;
		
		PlayerModel.Instance.player.max_level++;
		
		PlayerModel.Instance.Updated();
		
		// Passes the unlocked area as a 0-based index.
		FacebookController.Instance.DoUnlockZoneCall(currentAreaActive.number - 1);
		
		EnableNextLevel();
		Panels();
	}
	
	private void OnClaimAreFail(object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	private void StartLevel(int level_id) {
		if (!_double_touch) {
			
			if(_pop_ups_controller_cs.Audio_Source) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationClick"));
			}
			
			LevelModel.Instance.current_level = level_id;
			
			// Levels beyond the loaded library leave LevelModel.level null.
			if (AppModel.Instance.levels_library.Count > (level_id - 1)) {
				LevelModel.Instance.level  = AppModel.Instance.levels_library[level_id - 1];
				
			} else {
				LevelModel.Instance.level  = null;
			}
			
			PlayerModel.Instance.player.current_level = level_id;
			
			// Level data is filled in only when the level has no mode set yet.
			if (LevelModel.Instance.level != null && string.IsNullOrEmpty(LevelModel.Instance.level.mode)) {
				LevelModel.Instance.level.InitLevelData();
			}
			
			// An unlimited-lives time of -1 means none is active. With no lives and no unlimited
			// time, the life panel opens instead.
			if (PlayerModel.Instance.player.lives > 0 || ChronoModel.Instance.unlimited_lifes_time > -1) {
				if (AppConfig.Instance.isTablet()) {
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle_tablet");
				} else {
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle");
				}
			} else {
				_pop_ups_controller_cs.ShowPanel("life");
			}
		}
	}
	
	void OnDisable() {
	}
	
	/// <summary>
	/// Only stores the value; nothing in this class reads it.
	/// </summary>
	public void SetDepth(int my_depth) {
		min_depth = my_depth;
	}
}
