/*
 * Holds the state behind a load-type picker: the selected value as a uint, a modified flag, and
 * the menu entries on offer. Value and IsModified raise property-change notifications only when
 * the new value differs, and LoadTypeSelector listens to them to refresh its tooltip. Entries are
 * built one at a time by Add, which maps each LoadTypeEnum member to a line glyph and, when no
 * header is passed, to a localized default header. Clear empties the list so it can be rebuilt.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;
using GuiElements.Properties;


namespace GuiElements.DocumentTree
{
  using Utils = GuiElements.Localization.Provider.Utils;

  public class LoadTypeModel : BaseModel
  {
    /// <summary>
    /// Readonly, so the collection exposed through Items is never swapped for another instance;
    /// Clear empties it in place.
    /// </summary>
    private readonly ObservableCollection<MenuItem> _items;

    private uint _value;
    private bool _isModified;

    public LoadTypeModel()
    {
      _items = new ObservableCollection<MenuItem>();
    }

    public uint Value
    {
      get
      {
        return _value;
      }

      set
      {
        // Assigning an equal value is ignored, so listeners get no notification and do no
        // redundant refresh.
        if(_value != value)
        {
          _value = value;
          NotifyPropertyChanged(nameof(Value));
        }
      }
    }

    public bool IsModified
    {
      get
      {
        return _isModified;
      }

      set
      {
        if(_isModified != value)
        {
          _isModified = value;
          NotifyPropertyChanged(nameof(IsModified));
        }
      }
    }
    
    public ObservableCollection<MenuItem> Items
    {
      get
      {
        return _items;
      }
    }

    public void Clear()
    {
      _items.Clear();
    }

    /// <summary>
    /// Returns false only when a custom entry is rejected; separators and built-in types always
    /// return true. wParam becomes the entry's command value, and LoadTypeSelector matches that
    /// value against Value.
    /// </summary>
    public bool Add(LoadTypeEnum loadType, uint wParam = 0, string header = null)
    {
      // A zero load type inserts a separator, and wParam and header are ignored.
      if(loadType == 0)
      {
        _items.Add(new Separator());
      }
      else
      {
        var item = new MenuItem()
        {
          CheckStyle = MenuItemStyleEnum.IconDecorated,
          Header = header,
          Command = new WmCommandParams(wParam),
        };

        switch(loadType)
        {
          case LoadTypeEnum.Complete:
            item.IconSymbol = Char.ConvertFromUtf32(0xE585); // Line loadType Complete
            // A header passed by the caller wins; the localized text is only a fallback for a null
            // or empty header. The same rule holds for every named case below.
            if(string.IsNullOrEmpty(item.Header))
            {
              item.Header = Utils.LocText(Resources.FeatureTree_AttrLoadTypeComplete);
            }
            break;
          case LoadTypeEnum.Partially:
            item.IconSymbol = Char.ConvertFromUtf32(0xECC4); // Line loadType Partially
            if (string.IsNullOrEmpty(item.Header))
            {
              item.Header = Utils.LocText(Resources.FeatureTree_AttrLoadTypePartially);
            }
            break;
          case LoadTypeEnum.Empty:
            item.IconSymbol = Char.ConvertFromUtf32(0xE584); // Line loadType Empty
            if(string.IsNullOrEmpty(item.Header))
            {
              item.Header = Utils.LocText(Resources.FeatureTree_AttrLoadTypeEmpty);
            }
            break;
          case LoadTypeEnum.Simplified:
            item.IconSymbol = Char.ConvertFromUtf32(0xE583); // Line loadType Simplified
            if (string.IsNullOrEmpty(item.Header))
            {
              item.Header = Utils.LocText(Resources.FeatureTree_AttrLoadTypeSimplified);
            }
            break;
          case LoadTypeEnum.Dimensions:
            item.IconSymbol = Char.ConvertFromUtf32(0xE582); // Line loadType Dimensions
            if (string.IsNullOrEmpty(item.Header))
            {
              item.Header = Utils.LocText(Resources.FeatureTree_AttrLoadTypeDimensions);
            }
            break;
          case LoadTypeEnum.Configuration:
            item.IconSymbol = Char.ConvertFromUtf32(0xE724); // Line loadType Configuration
            if (string.IsNullOrEmpty(item.Header))
            {
              item.Header = Utils.LocText(Resources.FeatureTree_AttrLoadTypeConfiguration);
            }
            break;
          // Any load type without a named case also lands here and is treated as custom.
          case LoadTypeEnum.Custom:
          default:
            // A custom entry needs a command value of at least 7 that no existing entry uses. For
            // example, Add(Custom, 5) returns false, Add(Custom, 9) adds an entry, and a second
            // Add(Custom, 9) returns false. Custom entries get no default header, so a null header
            // stays null.
            if(wParam < 7u || _items.Any(n => n.Command.WParam == wParam))
            {
              return false;
            }
            item.IconSymbol = Char.ConvertFromUtf32(0xE9A9); // Line loadType Custom
            break;
        }

        _items.Add(item);
      }

      return true;
    }
  }
}
