using System;
using System.ComponentModel;

namespace Welletec.GARVANEX.DiagnosticService.Setup
{
	// Single values only: ToName finds no member for a combination of flags.
	public enum PendingRestartSource
	{
		None = 0,
		[Description("Ожидается переименование файлов (PendingFileRenameOperations).")]
		PendingFileRenameOperations = 1,
		[Description("Центр обновления Windows ожидает перезагрузки.")]
		WindowsUpdate = 2,
		[Description("Обслуживание компонентов Windows (CBS) ожидает перезагрузки.")]
		ComponentBasedServicing = 3
	}

	public static class EnumExtensions
	{
		public static T GetAttribute<T>(this Enum value) where T : Attribute
		{
			var type = value.GetType();
			var memInfo = type.GetMember(value.ToString());
			var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
			return (attributes.Length > 0) ? (T)attributes[0] : null;
		}

		public static string ToName(this Enum value)
		{
			var nameAttribute = value.GetAttribute<DescriptionAttribute>();
			// Falls back to the member name when there is no Description attribute.
			return nameAttribute != null ? nameAttribute.Description : value.ToString();
		}
	}
}
