/*
 * Shows a line of dialogue with the speaker's large face and name, in the current language, and
 * finishes when the dialog box reports IsOver. Load expects three language lines followed by a
 * continue flag.
 */
using UnityEngine;
using System.IO;

public class CSDialog : CSObject {
	private bool	_bContinue;
	/// <summary>
	/// Indexed by (int) LangSettings.Current, which must be 0 to 2.
	/// </summary>
	private string[]	_dialog = new string[3] ;
	public CSDialog() {
	}
	public override bool Load(StringReader reader) {
		if(!base.Load(reader)) {
			return false;
		}
		for(int i = 0 ; i < _dialog.Length ; ++i) {
			if(!AppHelper.DoesHaveMoreData(reader, "CSDialog::_dialog[" + i + "]")) {
				return false;
			}
			_dialog[i]	= reader.ReadLine();
		}
		if(!AppHelper.DoesHaveMoreData(reader, "CSDialog::_bContinue")) {
			return false;
		}
		_bContinue			= bool.Parse(reader.ReadLine());
		return true;
	}

	public override bool OnStart(bool bSkip) {
		if(!bSkip) {
			CharInfo	charInfo	= CharCon.Instance.Find(_objID) ;
			if(null == charInfo) {
				Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
				return false;
			}
			DialogBoxController.Instance.Show(charInfo.DefChar.LargeFace, charInfo.DefChar.Name, _dialog[(int) LangSettings.Current]);
			// When _bContinue is true, DisappearOnTouched is false, so a touch does not close the
			// box.
			DialogBoxController.Instance.DisappearOnTouched	= !_bContinue;
		} 
		base.OnStart(bSkip);
		return true ;
	}

	public override bool OnUpdate() {
		
		// IsOver is read even when the step was skipped and no box was shown.
		return _bCompleted = DialogBoxController.Instance.IsOver ;

    }
}
