/*
 * Holds the details of one filter file. The constructor takes the file's path, derives the file
 * name from it, and sets a placeholder title and empty comment and Guid.
 */
using System.IO;
using Newtonsoft.Json;
using System;

namespace RecordUtil
{
    internal class WhiteFilterDescription
    {
        private string _title;

        public WhiteFilterDescription(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            Title = "Нет названия фильтра";
            Comment = string.Empty;
            Guid = string.Empty;
        }

        public string Guid { get; set; }

        public string FullPath { get; set; }

        public string FileName { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                // Null or empty values are ignored. The constructor's placeholder title stays
                // until a non-empty title is assigned.
                if (value != _title && !string.IsNullOrEmpty(value))
                {
                    _title = value;
                }
            }
        }


        public string Comment { get; set; }
    }
}
