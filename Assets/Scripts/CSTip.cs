/*
 * Scripted step that loads three dialog lines after the base fields, shows the one matching the
 * current language unless skipped, and reports completion once the tip dialog controller says it
 * is over.
 */
using System.IO;

public class CSTip : CSInfo
{
		/// <summary>
		/// One entry per language, so LangSettings.Current cast to int must fall within 0 to 2.
		/// </summary>
		private string[] _dialog = new string[3];
	
		public CSTip()
		{
		}
	
		public override bool Load(StringReader reader)
		{
				if (!base.Load(reader))
				{
						return false;
				}
				
				// Lines are read in order, so the data must hold all three consecutively; loading
				// fails at the first missing one.
				for (int i=0; i<_dialog.Length; i++)
				{
						if (!AppHelper.DoesHaveMoreData(reader,"CSTip::_dialog[" + i + "]"))
						{
								return false;
						}
						_dialog[i] = reader.ReadLine();
				}
				return true;
		}
	
		public override bool OnStart(bool bSkip)
		{
				if (!bSkip)
				{
						TipDlgController.Instance.Show(_dialog[(int) LangSettings.Current]);
				}
				base.OnStart(bSkip);
				return true;
		}
	
		public override bool OnUpdate()
		{
				// Polled even when skipped and nothing was shown.
				return _bCompleted = TipDlgController.Instance.IsOver;
		}
}
