namespace GuiElements.Commands
{
    /// <summary>
    /// Параметры команды, обрабатываемой WPF-частью приложения
    /// </summary>
    public class WpfCommandParams : CommandParams
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wParam">Command WParam</param>
        /// <param name="lParam">Command LParam</param>
        /// <param name="sParam">Command string parameter</param>
        public WpfCommandParams(uint wParam, long lParam = 0, string sParam = @"")
            : base(0, wParam, lParam, sParam, MessageTargetEnum.wpf)
        {
        }

        public WpfCommandParams() : this(0)
        {
        }

        /// <summary>
        /// Menu code of the command: the WParam that the handlers switch on.
        /// </summary>
        public uint Id
        {
            get => WParam;
            set => WParam = value;
        }
    }
}
