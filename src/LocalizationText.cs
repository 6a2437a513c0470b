/*
 * Fills the sibling Text with the localized string for key, optionally passed through func, and
 * refreshes both text and font whenever the language changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
 

[RequireComponent(typeof(Text))]
public class LocalizationText : MonoBehaviour
{
	private Text textComponent;
	public string key;
	public Func<string, string> func;
	private bool waitUpdate;

	private void Start()
	{
		textComponent = GetComponent<Text>();
		SimpleLocalization.Instance.AddListener(OnLanguageChange);

		if(SimpleLocalization.Instance.IsLoad)
			OnLanguageChange(SimpleLocalization.Instance.Language);
	}

	private void OnLanguageChange(SystemLanguage language)
	{
		textComponent.font = SimpleLocalization.Instance.GetFont();
		textComponent.text = func == null?SimpleLocalization.Instance.GetText(key):func(SimpleLocalization.Instance.GetText(key));
	}

	public void UpdateText()
	{
		// waitUpdate keeps repeated calls from starting more than one waiting coroutine at a time.
		if (!waitUpdate)
		{
			waitUpdate = true;
			StartCoroutine(WaitLoad());
		}
	}

	private IEnumerator WaitLoad()
	{
		// Polls once per frame until the localization data is loaded; unlike a language change,
		// only the text is refreshed here, not the font.
		while (!SimpleLocalization.Instance.IsLoad)
		{
            yield return null;
		}
        textComponent.text = func == null ? SimpleLocalization.Instance.GetText(key) : func(SimpleLocalization.Instance.GetText(key));


        this.waitUpdate = false;
	}
}
