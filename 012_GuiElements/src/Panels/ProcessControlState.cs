/*
 * States numbered from ps_und at 0 through ps_ron at 8, converted through
 * ProcessControlStateTypeConverter.
 */
using System.ComponentModel;

namespace GuiElements.Panels
{
	[TypeConverter(typeof(ProcessControlStateTypeConverter))]
	public enum ProcessControlState
	{
		ps_und = 0,
		ps_fix,
		ps_cur,
		ps_var,
		ps_dis,
		ps_grd,
		ps_ind,
		ps_inv,
		ps_ron
	}
}
