/*
 * Wraps a GUIText's text by inserting line breaks where its measured width passes a limit.
 */
using UnityEngine;

public class WordWrapController : MonoBehaviour {
	[SerializeField] private float _maxWidth = 550.0f;

	private GUIText _guiText;

	void Awake() {
		_guiText = guiText;
		if (_guiText == null) {
			Debug.Log("Where is a GUIText component?");
		}
	}
 
	/// <summary>
	/// Builds the result piece by piece, by character for Japanese and by word otherwise, measuring
	/// the text so far plus the next piece and adding a newline before that piece whenever it is
	/// wider than the limit.
	/// </summary>
	private void DoWordWrapping() {
		if (LangSettings.Current == LangSettings.Lang.kJapanese) {
			string phrase = _guiText.text;
			string result = string.Empty;
			for (int i = 0; i < phrase.Length; i++) {
				_guiText.text = result + phrase[i];
				if (_guiText.GetScreenRect().width > _maxWidth) {
					result += "\n";
				}
		
				result += phrase[i];
			}
		
			_guiText.text = result;
		} else {
			string[] wordBank = _guiText.text.Split(' ');
			string result = string.Empty;
			for (int i = 0; i < wordBank.Length; i++) { 
				_guiText.text = result + wordBank[i];
				if (_guiText.GetScreenRect().width > _maxWidth) {
					result += "\n";
				}
		
				result += (i < wordBank.Length - 1)? wordBank[i] + " " : wordBank[i];
			}

		_guiText.text = result;
		}
	}

	public GUIText GUIText {
		get { return _guiText; }
	}

	public void SetText(string text) {
		_guiText.text = text;
		if (_guiText.GetScreenRect().width > _maxWidth) {
			DoWordWrapping();
		}
	}
}
