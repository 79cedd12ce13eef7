/*
 * Loads translations from text files whose lines have the form "key" = "value", and returns the
 * translation for a key, or the key itself when none is loaded.
 */
namespace GuiElements.Localization.Provider
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Text.RegularExpressions;
   using GuiUtils.Debug;

   internal class StrDictionary
   {
      Dictionary<string, string> _dictionary = new Dictionary<string, string>();
      /// <summary>
      /// Получить локализованную строку
      /// </summary>
      /// <param name="str">Оригинальная строка (используемая как идентификатор)</param>
      /// <returns>Локализованная строка</returns>
      public string GetLocalizedString(string str)
      {
         // Null, empty and unknown strings come back unchanged.
         if (!String.IsNullOrEmpty(str) && _dictionary.ContainsKey(str))
         {
            return _dictionary[str];
         }

         return str;
      }


      public void Fill(string file)
      {
         // Any exception stops reading this file but keeps the entries already added from it.
         try
         {
            if (File.Exists(file))
            {
               foreach (var line in File.ReadLines(file))
               {
                  // Splitting on quote, equals sign, quote (with optional spaces around the equals
                  // sign) leaves the key with only its opening quote and the value with only its
                  // closing quote. Lines that split into any other number of parts are skipped.
                  string[] parts = Regex.Split(line, @"""\s*=\s*""");

                  if (parts.Length == 2)
                  {
                     string token = PrepareToken(parts[0] + '\"');
                     string translatedToken = PrepareToken('\"' + parts[1]);

                     // The first value for a key is kept; later duplicates only log a warning.
                     if (_dictionary.ContainsKey(token))
                     {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Warning, "Словарь для локализации уже содержит такой ключ!");
                        continue;
                     }

                     _dictionary.Add(token, translatedToken);
                  }
               }
            }
         }
         catch
         {
         }
      }

      private string PrepareToken(string str)
      {
         // Drops the first and last characters, which are the quotes. It then turns \n into a line
         // break and unescapes \", \\ and \=, in that order.
         return str.Substring(1, str.Length - 2).
                    Replace("\\n", Environment.NewLine).
                    Replace("\\\"", "\"").
                    Replace("\\\\", "\\").
                    Replace("\\=", "=");
      }
   }
}
