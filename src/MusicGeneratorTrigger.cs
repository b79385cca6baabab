/*
 * Holds one sound's step pattern, play chance and pitch flag, and caches its sibling AudioSource
 * in Awake.
 */
using UnityEngine;
public class MusicGeneratorTrigger : MonoBehaviour {
	public float Chance = 1f;
	public bool[] Play;
	public bool Pitched;

	private AudioSource playback;
	
	public AudioSource Playback {
		get {return playback;}
	}

	public void Awake() {
		playback = GetComponent<AudioSource>();
	}
}
