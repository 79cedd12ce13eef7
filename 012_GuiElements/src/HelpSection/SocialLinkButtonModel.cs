/*
 * Holds the link, icon resource path and tooltip text for a community link button, and raises a
 * property change notification through BaseModel whenever one of them is set, so bound views
 * refresh.
 */
namespace GuiElements.HelpSection
{
   using System.Windows;
   using GuiElements.Common.Models;

   using GuiElements.Utils;
   /// <summary>
   /// Модель кнопки со ссылкой на сообщества
   /// </summary>
   public class SocialLinkButtonModel : BaseModel
   {
      private string _link;
      private string _iconSymbol;
      private string _toolTip;

      /// <summary>
      /// Конструктор
      /// </summary>
      public SocialLinkButtonModel()
      {
         // All three values start as null until a caller assigns them.
         _link = null;
         _iconSymbol = null;
         _toolTip = null;
      }

      /// <summary>
      /// Адрес ссылки
      /// </summary>
      public string Link
      {
         get
         {
            return _link;
         }

         set
         {
            _link = value;
            // The notification is raised on every assignment, even when the new value equals the
            // old one.
            NotifyPropertyChanged(nameof(Link));
         }
      }

      /// <summary>
      /// Путь к ресурсу иконки
      /// </summary>
      public string IconSymbol
      {
         get
         {
            return _iconSymbol;
         }

         set
         {
            _iconSymbol = value;
            NotifyPropertyChanged(nameof(IconSymbol));
         }
      }

      /// <summary>
      /// Текст подсказки
      /// </summary>
      public string ToolTip
      {
         get
         {
            return _toolTip;
         }

         set
         {
            _toolTip = value;
            NotifyPropertyChanged(nameof(ToolTip));
         }
      }
   }
}
