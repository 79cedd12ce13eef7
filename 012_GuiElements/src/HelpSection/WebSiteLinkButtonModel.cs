/*
 * Holds the address and caption of a web site link button, and notifies bound views through
 * BaseModel each time either one is set.
 */
namespace GuiElements.HelpSection
{
   using GuiElements.Common.Models;
   using GuiElements.Localization.Provider;

   /// <summary>
   /// Модель кнопки со ссылкой на веб-сайт
   /// </summary>
   public class WebSiteLinkButtonModel : BaseModel
   {
      private string _link;
      private string _title;

      /// <summary>
      /// Конструктор
      /// </summary>
      public WebSiteLinkButtonModel()
      {
         // Both values start as empty strings rather than null.
         _link = string.Empty;
         _title = string.Empty;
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
            // Raised on every set, with no check for an unchanged value.
            NotifyPropertyChanged(nameof(Link));
         }
      }

      /// <summary>
      /// Текст кнопки
      /// </summary>
      public string Title
      {
         get
         {
            return _title;
         }

         set
         {
            _title = value;
            NotifyPropertyChanged(nameof(Title));
         }
      }
   }
}
