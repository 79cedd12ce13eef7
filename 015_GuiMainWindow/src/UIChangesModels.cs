using System.Collections.Generic;

namespace GuiMainWindow
{
	/// <summary>
	/// One "what's new" bundle of the UI changes file: its title, its version (newer versions than
	/// the last hidden one are shown) and its items.
	/// </summary>
	public class UIChangesBundleModel
	{
		public UIChangesBundleModel(string title, int version, List<UIChangesItemModel> items)
		{
			Title = title;
			Version = version;
			Items = items;
		}

		public string Title { get; }

		public int Version { get; }

		public List<UIChangesItemModel> Items { get; }
	}

	/// <summary>
	/// One change of a bundle: its description lines and the optional help topic that tells more.
	/// </summary>
	public class UIChangesItemModel
	{
		public UIChangesItemModel(List<string> texts, string helpId)
		{
			Texts = texts;
			HelpId = helpId;
		}

		public List<string> Texts { get; }

		public string HelpId { get; }
	}
}
