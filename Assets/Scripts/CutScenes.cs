/*
 * Holds an ordered list of cut scene steps parsed from a text reader and plays them frame by
 * frame. LoadCutScenes builds the list once. OnUpdate is called each frame: it starts steps in
 * batches that end at the next awaiter step and updates the started ones. Each awaiter acts as a
 * barrier, so later steps start only after every earlier one has completed. SkipCutScene switches
 * OnUpdate to a fade-out path that then starts all unstarted steps at once.
 */
using UnityEngine;
using System;
using System.IO;

public class CutScenes
{
	#region Field
	/// <summary>
	/// Steps in file order; the steps in [_csStart, _csEnd) are the started ones still being
	/// updated, and _csEnd is one past the last started step.
	/// </summary>
	private CSInfo[] _cutScenes;
	
	private int _csStart;
	private int _csEnd;
	
	private bool _bSkip;
	#endregion
	
	
	
	
	
	#region Constructor
	public CutScenes()
	{
		
	}
	#endregion
	
	
	
	
	
	#region Member Function
	public bool LoadCutScenes(StringReader reader)
	{
		// Count.
		if (!AppHelper.DoesHaveMoreData(reader, "CutScenes::count")) return false;
		// The count line must be an integer; int.Parse throws on any other text rather than
		// returning false. A count of 0 gives an empty list that OnUpdate finishes on its first
		// call.
		int count = int.Parse(reader.ReadLine());
		
		_cutScenes = new CSInfo[count];
		if (_cutScenes == null)
		{
			Debug.Log("Failed: _cutScenes = new CSInfo[" + count + "]");
			
			return false;
		}
		
		
		
		
		
		string type;
		
		for (int i = 0; i < _cutScenes.Length; i++)
		{
			// Type.
			if (!AppHelper.DoesHaveMoreData(reader, "CutScenes::type")) return false;
			type = reader.ReadLine();

			// Each step is a type line followed by data that the step's own Load reads; a type
			// missing from this chain leaves the slot null and fails the load below.
			if (type == "CutScenePlacement")
			{
				_cutScenes[i] = new CSPlacement();
			}
			else if (type == "CutSceneMove")
			{
				_cutScenes[i] = new CSMove();
			}
			else if (type == "CutSceneCameraTarget")
			{
				_cutScenes[i] = new CSCameraTarget();
			}
			else if (type == "CutSceneDialog")
			{
				_cutScenes[i] = new CSDialog();
			}
			else if (type == "CutSceneLookAtPos")
			{
				_cutScenes[i] = new CSLookAtPos();
			}
			else if (type == "CutSceneLookAtChar")
			{
				_cutScenes[i] = new CSLookAtChar();
			}
			else if (type == "CutSceneAnimation")
			{
				_cutScenes[i] = new CSAnimation();
			}
			else if (type == "CutSceneShakeCamera")
			{
				_cutScenes[i] = new CSShakeCamera();
			}
			else if (type == "CutSceneFadeInOut")
			{
				_cutScenes[i] = new CSFadeInOut();
			}
			else if (type == "CutSceneNextStage")
			{
				_cutScenes[i] = new CSNextStage();
			}
			else if (type == "CutSceneChoiceStage")
			{
				_cutScenes[i] = new CSChoiceStage();
			}
			else if (type == "CutSceneWait")
			{
				_cutScenes[i] = new CSWait();
			}
			else if (type == "CutSceneTimeSkip")
			{
				_cutScenes[i] = new CSTimeSkip();
			}
			else if (type == "CutSceneLoadWeapon")
			{
				_cutScenes[i] = new CSLoadWeapon();
			}
			else if (type == "CutScenePlaySound")
			{
				_cutScenes[i] = new CSPlaySound();
			}
			else if (type == "CutSceneGainItem")
			{
				_cutScenes[i] = new CSGainItem();
			}
			else if (type == "CutSceneCamRotation")
			{
				_cutScenes[i] = new CSCamRotation();
			}
			else if (type == "CutSceneCharRotation")
			{
				_cutScenes[i] = new CSCharRotation();
			}
			else if (type == "CutSceneParty")
			{
				_cutScenes[i] = new CSParty();
			}
			else if (type == "CutSceneCamLookAt")
			{
				_cutScenes[i] = new CSCamLookAt();
			}
			else if (type == "CutSceneChangeBaseAni")
			{
				_cutScenes[i] = new CSChangeBaseAni();
			}
			else if (type == "CutSceneParticle")
			{
				_cutScenes[i] = new CSParticle();
			}
			else if (type == "CutSceneNext")
			{
				_cutScenes[i] = new CSNext();
			}
			else if (type == "CutSceneWhiteFadeInOut")
			{
				_cutScenes[i] = new CSWhiteFadeInOut();
			}
			else if (type == "CutSceneHide")
			{
				_cutScenes[i] = new CSHide();
			}
			else if (type == "CutSceneChangeBGM")
			{
				_cutScenes[i] = new CSChangeBGM();
			}
			else if (type == "CutSceneParticleOnPos")
			{
				_cutScenes[i] = new CSParticleOnPos();
			}
			else if (type == "CutSceneLevelUp")
			{
				_cutScenes[i] = new CSLevelUp();
			}
			else if (type == "CutSceneDream")
			{
				_cutScenes[i] = new CSDream();
			}
			else if (type == "CutSceneMent")
			{
				_cutScenes[i] = new CSMent();
			}
			else if (type == "CutSceneDevilEdward")
			{
				_cutScenes[i] = new CSDevilEdward();
			}
			else if (type == "CutSceneEndingPic")
			{
				_cutScenes[i] = new CSEndingPic();
			}
			else if (type == "CutSceneTip")
			{
				_cutScenes[i] = new CSTip();
			}

			if (_cutScenes[i] == null)
			{
				Debug.Log("Failed: _cutScenes[" + i + "] = new " + type.Replace("CutScene", "CS") + "()");

				return false;
			}
			
			if (!_cutScenes[i].Load(reader))
			{
				Debug.Log("Failed: _cutScenes[" + i + "].Load(reader)");

				return false;
			}
		}
		
		return true;
	}
	
	
	public bool OnUpdate()
	{
		// In skip mode the normal per-step updates stop, and nothing happens until the fade-out
		// started by SkipCutScene has finished.
		if (_bSkip)
		{
			if (FIOController.Instance.IsFadeOutCompleted())
			{
				for (int i = _csEnd; i < _cutScenes.Length; i++)
				{
					// Only steps from _csEnd onward, which were never started, get OnStart(true);
					// fade and dialog steps are left out, and steps already started are not
					// touched again.
					if (!(_cutScenes[i] is CSFadeInOut) && !(_cutScenes[i] is CSDialog) && !_cutScenes[i].OnStart(true))
					{
						AppHelper.Quit("Failed: _cutScenes[" + i + "].OnStart()");
					
						return true;
					}
				}
				
				if (DialogBoxController.Instance.IsPresent)
				{
					DialogBoxController.Instance.Show(null, null, null);
				}
				
				return true;
			}
		}
		else
		{
			// A new batch starts only when the next unstarted step is not an awaiter. Example with
			// steps A, B, W (awaiter), C: the first call starts A and B and sets _csEnd to 2.
			if (_csEnd < _cutScenes.Length && !_cutScenes[_csEnd].IsAwaiter)
			{
				int i;
			
				for (i = _csEnd; i < _cutScenes.Length; i++)
				{
					if (_cutScenes[i].IsAwaiter)
					{
						break;
					}
				}

				// If no awaiter remains, every step to the end is started and _csEnd moves to the
				// end.
				for (int j = _csEnd; j < i; j++)
				{
					if (!_cutScenes[j].OnStart(false))
					{
						AppHelper.Quit("Failed: _cutScenes[" + j + "].OnStart()");
					
						return true;
					}
				}
				
				_csEnd = i;
			}


			for (int j = _csStart; j < _csEnd; j++)
			{
				// When the first step of the window completes, _csStart moves past every
				// consecutive completed step. In the example, if B completes before A, _csStart
				// stays 0 until A completes, then jumps to 2.
				if (!_cutScenes[j].IsCompleted)
				{
					_cutScenes[j].OnUpdate();
				
					if (_cutScenes[j].IsCompleted)
					{
						if (j == _csStart)
						{
							int k;
							
							for (k = _csStart; k < _csEnd; k++)
							{
								if (!_cutScenes[k].IsCompleted)
								{
									break;
								}
							}
							
							_csStart = k;
						}
					}
				}
			}
			
			// Reaching an awaiter means every step before it has completed. The awaiter itself is
			// never started, only passed. In the example, _csStart and _csEnd become 3, and C
			// starts on the next call.
			if (_csStart < _cutScenes.Length && _cutScenes[_csStart].IsAwaiter)
			{
				_csStart++;
				_csEnd = _csStart;
			}
		}
		
		return _csStart == _cutScenes.Length;
	}
	
	
	public void OnDestroy()
	{
		foreach (CSInfo cs in _cutScenes)
		{
			cs.OnDestroy();
		}
	}
	
	
	public void SkipCutScene()
	{
		_bSkip = true;

		FIOController.Instance.FadeOut();
	}
	#endregion
}
