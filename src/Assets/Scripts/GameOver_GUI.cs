/*
 * Fills the game-over panel for the current song, showing as many stars as that song item has
 * opened. It then adds the round score to the total, shows the round score, resets it to zero and
 * saves the total.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver_GUI : MonoBehaviour {

	public Text songName_txt;

	public Image star_1;
	public Image star_2;
	public Image star_3;

	public Text score_txt;
	public Text total_score_txt;

	public void InitGameOver(){

		// current_song_id is 1-based here, and the items sit in load order.
		SongItem current_song_item = Core.GetInstance().mc_Menu_GUI.listSongItems[Core.GetInstance().current_song_id - 1];
		songName_txt.text = current_song_item.songName.text;

		star_1.enabled = false;
		star_2.enabled = false;
		star_3.enabled = false;

		if(current_song_item.count_open_stars == 1){
			star_1.enabled = true;
		}
		if(current_song_item.count_open_stars == 2){
			star_1.enabled = true;
			star_2.enabled = true;
		}
		if(current_song_item.count_open_stars == 3){
			star_1.enabled = true;
			star_2.enabled = true;
			star_3.enabled = true;
		}

        // The score is shown before it is reset; a second call would add 0 to the total.
        StaticUserData.total_score += StaticUserData.score;
        score_txt.text = StaticUserData.score.ToString();
        StaticUserData.score = 0;
		
        SaveManager.GetInstance().SM_setTotalScore(StaticUserData.total_score);
	}
}
