/*
 * Loads song text assets and turns a chosen song into verses of notes. LoadSongDatas reads assets
 * "Song_1" onward until one is missing or empty. It splits each asset on "<>" into a
 * "singer^title" header and a JSON body, strips whitespace, backslashes and "\"+\"" joins from the
 * body and turns ";" into ",". GetSong parses the "musics" array. For each verse, scores[1] gives
 * second-hand notes, padded with empty entries according to code weight, and scores[0] gives
 * first-hand entries, each of which takes its share of that padded list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public static class SongController
{
	
	public static List<SongData> listLoadedSongDatas=new List<SongData>();


	
	public static void LoadSongDatas()
	{
		// Loading stops at the first gap, so list index id - 1 always holds song id; GetSong
		// relies on this.
		for (int i=1;i<31;i++)
		{
			TextAsset song_text = Resources.Load("Song_" + i) as TextAsset;
			if(song_text == null || String.IsNullOrEmpty(song_text.text))
			{
				Debug.Log("Такого уровня нету");
				return;
			}
		 string[] sepp1=new string[] {"<>"};
		string[] tmp_pars = song_text.text.Split( sepp1, StringSplitOptions.RemoveEmptyEntries);
		
		string inputText = tmp_pars[1].Replace(";", ",").Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\\", string.Empty).Replace("\"+\"", string.Empty);

			sepp1=new string[] {"^"};
	  tmp_pars = tmp_pars[0].Split(sepp1, StringSplitOptions.RemoveEmptyEntries);
		SongData tmp_sd=new SongData();
		tmp_sd.id_song=i;
		tmp_sd.name_singer=tmp_pars[0];
		tmp_sd.name_song=tmp_pars[1];
		tmp_sd.song_data=inputText;

		listLoadedSongDatas.Add(tmp_sd);
		}
	}



	public static Dictionary<int, VerseOf> GetSong(int _id)
	{
		List<string> tmp_secondhand_notes_with_fantoms=new List<string>();
		string [] sep  = new string[] { "," };
		// _id is 1-based.
		JsonData json_song = JsonMapper.ToObject(listLoadedSongDatas[_id-1].song_data);
		Dictionary<int, VerseOf> tmp_listVerse = new Dictionary<int, VerseOf>();

		//ДЕЛЕНИЕ ПО КУПЛЕТАМ
		for (int i=0;i< json_song["musics"].Count;i++)
		{
			// An entry like "C4[K]" gives second note "C4" and code "K". An entry without brackets
			// keeps code "U" and second note "empty".
			string tmp=json_song["musics"][i]["scores"][1].ToString();
			tmp = tmp.Replace(";", ",");
			string [] tmp_pars = tmp.Split( sep, StringSplitOptions.RemoveEmptyEntries  );
			
			tmp_secondhand_notes_with_fantoms.Clear();
			for (int k = 0; k < tmp_pars.Length; k++)
			{
				string second_notes = "empty";
				string code_str="U";
				int start = tmp_pars[k].IndexOf("[");
				if (start != -1)
				{
					int end = tmp_pars[k].IndexOf("]", start);
					code_str = tmp_pars[k].Substring(start + 1, end - start - 1);
					second_notes = tmp_pars[k].Substring(0, start);
				}
				// Each letter of a code of up to three letters is weighted separately. A
				// two-letter "KM" sums to 2 + 0.5 = 2.5, not the whole-code value 3.
				float multiple = 0;
				if (code_str.Length == 1)
				{
					multiple = GetCountNoteInCode(code_str);
				}

				if (code_str.Length == 2)
				{
					multiple += GetCountNoteInCode(code_str.Substring(0, 1));
					multiple += GetCountNoteInCode(code_str.Substring(1, 1));
				}

				if (code_str.Length == 3)
				{
					multiple += GetCountNoteInCode(code_str.Substring(0, 1));
					multiple += GetCountNoteInCode(code_str.Substring(1, 1));
					multiple += GetCountNoteInCode(code_str.Substring(2, 1));
				}
				
				// The float bound rounds up: weight 2.5 adds three entries and 0.5 adds one. Only
				// the first entry holds the note; the rest are empty placeholders.
				for (int t = 0; t < multiple; t++)
				{
					if (t == 0)
					{
						tmp_secondhand_notes_with_fantoms.Add(second_notes);
					}
					else
					{
						tmp_secondhand_notes_with_fantoms.Add(string.Empty);
                    }
				}


			}
			
			//формируем класс опредленных нот с фантомами
			List<Note> tmp_list_notes=new List<Note>();
			VerseOf verse = new VerseOf();
			int index_fantom = 0;
			verse.baseBeats = json_song["musics"][i]["baseBeats"].ToString();
			verse.speed = int.Parse(json_song["musics"][i]["speed"].ToString());
            // This is called for every verse, so after parsing the camera holds the last verse's
            // speed.
            Core.GetInstance().mc_MoveCamera.SetSpeedBeats(verse.speed);
			verse.id = i;
			string tmp_ver = json_song["musics"][i]["scores"][0].ToString();
			tmp_ver = tmp_ver.Replace(";", ",");
			tmp_pars = tmp_ver.Split(sep, StringSplitOptions.RemoveEmptyEntries);

            int iterator_chetn_models = 0;

			for (int k = 0; k < tmp_pars.Length; k++)
			{
				Note note = new Note();
				string str_code = "U";
				// A group such as "0.5(C4.E4)[K]" sets delay 0.5 and first-hand notes C4 and E4. A
				// missing delay prefix becomes 0, and it is parsed with the invariant culture.
				if (tmp_pars[k].Contains("("))
				{
                    int group_start = tmp_pars[k].IndexOf("(");
					int group_end = tmp_pars[k].IndexOf(")", group_start);
					string group_notes = tmp_pars[k].Substring(group_start + 1, group_end - group_start - 1);
                    string delay_for_first_hand = tmp_pars[k].Substring(0, group_start);
                    if (string.IsNullOrEmpty(delay_for_first_hand))
                        delay_for_first_hand = "0";
                    note.time_delay_for_firsthand_notes= float.Parse(delay_for_first_hand, System.Globalization.CultureInfo.InvariantCulture);

                    string [] sep3  = new string[] { "." };
					string[] first_hand_notes = group_notes.Split(sep3, StringSplitOptions.RemoveEmptyEntries);
					//ЗНАЧИТ ЭТО ПЕРВЫЕ РУКИ СОБОРКА
					for (int t = 0; t < first_hand_notes.Length; t++)
					{
						note.listNotesFirstHand.Add(first_hand_notes[t]);
					}


				}
				//дополнительный заход на анализ, есть ли в ноте дополник в квадратных скобках
				int start = tmp_pars[k].IndexOf("[");
				if (start != -1)
				{
					int end = tmp_pars[k].IndexOf("]", start);
					str_code = tmp_pars[k].Substring(start + 1, end - start - 1);
					if (!tmp_pars[k].Contains("("))
					{
						note.listNotesFirstHand.Add(tmp_pars[k].Substring(0, start));

					}
				}
				else
				{
					str_code = tmp_pars[k];
				}

				note.cod = str_code; 



				//определяет кол-во моделей поставленных
				float model_count = 0;
				if (str_code.Length == 1)
				{
					model_count = GetCountNoteInCode(str_code);
				}

				if (str_code.Length == 2)
				{
					model_count += GetCountNoteInCode(str_code.Substring(0, 1));
					model_count += GetCountNoteInCode(str_code.Substring(1, 1));
				}

				if (str_code.Length == 3)
				{
					model_count += GetCountNoteInCode(str_code.Substring(0, 1));
					model_count += GetCountNoteInCode(str_code.Substring(1, 1));
					model_count += GetCountNoteInCode(str_code.Substring(2, 1));
				}

				
					// Each unit of weight consumes the next padded second-hand entry. Consecutive
					// "M" notes take one only on every second note: in M, M, M the first and third
					// take an entry. Any non-M note resets that count.
					for (int j = 0; j < model_count; j++)
					{
						if (str_code != "M")
						{
							note.listSecondNotes.Add(new SecondHandNote(tmp_secondhand_notes_with_fantoms[index_fantom]));
							index_fantom++;
                            iterator_chetn_models = 0;
						}

						//обеработка средних нот, они дуют фантомов с шагом через единоицу
						if (str_code == "M"&&(iterator_chetn_models%2==0))
						{
							note.listSecondNotes.Add(new SecondHandNote(tmp_secondhand_notes_with_fantoms[index_fantom]));
							index_fantom++;
						}
						
					}
				if (str_code == "M")
					iterator_chetn_models++;


					tmp_list_notes.Add(note);
				
			}

			verse.listFirstHand = tmp_list_notes;
			tmp_listVerse.Add(i, verse);
		}




	return tmp_listVerse;
	}

	/// <summary>
	/// Weights: "M" 0.5, "K" 2, "KM" 3, "J" 4, and any other code, including "U", 1.
	/// </summary>
	public static float GetCountNoteInCode(string _code)
	{
		float tmp = 1;
		if (_code == "M")
		{
			tmp = 0.5f;
		}
		else
		if (_code == "K")
		{
			tmp = 2f;
		}
		else
		if (_code == "KM")
		{
			tmp = 3f;
		}
		else
		if (_code == "J")
		{
			tmp = 4f;
		}
		return tmp;
	}

}
