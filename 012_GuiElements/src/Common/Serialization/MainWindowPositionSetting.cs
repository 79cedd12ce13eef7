using System;
using System.Windows.Forms;
using windows = System.Windows;
using GuiElements.GuiSettings;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;


namespace GuiElements.Common.Serialization
{
    /// <summary>
    /// Настройка позиции главного окна.
    /// </summary>
    public static class MainWindowPositionSetting
    {
        #region СВОЙСТВА

        #region ПОЗИЦИЯ ГЛАВНОГО ОКНА

        /// <summary>
        /// Позиция главного окна
        /// </summary>
        public static Drawing.Rectangle MainWindowPosition
        {
            // Deserialize must run first. Until it does, _mainWndPosition is null and both
            // accessors throw.
            get { return _mainWndPosition.Value.Value; }
            set { _mainWndPosition.Value.Value = value; }
        }

        /// <summary>
        /// Тэг XML-файла: размер и позиция главного окна
        /// </summary>
        private const string _MAIN_WINDOW_POSITION_TAG = "mainWindowPosition";

        /// <summary>
        /// Позиция главного окна
        /// </summary>
        private static Lazy<Setting<Drawing.Rectangle>> _mainWndPosition = null;

        #endregion ПОЗИЦИЯ ГЛАВНОГО ОКНА

        #endregion СВОЙСТВА

        #region ФУНКЦИИ

        /// <summary>
        /// Десериализовываем настройки
        /// </summary>
        public static void Deserialize()
        {
            Drawing.Rectangle rect = Drawing.Rectangle.Empty;
            // Each call replaces the setting, so any value assigned earlier is dropped.
            // Rectangle.Empty is the starting value. Reading Value right away creates the setting
            // immediately.
            _mainWndPosition = new Lazy<Setting<Drawing.Rectangle>>(() => new Setting<Drawing.Rectangle>(rect, _MAIN_WINDOW_POSITION_TAG, FilePath.MainWindowPositionPath, () => rect));
            _mainWndPosition.Value.LoadValue();
        }

        /// <summary>
        /// Сериализовываем настройки
        /// </summary>
        public static void Serialize()
        {
            // Requires Deserialize to have run; otherwise the field is null.
            _mainWndPosition.Value.Save();
        }

        #endregion ФУНКЦИИ

    }
}
