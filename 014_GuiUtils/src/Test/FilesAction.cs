using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Base of the file-dialog steps: keeps the chosen paths with the temp folder written as
    /// %temp%, so that a scenario does not depend on one machine's temp folder.
    /// </summary>
    public class FilesAction
    {
        protected const string TempPlaceholder = "%temp%";

        protected List<string> _pathList;

        public FilesAction(List<string> pathList)
        {
            _pathList = pathList ?? new List<string>();
        }

        /// <summary>
        /// Replaces %temp% with this machine's temp folder.
        /// </summary>
        protected void ExpandTemp()
        {
            for (int i = 0; i < _pathList.Count; i++)
                _pathList[i] = _pathList[i].Replace(TempPlaceholder, TempDir);
        }

        /// <summary>
        /// Replaces this machine's temp folder with %temp%.
        /// </summary>
        protected void SubstituteTemp()
        {
            for (int i = 0; i < _pathList.Count; i++)
                _pathList[i] = _pathList[i].Replace(TempDir, TempPlaceholder);
        }

        private static string TempDir => Path.GetTempPath().TrimEnd('\\', '/');

        /// <summary>
        /// Splits a "a;b;" Paths attribute.
        /// </summary>
        internal static List<string> ParsePaths(string paths)
        {
            return new List<string>((paths ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    /// <summary>
    /// Records a file-open step. Play does nothing; the host takes the paths through
    /// PathListForPlay when its open dialog would be shown.
    /// </summary>
    public class OpenFilesAction : FilesAction, IAction
    {
        private readonly int _command;
        private readonly string _fileData;

        public OpenFilesAction(List<string> pathList, int command, string fileData) : base(pathList)
        {
            _command = command;
            _fileData = fileData ?? string.Empty;
        }

        public ActionInfo Info { get; set; }

        public List<string> PathListForPlay
        {
            get
            {
                ExpandTemp();
                return _pathList;
            }
        }

        public int Command => _command;

        public string FileData => _fileData;

        public void AddToXml(XmlDocument doc)
        {
            SubstituteTemp();
            var node = doc.CreateElement(GetType().Name);
            node.SetAttribute("Paths", string.Concat(_pathList.ConvertAll(p => p + ";")));
            node.SetAttribute("Command", _command.ToString());
            node.SetAttribute("FileData", _fileData);
            doc.DocumentElement.AppendChild(node);
        }

        public bool Play()
        {
            return true;
        }
    }
}
