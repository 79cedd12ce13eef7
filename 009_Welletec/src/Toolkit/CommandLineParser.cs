using System;
using System.Collections.Specialized;

namespace Welletec.Toolkit
{
    /// <summary>
    /// Class implements a simple parser for the command line arguments.
    /// The format of command-line arguments should be of the following format:
    ///   - where   -&lt;key&gt;=&lt;value&gt;
    /// or
    ///   - where   -&lt;key&gt;
    /// Note: no space must exist between '-' and key
    /// </summary>
    ///
    /// <example>
    ///
    /// Next example :
    /// program.exe -BuilderSettings=A:\KDPackageBuilderSettings.xml -OutputFolder=X:\KDocsPackages -ArchiveKDPackage
    ///
    /// cmdParser.GetValue("-BuilderSettings")    return 'A:\KDPackageBuilderSettings.xml'
    /// cmdParser.GetValue("-OutputFolder")       return 'X:\KDocsPackages'
    /// cmdParser.GetValue("-ArchiveKDPackage")   return empty string
    /// </example>
    public class CommandLineParser
    {
        /// <summary>
        /// StringDictionary compares keys case-insensitively, so "-outputfolder" and
        /// "-OutputFolder" name the same entry.
        /// </summary>
        private System.Collections.Specialized.StringDictionary m_data = new System.Collections.Specialized.StringDictionary();

        /// <summary>Creates new instance of CommandLineParser and fills it's internal dictionary with arg[i] data</summary>
        /// <param name="args">Command-line arguments as they passed to Main method</param>
        public CommandLineParser(string[] args)
        {
            // Splitting on both '-' and '=' leaves the bare key as the first piece, so stored keys
            // never carry the leading dash.
            char[] splitter = {'-', '='};
            foreach (string arg in args)
            {
                // Arguments not starting with '-' are ignored; an empty string argument throws
                // here because arg[0] is out of range.
                if(arg[0] == '-')
                {
                    if (arg.IndexOf('=') < 0)
                    {
                        string[] keyAndValue = arg.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                        // A repeated key makes StringDictionary.Add throw, so each key may appear
                        // only once on the command line.
                        m_data.Add(keyAndValue[0], string.Empty);
                    }
                    else
                    {
                        string[] keyAndValue = arg.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                        // The value is everything after the first '=', so values may themselves
                        // contain '-' or '='. Example: "-Out=X:\a-b" gives "X:\a-b".
                        string value = arg.Substring(arg.IndexOf('=') + 1);
                        m_data.Add(keyAndValue[0], value);
                    }
                }
            }
        }

        /// <summary>Gets a value associated with the arg, or empty string if there is not any</summary>
        /// <param name="key">Specifies the key, which is associated with the key to get the value.</param>
        /// <returns>Value associated with the key</returns>
        public string GetValue(string key)
        {
            // Missing keys and keys given without a value both yield an empty string; use
            // ContainsKey to tell them apart.
            return !m_data.ContainsKey(key) ? string.Empty : m_data[key];

        }

        /// <summary>Gets a value indicating whether there is such argument key.</summary>
        /// <param name="key">Specifies the key to look for.</param>
        /// <value>true if key exists into dictionary; otherwise value is false.</value>
        public bool ContainsKey(string key)
        {
            return m_data.ContainsKey(key);
        }

        /// <summary>
        /// Returns number of arguments passed (excluding path to executable file)
        /// </summary>
        public int ArgsNumber { get { return m_data.Count; } }

        /// <summary>
        /// Returns path to executable(exe) file
        /// </summary>
        public string ExecutablePath { get { return System.Environment.GetCommandLineArgs()[0]; } }
    }
}
