/*
 * Singleton container of Occupation definitions loaded from the Definitions/Jobs resource through
 * CommonDefCon, with Load handing each entry to Occupation.Load.
 */
using UnityEngine;
using System.IO;

public class OccupationCon : CommonDefCon<Occupation>
{
	static OccupationCon _instance = new OccupationCon();
	public static OccupationCon Instance { get { return _instance; } }
	
	OccupationCon() {}
	
	public bool Startup()
	{
		return Startup("Definitions/Jobs");
	}
	
	public Occupation Find(string name)
	{
		foreach (Occupation occupation in _con)
		{
			// Matches only the first-language name; returns null when no entry matches.
			if (occupation.Names[0] == name)
				return occupation;
		}
		return null;
	}

	protected override bool Load(Occupation occupation, TextReader reader)
	{
		return occupation.Load(reader);
	}
}
