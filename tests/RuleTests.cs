/*
 * Checks the lower-level rules that the feature tests depend on: song parsing, store prices,
 * loading saved progress, what ends a game, and note timing. Song writes a song as JSON, giving
 * its verses speeds 5, 6 and so on. GetSong registers that JSON as song id 4 in the loaded-song
 * list and parses it with SongController.GetSong. The remaining tests drive the game with the same
 * commands as the feature tests and compare printed note lines or saved prefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest {

	/// <summary>
	/// Each verse string becomes one music entry with baseBeats 0.5 and a speed of 5 plus its
	/// index, so the second verse has speed 6.
	/// </summary>
	static string Song(params string[] verses){
		return "{\"musics\":[" + string.Join(",", verses.Select((v, i) => "{\"baseBeats\":0.5,\"speed\":" + (5 + i) + ",\"scores\":[" + v + "]}")) + "]}";
	}

	/// <summary>
	/// Adds the data as id 4, after the three menu songs, and returns the parsed verses keyed by
	/// index.
	/// </summary>
	Dictionary<int, VerseOf> GetSong(string data){
		SongController.listLoadedSongDatas.Add(new SongData { id_song = 4, song_data = data });
		return SongController.GetSong(4);
	}

	[Fact]
	public void GetSong_gives_each_tile_its_code_notes_and_as_many_accompaniment_notes_as_rows(){
		Start();
		Dictionary<int, VerseOf> song = GetSong(Song(
			"\"c4[L],(c4.e4)[K],0.2(c4.e4.g4)[KL],d4[M],e4[M],g4[J]\",\"c3[L],d3[L],e3[L],f3[L],g3[L],a3[L],b3[L],c4[L],0.1(d4.g4)[L],e4[L],f4[L]\"",
			"\"e4[KL],g4[L]\",\"c2[KL],d2[L]\""));
		// Traced through the first verse, the codes L, K, KL, M, M take 1, 2, 3, 1 and 0
		// accompaniment notes, and the last tile, J, takes the remaining four.
		List<Note> tiles = song[0].listFirstHand;
		Assert.Equal(new[] { "L", "K", "KL", "M", "M", "J" }, tiles.Select(n => n.cod));
		Assert.Equal(new[] { "c4", "c4.e4", "c4.e4.g4", "d4", "e4", "g4" }, tiles.Select(n => string.Join(".", n.listNotesFirstHand)));
		// The 0.2 prefix on the third tile becomes its delay between melody notes; tiles with no
		// prefix get 0.
		Assert.Equal(new[] { 0, 0, 0.2f, 0, 0, 0 }, tiles.Select(n => n.time_delay_for_firsthand_notes));
		Assert.Equal(new[] { "c3", "d3 e3", "f3 g3 a3", "b3", "", "c4 0.1(d4.g4) e4 f4" }, tiles.Select(n => string.Join(" ", n.listSecondNotes.Select(s => s.note))));
		Assert.Equal(2, song.Count);
		Assert.Equal(6, song[1].speed);
		Assert.Equal("0.5", song[1].baseBeats);
		Assert.Equal("e4", song[1].listFirstHand[0].listNotesFirstHand[0]);
		// The KL tile of the second verse gets c2 and two empty entries for its three rows, so the
		// join gives "c2" followed by two spaces.
		Assert.Equal(new[] { "c2  ", "d2" }, song[1].listFirstHand.Select(n => string.Join(" ", n.listSecondNotes.Select(s => s.note))));
	}

	[Fact]
	public void GetSong_fails_on_an_accompaniment_shorter_than_the_tiles(){
		Start();
		// The two tiles need 1 + 2 accompaniment notes but only two are given, so parsing throws.
		Assert.Throws<ArgumentOutOfRangeException>(() => GetSong(Song("\"c4[L],e4[K]\",\"c3[L],d3[L]\"")));
	}

	[Theory]
	[InlineData(2, 150)]
	[InlineData(4, 300)]
	public void A_price_is_found_by_id_and_an_id_past_the_list_gives_the_last(int id, int price){
		Start();
		Assert.Equal(price, game.core.GetStorePriceFromId(id));
	}

	[Theory]
	[InlineData(null, "stars 0  [play 1]", "stars 0  [buy 2]")]
	[InlineData("2,True^1,True^0,False^", "stars 2  [play 1]", "stars 1  [play 2]")]
	[InlineData("3,True^3,True^", "stars 0  [play 1]", "stars 0  [buy 2]")]
	public void Saved_progress_loads_and_a_first_start_or_a_short_save_starts_over(string saved, string song_1, string song_2){
		if(saved != null) PlayerPrefs.SetString("SongsData", saved);
		string screen = Start();
		Assert.Contains("Ode to Joy - Ludwig van Beethoven  " + song_1, screen);
		Assert.Contains("Little Star - Traditional  " + song_2, screen);
		Assert.Equal(saved ?? "0,True^0,False^0,False^", PlayerPrefs.GetString("SongsData"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void A_touch_on_an_empty_lane_or_an_untouched_tile_at_the_bottom_ends_the_game(bool finger){
		PlayerPrefs.SetInt("total_score", 100);
		Start();
		Play();
		Tap(Next());
		Tap(Next());
		// A touch on an empty lane misses at once; without a touch the test waits until an
		// untouched tile reaches the bottom and the note-miss effect shows.
		string screen = finger ? Do(EmptyLane()) : Do("wait 0.05");
		while(!finger && !screen.Contains("effect")) screen = Do("wait 0.05");
		Assert.Contains("effect " + (finger ? "finger miss" : "note miss"), screen);
		Assert.Contains("sound game over", printed.ToString());
		Assert.Contains("== game over ==  Ode to Joy  stars 0  score 2", Do("wait 2"));
		// The two points scored are added to the saved 100, giving 102.
		Assert.Equal(102, PlayerPrefs.GetInt("total_score"));
		Do("wait 1");
		// A second later, no miss effect object is still active.
		Assert.DoesNotContain(Host.objects, o => o.name.EndsWith(" miss") && o.activeInHierarchy);
	}

	[Theory]
	[InlineData("")]
	[InlineData("ru-RU")]
	public void A_chord_sounds_at_once_and_a_delay_token_one_note_after_another(string culture){
		// ru-RU uses a decimal comma, so this case checks that the song's delay tokens still parse
		// under that culture.
		CultureInfo.CurrentCulture = new CultureInfo(culture);
		Start();
		Play();
		NodeData chord = PlayTo(nd => nd.mc_Note.listNotesFirstHand.Count == 2);
		printed.GetStringBuilder().Clear();
		Tap(chord);
		// The two-note chord prints both melody notes and their accompaniment in the same touch,
		// with no wait.
		Assert.Equal("note d4\nnote g3\nnote g2\nnote d3\n", printed.ToString());
		NodeData tile = PlayTo(nd => nd.mc_Note.listNotesFirstHand.Count > 2);
		printed.GetStringBuilder().Clear();
		Tap(tile);
		// With a delay token, only the first melody note sounds at the touch, together with its
		// accompaniment; each further note follows after one 0.2 s wait.
		Assert.Equal("note c4\nnote c3\n", printed.ToString());
		Do("wait 0.2");
		Assert.Equal("note c4\nnote c3\nnote e4\n", printed.ToString());
		Do("wait 0.2");
		Assert.Equal("note c4\nnote c3\nnote e4\nnote g4\n", printed.ToString());
	}
}
