using GuiElements.NumericTable;
using Xunit;

namespace GuiElements.Tests
{
    public class NumericGroupModelTests
    {
        [Fact]
        public void Events_allowed_reads_back_what_was_set_and_agrees_with_disable_and_enable()
        {
            var group = new NumericGroupModel("Group");

            group.EventsAllowed = false;
            Assert.False(group.EventsAllowed);
            Assert.False(group.IsEnableEvent());

            group.EventsAllowed = true;
            Assert.True(group.IsEnableEvent());

            group.DisableEvent();
            Assert.False(group.EventsAllowed);

            group.EnableEvent();
            Assert.True(group.EventsAllowed);
        }
    }
}
