/*
 * Sequences MusicGeneratorTrigger sounds against the audio DSP clock. A coroutine started on
 * enable turns elapsed dspTime into a step count, plays each trigger whose pattern entry is set on
 * even steps, and may replay one of them on odd steps. Start scales each trigger's AudioSource
 * volume once.
 */
using UnityEngine;
using System.Collections;

public class MusicGenerator : MonoBehaviour {
	[SerializeField] private float volume = 1f;
	[SerializeField] private MusicGeneratorTrigger[] playback;
	[SerializeField] private int BPM;

	private double dspSongTime;
	private int previousBeat = -1; //16th notes
	private float shiftPitch = 1f;

	private void OnEnable() {
		if(cr_play == null)
		cr_play = StartCoroutine(Play());
	}

	void OnDisable() {
		if(cr_play != null) {
			StopCoroutine(cr_play);
			cr_play=null;
		}
	}

	private void Start() {
		for(int i=0; i<playback.Length; i++) {
			playback[i].Playback.volume *= volume;
		}
	}
	
	private Coroutine cr_play;
	IEnumerator Play() {
		yield return new WaitForSeconds(1f);
		bool[] playedOnBeat = new bool[playback.Length];

		dspSongTime = AudioSettings.dspTime;

		while(true) {
			// Each step lasts 16/BPM seconds; at BPM 120 and 1.0 s elapsed, 1.0/0.1333 floors to
			// step 7.
			int beat = Mathf.FloorToInt((float)(AudioSettings.dspTime-dspSongTime) / (16f/BPM)); //16th notes
			if(beat != previousBeat) {
				// Every 1024 steps after the first, a new shared pitch is drawn for pitched
				// triggers.
				if(beat > 0 && beat % (16*64) == 0) {
					shiftPitch = Random.Range(0.75f,1.25f);
				}
				if(beat % 2 == 0) {
					for(int i=0; i<playback.Length; i++) {
						playedOnBeat[i] = false;
						// Pattern index is beat/2 wrapped to the pattern length, so beat 10 with a
						// 4-entry pattern reads entry 1; a Chance of 1 always passes.
						if(playback[i].Play[(beat / 2) % playback[i].Play.Length] && playback[i].Chance >= Random.value) {
							playback[i].Playback.panStereo = Random.Range(-0.3f,0.3f);
							if(playback[i].Pitched) {
								playback[i].Playback.pitch = shiftPitch;
							}
							playback[i].Playback.Play();
							playedOnBeat[i] = true;
						}
					}
				}
				else {
					// Odd steps replay one random trigger only if it sounded on the preceding even
					// step and is unpitched.
					int rnd = Random.Range(0,playback.Length);
					if(playedOnBeat[rnd] && !playback[rnd].Pitched)
						playback[rnd].Playback.Play();
				}
				
				previousBeat = beat;
			}
			yield return null;
		}
	}
}
