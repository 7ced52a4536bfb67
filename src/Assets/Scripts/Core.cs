/*
 * Runs the switch between the song menu and play through a fade. The singleton set in Awake gives
 * other scripts the shared GUI, map and camera references. The play, retry and back buttons only
 * record which switch is wanted and start a fade to black. Update animates the fader's alpha, and
 * when it is fully opaque PlayAfterFinishAnim changes the screens and starts the fade back in.
 * Scores live in StaticUserData: purchases take points from the total, SaveManager stores the new
 * total, and UpdateScores refreshes both labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Core : MonoBehaviour {

	public GameObject effect_finger_miss;
	public GameObject effect_note_miss;

	public ParticleSystem num_effect_3;
	public ParticleSystem num_effect_5;
	public ParticleSystem num_effect_7;

	public List<StoreData> listStoreDatas = new List<StoreData>();

	public MoveCamera mc_MoveCamera;
	public PlayMap mc_PlayMap;
	public Menu_GUI mc_Menu_GUI;
	public GameOver_GUI mc_GameOver_GUI;
	public Stars_GUI mc_Stars_GUI;

	public GameObject endless;

	// GUI
	public Text score_GUI;
	public Text total_score_GUI;

	public Image sp_fader;

	public int current_song_id;
	private bool isFaderActive;
	private bool isFade;
	private bool isBackActive;
	private bool isRetryActive;

	/// <summary>
	/// Assigned in Awake, so GetInstance returns null if it is called before this object has woken.
	/// </summary>
	private static Core instance;

	public static Core GetInstance(){
		return instance;
	}

	void Awake () {
        instance = this;

        // Song data is loaded before the menu builds its items, because InitSongsUI walks the
        // loaded list.
        SongController.LoadSongDatas();
        mc_Menu_GUI.InitSongsUI();
    }

	void Start () {
		// The saved total is read once at Start, before the labels are first filled.
		StaticUserData.total_score = SaveManager.GetInstance().SM_getTotalScore();
		UpdateScores();
	}
	
	void Update () {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

		// Alpha changes by 3 per second, so a full fade takes about a third of a second (at 60
		// fps, about 0.05 per frame over about 20 frames). isFade raises alpha toward opaque
		// black; otherwise alpha falls toward clear.
		if(isFaderActive){
			int multiplier = -1;
			if(isFade){
				multiplier = 1;
			}
			sp_fader.color = new Color(0, 0, 0, sp_fader.color.a + Time.deltaTime * multiplier * 3);
			if(isFade){
				// Only the limit in the current direction is checked, and clearing isFaderActive
				// stops further steps, so FadeFinishEvent fires once per fade.
				if(sp_fader.color.a >= 1){
					isFaderActive = false;
					FadeFinishEvent(isFade);
				}
			} else {
				if(sp_fader.color.a <= 0){
					isFaderActive = false;
					FadeFinishEvent(isFade);
				}
			}
		}
	}

	public void SocialShare_btn()
    {
        var message = "My best score";
        string title = "My record score in 'Piano II' " + StaticUserData.total_score;
		if(Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian){
			message = "Мой рекорд";
			title = "Мой рекорд в 'Piano II' " + StaticUserData.total_score;
		}
    }

    public void Like_btn()
    {
        SoundController.instance.PlaySingle(SoundController.SingleType.MENU_CLICK);
        Application.OpenURL("market://details?id=com.BraveTra.PianoP4");
    }

    public void MoreGame_btn()
    {
        SoundController.instance.PlaySingle(SoundController.SingleType.MENU_CLICK);
        Application.OpenURL("market://search?q=pub:" + URLController.GetInstance().team_name);
    }

    public void RemoveAd_btn(){

		SoundController.instance.PlaySingle(SoundController.SingleType.MENU_CLICK);

		// Costs 20000 points. With fewer points only the click sound plays; otherwise the "Ads"
		// preference is set to 1, the smaller total is saved and the store panel closes.
		if(StaticUserData.total_score >= 20000){
			StaticUserData.total_score -= 20000;
			PlayerPrefs.SetInt("Ads", 1);
			SaveManager.GetInstance().SM_setTotalScore(StaticUserData.total_score);
			UpdateScores();
			mc_Menu_GUI.CloseAds_Store();
		}
	}

	/// <summary>
	/// FaderShow fades the black overlay out to reveal the scene, and FaderHide fades it in to
	/// cover the scene.
	/// </summary>
	public void FaderShow(){
		isFaderActive = true;
		isFade = false;
	}

	public void FaderHide(){
		isFaderActive = true;
		isFade = true;
	}

	/// <summary>
	/// Only a finished fade to opaque triggers the screen change; a finished fade back in does
	/// nothing.
	/// </summary>
	private void FadeFinishEvent(bool _status){
		if(_status){
			PlayAfterFinishAnim();
		}
	}

	public void Play_btn(int _id_song){
        SoundController.GetInstance().PlaySingle(SoundController.SingleType.MENU_CLICK);
        // GameOver_GUI reads this id as 1-based, so id 1 maps to listSongItems[0]; play starts
        // only after the fade completes.
        current_song_id = _id_song;
        FaderHide();
	}

	/// <summary>
	/// A visible menu takes priority, then retry, then back. Both flags are cleared afterwards so
	/// the next fade starts with no pending request, and every call ends by fading back in.
	/// </summary>
	public void PlayAfterFinishAnim(){

		if(mc_Menu_GUI.gameObject.activeSelf){
			mc_PlayMap.StartGenerate();
			mc_Menu_GUI.gameObject.SetActive(false);
			score_GUI.gameObject.SetActive(true);
			score_GUI.text = "0";
        } else if(isRetryActive){
			mc_PlayMap.Restart();
			mc_GameOver_GUI.gameObject.SetActive(false);
			score_GUI.text = "0";
        } else if(isBackActive){

			mc_PlayMap.ClearMap();
			score_GUI.gameObject.SetActive(false);
			mc_GameOver_GUI.gameObject.SetActive(false);
			mc_Menu_GUI.gameObject.SetActive(true);
			mc_Menu_GUI.UpdateMenu();
			// Calls IntersistentShowAtWait by name after half a second, but only when the map's
			// ads_iteraor is nonzero.
			if(mc_PlayMap.ads_iteraor != 0){
				Invoke("IntersistentShowAtWait",0.5f);
			}
        }
		FaderShow();
		isRetryActive = false;
		isBackActive = false;
	}

	public void Ratry_btn(){
		FaderHide();
		// The flag can be set after FaderHide because the fade finishes in a later Update, never
		// within this call.
		isRetryActive = true;
	}

	public void BackTomenu_btn(){
		FaderHide();
		isBackActive = true;
	}

	public void UpdateScores(){
		score_GUI.text = StaticUserData.score.ToString();
		total_score_GUI.text = StaticUserData.total_score.ToString();
	}

	/// <summary>
	/// Only the item whose id matches is unlocked, and only when the total covers the price; for
	/// example a total of 500 and a price of 300 leaves 200 and opens the item with zero stars. The
	/// labels and save data are rewritten even when nothing was bought.
	/// </summary>
	public void StoreBuy(int _id_song){
        int price = GetStorePriceFromId(_id_song);

        foreach (SongItem si in mc_Menu_GUI.listSongItems){
			if(si.id_song == _id_song){
				if(StaticUserData.total_score >= price){
                    StaticUserData.total_score -= price;
                    si.isOpen = true;
					si.InitStars(0);
					si.UpdateOpenStatus();
					break;
				}
            }
		}
		UpdateScores();
		SaveManager.GetInstance().SM_setTotalScore(StaticUserData.total_score);
		SaveManager.GetInstance().SM_setSongsData();
    }

    /// <summary>
    /// An id above the number of store entries gets the last entry's price (4 entries, id 7 → price
    /// of the fourth entry). Otherwise the price of the entry with a matching id_item is used, or 0
    /// when none matches.
    /// </summary>
    public int GetStorePriceFromId(int _id){

        if(listStoreDatas.Count < _id){
			return listStoreDatas[listStoreDatas.Count - 1].price_item;
		} else {
			foreach(StoreData sd in listStoreDatas){
				if(sd.id_item == _id){
					return sd.price_item;
				}
			}
		}
		return 0;
	}

	public void IntersistentShowAtWait(){
	}
}
