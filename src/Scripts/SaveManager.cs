/*
 * Loads and saves each song's unlock state and best star count in PlayerPrefs. Awake registers the
 * singleton and starts a coroutine that waits, one frame at a time, until Core exists and the menu
 * has song items. It then applies the saved values to each SongItem. The save string holds one
 * "stars,isOpen^" entry per song, in menu order, and SM_setSongsData rewrites it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveManager : MonoBehaviour
{
    private static SaveManager instance;
    // Use this for initialization
    private void Awake()
    {
        instance = this;
        StartCoroutine(WaitForLoadAllClass());
    }

    IEnumerator WaitForLoadAllClass()
    {
        while (true)
        {
            if (Core.GetInstance() != null)
            {
                if (Core.GetInstance().mc_Menu_GUI.listSongItems.Count > 0)
                    break;
            }
            yield return null;
        }

        string result = SM_getSongsResult();

        bool isFirstLoad = true;
        // "empty" is the default returned when the SongsData key does not exist.
        if (result != "empty")
            isFirstLoad = false;

        string[] session_item_pars = result.Split(new string[] { "^" }, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < Core.GetInstance().mc_Menu_GUI.listSongItems.Count; i++)
        {
            SongItem song_item = Core.GetInstance().mc_Menu_GUI.listSongItems[i];

            int price = Core.GetInstance().GetStorePriceFromId(song_item.id_song);

            // On first load, or when there are fewer saved entries than songs, all saved data is
            // ignored. Only songs priced 0 open, each with zero stars.
            if (isFirstLoad || session_item_pars.Length < Core.GetInstance().mc_Menu_GUI.listSongItems.Count)
            {
				song_item.isOpen = price == 0;

                song_item.InitStars(0);
            }
            else
            {
                // For "2,True^0,False^", the first song opens with two stars; bool.Parse accepts
                // the "True" and "False" written by ToString.
                string[] item_vals = session_item_pars[i].Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                song_item.isOpen = bool.Parse(item_vals[1]);
                song_item.InitStars(int.Parse(item_vals[0]));

            }
            song_item.songPrice.text ="x"+price.ToString();
            song_item.UpdateOpenStatus();
        }
        // Defaults are written straight away on first load so the key exists from then on.
        if (isFirstLoad)
            SM_setSongsData();
    }

    public int SM_getTotalScore()
    {
        return PlayerPrefs.GetInt("total_score", 0);
    }

    public void SM_setTotalScore(int _score)
    {
        PlayerPrefs.SetInt("total_score", _score);
    }

    public void SM_setSongsData()
    {
        string result = string.Empty;

        List<SongItem> list_songs = Core.GetInstance().mc_Menu_GUI.listSongItems;
        for (int i = 0; i < list_songs.Count; i++)
        {
            result += list_songs[i].count_open_stars + "," + list_songs[i].isOpen.ToString();
			result += "^";
		}

        PlayerPrefs.SetString("SongsData", result);
    }

    public static SaveManager GetInstance()
    {
        return instance;
    }

    public string SM_getSongsResult()
    {
        return PlayerPrefs.GetString("SongsData", "empty");
    }
}
