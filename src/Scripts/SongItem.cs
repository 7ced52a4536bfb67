/*
 * A menu row for one song. It shows up to three stars, switches between locked and unlocked
 * layouts, and passes play and buy presses to Core with its id_song.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour
{
	public Text songName;
	public Text songDesc;
	public Text songNumber;
	public Text songPrice;

	public GameObject left_block_active;
	public GameObject left_block_passive;

	public GameObject play_btn;
	public GameObject buy_btn;

	public Image star_1;
	public Image star_2;
	public Image star_3;

	public int id_song = 0;

	public int count_open_stars = 0;

	public bool isOpen = false;

	/// <summary>
	/// Stars 1 and 2 show for counts of at least 1 and 2; star 3 shows only at exactly 3, so a
	/// count of 4 shows two stars.
	/// </summary>
	public void InitStars(int _count)
	{
		count_open_stars = _count;

		star_1.gameObject.SetActive(false);
		star_2.gameObject.SetActive(false);
		star_3.gameObject.SetActive(false);

		if (_count >= 1)
			star_1.gameObject.SetActive(true);
		if (_count >= 2)
			star_2.gameObject.SetActive(true);
		if (_count == 3)
			star_3.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the active block and play button when the song is open, and the passive block and buy
	/// button when it is not.
	/// </summary>
	public void UpdateOpenStatus()
	{
		if(isOpen)
		{
			left_block_active.SetActive(true);
			left_block_passive.SetActive (false);

			play_btn.SetActive (true);
			buy_btn.SetActive (false);
		}
		else
		{
			left_block_active.SetActive(false);
			left_block_passive.SetActive (true);

			play_btn.SetActive (false);
			buy_btn.SetActive (true);
		}
	}

	public void PlaySong()
	{
		Core.GetInstance().Play_btn (id_song);
	}

	public void OpenSong()
	{
		Core.GetInstance().StoreBuy (id_song);
	}
}
