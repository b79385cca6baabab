/*
 * Lets the player edit their name with the on-screen keyboard and shows it in a child label.
 * GetName opens the keyboard prefilled with the saved name and starts a coroutine that polls it
 * until it closes. The last text seen is then treated as a settings code or a new name, and
 * OnSetName is raised with a message. OnDisable stops polling and closes any open keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class NameSetButton : MonoBehaviour {
	private Coroutine cr_collectText;
	private TouchScreenKeyboard kb;

	private TMP_Text txt;

	public static event Audio.TTSRequestHandler OnSetName;

	private void Awake() {
		txt = GetComponentInChildren<TMP_Text>();
	}

	public void GetName() {
		// Only one keyboard session runs at a time; repeat calls are ignored until the coroutine
		// clears cr_collectText.
		if(cr_collectText == null) {
			cr_collectText = StartCoroutine(collectText(TouchScreenKeyboard.Open(Settings.CheckString(Settings.StringSetting.PlayerName), TouchScreenKeyboardType.Default, false, false)));
		}
	}

	System.Collections.IEnumerator collectText(TouchScreenKeyboard k) {
		yield return null;
		string v = string.Empty;
		kb = k;
		while(k.active) {
			v = k.text;
			yield return null;
		}
		// Codes match case-insensitively, so "Show Me Ads" also counts; empty text leaves the name
		// unchanged.
		if(v.ToLower() == "unlock all minigames") {
			Settings.SetSetting(Settings.Setting.UnlockedCode, true);
			Settings.SaveOptions();
			if(OnSetName != null) OnSetName("CODE ACCEPTED");
		}
		else if(v.ToLower() == "show me ads") {
			Settings.SetSetting(Settings.Setting.Ads, true);
			Settings.SaveOptions();
			if(OnSetName != null) OnSetName("CODE ACCEPTED");

		} else if(v.Length > 0) {
			Settings.SetString(Settings.StringSetting.PlayerName, v);
			Settings.SaveOptions();
			txt.text = Settings.CurrentLanguage().LookUp(Language.Label.PLAYER_NAME_PROMPT) + Settings.CheckString(Settings.StringSetting.PlayerName);
			if(OnSetName != null) OnSetName(Settings.CurrentLanguage().LookUp(Language.Label.HELLO) + " " + Settings.CheckString(Settings.StringSetting.PlayerName));
		}
		cr_collectText = null;
		kb = null;
	}

	void OnEnable() {
		txt.text = Settings.CurrentLanguage().LookUp(Language.Label.PLAYER_NAME_PROMPT) + Settings.CheckString(Settings.StringSetting.PlayerName);
	}

	void OnDisable() {
		if(cr_collectText != null)
			StopCoroutine(cr_collectText);
		cr_collectText = null;
		if(kb != null)
			kb.active = false;
		kb = null;
	}
}
