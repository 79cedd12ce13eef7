/*
 * The value of a property control model, set, read and cleared as an object.
 */
namespace GuiElements.Panels.Model
{
	public interface IPropertyControlModel
	{
		void SetValue(object value);
		object GetValue();
		void ClearValue();
	}
}
