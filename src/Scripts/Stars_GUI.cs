/*
 * Tracks the stars earned in the current round and animates up to three. Each StarsInit call adds
 * a star, fires the "start" triggers, saves a new best for the current song through SaveManager,
 * and fires "hide" two seconds later. StartGenerate resets the count through RestartStars.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stars_GUI : MonoBehaviour
{
    public GameObject star_1;
    public GameObject star_2;
    public GameObject star_3;

    public Image image_star_1;
    public Image image_star_2;
    public Image image_star_3;

    public Animator anim_star_1;
    public Animator anim_star_2;
    public Animator anim_star_3;

    private int count_stars = 0;

    public void StarsInit()
    {
        anim_star_1.ResetTrigger("hide");
        anim_star_2.ResetTrigger("hide");
        anim_star_3.ResetTrigger("hide");

        count_stars++;
        if (count_stars >= 1&&star_1.activeSelf)
            anim_star_1.SetTrigger("start");
        if (count_stars >= 2 && star_2.activeSelf)
            anim_star_2.SetTrigger("start");
        // Star 3 animates only at exactly 3, so a count above 3 replays only the first two.
        if (count_stars == 3 && star_3.activeSelf)
            anim_star_3.SetTrigger("start");

        // current_song_id is 1-based into listSongItems, and only a count higher than the stored
        // best is saved.
        if (Core.GetInstance().mc_Menu_GUI.listSongItems[Core.GetInstance().current_song_id-1].count_open_stars < count_stars)
        {
            Core.GetInstance().mc_Menu_GUI.listSongItems[Core.GetInstance().current_song_id-1].count_open_stars = count_stars;
            SaveManager.GetInstance().SM_setSongsData();
        }
        Invoke("DisablePanel", 2);
    }

    public void RestartStars()
    {
        count_stars = 0;
    }

    void DisablePanel()
    {
        if (star_1.activeSelf)
            anim_star_1.SetTrigger("hide");
        if (star_2.activeSelf)
            anim_star_2.SetTrigger("hide");
        if (star_3.activeSelf)
            anim_star_3.SetTrigger("hide");
    }
    public int GetCurrentStars()
    {
        return count_stars;
    }
}
