/*
 * Drives each feature end to end through the GameTest helpers. A test seeds PlayerPrefs where it
 * needs saved state, calls Start to build the scene, and issues typed commands through Do, Tap,
 * AutoPlay or Miss. It then checks the returned screen text, the console output, PlayerPrefs, or
 * fields of the built game. Each test gets its own temporary data folder from the base
 * constructor, so a second Start within one test rebuilds the game over the same saved data, which
 * is how persistence across a restart is checked.
 */
using UnityEngine;
using Xunit;

// One test a job, as a user does it from the player.
public class JobTests : GameTest {

	[Fact]
	public void Start_lists_the_songs_with_saved_progress_and_the_total(){
		// The total has to be saved before Start, because the menu reads it while the game is
		// built.
		PlayerPrefs.SetInt("total_score", 120);
		string screen = Start();
		Assert.Contains("== menu ==  total score 120", screen);
		Assert.Contains("1. Ode to Joy - Ludwig van Beethoven  stars 0  [play 1]", screen);
		Assert.Contains("2. Twinkle, Twinkle, Little Star - Traditional  stars 0  [buy 2] x150", screen);
		Assert.Contains("3. Jingle Bells - James Lord Pierpont  stars 0  [buy 3] x300", screen);
		Assert.Equal(3, game.menu.listSongItems.Count);
	}

	[Fact]
	public void Play_lays_the_first_tiles_and_the_camera_moves_from_the_first_touch(){
		Start();
		// The click alone leaves the menu on screen; the playing screen appears only after the
		// one-second wait, which is why Play sends both commands.
		Assert.Contains("== menu ==", Do("click play 1"));
		Assert.Contains("sound click", printed.ToString());
		Assert.Contains("== playing ==  score 0", Do("wait 1"));
		Assert.Equal(10, game.play_map.listNodesInWork.Count);
		// The camera stays at 0 until the first tile is touched.
		Assert.Equal(0, Camera.main.transform.position.y);
		NodeData first = Next();
		Tap(first);
		Do("wait 1");
		// One second after the touch the camera has risen to about 5, within a tolerance of 0.1.
		Assert.Equal(5, Camera.main.transform.position.y, 0.1);
		// Plays until the first tile is recycled into the buffer list; the in-work count is still
		// 10 afterwards, so each recycled tile is replaced.
		AutoPlay(() => game.play_map.listNodesBuffer.Contains(first));
		Assert.Equal(10, game.play_map.listNodesInWork.Count);
	}

	[Fact]
	public void A_touched_tile_scores_plays_its_notes_and_fades_once(){
		Start();
		Play();
		NodeData first = Next();
		// The touch adds one point and prints the tile's melody note, then its accompaniment note.
		Assert.Contains("== playing ==  score 1", Tap(first));
		Assert.Contains("note e4\nnote c3", printed.ToString());
		Do("wait 0.1");
		Assert.True(first.spr.color.a < 1);
		// A second tap on the already faded tile must not score again, so the score stays at 1.
		Tap(first);
		Assert.Equal("1", game.core.score_GUI.text);
	}

	[Theory]
	[InlineData("K_0.5", 1, 3)]
	[InlineData("KL_0.5", 2, 5)]
	[InlineData("J_0.5", 3, 7)]
	public void Holding_a_long_tile_scores_each_point_passed_and_its_bonus_at_the_top(string code, int points, int bonus){
		// Each long-tile code is paired with its held points and its top bonus; for KL_0.5 the
		// score rises by 1 for the touch, plus 2, plus 5, which is 8 in all.
		Start();
		Play();
		NodeData tile = PlayTo(nd => nd.cod_id == code);
		int before = int.Parse(game.core.score_GUI.text);
		string screen = Tap(tile);
		// Waits up to 60 steps of 0.05 s, three seconds in all, because the hold needs time to
		// reach the top where the bonus shows.
		for(int i = 0; i < 60 && !screen.Contains("effect +" + bonus); i++) screen = Do("wait 0.05");
		Assert.Contains("effect +" + bonus, screen);
		Assert.Equal(before + 1 + points + bonus, int.Parse(game.core.score_GUI.text));
	}

	[Fact]
	public void Lifting_the_finger_ends_a_long_tile(){
		Start();
		Play();
		NodeData tile = PlayTo(nd => nd.cod_id == "K_0.5");
		int before = int.Parse(game.core.score_GUI.text);
		Tap(tile);
		// Releasing right after the touch keeps only the touch's point, with no held points and no
		// bonus.
		Assert.DoesNotContain("effect +3", Do("release", "wait 0.5"));
		Assert.Equal(before + 1, int.Parse(game.core.score_GUI.text));
	}

	[Fact]
	public void Stars_are_awarded_as_the_song_goes_on_and_the_menu_shows_the_best(){
		Start();
		Play();
		// Stops as soon as the first star is earned; the first star's animator then holds a
		// "start" trigger and the playing screen shows the count.
		AutoPlay(() => game.stars.GetCurrentStars() == 1);
		Assert.Contains("start", game.stars.anim_star_1.triggers);
		Assert.Contains("stars 1", game.Screen());
		Assert.Contains("== game over ==  Ode to Joy  stars 1", Miss());
		Assert.Contains("1. Ode to Joy - Ludwig van Beethoven  stars 1", Do("click menu", "wait 1"));
		// The saved progress string begins with song 1's best stars and its unlocked flag, and
		// entries are separated by '^'.
		Assert.StartsWith("1,True^", PlayerPrefs.GetString("SongsData"));
	}

