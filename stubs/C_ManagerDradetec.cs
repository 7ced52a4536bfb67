// Stand-in for C_ManagerDradetec, the ad manager: no ad service is reached; it prints that an interstitial ad
// shows, and shows nothing once ads are removed (PlayerPrefs "Ads" is 1).
using System;
using UnityEngine;

public static class C_ManagerDradetec {

	public static void f_InterShow(){
		if(PlayerPrefs.GetInt("Ads", 0) != 1){
			Console.WriteLine("ad: an interstitial ad shows");
		}
	}
}
