/*
 * Scripted step that reads a picture index after the base fields and, when started, has the ending
 * picture controller show that picture before running the base start logic.
 */
using System.IO;

public class CSEndingPic : CSInfo
{
		private int _picIndex;
	
		public CSEndingPic()
		{
		}
	
		public override bool Load(StringReader reader)
		{
				if (!base.Load(reader))
				{
						return false;
				}
				
				if (!AppHelper.DoesHaveMoreData(reader,"CSEndingPic::_picIndex"))
				{
						return false;
				}
				// int.Parse throws on a non-numeric line instead of returning false.
				_picIndex = int.Parse(reader.ReadLine());
				return true;
		}
	
		public override bool OnStart(bool bSkip)
		{
				// Shown even when bSkip is true.
				EndingPicController.Instance.Show(_picIndex);
				base.OnStart(bSkip);
				return true;
		}
}
