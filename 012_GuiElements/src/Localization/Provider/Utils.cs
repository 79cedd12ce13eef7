namespace GuiElements.Localization.Provider
{
   using GuiElements.Localization.Provider;
   public static class Utils
   {
      /// <summary>
      /// Получить локализованную строку
      /// </summary>
      /// <param name="str">Оригинальная строка (является ключом для поиска переода)</param>
      /// <param name="appId">id приложения</param>
      /// <returns>Локализованная строка</returns>
      public static string LocText(this string str, string appId = LocalizationKeys.Braverio)
      {
         return DictionaryProvider.Instance.GetLocalizedString(str, appId);
      }
   }
}
