/*
 * Forwards window messages through Module1: CommandHandler sends or posts message 273 with its
 * Arg() value as a parameter, while PostMessageHandler posts Arg() itself as the message with
 * optional parameters. Also holds a polygon point list and a dialog owner pointer.
 */
using System.Collections.Generic;
using System.Drawing;

class CommandHandler : WpfWindow.Messages.MessageHandler
{
    public CommandHandler(uint commandId) : base(commandId)
    {
    }
    unsafe public void Send()
    {
        // Send and Post differ only in the Module1 call used.
        Module1.SendMessage(273, Arg(), 0, 0);
    }
    unsafe public void Post()
    {
        Module1.PostMessage(273, Arg(), 0, 0);
    }
}

class PostMessageHandler : WpfWindow.Messages.MessageHandler
{
    public PostMessageHandler(uint message) : base(message)
    {
    }

    unsafe public void Run()
    {
        Module1.PostMessage(Arg(), 0, 0, 0);
    }

    unsafe public void Run(ulong wparam, long lparam)
    {
        Module1.PostMessage(Arg(), wparam, lparam, 0);
    }

    unsafe public void RunWParam(int wparam)
    {
        Module1.PostMessage(Arg(), (ulong)wparam, 0, 0);
    }

    unsafe public void RunLParam(long lparam)
    {
        Module1.PostMessage(Arg(), 0, lparam, 0);
    }

    /// <summary>
    /// This overload binds int arguments without a cast.
    /// </summary>
    unsafe public void RunLParam(int lparam)
    {
        Module1.PostMessage(Arg(), 0, lparam, 0);
    }
}

internal class DialogClosedCommandHandler
{
}

internal class DialogOpeningCommandHandler
{
}

namespace Geometry
{
    internal class PolygonInfo
    {
        public List<Point> points_;
        public bool nested_;

        public bool IsValid()
        {
            // Lists with zero or one point are invalid; a null points_ throws here.
            return points_.Count > 1;
        }
    }
}

namespace dialogs
{
    internal class ToleranceDialogEventsHandler
    {
        unsafe ToleranceDlgWPF* owner_;

        public unsafe void Connect(ToleranceDlgWPF* owner)
        {
            // A null owner leaves any earlier owner_ unchanged.
            if (owner != null)
                owner_ = owner;
        }
    }
}
