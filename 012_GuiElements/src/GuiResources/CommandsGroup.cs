/*
 * Holds an application's command group as an ordered list of string command ids and answers
 * questions about numeric command ids. Add keeps the list free of duplicates. ContainsCommand,
 * GetCommand and IsSameGroupCommands resolve each stored id through
 * ResourcesManager.ResourcesData.GetCommand at call time and compare the result's RealCommandId,
 * so their answers depend on what that registry holds when they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Windows;
using GuiElements;
using GuiUtils.Debug;
using GuiResources;

namespace GuiResources
{
    /// <summary>
    /// Cтруктура для описания настроек группы команд
    /// </summary>
    [Serializable]
    public class CommandsGroup
    {
        public CommandsGroup(string id, string appId)
        {
            // Invalid ids are only logged; the object is still built with the empty or null value.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(appId))
                Logger.Instance.Log(TraceEventType.Critical, 
                    string.Format("Ошибка создания объекта CommandsGroup", new object[0]));

            Id = id;
            AppId = appId;
        }

        public bool CommandsInteraction { get; set; } = true;

        public string Id { get; }

        public string AppId { get; }

        private readonly List<string> _items = new List<string>();

        public IReadOnlyList<string> Items { get { return _items; } }

        #region объявления для сериализации
        /// <summary>
        /// With OptionalField, data serialized without this field still deserializes, and the field
        /// keeps its default false.
        /// </summary>
        [OptionalField(VersionAdded = 6)]
        private bool _nonProcessGroup;

        public bool NonProcessGroup
        {
            get { return _nonProcessGroup; }
            set { _nonProcessGroup = value; }
        }

        #endregion

        public void Add (string id)
        {
            // The linear Contains check keeps each id once; the first insertion fixes its
            // position.
            if (!_items.Contains(id))
            {
                _items.Add(id);
            }
        }

        /// <summary>
        /// Both commands must be in this group, and each needs a full scan; passing the same code
        /// twice gives true if that command is in the group.
        /// </summary>
        public bool IsSameGroupCommands(uint command1, uint command2)
        {
            bool firstCommand = ContainsCommand(command1);
            bool secondCommand = ContainsCommand(command2);

            return firstCommand && secondCommand;
        }

        public bool ContainsCommand(uint command)
        {

            foreach (string commandId in _items)
            {
                CommandDescription commandDescription = ResourcesManager.ResourcesData.GetCommand(commandId);

                // Ids with no registered description are skipped instead of stopping the search.
                if (commandDescription == null)
                    continue;

                if (commandDescription.RealCommandId == command)                
                    return true;                
            }

            return false;
        }

        public CommandDescription GetCommand(uint command)
        {

            // If two stored ids map to the same RealCommandId, the one added earlier is returned.
            foreach (string commandId in _items)
            {
                CommandDescription commandDescription = ResourcesManager.ResourcesData.GetCommand(commandId);

                if (commandDescription == null)
                    continue;

                if (commandDescription.RealCommandId == command)
                    return commandDescription;
            }

            return null;
        }

        public override string ToString()
        {
            return string.Format("Группа команд: {0}", Id);
        }
    }
}
