/*
 * Shows a line of text in the current language through MentDlgController unless the cutscene is
 * skipped, and finishes when that dialog reports IsOver.
 */
using System.IO;
using UnityEngine;

public class CSMent : CSInfo {
	
	private string[]	_dialog = new string[3] ;

	public CSMent() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		
		for(int i = 0 ; i < _dialog.Length ; ++i) {
			if(false == AppHelper.DoesHaveMoreData(reader, "CSMent::_dialog[" + i + "]")) {
				return false;
			}
			_dialog[i]			= reader.ReadLine();
		}
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			// (int) LangSettings.Current must be 0 to 2 to index the three loaded lines.
			MentDlgController.Instance.Show(_dialog[(int) LangSettings.Current]);
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return _bCompleted = MentDlgController.Instance.IsOver ;
	}
}