	[Fact]
	public void After_the_last_tile_the_song_starts_over_faster_and_endless_shows_for_a_moment(){
		Start();
		Play();
		// isArcadaMode turns true once the last tile is passed. After that the endless banner
		// appears, the camera speed rises above 5, and the banner hides again while play goes on.
		AutoPlay(() => game.play_map.isArcadaMode);
		AutoPlay(() => game.core.endless.activeSelf);
		Assert.Contains("endless", game.Screen());
		Assert.True(game.core.mc_MoveCamera.GetSpeedBeats() > 5);
		AutoPlay(() => !game.core.endless.activeSelf);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Every_second_game_over_shows_an_ad_and_none_once_ads_are_removed(bool removed){
		// 20000 is exactly the remove-ads price, so in the removed case the purchase goes through.
		PlayerPrefs.SetInt("total_score", 20000);
		Start();
		if(removed) Do("click store", "click removeads");
		Play();
		// After the first game over no ad has been shown yet; the interstitial comes at the second
		// game over, and only when ads were not removed.
		Miss();
		Assert.DoesNotContain("ad:", printed.ToString());
		Do("click retry", "wait 1");
		Miss();
		Assert.Equal(!removed, printed.ToString().Contains("ad: an interstitial ad shows"));
	}

	[Fact]
	public void Retry_starts_the_same_song_again_from_its_first_tile(){
		Start();
		Play();
		Tap(Next());
		Miss();
		string screen = Do("click retry", "wait 1");
		Assert.Contains("== playing ==  score 0", screen);
		Assert.DoesNotContain("game over", screen);
		// The first tile is back at y = -1 and holds e4 again, which shows the retry rebuilt the
		// board from the song's start.
		Assert.Equal(-1, game.play_map.listNodesInWork[0].tr.position.y);
		Assert.Equal("e4", game.play_map.listNodesInWork[0].mc_Note.listNotesFirstHand[0]);
	}

	[Fact]
	public void Back_to_the_menu_clears_the_board_and_shows_the_new_total(){
		Start();
		Play();
		Tap(Next());
		Tap(Next());
		Miss();
		string screen = Do("click menu", "wait 1");
		// The two tapped tiles add 2 points to a starting total of 0.
		Assert.Contains("== menu ==  total score 2", screen);
		Assert.DoesNotContain("playing", screen);
		Assert.Empty(game.play_map.listNodesInWork);
	}

	[Fact]
	public void Buying_a_song_takes_its_price_and_stays_bought_after_a_restart(){
		PlayerPrefs.SetInt("total_score", 200);
		Start();
		// With 200 points, song 2 at 150 leaves 50, too little for song 3 at 300, so song 3 stays
		// a buy button; the later Start rebuilds the game from the same saved prefs.
		Assert.Contains("[play 2]", Do("click buy 2"));
		string screen = Do("click buy 3");
		Assert.Contains("[buy 3] x300", screen);
		Assert.Contains("total score 50", screen);
		screen = Start();
		Assert.Contains("[play 2]", screen);
		Assert.Contains("[buy 3] x300", screen);
		Assert.Contains("total score 50", screen);
	}

	[Fact]
	public void Removing_ads_takes_20000_points_and_closes_the_store(){
		PlayerPrefs.SetInt("total_score", 20050);
		Start();
		Assert.Contains("store: remove ads", Do("click store"));
		string screen = Do("click removeads");
		Assert.Contains("total score 50", screen);
		Assert.DoesNotContain("store:", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("Ads"));
		// With only 50 points left, the remove-ads click leaves the store open, and only close
		// hides it.
		Assert.Contains("store: remove ads", Do("click store", "click removeads"));
		Assert.DoesNotContain("store:", Do("click close"));
		Assert.Contains("total score 50", Start());
	}

	[Fact]
	public void The_sound_switch_silences_the_engine_sounds_and_outlives_a_restart(){
		Start();
		// Sound is switched off before the like click, so that click prints no click sound; the
		// off setting is still in place after the next Start.
		Assert.Contains("sound off", Do("click sound", "click like"));
		Assert.DoesNotContain("sound click", printed.ToString());
		Assert.Contains("sound off", Start());
		Assert.Contains("sound on", Do("click sound"));
	}

	[Fact]
	public void Rate_and_more_games_open_the_store_addresses(){
		Start();
		Do("click like", "click more");
		// Each button prints a click sound and then opens a store address: like opens the app
		// page, and more opens the publisher search.
		Assert.Contains("sound click\nopen market://details?id=com.BraveTra.PianoP4\nsound click\nopen market://search?q=pub:BraveTra", printed.ToString());
	}

	[Fact]
	public void The_banner_shows_what_the_client_loads_and_opens_its_address(){
		Assert.Contains("banner: more games", Start());
		Do("click banner");
		Assert.Contains("open market://search?q=pub:BraveTra", printed.ToString());
		// Emptying the banner list and running Init again leaves no banner button, so a click on
		// the banner reports that instead of opening an address.
		game.url.listBunnerDatas.Clear();
		game.url.Init();
		Assert.StartsWith("no banner button is shown", Do("click banner"));
	}

	[Fact]
	public void The_fps_counter_shows_the_frames_a_second(){
		Start();
		// Waiting one second lets the counter end the screen with 60 fps.
		Assert.EndsWith("60 fps", Do("wait 1"));
	}

	[Fact]
	public void The_back_key_quits(){
		Start();
		Do("key escape");
		// Host.quit records that the escape key asked the application to quit.
		Assert.True(Host.quit);
	}
}
