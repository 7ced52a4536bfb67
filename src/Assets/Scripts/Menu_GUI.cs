/*
 * Builds and refreshes the song menu. InitSongsUI creates one SongItem per loaded SongData under
 * the scroll content, and UpdateMenu redraws each item's stars, hides the camera background
 * borders and refreshes the scores. It also waits for URLController to exist before initializing
 * it. UpdateBunners then shows one banner picked at random and keeps its link for ClickToAds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Menu_GUI : MonoBehaviour {

	public GameObject song_item_ui;
	public Transform content_screoll_ui;

	public Image banner_2;

	/// <summary>
	/// Filled in the order of SongController.listLoadedSongDatas, so position i holds the song
	/// loaded i-th.
	/// </summary>
	public List<SongItem> listSongItems = new List<SongItem>();

    [SerializeField]
    private GameObject ads_store_obj;

	private string bunner_url_1;
	private string bunner_url_2;
	private string bunner_url_3;
    private string currentUrlAds;

    void Awake()
    {
        StartCoroutine(WaitForLoadBannerController());
    }

    public void UpdateMenu(){
		foreach(SongItem si in listSongItems){
			si.InitStars(si.count_open_stars);
		}
		// The loop length comes from listBgs_borders_1, so listBgs_borders_2 needs at least as
		// many entries.
		for(int i = 0; i < Core.GetInstance().mc_MoveCamera.listBgs_borders_1.Count; i++){
			Core.GetInstance().mc_MoveCamera.listBgs_borders_1[i].gameObject.SetActive(false);
			Core.GetInstance().mc_MoveCamera.listBgs_borders_2[i].gameObject.SetActive(false);
		}
		Core.GetInstance().UpdateScores();
	}

    #region ClosePanel
    public void CloseAds_Store()
    {
        ads_store_obj.SetActive(false);
    }
    #endregion

    #region OpenPanel
    public void OpenAds_Store()
    {
        ads_store_obj.SetActive(true);
    }
    #endregion

    public void InitSongsUI(){

		foreach(SongData sd in SongController.listLoadedSongDatas){
			GameObject new_song_item_ui = Instantiate(song_item_ui);
			
			// Passing false keeps the prefab's local layout rather than its world position; scale
			// and position are then reset to fixed values.
			new_song_item_ui.transform.SetParent(content_screoll_ui, false);
			
			new_song_item_ui.transform.localScale = Vector3.one;
			new_song_item_ui.transform.localPosition = Vector3.zero;
			
			SongItem current_song_item = new_song_item_ui.GetComponent<SongItem>();
			
			current_song_item.id_song = sd.id_song;
			
			current_song_item.songNumber.text = sd.id_song.ToString();
			current_song_item.songName.text = sd.name_song;
			current_song_item.songDesc.text = sd.name_singer;

			listSongItems.Add(current_song_item);
		}
	}

    #region ForAds
    /// <summary>
    /// Checks once per frame until the controller singleton exists, then initializes it once.
    /// </summary>
    IEnumerator WaitForLoadBannerController(){
		while(URLController.GetInstance() == null){
			yield return null;
		}
		URLController.GetInstance().Init();
	}

	public void UpdateBunners(){

		// Hidden first so the banner stays hidden when there is no banner data.
		banner_2.gameObject.SetActive(false);

		if(URLController.GetInstance().listBunnerDatas.Count == 0){
			return;
		}

		if(URLController.GetInstance().listBunnerDatas.Count == 1){
			banner_2.gameObject.SetActive(true);
			banner_2.sprite = URLController.GetInstance().listBunnerDatas[0].icon_sprite;
			bunner_url_2 = URLController.GetInstance().listBunnerDatas[0].game_url;
		} else {

			// A copy is made so the RemoveAt below does not change the controller's list; Range
			// with an int upper bound gives an index from 0 to Count-1.
			List<BunnerData> tempListBuns = new List<BunnerData>(URLController.GetInstance().listBunnerDatas);

			int i = UnityEngine.Random.Range(0, tempListBuns.Count);
			i = UnityEngine.Random.Range(0, tempListBuns.Count);
			banner_2.sprite = tempListBuns[i].icon_sprite;
			bunner_url_2 = tempListBuns[i].game_url;
			tempListBuns.RemoveAt(i);

			banner_2.gameObject.SetActive(true);
		}
	}

	public void ClickToAds(int _id){
		string url = string.Empty;
		// Ids other than 0, 1 and 2 leave url empty.
		if(_id == 0){
			url = bunner_url_2;
		} else if(_id == 1){
			url = bunner_url_2;
		} else if(_id == 2){
			url = bunner_url_3;
		}
		Application.OpenURL(url);
	}
	#endregion
}
