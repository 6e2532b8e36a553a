// Stand-in for the Syranex SDK's Localization: English is the source language, so the text given is the text shown.
public class Localization
{
	public static Localization Instance { get; } = new Localization();

	public string GetString(string section, string text) => text;
}
