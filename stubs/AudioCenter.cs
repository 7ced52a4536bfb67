// Stand-in for AudioCenter, the native sound plugin that SoundController waits for. It stands in for the sound
// device: no sound is made; each note that plays is printed by its name.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioCenter : MonoBehaviour {

	public static AudioCenter instance;

	static readonly List<string> sounds = new List<string>();

	void Awake(){
		instance = this;
	}

	public static int loadSound(string name){
		sounds.Add(name);
		return sounds.Count - 1;
	}

	public static void playSound(int id, float volume){
		Console.WriteLine("note " + sounds[id]);
	}
}
