namespace GuiUtils.Test
{
    /// <summary>
    /// One scenario error as it is written to the test log.
    /// </summary>
    public struct ErrorMessage
    {
        public string LogicalElement;
        public string ErrorType;
        public string ErrorSource;
        public string ExpectedValue;
        public string ActualValue;
    }

    /// <summary>
    /// What is written next to the screenshot when a step cannot reach its element.
    /// </summary>
    public class UidNotFound
    {
        public string Uid { get; set; }
        public string Action { get; set; }
        public string Retry { get; set; }
        public string Hint { get; set; }
    }
}
