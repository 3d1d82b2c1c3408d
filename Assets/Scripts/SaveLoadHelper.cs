/*
 * Writes and reads the line-based save file used by the slots. The lines are, in order: a flag,
 * the devil flag, three stage names, year, month, day, hour and minute, the players' data, the
 * accessories' data and a stage name. Load skips and reads exactly these lines in the order Save
 * writes them. Load applies global state as it goes, so a failure partway through leaves earlier
 * values already set.
 */
using UnityEngine;
using System;
using System.IO;

public static class SaveLoadHelper
{
	public static bool Save(string fileName, string[] stageName, bool bSaveCurrentStage)
	{
		using (StreamWriter writer = new StreamWriter(AppHelper.GetDocumentsPath() + fileName))
		{
			if (writer == null)
			{
				Debug.Log("Failed: writer = new StreamWriter(" + AppHelper.GetDocumentsPath() + fileName +
						")");
				return false;
			}
			
			// The flag is 0 when saved from the Deploy or TutorialDeploy scene and 1 from any
			// other scene. Load returns it to the caller as saveFlag.
			writer.WriteLine(Application.loadedLevelName == "Deploy" ||
							Application.loadedLevelName == "TutorialDeploy" ? 0 : 1);
			writer.WriteLine(ImmortalCon.IsEdwardDevil);

			// Three blank lines keep the layout intact when there are no names. A non-null array
			// should also hold exactly three entries, since every reader skips exactly three
			// lines.
			if (stageName == null)
			{
				writer.WriteLine(string.Empty);
				writer.WriteLine(string.Empty);
				writer.WriteLine(string.Empty);
			}
			else
			{
				for (int i = 0; i < stageName.Length; i++)
				{
					writer.WriteLine(stageName[i]);
				}
			}

			// The timestamp takes five separate lines, which the slot display reads and Load
			// skips.
			DateTime dateTime = DateTime.Now;
			writer.WriteLine(dateTime.Year);
			writer.WriteLine(dateTime.Month);
			writer.WriteLine(dateTime.Day);
			writer.WriteLine(dateTime.Hour);
			writer.WriteLine(dateTime.Minute);

			Players.Instance.SaveGeneralInfoAll(writer);
			AccessoryCon.Instance.Save(writer);

			// true stores the current stage name and false the next one; Load always reads this
			// line back into NextStageName.
			writer.WriteLine(bSaveCurrentStage ? ImmortalCon.CurrentStageName :
												ImmortalCon.NextStageName);

			writer.Close();
		}
		
		return true;
	}

	/// <summary>
	/// A missing file makes the StreamReader constructor throw instead of returning false. The file
	/// is deleted only after a successful read and only when bDelete is true.
	/// </summary>
	public static bool Load(string fileName, bool bDelete, out int saveFlag)
	{
		saveFlag = 0;

		using (StreamReader reader = new StreamReader(AppHelper.GetDocumentsPath() + fileName))
		{
			if (reader == null)
			{
				Debug.Log("Failed: reader = new StreamReader(" + AppHelper.GetDocumentsPath() +
						fileName + ")");
				return false;
			}
			
			if (!AppHelper.DoesHaveMoreData(reader, "SlotController::saveFlag"))
			{
				reader.Close();
				return false;
			}

			saveFlag = int.Parse(reader.ReadLine());
			
			if (!AppHelper.DoesHaveMoreData(reader, "SlotController::IsDevilEdward"))
			{
				reader.Close();
				return false;
			}

			// Applied immediately, so if a later read fails this value has still changed.
			ImmortalCon.IsEdwardDevil = bool.Parse(reader.ReadLine());

			for (int i = 0; i < 3; i++)
			{
				if (!AppHelper.DoesHaveMoreData(reader, "SlotController::stageName[" + i + "]"))
				{
					reader.Close();
					return false;
				}

				reader.ReadLine();
			}

			// Skips the five timestamp lines.
			for (int i = 0; i < 5; i++)
			{
				if (!AppHelper.DoesHaveMoreData(reader, "SlotController::skip"))
				{
					reader.Close();
					return false;
				}

				reader.ReadLine();
			}

			if (!Players.Instance.LoadGeneralInfoAll(reader, false))
			{
				reader.Close();
				return false;
			}

			if (!AccessoryCon.Instance.Load(reader))
			{
				reader.Close();
				return false;
			}

			if (!AppHelper.DoesHaveMoreData(reader, "SlotController::NextStageName"))
			{
				reader.Close();
				return false;
			}

			ImmortalCon.NextStageName = reader.ReadLine();
			
			reader.Close();
		}

		if (bDelete)
		{
			File.Delete(AppHelper.GetDocumentsPath() + fileName);
		}
		
		return true;
	}
}
