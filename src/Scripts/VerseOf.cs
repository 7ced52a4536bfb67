/*
 * Plain data built by SongController. A verse holds its speed, baseBeats and ordered notes. Each
 * Note holds its code, first-hand notes with a delay, and second-hand notes. SongData holds a
 * song's raw text and names.
 */
using System;
using System.Collections.Generic;

public class VerseOf
{
	public int id;
	public int speed;
	public string baseBeats;
	public List<Note> listFirstHand = new List<Note>();

}

public class SecondHandNote
{
    public SecondHandNote(string _note)
    {
        note = _note;
    }
    public String note ;
}

public class Note
{
	public string cod;
    public float  time_delay_for_firsthand_notes = 0;
	public List<String> listNotesFirstHand = new List<String>();
	public List<SecondHandNote> listSecondNotes = new List<SecondHandNote>();

}

public class SongData
{
	public int id_song;
	public string name_singer;
	public string name_song;

	public string song_data;
}
