// Stand-in for URLController and BunnerData, the client of the publisher's cross-promotion server. There is no
// server: it holds only what the scene gives it, and Init() hands that list on to the menu, as the client does
// once it has loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BunnerData {
	public Sprite icon_sprite;
	public string game_url;
}

public class URLController : MonoBehaviour {

	public string team_name;
	public List<BunnerData> listBunnerDatas = new List<BunnerData>();

	// What the scene wires to be told that the list is loaded (Menu_GUI.UpdateBunners).
	public Action loaded;

	private static URLController instance;

	public static URLController GetInstance(){
		return instance;
	}

	void Awake(){
		instance = this;
	}

	public void Init(){
		loaded();
	}
}
