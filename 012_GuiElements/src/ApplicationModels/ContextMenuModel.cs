/*
 * Lazily created shared context menu model; enumerating it walks its menu items.
 */
using System.Collections;

using GuiElements.Common.Models;


namespace GuiElements.ApplicationModels
{
	public class ContextMenuModel : MenuModel, IEnumerable
	{
		private ContextMenuModel() {}
		private static ContextMenuModel _instance;
		
		/// <summary>
		/// Created on the first read and reused afterwards; the private constructor leaves this as
		/// the only way to get an instance.
		/// </summary>
		internal static ContextMenuModel Model
		{
			get 
			{
				if (_instance == null)
					_instance = new ContextMenuModel();

				return _instance;
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			return MenuItems.GetEnumerator();
		}		
	}
}
