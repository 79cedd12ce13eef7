using GuiElements.Commands;
using GuiElements.Common.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// The model of the tutorial descriptions
    /// </summary>
    public class TutorialsModel : INotifyPropertyChanged
    {
        private static TutorialsModel _instance; // Singleton
        private List<TutorialItem> _standardTutorials;
        private Dictionary<uint, TutorialItem> _appTutorials;
        private List<TutorialItem> _helpLinks;
        private MenuModel _startPageItems;

        // inotify property
        public event PropertyChangedEventHandler PropertyChanged;

        private TutorialsModel()
        {
            _helpLinks = new List<TutorialItem>();
            _standardTutorials = new List<TutorialItem>();
            _appTutorials = new Dictionary<uint, TutorialItem>();
            _startPageItems = new MenuModel();
        }


        /// <summary>
        /// Singleton implementation
        /// </summary>
        internal static TutorialsModel Model
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TutorialsModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// gets the standard tutorials
        /// </summary>
        public List<TutorialItem> StandardTutorials
        {
            // The live list is returned, so items added here directly bypass FillStartPageItems
            // and leave StartPageItems out of date. Use the Add methods instead.
            get { return _standardTutorials; }
        }

        /// <summary>
        /// gets the application specific tutorials
        /// </summary>
        public Dictionary<uint, TutorialItem> AppTutorials
        {
            // As with StandardTutorials, direct changes here are not reflected in StartPageItems.
            get { return _appTutorials; }
        }

        /// <summary>
        /// gets the external help link tutorials
        /// </summary>
        public List<TutorialItem> HelpLinks
        {
            get { return _helpLinks; }
        }

        /// <summary>
        /// gets the links in a format that can be used by the start page
        /// </summary>
        public MenuModel StartPageItems
        {
            get { return _startPageItems; }
        }

        /// <summary>
        /// Adds a new entry to the collection of standard tutorials
        /// </summary>
        /// <param name="descr">the tutorial description</param>
        /// <param name="command">the tutorial command which is to be passed to the app</param>
        public void AddStandardTutorial(string descr, uint command)
        {
            _standardTutorials.Add(new TutorialItem() { Header = descr, Param = new WmCommandParams(command) });
            // Every add rebuilds the whole start page list, so adding n items costs 1 + 2 + ... +
            // n copies.
            FillStartPageItems();
        }

        /// <summary>
        /// Adds a new entry to the collection of application specific tutorials
        /// </summary>
        /// <param name="descr">the description</param>
        /// <param name="path">the path to the (db) file containing the tutorials</param>
        /// <param name="command">the command which is to be passed to the app</param>
        public void AddAppTutorial(string descr, string path, uint command)
        {
            // Dictionary.Add throws ArgumentException when the command is already a key, so each
            // app tutorial command must be unique; on a duplicate the start page is not rebuilt.
            _appTutorials.Add(command,
                      new TutorialItem() { Header = descr, Path = path, Param = new WmCommandParams(command) });
            FillStartPageItems();
        }

        /// <summary>
        /// Adds a new entry to the collection of application external help link tutorials
        /// </summary>
        /// <param name="descr">the description</param>
        /// <param name="command">the command which is translated to an uri in a MainDBContext</param>
        public void AddHelpLink(string descr, uint command)
        {
            _helpLinks.Add(new TutorialItem() { Header = descr, Param = new WmCommandParams(command) });
            FillStartPageItems();
        }

        /// <summary>
        /// Inflates the complete tutorial into a given menu
        /// </summary>
        /// <param name="menu"></param>
        /// <returns>true if it was filled with at least one entry, false otherwise</returns>
        public bool InflateTutorialMenu(GuiElements.Common.Models.MenuItem menu)
        {
            foreach (var tut in _standardTutorials)
            {
                menu.MenuItems.Add(new GuiElements.Common.Models.MenuItem(){Text = tut.Header, Command = tut.Param});
            }
            // The separator is added only when app tutorials follow, so a menu of only standard
            // tutorials has no trailing separator. Help links are never added to this menu.
            if (_appTutorials.Count > 0)
            {
                menu.MenuItems.Add(new Separator());
                foreach (var appTutorial in _appTutorials)
                {
                    menu.MenuItems.Add(new GuiElements.Common.Models.MenuItem()
                    {
                        Text = appTutorial.Value.Header,
                        Command = appTutorial.Value.Param
                    });
                }
            }

            // This counts items already in the menu before the call, and the separator, so it can
            // return true even when no tutorials exist.
            return menu.MenuItems.Count > 0;
        }

        /// <summary>
        /// Fills the menu items used by the start page with the loaded tutorials
        /// </summary>
        private void FillStartPageItems()
        {
            // copy all items
            _startPageItems.Clear();
            foreach (var tut in _standardTutorials)
            {
                _startPageItems.MenuItems.Add(new GuiElements.Common.Models.MenuItem(){Text = tut.Header, Command = tut.Param});
            }
            foreach (var tut in _appTutorials)
            {
                _startPageItems.MenuItems.Add(new GuiElements.Common.Models.MenuItem()
                {
                    Text = tut.Value.Header,
                    Command = tut.Value.Param
                });
            }
            // add all links
            foreach (var tut in _helpLinks)
            {
                _startPageItems.MenuItems.Add(new GuiElements.Common.Models.MenuItem()
                {
                    Text = tut.Header,
                    Command = tut.Param
                });
            }
        }

        /// <summary>
        /// Generate Event for the INotifyProperty interface
        /// </summary>
        /// <param name="propertyName"></param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The event is null when nothing has subscribed, and raising it then would throw.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
