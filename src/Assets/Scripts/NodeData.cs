/*
 * Handles a tapped note tile. MouseClick scores the tap, starts the camera, plays the first-hand
 * notes at once or in a timed cascade, and plays the first second-hand entry. It then either
 * enables a single hide animation or starts a held slide. During a slide, Update follows the
 * pointer's world height, plays the next second-hand note each time a marker is crossed, and gives
 * a bonus for reaching top_point that depends on cod_id. InitHandPoints must run first to set
 * which markers are shown and to reset the marker index.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NodeData : MonoBehaviour {
	public Transform slize_top;

	public Transform top_point;
	
	public SpriteRenderer shield_slize;
	public string cod_id;
	public AnimationUser single_hide;

	[HideInInspector]
	public Note mc_Note;

	[HideInInspector]
	public int way;

	[HideInInspector]
	public Transform tr;

	public bool isUse;

	public SpriteRenderer spr;

	private bool isMove;

	/// <summary>
	/// Marker i-1 belongs to mc_Note.listSecondNotes[i]; entry 0 is played by the tap itself.
	/// </summary>
	public List<Transform> listSecondHandPoints = new List<Transform>();
	/// <summary>
	/// Index of the next marker the pointer has to cross.
	/// </summary>
	private int current_second_hend_point;
	private bool isTest;
	private bool isFinish;

	void Awake () {
		tr = transform;
		spr = GetComponent<SpriteRenderer>();
	}

	void Update () {
        if (isMove)
        {
            float ly = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
            // Max lets the slide bar only rise, so dragging down never lowers it.
            slize_top.position = new Vector2(slize_top.position.x, Mathf.Max(ly, slize_top.position.y));
            // The 1.19 offset affects only the marker and top checks, not the bar. In test mode a
            // fixed screen height of 200 is used instead of the pointer.
            ly += 1.19f;
            if (isTest)
            {
                ly = Camera.main.ScreenToWorldPoint(new Vector2(0, 200)).y + 1.2f;
            }
            // The index moves by at most one per frame, so at most one marker is passed per frame.
            if (ly >= listSecondHandPoints[current_second_hend_point].position.y)
            {
                // Marker k plays listSecondNotes[k+1] for one point; once isFinish is set, no
                // further marker notes play.
                if (mc_Note.listSecondNotes.Count > current_second_hend_point + 1 && !isFinish)
                {
                    SoundController.GetInstance().PlayNoteSecondHand(mc_Note.listSecondNotes[current_second_hend_point + 1].note);
                    StaticUserData.score++;
                    Core.GetInstance().UpdateScores();
                }
                // On the last marker the index stays put, so later frames keep checking against
                // top_point until it is passed.
                if (listSecondHandPoints.Count - 1 > current_second_hend_point)
                {
                    current_second_hend_point++;
                }
                else
                {
                    // Reaching the top gives "K_0.5" 3, "KL_0.5" 5 and "J_0.5" 7 points, with a
                    // particle effect at the pointer height. Any other code ends the slide with no
                    // bonus.
                    if (ly > top_point.position.y)
                    {
                        isMove = false;
                        if (shield_slize != null)
                        {
                            shield_slize.enabled = false;
                        }
                        if (cod_id == "K_0.5")
                        {
                            Core.GetInstance().num_effect_3.transform.position = new Vector2(tr.position.x, ly);
                            Core.GetInstance().num_effect_3.Play();
                            StaticUserData.score += 3;
                        }
                        else if (cod_id == "KL_0.5")
                        {
                            Core.GetInstance().num_effect_5.transform.position = new Vector2(tr.position.x, ly);
                            Core.GetInstance().num_effect_5.Play();
                            StaticUserData.score += 5;
                        }
                        else if (cod_id == "J_0.5")
                        {
                            Core.GetInstance().num_effect_7.transform.position = new Vector2(tr.position.x, ly);
                            Core.GetInstance().num_effect_7.Play();
                            StaticUserData.score += 7;
                        }
                        Core.GetInstance().UpdateScores();
                    }
                    isFinish = true;
                }
            }
        }
        // Releasing the button ends the slide early with no top bonus.
        if (isMove && Input.GetMouseButtonUp(0)){
			isMove = false;
			if(shield_slize != null){
				shield_slize.enabled = false;
			}
		}
	}

	public void MouseClick(){

		// Reset so the marker notes can play again for this press.
		isFinish = false;

		StaticUserData.score++;
		Core.GetInstance().UpdateScores();

		Core.GetInstance().mc_MoveCamera.Move();

		// A nonzero delay plays the first-hand notes one per interval instead of all at once.
		if(mc_Note.time_delay_for_firsthand_notes != 0){
			StartCoroutine(PlayCascadFirstHend(mc_Note.listNotesFirstHand, mc_Note.time_delay_for_firsthand_notes));
		} else {
			SoundController.GetInstance().PlayNoteHand(mc_Note.listNotesFirstHand);
		}

		if(mc_Note.listSecondNotes.Count > 0){
			string _notes = mc_Note.listSecondNotes[0].note;

			// Format is an optional delay, then a group in parentheses. "0.2(a.b)" plays group
			// "a.b" as a cascade with 0.2 s steps, while "(a.b)" plays every note in it at once.
			// The delay is parsed with the invariant culture so "." is the decimal mark in any
			// locale.
			if(_notes.Contains("(")){
				int index_time_notes = _notes.IndexOf("(");
                if (index_time_notes != -1)
                {
					int index_end_notes = _notes.IndexOf(")", index_time_notes);

					string group_notes = _notes.Substring(index_time_notes + 1, index_end_notes - index_time_notes - 1);

					if(index_time_notes != 0){
						float _timer = float.Parse(_notes.Substring(0, index_time_notes), System.Globalization.CultureInfo.InvariantCulture);
						StartCoroutine(PlayCascadSecondHend(group_notes, _timer));
					} else {
						foreach(string note in group_notes.Split('.')) SoundController.GetInstance().PlayNoteSecondHand(note);
					}
				}
			} else {
				SoundController.GetInstance().PlayNoteSecondHand(mc_Note.listSecondNotes[0].note);
			}
		}

		// "L_0.5" and "M_0.5" use the single hide animation. Other codes start a slide, which does
		// nothing when the node has no markers.
		if(cod_id == "L_0.5" || cod_id == "M_0.5"){
			StartSingleHide();
		} else {
			StartMultipleHide();
		}
		
		isUse = true;
	}

	/// <summary>
	/// In arcade mode the step is cut by the share the accelerator adds to the speed. For example
	/// speed 10, accelerator 2 and timer 0.5 give x=120, l=20 and k=0.1, so the timer becomes 0.4.
	/// </summary>
	IEnumerator PlayCascadSecondHend(string _notes, float _timer){
		if(Core.GetInstance().mc_PlayMap.isArcadaMode){
			float settedBeatSpeed = Core.GetInstance().mc_MoveCamera.GetSpeedBeats();
			float arcadeAccelerator = Core.GetInstance().mc_PlayMap.GetAccelerator();
			float x = (settedBeatSpeed + arcadeAccelerator) * 100 / settedBeatSpeed;
			float l = x - 100;
			float k = _timer * l / 100;

			_timer -= k;
		}

		// With ":" each block is a chord: its "." notes play together, then the wait follows the
		// block. Without ":" each note is followed by its own wait. Empty pieces are dropped.
		if(_notes.Contains(":")){
			string[] block_nt = _notes.Split(new string[]{":"}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < block_nt.Length; i++){
				string[] arr_notes_cascad = block_nt[i].Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
				for(int j = 0; j < arr_notes_cascad.Length; j++){
					SoundController.GetInstance().PlayNoteSecondHand(arr_notes_cascad[j]);
				}
				yield return new WaitForSeconds(_timer);
			}
		} else {
			string[] arr_notes_cascad = _notes.Split(new string[]{"."}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < arr_notes_cascad.Length; i++){
				SoundController.GetInstance().PlayNoteSecondHand(arr_notes_cascad[i]);

                yield return new WaitForSeconds(_timer);
			}
		}
	}

	/// <summary>
	/// Plays one first-hand note per step, using the same arcade shortening as the second-hand
	/// cascade.
	/// </summary>
	IEnumerator PlayCascadFirstHend(List<string> _list_notes_id, float _timer){
		if(Core.GetInstance().mc_PlayMap.isArcadaMode){
			float settedBeatSpeed = Core.GetInstance().mc_MoveCamera.GetSpeedBeats();
			float arcadeAccelerator = Core.GetInstance().mc_PlayMap.GetAccelerator();
			float x = (settedBeatSpeed + arcadeAccelerator) * 100 / settedBeatSpeed;
			float l = x - 100;
			float k = _timer * l / 100;

			_timer -= k;
		}

		for(int i = 0; i < _list_notes_id.Count; i++){
			SoundController.GetInstance().PlayNoteHand(_list_notes_id[i]);
			yield return new WaitForSeconds(_timer);
		}
	}


	private void StartSingleHide(){
		single_hide.enabled = true;
	}

	private void StartMultipleHide(){
		if(listSecondHandPoints.Count == 0){
			return;
		}
		isMove = true;
		slize_top.gameObject.SetActive(true);
		if(shield_slize != null){
			shield_slize.enabled = true;
		}
		// The bar restarts at local y 0.40 for every slide.
		slize_top.localPosition = new Vector2(slize_top.localPosition.x, 0.40f);
	}

	public void InitHandPoints(){	
		
		if(slize_top != null){
			slize_top.gameObject.SetActive(true);
			slize_top.localPosition = new Vector2(slize_top.localPosition.x, 0.40f);
		}
		
		foreach(Transform t in listSecondHandPoints){
			t.gameObject.SetActive(false);
		}
		
		// Marker i-1 is shown only when note i is not empty and not "empty"; a note with no
		// matching marker is skipped.
		for(int i = 1; i < mc_Note.listSecondNotes.Count; i++){
			if(listSecondHandPoints.Count >= i && !string.IsNullOrEmpty(mc_Note.listSecondNotes[i].note) && mc_Note.listSecondNotes[i].note != "empty"){
				listSecondHandPoints[i-1].gameObject.SetActive(true);
			}
		}
		
		current_second_hend_point = 0;
	}
}
