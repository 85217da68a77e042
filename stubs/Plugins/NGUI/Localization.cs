// Stand-in for the NGUI plug-in's Localization: the known languages and the selected one.

public static class Localization
{
	/// <summary>Null while no language file is loaded, as here.</summary>
	public static string[] knownLanguages;

	static string mLanguage = "English";

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}
}
