/*
 * Chooses the glyph string for a tree item's load type from two bound values: the load type as a
 * uint and whether the mouse is directly over the element. When the mouse is over the element, a
 * filled glyph set is used; otherwise a line glyph set is used. In both cases the glyph is picked
 * by casting the uint to LoadTypeEnum and turning a single code point into a string. Conversion
 * works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace GuiElements.DocumentTree
{
  internal class LoadTypeIconConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Input is rejected unless exactly two values arrive, the first boxed as uint and the second
      // as bool. A boxed int holding the same number fails the uint test. On rejection the NUL
      // char is returned instead of a string.
      if (values.Length != 2 || !(values[0] is uint) || !(values[1] is bool))
      {
        return '\0';
      }

      var loadType = System.Convert.ToUInt32(values[0]);
      var isMouseDirectlyOver = System.Convert.ToBoolean(values[1]);

      // In either set, a value that matches no named LoadTypeEnum member falls through to the
      // default branch and gets the Custom glyph.
      if (isMouseDirectlyOver)
      {
        switch ((LoadTypeEnum)loadType)
        {
          case LoadTypeEnum.Complete:
            return Char.ConvertFromUtf32(0xE9AC); // Filled loadType Complete
          case LoadTypeEnum.Partially:
            return Char.ConvertFromUtf32(0xECC5); // Filled loadType Partially
          case LoadTypeEnum.Empty:
            return Char.ConvertFromUtf32(0xE9AD); // Filled loadType Empty
          case LoadTypeEnum.Simplified:
            return Char.ConvertFromUtf32(0xE9AE); // Filled loadType Simplified
          case LoadTypeEnum.Dimensions:
            return Char.ConvertFromUtf32(0xE9AB); // Filled loadType Dimensions
          case LoadTypeEnum.Configuration:
            return Char.ConvertFromUtf32(0xE82F); // Filled loadType Configuration
          case LoadTypeEnum.Custom:
          default:
            return Char.ConvertFromUtf32(0xE9AA); // Filled loadType Custom
        }
      }

      // Non-hover set. Its Configuration case returns the same code point as the hover set.
      switch ((LoadTypeEnum)loadType)
      {
        case LoadTypeEnum.Complete:
          return Char.ConvertFromUtf32(0xE585); // Line loadType Complete
        case LoadTypeEnum.Partially:
          return Char.ConvertFromUtf32(0xECC4); // Line loadType Partially
        case LoadTypeEnum.Empty:
          return Char.ConvertFromUtf32(0xE584); // Line loadType Empty
        case LoadTypeEnum.Simplified:
          return Char.ConvertFromUtf32(0xE583); // Line loadType Simplified
        case LoadTypeEnum.Dimensions:
          return Char.ConvertFromUtf32(0xE582); // Line loadType Dimensions
        case LoadTypeEnum.Configuration:
          return Char.ConvertFromUtf32(0xE82F); // Filled loadType Configuration
        case LoadTypeEnum.Custom:
        default:
          return Char.ConvertFromUtf32(0xE9A9); // Line loadType Custom
      }
    }

    /// <summary>
    /// Binding back is not supported: null is returned whatever the value.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      return null;
    }
  }
}
