/*
 * Keeps one StrDictionary per application id and answers lookups by application, falling back to
 * the given string. The Fill overloads take their file lists from a CultureDictionaryPaths, either
 * for all of its applications or for one of them.
 */
namespace GuiElements.Localization.Provider
{
   using System.Collections.Generic;

   /// <summary>
   /// Словари всех приложений
   /// </summary>
   internal class StrDictionaries
   {
      private Dictionary<string, StrDictionary> _dictionaries = new Dictionary<string, StrDictionary>();

      /// <summary>
      ///  Получить строку на заданном языке
      /// </summary>
      /// <param name="str">Строка а английском (используемая как идентификатор)</param>
      /// <param name="appId">Идентификатор приложения</param>
      /// <returns>Строка на заданном языке</returns>
      public string GetLocalizedString(string str, string appId)
      {
         // A null or unknown appId returns str unchanged.
         if (appId != null && _dictionaries.ContainsKey(appId))
         {
            str = _dictionaries[appId].GetLocalizedString(str);
         }

         return str;
      }

      /// <summary>
      /// Очистить все загруженные словари
      /// </summary>
      public void Clear()
      {
         _dictionaries.Clear();
      }

      public void Fill(CultureDictionaryPaths cultureDictionaries)
      {
         foreach (string appId in cultureDictionaries.AppsList)
         {
            Fill(appId, cultureDictionaries.GetPaths(appId));
         }
      }

      public void Fill(CultureDictionaryPaths cultureDictionaries, string appId)
      {
         // A null culture entry loads nothing.
         if (cultureDictionaries != null)
         {
            Fill(appId, cultureDictionaries.GetPaths(appId));
         }
      }

      public void RemoveDictionary(string appId)
      {
         _dictionaries.Remove(appId);
      }

      private void Fill(string appId, List<string> dicPaths)
      {
         // Files are added to an existing dictionary rather than replacing it. Since StrDictionary
         // keeps the first value for a key, files loaded earlier win.
         if (!_dictionaries.ContainsKey(appId))
         {
            _dictionaries.Add(appId, new StrDictionary());
         }

         var strDictionary = _dictionaries[appId];

         foreach (string dicPath in dicPaths)
         {
            strDictionary.Fill(dicPath);
         }
      }
   }
}
