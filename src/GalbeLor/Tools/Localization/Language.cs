/*
 * Six language values, with ordinals from English at 0 to Portuguese at 5.
 */
namespace GalbeLor.Tools.Localization
{
	public enum Language
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Portuguese
	}
}
