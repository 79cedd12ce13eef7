/*
 * Keeps a global linear undo history in which _currentIndex counts the operations currently
 * applied.
 */
using System;
using System.Collections.Generic;
namespace GuiElements.UICustomization
{
	static class UndoStack
	{
		private static List<UndoOperation> _operationList = new List<UndoOperation>();
		private static int _currentIndex;

		/// <summary>
		/// Adding after undos drops the redo tail: with 3 operations and 2 undone the index is 1,
		/// so entries 1 and 2 are removed, the new one lands at 1 and the index becomes 2.
		/// </summary>
		public static void Add(UndoOperation operation)
		{
			if (_currentIndex < _operationList.Count)
				_operationList.RemoveRange(_currentIndex, _operationList.Count - _currentIndex);
			
			_operationList.Add(operation);
			_currentIndex++;
		}

		public static void Clear()
		{
			_currentIndex = 0;
			_operationList.Clear();
		}

		public static void Undo()
		{
			if (IsUndoEnabled)
			{
				var curOperation = _operationList[--_currentIndex];
				curOperation.Undo();
			}
		}

		public static void Redo()
		{
			if (IsRedoEnabled)
			{
				var curOperation = _operationList[_currentIndex++];
				curOperation.Redo();
			}
		}

		public static bool IsUndoEnabled { get { return ((_operationList.Count > 0) && (_currentIndex > 0)); } }
		public static bool IsRedoEnabled { get { return ((_operationList.Count > 0) && (_currentIndex < _operationList.Count)); } }
	}
}
