/*
 * Shows a two-option choice box and records which of two stage names follows it. Load reads six
 * text lines, one per option per language, then two stage names. It also sets
 * ImmortalCon.NextStageName to the first stage name. OnUpdate overwrites that value with the
 * chosen stage once the box closes.
 */
using System.IO;
using UnityEngine;

public class CSChoiceStage : CSInfo {
	string[][]	_choiceText;
	string[]	_stageName;

	public CSChoiceStage() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		this._choiceText	= new string[2][];
		if(null == this._choiceText) {
			Debug.Log("Failed: _choiceText = new string[2][]");
			return false;
		}
		// The lines come in this order: option 0 in languages 0 to 2, then option 1 in languages 0
		// to 2.
		for(int i = 0 ; i < _choiceText.Length ; ++i) {
			this._choiceText[i]	= new string[3];
			if(null == this._choiceText[i]) {
				Debug.Log("Failed: _choiceText[" + i + "] = new string[" + 3 + "]");
				return false;
			}
			for(int j = 0 ; j < this._choiceText[i].Length ; ++j) {
				if(false == AppHelper.DoesHaveMoreData(reader, "CSChoiceStage::_choiceText[" + i + "][" + j + "]")) {
					return false;
				}
				this._choiceText[i][j]	= reader.ReadLine();
			}
		}
		this._stageName	= new string[2];
		if(null == this._stageName) {
			Debug.Log("Failed: _stageName = new string[2]");
			return false;
		}
		for(int i = 0 ; i < this._stageName.Length ; ++i) {
			if(false == AppHelper.DoesHaveMoreData(reader, "CSChoiceStage::_stageName[" + i + "]")) {
				return false;
			}
			this._stageName[i]	= reader.ReadLine();
		}
		// This is set at load time, so NextStageName already holds the first stage before any
		// choice is made.
		ImmortalCon.NextStageName	= _stageName[0];
		return true;
	}

	public override bool OnStart(bool bSkip) {
		// (int) LangSettings.Current must be 0, 1 or 2 to index the three language strings of each
		// option.
		ChoiceBoxController.Instance.Show(this._choiceText[0][(int) LangSettings.Current], this._choiceText[1][(int) LangSettings.Current]);
		return true ;
	}
	
	public override bool OnUpdate() {
		if(false == ChoiceBoxController.Instance.IsPresent) {
			// Selected indexes _stageName directly, so it must be 0 or 1; for example, picking the
			// second option stores _stageName[1].
			ImmortalCon.NextStageName	= _stageName[ChoiceBoxController.Instance.Selected];
			this._bCompleted			= true ;
		}
		return this._bCompleted;
	}
}
