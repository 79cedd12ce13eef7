using GuiElements.Localization.Provider;

namespace GuiElements.Common.Models
{
	/// <summary>
	/// Application ids passed to Utils.LocText as the source of a text.
	/// </summary>
	public static class TextSource
	{
		public const string Braverio = LocalizationKeys.Braverio;
	}
}
