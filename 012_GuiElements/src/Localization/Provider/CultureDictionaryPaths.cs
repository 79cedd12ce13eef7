namespace GuiElements.Localization.Provider
{
   using System;
   using System.Collections.Generic;
   using System.Globalization;
   using System.Linq;

   /// <summary>
   /// Класс хранит список путей к словарям в заданной культуре
   /// </summary>
   internal class CultureDictionaryPaths
   {
      private string _cultureName;
      private CultureInfo _cultureInfo;
      private Dictionary<string, List<string>> _dictionaries = new Dictionary<string, List<string>>();

      public CultureDictionaryPaths(string cultureName)
      {
         _cultureName = cultureName;
         // Throws for a name that .NET does not know; callers rely on catching this.
         _cultureInfo = new CultureInfo(cultureName);
      }

      /// <summary>
      /// Полученная информация о культуре
      /// </summary>
      public CultureInfo CultureInfo
      {
         get { return _cultureInfo; }
      }

      /// <summary>
      /// Имя культуры вида ru, en
      /// </summary>
      public string CultureName
      {
         get { return _cultureName; }
      }

      /// <summary>
      /// Список приложений
      /// </summary>
      public List<string> AppsList
      {
         // Returns a copy, so callers may change the dictionaries while they iterate.
         get { return _dictionaries.Keys.ToList(); }
      }

      /// <summary>
      /// Получить список путей словарей для заданного приложения
      /// </summary>
      public List<string> GetPaths(string appId)
      {
         if (!_dictionaries.ContainsKey(appId))
         {
            return new List<string>();
         }

         // Returns the stored list itself, not a copy; the empty list for an unknown app is a new
         // object each call.
         return _dictionaries[appId];
      }

      /// <summary>
      /// Добавить словарь для заданного приложения
      /// </summary>
      public void Add(string appId, string path)
      {
         if (!_dictionaries.ContainsKey(appId))
         {
            _dictionaries.Add(appId, new List<string>());
         }

         var paths = _dictionaries[appId];

         // Repeated paths are ignored, so scanning the same file again is harmless.
         if (!paths.Contains(path))
         {
            paths.Add(path);
         }
      }

      /// <summary>
      /// Удалить словари для заданного приложения
      /// </summary>
      public void Remove(string appId)
      {
         _dictionaries.Remove(appId);
      }
   }
}
