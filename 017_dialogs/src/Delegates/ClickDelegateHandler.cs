namespace Delegates
{
    /// <summary>
    /// The managed object that a native parameter control keeps alive in its gcroot slot for its callback.
    /// </summary>
    internal class ClickDelegateHandler
    {
    }
}
