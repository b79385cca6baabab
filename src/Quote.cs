/*
 * Shows a two-line quote screen when Navigation raises OnQuoteGo while this object is enabled.
 * Supplied text is shown unwrapped at the requested speed; otherwise a random entry from quotes is
 * split on '|' into its two lines. Go fades both lines in and out with staggered timing, can
 * jitter the CGACamera, restores its shift speed and then raises OnComplete.
 */
using UnityEngine;
using System.Collections;
using TMPro;
public class Quote : MonoBehaviour {

	[SerializeField] private string[] quotes;
	[SerializeField] private TMP_Text[] display;

	public delegate void QuoteScreenComplete();
	public static event QuoteScreenComplete OnComplete;
	public delegate void QuoteScreenGo(string quote0, string quote1, float speed);
	
	private void OnEnable() {
		Navigation.OnQuoteGo += Navigation_OnQuoteGo;
	}
	private void OnDisable() {
		Navigation.OnQuoteGo -= Navigation_OnQuoteGo;
	}

	private void Navigation_OnQuoteGo(string quote0, string quote1, float speed) {
		// Either nonempty string counts as supplied text; both empty selects a random entry, which
		// needs a '|' so that quote[1] exists.
		if(quote0.Length > 0 || quote1.Length > 0) {
			StartCoroutine(Go(quote0, quote1, speed, false));
			return;
		}
		string[] quote = quotes[Random.Range(0,quotes.Length)].Split('|');
		StartCoroutine(Go(quote[0], quote[1], 1f, true));
	}
	IEnumerator Go(string quote0, string quote1, float speed, bool wrap) {
		CGACamera CGACam = Camera.main.GetComponent<CGACamera>();
		CGACam.SetBackground(0);
		yield return null;

		float shiftSpeed =CGACam.ShiftSpeed;
		if(Settings.CheckSettingBool(Settings.Setting.Flashing))
			CGACam.ShiftSpeed = 20f;
		display[0].enableWordWrapping = wrap;
		display[1].enableWordWrapping = wrap;
		display[0].text = quote0;
		display[1].text = quote1;
		float duration = 3f;
		float t = 0f;
		while(t < duration) {
			if(Settings.CheckSettingBool(Settings.Setting.Flashing)) CGACam.rezAdjust = Random.insideUnitCircle;
			display[0].color = Color.HSVToRGB(0.5f, 1f, Mathf.Clamp(t-0.5f, 0f, 1f));
			display[1].color = Color.HSVToRGB(0.8f, 1f, Mathf.Clamp(t-1.25f, 0f, 1f));
			yield return null;
			t += Time.deltaTime * speed;
		}
		duration = 2f;
		t = 0f;
		while(t < duration) {
			if(Settings.CheckSettingBool(Settings.Setting.Flashing)) CGACam.rezAdjust = Random.insideUnitCircle;
			display[0].color = Color.HSVToRGB(0.5f, 1f, 1f - Mathf.Clamp(t-1f, 0f, 1f));
			display[1].color = Color.HSVToRGB(0.8f, 1f, 1f - Mathf.Clamp(t-1.25f, 0f, 1f));
			yield return null;
			t += Time.deltaTime * speed;
		}
		// Restores the shift speed saved before the flashing override.
		CGACam.ShiftSpeed = shiftSpeed;
		if(OnComplete != null)OnComplete();
	}
}
