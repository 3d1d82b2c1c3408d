/// <summary>
/// Holds the current UI language, English by default, with full and short display names. The Lang
/// values double as indexes into both name arrays and into per-language data such as
/// ConditionController's stage names, and kLength equals the language count.
/// </summary>
public static class LangSettings
{
	public enum Lang
	{
		kKorean,
		kEnglish,
		kJapanese,
		kLength
	}
	
	private static readonly string[] LANG_NAME = new string[]{ "Korean", "English", "Japanese" }; //++L10N+ 言語設定の表示名。
	private static readonly string[] SHORT_LANG_NAME = new string[]{ "Kor", "Eng", "Jpn" }; //++L10N+ 言語設定の表示名。
	
	private static Lang _current = Lang.kEnglish;
	
	public static string[] LangName { get { return LANG_NAME; } }
	public static string[] ShortLangName { get { return SHORT_LANG_NAME; } }
	public static Lang Current{ get{ return _current; } set{ _current = value; } }
	
	public static string GetLangName( Lang lang ) { return LANG_NAME[(int)lang]; }
	public static string GetShortLangName( Lang lang ) { return SHORT_LANG_NAME[(int)lang]; }
}
