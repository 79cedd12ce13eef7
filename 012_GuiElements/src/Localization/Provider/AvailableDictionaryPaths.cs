/*
 * Collects, per culture, the dictionary files for the built-in strings and for loaded
 * applications, and writes the application entries to an XML file. The culture and application
 * come from file names of the form name_culture.dic. Built-in files create the culture entries,
 * but application files are only attached to cultures that already exist, so
 * AddBraverioDictionaries has to run before AddAppDictionaries. Each culture is a
 * CultureDictionaryPaths that maps application ids to file paths.
 */
namespace GuiElements.Localization.Provider
{
   using System;
   using System.Collections.Generic;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Text;
   using System.Xml;
   using GuiElements.GuiSettings;
   using GuiUtils.Debug;
   /// <summary>
   /// Класс хранит пути словарей для доступных культур и приложений
   /// </summary>
   internal class AvailableDictionaryPaths
   {
      /// <summary>
      /// Holds one entry per culture name, in the order the cultures were first found.
      /// </summary>
      private List<CultureDictionaryPaths> _cultureDictionariesList = new List<CultureDictionaryPaths>();

      /// <summary>
      /// Element and attribute names of the XML written by SaveAppDictionaries.
      /// </summary>
      private static string XmlRootElementName = "XmlRoot";
      private static string CultureElementName = "Culture";
      private static string AppElementName = "App";
      private static string NameAttrName = "name";
      private static string IdAttrName = "id";
      private static string PathAttrName = "path";

      /// <summary>
      /// Доступные культуры для локализации
      /// </summary>
      public List<CultureInfo> AvailableCultures
      {
         // Builds a new list on every call, in the same order as the culture entries.
         get { return _cultureDictionariesList.Select(n => n.CultureInfo).ToList(); }
      }


      /// <summary>
      /// Создать словари для встроенных в Компас-3D языков
      /// </summary>
      public void AddBraverioDictionaries()
      {
         // A null or empty folder setting leaves the list unchanged.
         string folder = GuiSettings.Instance.DictionaryFolderPath;

         if (!String.IsNullOrEmpty(folder))
         {
            foreach (string file in EnumerateDictionaryFiles(folder))
            {
               try
               {
                  // Splitting on both '.' and '_' makes the culture the second-to-last part:
                  // "Main_ru.dic" gives Main, ru and dic, so the culture is "ru". Names with fewer
                  // than three parts are skipped.
                  string[] parts = Path.GetFileName(file).Split('.', '_');

                  if (parts.Length > 2)
                  {
                     string cultureName = parts[parts.Length - 2];
                     CultureDictionaryPaths cultureDictionary = GetСultureDictionaryPaths(cultureName);

                     if (cultureDictionary == null)
                     {
                        // A culture name that CultureInfo rejects throws here, and the catch below
                        // then skips only that file.
                        cultureDictionary = new CultureDictionaryPaths(cultureName);
                        _cultureDictionariesList.Add(cultureDictionary);
                     }

                     cultureDictionary.Add(LocalizationKeys.Braverio, file);
                  }
               }
               catch (System.Exception)
               {
               }
            }
         }
      }

      /// <summary>
      /// Загрузить и подключить словари заданного приложения
      /// </summary>
      /// <param name="appId">Идентификатор загружаемого приложения</param>
      /// <param name="appFullPath">Полный путь к исполняемому приложению</param>
      public void AddAppDictionaries(string appId, string appFullPath)
      {
         // Nothing happens if either argument is null or empty.
         if (!string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appFullPath))
         {
            string appFolder = Path.GetDirectoryName(appFullPath);
            string appName = Path.GetFileNameWithoutExtension(appFullPath);

            foreach (string file in EnumerateDictionaryFiles(appFolder))
            {
               try
               {
                  string name = Path.GetFileName(file);
                  string[] parts = name.Split('.', '_');

                  if (parts.Length > 2)
                  {
                     string cultureName = parts[parts.Length - 2];
                     // The application part is everything before the separator that precedes the
                     // last occurrence of the culture name. For "Tool_en.dic", "en" starts at
                     // index 5, so the part is "Tool", which matches an executable named
                     // "Tool.exe" regardless of case.
                     int lastIndex = name.LastIndexOf(cultureName);

                     string dictAppName = name.Substring(0, lastIndex - 1);

                     if (appName.Equals(dictAppName, StringComparison.OrdinalIgnoreCase))
                     {
                        CultureDictionaryPaths cultureDictionary = GetСultureDictionaryPaths(cultureName);

                        // Files for a culture that has no built-in dictionaries are ignored,
                        // because no culture entry is created here.
                        if (cultureDictionary != null)
                        {
                           cultureDictionary.Add(appId, file);
                        }
                     }
                  }
               }
               catch (System.Exception)
               {
               }
            }
         }
      }

