/*
 * Holds a named attribute whose value is escaped for XML whenever it is assigned. One static
 * replacement table and one static StringBuilder are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GuiUtils.Test
{
    class SnapshotNodeAttribute
    {
        [MemoryLeakIgnore]
        private static Dictionary<string, string> _replaceableChars;
        private static StringBuilder _sBuilder;
        
        static SnapshotNodeAttribute()
        {
            // XML special characters become entities, U+FFFF becomes a character reference, and
            // "\0" and U+0001 are removed. For example, "a<b" is stored as "a&lt;b".
            _replaceableChars = new Dictionary<string, string>()
            {
                {"&", "&amp;" },
                { "<", "&lt;" },
                { ">", "&gt;" },
                { "\"", "&quot;" },
                {"'", "&apos;" },
                {char.ConvertFromUtf32(0xFFFF), "&#xFFFF;" },
                {"\0", string.Empty },
                { char.ConvertFromUtf32(0x0001), string.Empty }
            }; // костыль для замены unicode одним символом
            _sBuilder = new StringBuilder(500);
        }
        private string _value;

        public SnapshotNodeAttribute(string name)
        {
            Name = name;
            Value = string.Empty;
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // A null value is stored as an empty string; any other value is escaped.
                _value = value != null ? ValidateValue(value) : string.Empty;
            }
        }

        public string Name { get; private set; }


        private string ValidateValue(string value)
        {
            // Clear is needed because the builder is static and still holds the previous value.
            _sBuilder.Clear();
            _sBuilder.Append(value);
            foreach (var key in _replaceableChars.Keys)
            {
                _sBuilder.Replace(key, _replaceableChars[key]);
            }
            return _sBuilder.ToString();
        }


    }
}
