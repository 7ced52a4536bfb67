/*
 * Central audio singleton. Effect clips play as one-shots on source_hand, chosen by SingleType.
 * Note sounds play through AudioCenter, using ids loaded for each name in listNotesNames once
 * AudioCenter.instance exists. The global mute state is restored from and saved to PlayerPrefs
 * "AudioVolume".
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public enum SingleType
    {
        EXPLOSION,
        MENU_CLICK,
        GAMEOVER,
        FIGURE_PUT,
        FIGURE_TAKE,
        ROTATE,
        SHOW_LAMP,
        FIREWORK,
        LINE_EXPL
    }

    //################################################################
    //######## [ единичные звуки в меню, игре и тд ] #################
    //################################################################
    public AudioSource source_hand;
	public AudioSource source_second_hand;

	
	
	public List<AudioClip> list_explosion_clips;// Взрывы
    public AudioClip figure_put_clip;
	public AudioClip figure_take_clip;
    public AudioClip gameover_clip; // проигрыш
    public AudioClip menu_clip; // действия в меню
    public AudioClip rotate_clip; // ротация
    public AudioClip line_expl_clip; // взрыв линии
    public AudioClip show_lamp;
    public AudioClip firework;
	

    //----------------------------------------------------------------

    public List<string> listNotesNames=new List<string>();
	public List<AudioClip> listNotesClips=new List<AudioClip>();
	public List<int> listNotesHash=new List<int>();

	public static SoundController instance;

	Dictionary<string,int> mapNotesNameAtId=new Dictionary<string, int>();

	public static SoundController GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		AudioListener.volume = PlayerPrefs.GetFloat("AudioVolume", 1);
		StartCoroutine(LoadPluginSound());
	}

	System.Collections.IEnumerator LoadPluginSound()
	{
		// Waits a frame at a time until the plugin instance exists, then loads every note sound.
		while (AudioCenter.instance == null)
		{
			yield return null;
		}

		foreach (string item in listNotesNames)
		{
			// A duplicate name throws here, which ends the coroutine and leaves the remaining
			// names unloaded.
			mapNotesNameAtId.Add(item,AudioCenter.loadSound(item));
		}
	}

	public void PlaySingle(SingleType _type)
	{
		// EXPLOSION plays nothing.
		if (_type == SingleType.EXPLOSION)
		{
        }
        else
            if (_type == SingleType.MENU_CLICK)
        {
            source_hand.PlayOneShot(menu_clip);
        }
        else
		if (_type == SingleType.GAMEOVER)
		{
			source_hand.PlayOneShot(gameover_clip);
		}
			else
			if (_type == SingleType.FIGURE_PUT)
		{
            source_hand.PlayOneShot(figure_put_clip);
        }
		else
			if (_type == SingleType.FIGURE_TAKE)
		{
			source_hand.PlayOneShot(figure_take_clip);
		}
		else
			if (_type == SingleType.ROTATE)
		{
               source_hand.PlayOneShot(rotate_clip);
        }
       else
       if (_type == SingleType.SHOW_LAMP)
        {
            source_hand.PlayOneShot(show_lamp);
        }
        else
        if (_type == SingleType.FIREWORK)
        {
            source_hand.PlayOneShot(firework);
        }
        else
        if (_type == SingleType.LINE_EXPL)
        {
                source_hand.PlayOneShot(line_expl_clip);
        }
        
    }

    public void PlayNoteHand(string _note_id)
    {
        // Placeholders ("U", "empty", empty strings and group text containing "(") are skipped. A
        // name missing from the map, including one looked up before loading finishes, throws and
        // is silently ignored.
        if (string.IsNullOrEmpty(_note_id) || _note_id == "U" || _note_id == "empty" || _note_id.Contains("("))
            return;
        try
        {
            AudioCenter.playSound(mapNotesNameAtId[_note_id], 1);
        }
        catch
        {
        }

    }

    public void PlayNoteHand(List<string> _list_notes_id)
    {
        foreach (string tmp_note_id in _list_notes_id)
        {
            // The first placeholder ends the whole list, so notes after it are not played.
            if (string.IsNullOrEmpty(tmp_note_id) || tmp_note_id == "U" || tmp_note_id == "empty" || tmp_note_id.Contains("("))
                return;
            try
            {
                AudioCenter.playSound(mapNotesNameAtId[tmp_note_id], 1);
            }
            catch
            {
            }
        }
    }

    public void PlayNoteSecondHand(string _note_id)
	{
		if (string.IsNullOrEmpty(_note_id) || _note_id == "U"||  _note_id == "empty"|| _note_id.Contains("("))
            return;
        try
		{
			
			AudioCenter.playSound(mapNotesNameAtId[_note_id], 1);
		}
		catch 
		{
		}
		
	}

    public void SoundSwitch()
    {
        // Toggles between exactly 0 and 1; any other volume is set to 1.
        if (AudioListener.volume == 1)
        {
            AudioListener.volume = 0;
            PlayerPrefs.SetFloat("AudioVolume", 0);
        }
        else
        {
            AudioListener.volume = 1;
            PlayerPrefs.SetFloat("AudioVolume", 1);
        }
    }
}
