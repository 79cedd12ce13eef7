namespace GuiElements.Panels
{
    /// <summary>
    /// Shared limits and steps of the panel and dialog input fields.
    /// </summary>
    public static class Constants
    {
        /// <summary> Spin step factor with Shift held. </summary>
        public const double MultiplierShiftSpin = 10.0;

        /// <summary> Spin step factor with Ctrl held. </summary>
        public const double MultiplierCtrlSpin = 0.1;

        /// <summary> Style id of "no style": the combo shows no current item. </summary>
        public const int UndefStyleId = -1;

        /// <summary> Range of a size entered as a limit (absolute value). </summary>
        public const double MinLengthLimit = -100000.0;
        public const double MaxLengthLimit = 100000.0;

        /// <summary> Range of a size entered as a deviation, narrower than a limit. </summary>
        public const double MinLengthDefect = -1000.0;
        public const double MaxLengthDefect = 1000.0;
    }
}
