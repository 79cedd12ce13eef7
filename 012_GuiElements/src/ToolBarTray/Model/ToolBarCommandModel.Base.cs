using GuiElements.ApplicationModels;

namespace GuiElements.ToolBarTray.Model
{
	/// <summary>
	/// Model of a command button of a tool bar or ribbon segment; the description is read from the
	/// command descriptions by ResourceId unless set.
	/// </summary>
	public class ToolBarCommandModel : ToolBarItemModel
	{
		/// <summary>
		/// The data context (document kind) the button belongs to.
		/// </summary>
		public DataContext ModelContext { get; set; }

		public override string Description
		{
			get { return base.Description ?? (ResourceId != null ? DescReader.Instance.GetDescription(ResourceId) : null); }
			set { base.Description = value; }
		}
	}
}
