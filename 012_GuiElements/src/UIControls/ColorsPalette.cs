/*
 * Holds one shared pair of colour collections for the palette controls. The private constructor
 * fills MainColors with a fixed table, and AdvancedColors starts empty. The Palette property
 * creates that single instance on first use and returns it from then on. Because both collections
 * are handed out directly rather than copied, any change a caller makes is seen by every other
 * user. RemoveAvancedDuplicates keeps AdvancedColors free of any colour already present in
 * MainColors, and callers must invoke it themselves after adding entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    internal class ColorsPalette
    {
        /// <summary>
        /// Stays null until Palette is first read, and is never reset afterwards.
        /// </summary>
        private static ColorsPalette _palette;

        private List<Color> _mainColors;
        /// <summary>
        /// An ObservableCollection raises change notifications, so bound views update as entries
        /// are added or removed.
        /// </summary>
        private ObservableCollection<Color> _advancedColors;

        private ColorsPalette()
        {
            // Entries are added in nine groups of eight, giving 72 colours. Eight per group
            // matches ColorPalette's default ColumnsCount of 8.
            _mainColors = new List<Color>();
            _advancedColors = new ObservableCollection<Color>();
            // The first group steps each channel equally by 36 (0, 36, ... 216), then ends at 255
            // instead of 252, which would exceed no limit but would not be full white.
            _mainColors.Add(Color.FromRgb(0, 0, 0));
            _mainColors.Add(Color.FromRgb(36, 36, 36));
            _mainColors.Add(Color.FromRgb(72, 72, 72));
            _mainColors.Add(Color.FromRgb(108, 108, 108));
            _mainColors.Add(Color.FromRgb(144, 144, 144));
            _mainColors.Add(Color.FromRgb(180, 180, 180));
            _mainColors.Add(Color.FromRgb(216, 216, 216));
            _mainColors.Add(Color.FromRgb(255, 255, 255));

            // Each of the remaining groups runs from its darkest entry to its lightest, in the
            // same order as the first group.
            _mainColors.Add(Color.FromRgb(102, 0, 0));
            _mainColors.Add(Color.FromRgb(153, 0, 0));
            _mainColors.Add(Color.FromRgb(204, 0, 0));
            _mainColors.Add(Color.FromRgb(255, 0, 0));
            _mainColors.Add(Color.FromRgb(255, 51, 51));
            _mainColors.Add(Color.FromRgb(255, 102, 102));
            _mainColors.Add(Color.FromRgb(255, 153, 153));
            _mainColors.Add(Color.FromRgb(255, 204, 204));

            _mainColors.Add(Color.FromRgb(102, 51, 0));
            _mainColors.Add(Color.FromRgb(153, 76, 0));
            _mainColors.Add(Color.FromRgb(204, 102, 0));
            _mainColors.Add(Color.FromRgb(255, 128, 0));
            _mainColors.Add(Color.FromRgb(255, 153, 51));
            _mainColors.Add(Color.FromRgb(255, 178, 102));
            _mainColors.Add(Color.FromRgb(255, 204, 153));
            _mainColors.Add(Color.FromRgb(255, 229, 204));

            _mainColors.Add(Color.FromRgb(102, 102, 0));
            _mainColors.Add(Color.FromRgb(153, 153, 0));
            _mainColors.Add(Color.FromRgb(204, 204, 0));
            _mainColors.Add(Color.FromRgb(255, 255, 0));
            _mainColors.Add(Color.FromRgb(255, 255, 51));
            _mainColors.Add(Color.FromRgb(255, 255, 102));
            _mainColors.Add(Color.FromRgb(255, 255, 153));
            _mainColors.Add(Color.FromRgb(255, 255, 204));

            _mainColors.Add(Color.FromRgb(51, 102, 0));
            _mainColors.Add(Color.FromRgb(76, 153, 0));
            _mainColors.Add(Color.FromRgb(102, 204, 0));
            _mainColors.Add(Color.FromRgb(128, 255, 0));
            _mainColors.Add(Color.FromRgb(153, 255, 51));
            _mainColors.Add(Color.FromRgb(178, 255, 102));
            _mainColors.Add(Color.FromRgb(204, 255, 153));
            _mainColors.Add(Color.FromRgb(229, 255, 204));

            _mainColors.Add(Color.FromRgb(0, 102, 102));
            _mainColors.Add(Color.FromRgb(0, 153, 153));
            _mainColors.Add(Color.FromRgb(0, 204, 204));
            _mainColors.Add(Color.FromRgb(0, 255, 255));
            _mainColors.Add(Color.FromRgb(51, 255, 255));
            _mainColors.Add(Color.FromRgb(102, 255, 255));
            _mainColors.Add(Color.FromRgb(153, 255, 255));
            _mainColors.Add(Color.FromRgb(204, 255, 255));

            _mainColors.Add(Color.FromRgb(0, 51, 102));
            _mainColors.Add(Color.FromRgb(0, 76, 153));
            _mainColors.Add(Color.FromRgb(0, 102, 204));
            _mainColors.Add(Color.FromRgb(0, 128, 255));
            _mainColors.Add(Color.FromRgb(51, 153, 255));
            _mainColors.Add(Color.FromRgb(102, 178, 255));
            _mainColors.Add(Color.FromRgb(153, 204, 255));
            _mainColors.Add(Color.FromRgb(204, 229, 255));

            _mainColors.Add(Color.FromRgb(51, 0, 102));
            _mainColors.Add(Color.FromRgb(76, 0, 153));
            _mainColors.Add(Color.FromRgb(102, 0, 204));
            _mainColors.Add(Color.FromRgb(127, 0, 255));
            _mainColors.Add(Color.FromRgb(153, 51, 255));
            _mainColors.Add(Color.FromRgb(178, 102, 255));
            _mainColors.Add(Color.FromRgb(204, 153, 255));
            _mainColors.Add(Color.FromRgb(229, 204, 255));

            _mainColors.Add(Color.FromRgb(102, 0, 102));
            _mainColors.Add(Color.FromRgb(153, 0, 153));
            _mainColors.Add(Color.FromRgb(204, 0, 204));
            _mainColors.Add(Color.FromRgb(255, 0, 255));
            _mainColors.Add(Color.FromRgb(255, 51, 255));
            _mainColors.Add(Color.FromRgb(255, 102, 255));
            _mainColors.Add(Color.FromRgb(255, 153, 255));
            _mainColors.Add(Color.FromRgb(255, 204, 255));
        }

        /// <summary>
        /// Compares entries by Color value through List.Contains, which is a linear scan of the 72
        /// main colours for each advanced entry.
        /// </summary>
        public void RemoveAvancedDuplicates()
        {
            for (int i = 0; i < _advancedColors.Count; i++)
            {
                if (_mainColors.Contains(_advancedColors[i]))
                {
                    _advancedColors.RemoveAt(i);
                    // RemoveAt shifts the next element down into index i, so i is stepped back to
                    // check it. For example, with advanced colours [black, black, teal], removing
                    // index 0 moves the second black to index 0, and i-- makes the loop test it
                    // again instead of skipping it.
                    i--;
                }
            }
        }

        public static ColorsPalette Palette
        {
            get
            {
                // Constructs the palette lazily on the first access, and every later call returns
                // that same instance.
                if (_palette == null)
                {
                    _palette = new ColorsPalette();
                }
                return _palette;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so any edit a caller makes changes the palette
        /// for everyone.
        /// </summary>
        public List<Color> MainColors => _mainColors;

        public ObservableCollection<Color> AdvancedColors => _advancedColors;
    }
}
