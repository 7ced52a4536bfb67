// Plays Unity's part for Piano II and no more: the scene that Unity would load, built in code and wired as its
// inspector would (missing art and sound are blank placeholders: named Sprites and AudioClips with no data),
// typed commands as touches and button presses, frames of game time, and the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes the only usable instance: it creates the scene and wires these fields, and Do and
/// Screen then reach the scripts through them.
/// </summary>
public class Game {

	public Core core;
	public Menu_GUI menu;
	public PlayMap play_map;
	public GameOver_GUI game_over;
	public Stars_GUI stars;
	public URLController url;
	public Text fps;

	// Each button: the object that shows it, and what its onClick calls.
	readonly Dictionary<string, KeyValuePair<GameObject, Action<int>>> buttons = new Dictionary<string, KeyValuePair<GameObject, Action<int>>>();

	/// <summary>
	/// Do returns this for an unknown first word, and the player prints it when a command's
	/// arguments are missing or its numbers are bad.
	/// </summary>
	public const string commands = "commands: touch X Y, move X Y, release, click NAME [N], wait S, key escape";

	/// <summary>
	/// The GameObject constructor adds the object to Host.objects, so it takes part in frames and
	/// raycasts as soon as it is made; x, y and z are local to parent, or world when parent is
	/// null.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0){
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// The component gets a new object of its own, named name, under parent.
	/// </summary>
	static T Add<T>(string name, Transform parent) where T : Component, new() {
		return Make(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// A button counts as shown exactly while its object is active in the hierarchy, so it follows
	/// its panel; a second Button of the same name replaces the first.
	/// </summary>
	void Button(string name, GameObject panel, Action<int> press){
		buttons[name] = new KeyValuePair<GameObject, Action<int>>(Make(name + " button", panel.transform), press);
	}

	// The scene, as Unity loads it at start: made, wired, awake, and its first frame run.
	public static Game Build(){
		// Statics outlive the scene, so a repeated Build clears them first; Host.Reset also
		// empties the object list and sets loaded false, so nothing made below awakes until
		// Host.Load.
		Host.Reset();
		SongController.listLoadedSongDatas.Clear();
		StaticUserData.score = 0;
		StaticUserData.total_score = 0;
		Game g = new Game();

		// Awake runs in the order of making: first what the scripts wait for, then Core, which loads the songs.
		Make("AudioCenter").AddComponent<AudioCenter>();
		g.url = Make("URLController").AddComponent<URLController>();
		Core core = g.core = Make("Core").AddComponent<Core>();
		Make("SaveManager").AddComponent<SaveManager>();
		GameObject sound_obj = Make("SoundController");
		SoundController sound = sound_obj.AddComponent<SoundController>();
		sound.source_hand = sound_obj.AddComponent<AudioSource>();
		sound.source_second_hand = sound_obj.AddComponent<AudioSource>();
		sound.menu_clip = new AudioClip { name = "click" };
		sound.gameover_clip = new AudioClip { name = "game over" };
		// Thirty-five note names, octave by octave: c2, d2 up to b2, then c3, and so on up to b6.
		for(int octave = 2; octave <= 6; octave++){
			foreach(char note in "cdefgab") sound.listNotesNames.Add(note.ToString() + octave);
		}
		Transform prefabs = Make("Prefabs").transform;
		// Children of this inactive object are not active in the hierarchy, so Host.Wake and
		// Host.Frame leave them asleep: they serve only as templates for Instantiate, whose root
		// copies are active and woken.
		prefabs.gameObject.SetActive(false);

		GameObject cam = Make("Main Camera", null, 0, 0, -10);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera>();
		// With the stub's orthographicSize of 5 and its 480 by 800 screen: height 10 and width 6
		// world units, so a lane is 1.5 wide.
		float height = camera.orthographicSize * 2, width = height * UnityEngine.Screen.width / UnityEngine.Screen.height, lane = width / 4;
		core.mc_MoveCamera = cam.AddComponent<MoveCamera>();
		for(int i = 0; i < 3; i++){
			// With those numbers the borders stand at x -1.5, 0 and 1.5, the three lines between
			// the four lanes of the -3 to 3 width, once in each list.
			core.mc_MoveCamera.listBgs_borders_1.Add(Make("border", null, (i - 1) * lane).transform);
			core.mc_MoveCamera.listBgs_borders_2.Add(Make("border", null, (i - 1) * lane).transform);
		}
		// Behind the tiles, over the whole screen: a touch on an empty lane is a miss.
		GameObject background = Make("background", cam.transform, 0, 0, 11);
		// The background shares layer 8 with the tiles, so one mask finds both; its world z is 1
		// (camera -10 plus 11) and a tile's is 0, so where both hold a point at the same distance
		// RaycastAll puts the tile first.
		background.layer = 8;
		background.AddComponent<BoxCollider2D>().size = new Vector2(width, height);

		g.play_map = core.mc_PlayMap = Make("PlayMap").AddComponent<PlayMap>();
		for(int i = 1; i <= 3; i++) g.play_map.listPokemonsSprites.Add(new Sprite { name = "tile " + i });
		// A pool of each tile, as many as the board holds at once; a row is a quarter of the screen, at the scale
		// that PlayMap.InitSizeGame gives the tiles.
		float scale = 1.1f * lane / 1.465f;
		string[] codes = { "L", "M", "K", "KL", "J" };
		int[] rows = { 1, 1, 2, 3, 4 };
		for(int c = 0; c < codes.Length; c++){
			// Ten of each of the five codes, fifty tiles in all. Sizes are divided by scale so
			// that, once scaled, a tile is one lane wide and rows quarters of the screen tall:
			// with a 1.5 lane, scale is about 1.126, the width about 1.332 and a row about 2.22.
			for(int i = 0; i < 10; i++) g.play_map.listNodesBuffer.Add(Tile(codes[c], rows[c], lane / scale, height / 4 / scale));
		}

		core.effect_finger_miss = Effect("finger miss", prefabs).gameObject;
		core.effect_note_miss = Effect("note miss", prefabs).gameObject;
		core.num_effect_3 = Effect("+3", null);
		core.num_effect_5 = Effect("+5", null);
		core.num_effect_7 = Effect("+7", null);
		// Three store items, ids 1 to 3, at prices 0, 150 and 300.
		int[] prices = { 0, 150, 300 };
		for(int i = 0; i < prices.Length; i++) core.listStoreDatas.Add(new StoreData { id_item = i + 1, price_item = prices[i] });
		core.endless = Make("endless");
		core.endless.SetActive(false);
		core.score_GUI = Add<Text>("score", null);
		core.score_GUI.gameObject.SetActive(false);
		core.sp_fader = Add<Image>("fader", null);
		// Transparent black, so the fader starts clear.
		core.sp_fader.color = new Color(0, 0, 0, 0);

		GameObject menu = Make("Menu");
		g.menu = core.mc_Menu_GUI = menu.AddComponent<Menu_GUI>();
		core.total_score_GUI = Add<Text>("total score", menu.transform);
		g.menu.song_item_ui = SongItemPrefab(prefabs);
		g.menu.content_screoll_ui = Make("content", menu.transform).transform;
		g.menu.banner_2 = Add<Image>("banner", menu.transform);
		g.menu.banner_2.gameObject.SetActive(false);
		GameObject store = Make("store", menu.transform);
		store.SetActive(false);
		// ads_store_obj is private, so it is set by reflection; if that field is renamed, GetField
		// returns null and this line throws.
		typeof(Menu_GUI).GetField("ads_store_obj", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g.menu, store);
		// These buttons ignore the number given with click.
		g.Button("like", menu, n => core.Like_btn());
		g.Button("more", menu, n => core.MoreGame_btn());
		g.Button("share", menu, n => core.SocialShare_btn());
		g.Button("sound", menu, n => sound.SoundSwitch());
		g.Button("store", menu, n => g.menu.OpenAds_Store());
		g.Button("removeads", store, n => core.RemoveAd_btn());
		g.Button("close", store, n => g.menu.CloseAds_Store());
		// The banner's button is its own image object, and it hands click's number on to
		// ClickToAds.
		g.buttons["banner"] = new KeyValuePair<GameObject, Action<int>>(g.menu.banner_2.gameObject, g.menu.ClickToAds);

		GameObject over = Make("GameOver");
		g.game_over = core.mc_GameOver_GUI = over.AddComponent<GameOver_GUI>();
		g.game_over.songName_txt = Add<Text>("song name", over.transform);
		g.game_over.star_1 = Add<Image>("star 1", over.transform);
		g.game_over.star_2 = Add<Image>("star 2", over.transform);
		g.game_over.star_3 = Add<Image>("star 3", over.transform);
		g.game_over.score_txt = Add<Text>("score", over.transform);
		g.game_over.total_score_txt = Add<Text>("total score", over.transform);
		g.Button("retry", over, n => core.Ratry_btn());
		g.Button("menu", over, n => core.BackTomenu_btn());
		// Hidden once its children are made; since Host.Load wakes only active objects, its
		// scripts awake when it is first shown.
		over.SetActive(false);

		GameObject panel = Make("Stars");
		g.stars = core.mc_Stars_GUI = panel.AddComponent<Stars_GUI>();
		g.stars.star_1 = Star(panel, 1, out g.stars.image_star_1, out g.stars.anim_star_1);
		g.stars.star_2 = Star(panel, 2, out g.stars.image_star_2, out g.stars.anim_star_2);
		g.stars.star_3 = Star(panel, 3, out g.stars.image_star_3, out g.stars.anim_star_3);

		// The publisher's store name, and the one banner that the scene gives the banner client.
		g.url.team_name = "BraveTra";
		g.url.listBunnerDatas.Add(new BunnerData { icon_sprite = new Sprite { name = "more games" }, game_url = "market://search?q=pub:BraveTra" });
		// Init calls this delegate, so the menu's UpdateBunners runs when the banner list is
		// handed on.
		g.url.loaded = g.menu.UpdateBunners;

		g.fps = Add<Text>("fps", null);
		// FPSCounter writes this text, which Screen prints last.
		g.fps.gameObject.AddComponent<FPSCounter>().fps_txt = g.fps;

		// Load sets loaded and wakes the active objects in the order of making; the one frame then
		// runs each live script's Start and first Update.
		Host.Load();
		Host.Frame();
		return g;
	}

	// A tile: its bottom at its position, one lane wide, on layer 8 and tagged "Note".
	static NodeData Tile(string code, int rows, float width, float row){
		// x -7 lies left of the visible -3 to 3, so a pooled tile is out of sight until it is
		// placed.
		GameObject tile = Make(code, null, -7);
		tile.layer = 8;
		tile.tag = "Note";
		tile.AddComponent<SpriteRenderer>();
		BoxCollider2D box = tile.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, rows * row);
		// The offset lifts the collider by half its height, so it runs from the tile's y up to
		// rows rows above it, the height of top_point.
		box.offset = new Vector2(0, rows * row / 2);
		NodeData nd = tile.AddComponent<NodeData>();
		// For example, code KL gives cod_id KL_0.5.
		nd.cod_id = code + "_0.5";
		nd.top_point = Make("top", tile.transform, 0, rows * row).transform;
		// Single-row tiles get a disabled AnimationUser; taller ones get a disabled shield and one
		// point at each inner row line, for three rows at row and 2 × row.
		if(rows == 1){
			nd.single_hide = tile.AddComponent<AnimationUser>();
			nd.single_hide.enabled = false;
		} else {
			nd.slize_top = Make("slize_top", tile.transform).transform;
			nd.shield_slize = Add<SpriteRenderer>("shield", tile.transform);
			nd.shield_slize.enabled = false;
			for(int i = 1; i < rows; i++) nd.listSecondHandPoints.Add(Make("point", tile.transform, 0, i * row).transform);
		}
		return nd;
	}

	// The miss effects are prefabs that remove themselves; the number effects stay in the scene.
	static ParticleSystem Effect(string name, Transform prefabs){
		GameObject go = Make(name, prefabs);
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.playOnAwake = prefabs != null;
		if(prefabs != null) go.AddComponent<FXAutoDestroy>();
		return ps;
	}

	/// <summary>
	/// The item's fields point at its own children; Object.Instantiate remaps them, so each copy's
	/// fields point at that copy's children.
	/// </summary>
	static GameObject SongItemPrefab(Transform prefabs){
		GameObject item = Make("song item", prefabs);
		SongItem si = item.AddComponent<SongItem>();
		si.songName = Add<Text>("name", item.transform);
		si.songDesc = Add<Text>("singer", item.transform);
		si.songNumber = Add<Text>("number", item.transform);
		si.left_block_active = Make("active", item.transform);
		si.left_block_passive = Make("passive", item.transform);
		si.play_btn = Make("play", item.transform);
		si.buy_btn = Make("buy", item.transform);
		si.songPrice = Add<Text>("price", si.buy_btn.transform);
		si.star_1 = Add<Image>("star 1", item.transform);
		si.star_2 = Add<Image>("star 2", item.transform);
		si.star_3 = Add<Image>("star 3", item.transform);
		return item;
	}

	/// <summary>
	/// Returns the star object and hands out its Image and Animator through the out parameters,
	/// which fill Stars_GUI's three fields for each star.
	/// </summary>
	static GameObject Star(GameObject panel, int number, out Image image, out Animator animator){
		GameObject star = Make("star " + number, panel.transform);
		image = star.AddComponent<Image>();
		animator = star.AddComponent<Animator>();
		return star;
	}

	// One command: its input for a frame (or the frames of a wait), then the screen.
	public string Do(string line){
		// A line with too few words throws IndexOutOfRangeException and a bad number
		// FormatException; the player catches both and prints commands.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string said = "";
		switch(w[0]){
		case "touch":
			// A new touch first lifts a finger that is still down, at its last position, so it
			// takes two frames: end, then begin.
			if(Input.touchCount > 0) Finger(TouchPhase.Ended, Input.mousePosition);
			Finger(TouchPhase.Began, new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)));
			break;
		case "move":
			Finger(TouchPhase.Moved, new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)));
			break;
		case "release":
			Finger(TouchPhase.Ended, Input.mousePosition);
			break;
		case "wait":
			// Sixty frames a second: wait 1.5 runs 90 frames and a negative wait runs none, and
			// the loop stops early once the game has quit.
			for(int i = Mathf.RoundToInt(float.Parse(w[1], CultureInfo.InvariantCulture) * 60); i > 0 && !Host.quit; i--) Host.Frame();
			break;
		// Any other key falls through to default and returns commands.
		case "key" when w.Length > 1 && w[1] == "escape":
			Host.Key(KeyCode.Escape);
			Host.Frame();
			break;
		case "click":
			said = Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 0);
			break;
		default:
			return commands;
		}
		// Click's refusal, if any, comes before the screen.
		return said + Screen();
	}

	/// <summary>
	/// One frame per input; at its end Host.Frame turns a Began or Moved touch into Stationary and
	/// drops an Ended one, so later frames see the finger held or gone.
	/// </summary>
	static void Finger(TouchPhase phase, Vector2 position){
		Host.Touch(phase, position);
		Host.Frame();
	}

	string Click(string name, int n){
		// For play and buy, n is the song's number counted from 1; a number out of range gives no
		// item.
		SongItem item = n >= 1 && n <= menu.listSongItems.Count ? menu.listSongItems[n - 1] : null;
		GameObject shown = name == "play" ? item?.play_btn : name == "buy" ? item?.buy_btn : buttons.ContainsKey(name) ? buttons[name].Key : null;
		// A button on a hidden panel, or play or buy without a valid song, is refused without
		// running a frame.
		if(shown == null || !shown.activeInHierarchy) return "no " + name + " button is shown\n";
		if(name == "play"){
			item.PlaySong();
		} else if(name == "buy"){
			item.OpenSong();
		} else {
			buttons[name].Value(n);
		}
		// One frame after the press lets the scripts' Update, timers and coroutines follow it.
		Host.Frame();
		return "";
	}

	public string Screen(){
		StringBuilder s = new StringBuilder();
		// Each panel is checked on its own by activeInHierarchy, so more than one section can
		// print.
		if(menu.gameObject.activeInHierarchy){
			s.AppendLine("== menu ==  total score " + core.total_score_GUI.text + "  sound " + (AudioListener.volume > 0 ? "on" : "off"));
			foreach(SongItem si in menu.listSongItems){
				string n = si.songNumber.text;
				s.AppendLine("  " + n + ". " + si.songName.text + " - " + si.songDesc.text + "  " + Stars(si.star_1.gameObject.activeSelf, si.star_2.gameObject.activeSelf, si.star_3.gameObject.activeSelf)
					+ "  " + (si.play_btn.activeSelf ? "[play " + n + "]" : "[buy " + n + "] " + si.songPrice.text));
			}
			if(menu.banner_2.gameObject.activeSelf) s.AppendLine("  banner: " + menu.banner_2.sprite.name);
			// The store counts as open while its close button is shown; the price text is fixed
			// here.
			if(buttons["close"].Key.activeInHierarchy) s.AppendLine("  store: remove ads for 20000 points");
		}
		if(core.score_GUI.gameObject.activeInHierarchy){
			s.AppendLine("== playing ==  score " + core.score_GUI.text + "  stars " + stars.GetCurrentStars() + (core.endless.activeSelf ? "  endless" : ""));
			foreach(NodeData nd in play_map.listNodesInWork){
				Vector3 bottom = ScreenPoint(nd.tr.position), top = ScreenPoint(nd.top_point.position);
				// Tiles wholly below or above the screen are left out.
				if(top.y < 0 || bottom.y > UnityEngine.Screen.height) continue;
				// A tile's position is its lane's middle, since its collider has no x offset, so
				// subtracting an eighth of the width gives the lane's left edge: a tile at x 60 on
				// the 480-wide screen shows 0-120.
				float x = bottom.x - UnityEngine.Screen.width / 8f;
				s.AppendLine("  tile " + nd.cod_id + " lane " + (nd.way + 1) + "  x " + Math.Round(x) + "-" + Math.Round(x + UnityEngine.Screen.width / 4f)
					+ " y " + Math.Round(bottom.y) + "-" + Math.Round(top.y) + (nd.isUse ? "  used" : ""));
			}
			// Every living particle system in the scene is listed, miss and number effects alike.
			foreach(GameObject go in Host.objects){
				ParticleSystem ps = go.GetComponent<ParticleSystem>();
				if(ps != null && ps.IsAlive()) s.AppendLine("  effect " + go.name);
			}
		}
		if(game_over.gameObject.activeInHierarchy){
			s.AppendLine("== game over ==  " + game_over.songName_txt.text + "  " + Stars(game_over.star_1.enabled, game_over.star_2.enabled, game_over.star_3.enabled) + "  score " + game_over.score_txt.text);
		}
		s.AppendLine("buttons: " + string.Join(" ", buttons.Where(b => b.Value.Key.activeInHierarchy).Select(b => "[" + b.Key + "]")));
		// The fps text ends the screen, with no line break after it.
		return s.Append(fps.text).ToString();
	}

	/// <summary>
	/// Counts the stars that are shown, so the result runs from 0 to 3.
	/// </summary>
	static string Stars(params bool[] shown){
		return "stars " + shown.Count(star => star);
	}

	// Where a point of the world is on the screen, in pixels from the bottom left.
	public Vector3 ScreenPoint(Vector3 world){
		Camera camera = Camera.main;
		Vector3 c = camera.transform.position;
		// k is pixels per world unit, 800 / 10 = 80, so world (1.5, 0) with the camera at the
		// origin is pixel (360, 400); z is dropped.
		float k = UnityEngine.Screen.height / (camera.orthographicSize * 2);
		return new Vector3((world.x - c.x) * k + UnityEngine.Screen.width / 2f, (world.y - c.y) * k + UnityEngine.Screen.height / 2f);
	}
}
