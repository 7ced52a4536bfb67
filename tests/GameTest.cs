using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the player does: the scene that player/ builds, driven by its typed commands, with its own
// PlayerPrefs folder and what the stand-ins print.
public abstract class GameTest : IDisposable {

	protected readonly StringWriter printed = new StringWriter();
	protected Game game;
	/// <summary>
	/// Kept so Dispose can put back the console and culture that tests replace.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly CultureInfo culture = CultureInfo.CurrentCulture;

	protected GameTest(){
		// Each test gets a new empty folder, so PlayerPrefs saved by one test never reach the
		// next.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("piano").FullName;
		Host.Reset();
		Console.SetOut(printed);
	}

	public void Dispose(){
		Console.SetOut(console);
		CultureInfo.CurrentCulture = culture;
		Directory.Delete(Application.persistentDataPath, true);
	}

	protected string Start(){
		game = Game.Build();
		return game.Screen();
	}

	protected string Do(params string[] commands){
		string screen = null;
		foreach(string command in commands) screen = game.Do(command);
		return screen;
	}

	protected void Play(){
		Do("click play 1", "wait 1");
	}

	protected NodeData Next(){
		return game.play_map.listNodesInWork.FirstOrDefault(nd => !nd.isUse);
	}

	protected float Bottom(NodeData nd){
		return game.ScreenPoint(nd.tr.position).y;
	}

	protected string Tap(NodeData nd){
		// Invariant formatting keeps the '.' decimal point when a test switches to a culture that
		// writes ',' instead. The touch lands 10 pixels above the point Bottom gives.
		return Do(FormattableString.Invariant($"touch {game.ScreenPoint(nd.tr.position).x} {Bottom(nd) + 10}"));
	}

	// Touches each tile as it comes low on the screen, until the condition holds.
	protected void AutoPlay(Func<bool> until){
		// The cap of 5000 steps makes a condition that never holds fail at the Assert below rather
		// than hang.
		for(int i = 0; i < 5000 && !until(); i++){
			NodeData nd = Next();
			if(nd != null && Bottom(nd) < 400) Tap(nd); else Do("wait 0.05");
		}
		Assert.True(until());
	}

	// Plays on to the first tile of that kind, and waits until it is low on the screen.
	protected NodeData PlayTo(Func<NodeData, bool> kind){
		AutoPlay(() => kind(Next()));
		NodeData tile = Next();
		while(Bottom(tile) > 300) Do("wait 0.05");
		return tile;
	}

	// A touch on a lane that holds no tile at the next tile's height.
	protected string EmptyLane(){
		float y = Bottom(Next()) + 10;
		// Lanes are 120 wide, with centres at 60, 180, 300 and 420. The ray only sees layer 8, and
		// First throws if every lane holds a Note.
		int x = Enumerable.Range(0, 4).Select(lane => lane * 120 + 60).First(lx => !Physics2D.Raycast(Camera.main.ScreenToWorldPoint(new Vector3(lx, y)), Vector2.zero, 0, 1 << 8).collider.CompareTag("Note"));
		return FormattableString.Invariant($"touch {x} {y}");
	}

	// A miss, then the game over and its ad.
	protected string Miss(){
		// The three seconds let the game over screen and its ad come up.
		return Do(EmptyLane(), "wait 3");
	}
}