      /// <summary>
      /// Удалить все подключенные ранее словари
      /// </summary>
      public void RemoveDictionaries(string appId)
      {
         // Removes the application's paths from every culture; the culture entries themselves
         // stay, even when they become empty.
         foreach (CultureDictionaryPaths cultureDictionary in _cultureDictionariesList)
         {
            cultureDictionary.Remove(appId);
         }
      }

      public CultureDictionaryPaths GetСultureDictionaryPaths(string cultureName)
      {
         // Returns null when no culture has this exact, case-sensitive name.
         return _cultureDictionariesList.FirstOrDefault(n => n.CultureName == cultureName);
      }

      /// <summary>
      /// Сохранить пути словарей
      /// </summary>
      public void SaveAppDictionaries()
      {
         try
         {
            // Создаем папку, если её еще не существует
            if (!Directory.Exists(FilePath.UiConfigDirectory))
            {
               Directory.CreateDirectory(FilePath.UiConfigDirectory);
            }

            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(XmlRootElementName);
            document.AppendChild(root);

            // Each culture gets a Culture element, even when it has no application entries.
            foreach (CultureDictionaryPaths cultureDictionary in _cultureDictionariesList)
            {
               XmlElement cultureElement = document.CreateElement(CultureElementName);
               root?.AppendChild(cultureElement);

               XmlAttribute nameAttr = document.CreateAttribute(NameAttrName);
               nameAttr.Value = cultureDictionary.CultureName;
               cultureElement.Attributes.Append(nameAttr);

               foreach (string appId in cultureDictionary.AppsList)
               {
                  // Для Компаса не сохраняем
                  if (appId != LocalizationKeys.Braverio)
                  {
                     // Only the first path of an application is written, so extra files for the
                     // same application and culture are not saved.
                     List<string> appPath = cultureDictionary.GetPaths(appId);
                     XmlElement appElement = document.CreateElement(AppElementName);
                     cultureElement.AppendChild(appElement);

                     XmlAttribute idAttr = document.CreateAttribute(IdAttrName);
                     idAttr.Value = appId;
                     appElement.Attributes.Append(idAttr);

                     XmlAttribute pathAttr = document.CreateAttribute(PathAttrName);
                     pathAttr.Value = appPath.FirstOrDefault();
                     appElement.Attributes.Append(pathAttr);
                  }
               }
            }

            // The whole file is rewritten as UTF-8 with four-space indentation.
            using (var writer = new XmlTextWriter(FilePath.AppDictionariesPaths, Encoding.UTF8))
            {
               writer.Formatting = Formatting.Indented;
               writer.Indentation = 4;
               document.Save(writer);
            }
         }

         catch (Exception ex)
         {
            // Any failure, including creating the folder, is logged; the message box appears only
            // in prerelease builds outside test mode.
            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Serialization failed: " + ex.Message + ", file: " + FilePath.AppDictionariesPaths);

            if (ProductInfo.IsPrerelease && !ProductInfo.IsTestMode)
            {
               FilePath.ShowConfigErrorMessage(FilePath.SaveErrorCaption, FilePath.AppDictionariesPaths, ex.Message);
            }
         }
      }

      private IEnumerable<string> EnumerateDictionaryFiles(string directory)
      {
         // Only the top folder is searched. Files matching DEBUG_*.dic also match *_*.dic, so they
         // are yielded twice; CultureDictionaryPaths.Add ignores a path it already holds.
         foreach (string path in Directory.EnumerateFiles(directory, @"*_*.dic", SearchOption.TopDirectoryOnly))
         {
            yield return path;
         }

         foreach (string path in Directory.EnumerateFiles(directory, @"DEBUG_*.dic", SearchOption.TopDirectoryOnly))
         {
            yield return path;
         }
      }
   }
}
