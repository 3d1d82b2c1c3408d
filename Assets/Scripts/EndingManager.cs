/*
 * Scrolls the ending credits upward and returns to the Starter scene once every credit line has
 * reported itself gone. Start creates one line object per CreditUnit under this transform,
 * choosing a title or entry prefab for the current screen resolution, and registers
 * OnLineDisappeared with each. Update raises the parent every frame, while _creditCount tracks how
 * many lines remain.
 */
using UnityEngine;

public class EndingManager : MonoBehaviour 
{
	#region Field

	[SerializeField]
	private GameObject[] _creditPrefabs;
	[SerializeField]
	private GameObject[] _creditTitlePrefabs;
	
	
	private Transform _transform;
	
	/// <summary>
	/// Number of lines still present; 0 triggers the scene change, and 999 marks it done and stops
	/// scrolling.
	/// </summary>
	private int _creditCount;
	
	/// <summary>
	/// Upward speed in world units per second; at the default 0.05 the credits rise 0.5 units over
	/// 10 seconds.
	/// </summary>
	[SerializeField]
	private float _movingY = 0.05f;
	#endregion
	
	
	
	
	
	#region MonoBehaviour Function
	
	private void Start()
	{
		_transform = transform;
		
		// Line values leave one number free before each new title, as 9 then 11. Kind 0 marks a
		// section title; any other kind, including the 2 of the last group, uses the regular line
		// prefab.
		CreditUnit[] unitList = new CreditUnit[] {
				new CreditUnit(1, 0, "Sardonyx Tactics Team", string.Empty),
				
					new CreditUnit(3, 1, "Producer", "Alex Morrow"),
					
				
					
				new CreditUnit(5, 0, "Program", string.Empty),
				
					new CreditUnit(6, 1, "Main Programmer", "Alex Morrow"),
					new CreditUnit(7, 1, "Editor Programmer", "Alex Morrow"),
					new CreditUnit(8, 1, "AI Programmer", "Alex Morrow"),
					new CreditUnit(9, 1, "UI Programmer", "Alex Morrow"),

				new CreditUnit(11, 0, "Game Design", string.Empty),
				
					new CreditUnit(12, 1, "Scenario Writer", "Sam Ridley"),
					new CreditUnit(13, 1, "Cutscene Writer", "Sam Ridley"),
					new CreditUnit(14, 1, "Map Designer", "Alex Morrow"),
					new CreditUnit(15, 1, "Stage Designer", "Sam Ridley"),
					
				new CreditUnit(17, 0, "Game Art", string.Empty),
					
					new CreditUnit(18, 1, "3D Model & Texture Artist", "JalbeRix Mivitra 2 Team"),
					new CreditUnit(19, 1, "3D Model & Texture Optimizer", "Jordan Pike"),
					new CreditUnit(20, 1, "Animation Fixer", "Jordan Pike"),
					new CreditUnit(21, 1, "Map Texture Artist", "JalbeRix Mivitra 2 Team"),
					new CreditUnit(22, 1, "Icon Designer", "Casey Wren & Drew Holt"),
					new CreditUnit(23, 1, "Particle Designer", "Sam Ridley"),
					new CreditUnit(24, 1, "Main Illustrator", "Alex Morrow"),
					new CreditUnit(25, 1, "Illustration Assistant", "Jordan Pike"),

				new CreditUnit(27, 0, "Sound", string.Empty),
				
					new CreditUnit(28, 1, "Sound Effect Engineer", "JalbeRix Mivitra 2 Team"),
					new CreditUnit(29, 1, "BGM Composer", "JalbeRix Mivitra 2 Team"),
					
				new CreditUnit(31, 0, "Localization", string.Empty),
				
					new CreditUnit(32, 1, "English Translator", "Chris Vale"),
					new CreditUnit(33, 1, "Japanese Translator", "Taylor Brooks & Dana Fisher"),
					
				new CreditUnit(35, 0, "Special Thanks", string.Empty),
					
					new CreditUnit(36, 2, "Morgan Hale(CEO of PridaNor)", string.Empty),
					new CreditUnit(37, 2, "JalbeRix & Mivitra 2 Team", string.Empty),
					new CreditUnit(38, 2, "Robin Ashby(Map Design Assistant)", string.Empty)
			};
		
		// The resolution enum value indexes both prefab arrays directly, so each array needs an
		// entry at every index it can take.
		int resIndex = (int)(ControlTower.Instance.ScrResolution);
		
		for (int i = 0; i < unitList.Length; i++)
		{
			GameObject prefab;
			
			if (unitList[i].kind == 0)
			{
				prefab = _creditTitlePrefabs[resIndex];
			}
			else
			{
				prefab = _creditPrefabs[resIndex];
			}
			
			GameObject go = Instantiate(prefab) as GameObject;
			if (go == null) {
				AppHelper.Quit("Failed: go = Instantiate(" + prefab.name + ") as GameObject");
				
				return;
			}
			
			go.transform.parent = _transform;
			
			CreditLineController credit = go.GetComponent<CreditLineController>();
			if (credit == null)
			{
				AppHelper.Quit("Failed: credit = go.GetComponent<CreditLineController>()");
				
				return;
			}
			
			credit.Set(unitList[i].line, unitList[i].role,
					   unitList[i].name, OnLineDisappeared);
				
			_creditCount++;
		}
	}


	private void Update() 
	{
		if (_creditCount < 999)
		{
			Vector3 pos = _transform.position;
			pos.y += _movingY*Time.deltaTime;
			_transform.position = pos;
		}

		// Setting 999 right after LoadLevel keeps later frames from loading Starter again, and the
		// < 999 test above stops the movement.
		if (_creditCount == 0)
		{
			Application.LoadLevel("Starter");
			_creditCount = 999;
		}
	}
	
	
	private void OnLineDisappeared()
	{
		_creditCount--;
	}
	#endregion
	
	
	
	
	
	#region Structure
	private struct CreditUnit
	{
		public int line, kind;
		public string role, name;
		
		
		public CreditUnit(int line, int kind, string role, string name)
		{
			this.line = line;
			this.kind = kind;
			this.role = role;
			this.name = name;
		}
	}
	#endregion
}
