using System;
using System.Windows;
using System.Xml.Serialization;

namespace GuiElements.Common
{
	/// <summary>
	/// Информация о расположении окна.
	/// </summary>
	[Serializable]
	public struct LayoutParameters
	{
		/// <summary>
		/// Неопределенное значение для порядка флоатинга.
		/// Это ни разу не превращает флоатинг в таб, это понижает его ранг относительно других флоатингов внутри таба.
		/// </summary>
		public static readonly int UndefinedTabIndex = Int32.MaxValue;

		/// <summary>
		/// Расположение, получаемое после StartPosition.
		/// </summary>
		public Point ScreenCoordinatesModern;

		/// <summary>
		/// Размер окна.
		/// </summary>
		public Size Size;

		/// <summary>
		/// Создавать ли окно рядом с курсором.
		/// </summary>
		[XmlIgnore]
		public bool CreateNearCursor;

		/// <summary>
		/// Like CreateNearCursor, not stored in XML.
		/// </summary>
		[XmlIgnore]
		public bool Temporary;

		/// <summary>
		/// Док панели реестра.
		/// </summary>
		public LayoutDockEnum LayoutDockModern;

		/// <summary>
		/// Индекс трея.
		/// В ActiveX механизм не используется.
		/// </summary>
		public int TrayIndex;

		/// <summary>
		/// Индекс хаба.
		/// </summary>
		public int HubIndexModern;

		/// <summary>
		/// Индекс ветви.
		/// </summary>
		public int StrandIndexModern;

		/// <summary>
		/// Для FloatingWindow TabIndex значимый, для RoamingWindow нет.
		/// Значонный TabIndex содержится в FloatingWindow, чтобы определить порядок флоатингов внутри таба,
		/// и порядок флоатинга в структуре Hubs.
		/// </summary>
		[XmlIgnore]
		public int TabIndexModern;

		/// <summary>
		/// Вид плавающего окна. Обычный, свернутый, развернутый.
		/// </summary>
		public RoamingPositionEnum RoamingPosition;

		/// <summary>
		/// Сравнение двух структур.
		/// </summary>
		/// <param name="obj"> Объект, с которым сравниваем. </param>
		/// <returns> Результат сравнения. </returns>
		public override bool Equals(object obj)
		{
			var equal = false;

			// Null or any other type gives false.
			if (obj is LayoutParameters p)
			{
				// CreateNearCursor and Temporary are not compared, so layouts that differ only in
				// them are equal. TabIndexModern is compared although XML drops it, so a layout
				// read back from XML has 0 there.
				if (this.ScreenCoordinatesModern == p.ScreenCoordinatesModern &&
					this.Size == p.Size &&
					this.LayoutDockModern == p.LayoutDockModern &&
					this.TrayIndex == p.TrayIndex &&
					this.HubIndexModern == p.HubIndexModern &&
					this.StrandIndexModern == p.StrandIndexModern &&
					this.TabIndexModern == p.TabIndexModern &&
					this.RoamingPosition == p.RoamingPosition)
				{
					equal = true;
				}
			}

			return equal;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			// Shows only hub, strand and tab. An undefined tab prints as "Tab: 2147483647".
			return string.Format("Hub: {0}, Strand: {1}, Tab: {2}", this.HubIndexModern, this.StrandIndexModern, this.TabIndexModern);
		}
	}
}
