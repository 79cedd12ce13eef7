namespace GuiElements.Markup
{
    using System;
    using System.Windows.Markup;
    using GuiElements;
    using GuiUtils.Debug;

    /// <summary>
    /// Локализация элемента интерфейса
    /// </summary>
    public class LocalizeTextExtension : MarkupExtension
    {
        private string Value { get; set; }

        public LocalizeTextExtension(string s)
        {
            Value = s;
        }

        /// <summary>
        /// Looks up the key in the "Braverio" context. On any failure the error is logged and the
        /// key itself is returned, so the raw key is shown and loading the markup does not fail.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                return Localization.Provider.Utils.LocText(Value, "Braverio");
            }
            catch
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format("Не удалось локализовать строку: {0}!", Value));
            }

            return Value;
        }
    }
}
