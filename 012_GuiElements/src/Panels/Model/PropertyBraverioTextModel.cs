using System.Collections.Generic;
using GuiElements.ControlHost;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Model of a text property edited in the host program's native rich-text window. The native
    /// windows are pooled: a control that unloads gives its host back, and the next one takes it.
    /// </summary>
    public class PropertyBraverioTextModel : PropertyControlModel
    {
        private readonly List<PropertyBraverioTextHwndHost> _unusedHosts = new List<PropertyBraverioTextHwndHost>();
        private readonly List<PropertyBraverioTextHwndHost> _usedHosts = new List<PropertyBraverioTextHwndHost>();

        public CreateControlDelegate CreateChildWindowDelegate { get; set; }

        public EnabledChangedDelegate EnabledChangedDelegate { get; set; }

        internal PropertyBraverioTextHwndHost GetUnusedWndHost()
        {
            if (_unusedHosts.Count == 0)
                return null;
            var host = _unusedHosts[_unusedHosts.Count - 1];
            _unusedHosts.RemoveAt(_unusedHosts.Count - 1);
            return host;
        }

        internal void RegisterUsedWndHost(PropertyBraverioTextHwndHost host)
        {
            _unusedHosts.Remove(host);
            if (!_usedHosts.Contains(host))
                _usedHosts.Add(host);
        }

        internal void RegisterUnusedWndHost(PropertyBraverioTextHwndHost host)
        {
            _usedHosts.Remove(host);
            if (!_unusedHosts.Contains(host))
                _unusedHosts.Add(host);
        }
    }
}
