/// <summary>
/// The managed object that a native dialog wrapper keeps alive in its gcroot slot for its callbacks.
/// </summary>
internal class DialogCallbackHandler
{
}
