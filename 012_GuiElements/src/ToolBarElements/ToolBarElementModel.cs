using GuiElements.Common;
using GuiElements.Common.Models;
using System.Collections.Generic;

namespace GuiElements.ToolBarElements
{
	/// <summary>
	/// Модель отображает команды в тул-баре
	/// </summary>
	public class ToolBarElementModel : StateAwareModel
	{
		/// <summary>
		/// Returns null rather than an empty sequence; callers must check for null before
		/// enumerating.
		/// </summary>
		public virtual IEnumerable<SearchToken> SearchTokens()
		{
			return null;
		}
	}
}
