/*
 * Moves the camera up by speed_beats units per second while moving. After each step it removes the
 * oldest active node once the camera has passed it by a distance that depends on that node's
 * cod_id. Move and Stop also set PlayMap.isPlayGame so the map's play state follows the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveCamera : MonoBehaviour {

	public List<Transform> listBgs_borders_1 = new List<Transform>();
	public List<Transform> listBgs_borders_2 = new List<Transform>();

	private float speed_beats;

	private Transform tr;
	private bool isMove;

	// Use this for initialization
	void Awake () {
		tr = transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(isMove){
            // This runs in LateUpdate, so the camera moves after the Update logic of this frame.
            tr.position += new Vector3(0,1,0) * Time.deltaTime * speed_beats;

			if(Core.GetInstance().mc_PlayMap.listNodesInWork.Count == 0){
				return;
			}

			// Destroy nodes
			float distance_delete = 10;
			string cod_id = Core.GetInstance().mc_PlayMap.listNodesInWork[0].cod_id;
			if(cod_id == "K_0.5"){
				distance_delete = 12;
			}
			if(cod_id == "J_0.5" || cod_id == "KL_0.5"){
				distance_delete = 18;
			}
			if(tr.position.y - Core.GetInstance().mc_PlayMap.listNodesInWork[0].tr.position.y > distance_delete){
				// Only the first node is checked, so at most one node is removed per frame.
				Core.GetInstance().mc_PlayMap.MoveUpNode(null);
			}
		}
	}

	public void ReposCamera(){
		tr.position = new Vector3(0,0,-10);
    }

    public void Move(){
		isMove = true;
		Core.GetInstance().mc_PlayMap.isPlayGame = true;
	}

	public void Stop(){
		isMove = false;
		Core.GetInstance().mc_PlayMap.isPlayGame = false;
	}

	public bool IsMove(){
		return isMove;
	}

	public void SetSpeedBeats(float _spd){
		speed_beats = _spd;
	}

	public float GetSpeedBeats(){
		return speed_beats;
	}
}
