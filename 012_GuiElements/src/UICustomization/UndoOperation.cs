/*
 * Abstract base for undoable actions: it stores the operation type given to the constructor and
 * leaves Undo and Redo to subclasses.
 */
using System;
using System.Windows;

namespace GuiElements.UICustomization
{
    internal abstract class UndoOperation
    {
        public UndoOperation(UndoOperationType type)
        {
            Type = type;
        }

        public UndoOperationType Type { get; private set; }

        public abstract void Undo();

        public abstract void Redo();
    }
}
