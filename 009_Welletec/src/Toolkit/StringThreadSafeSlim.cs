using System;
using System.Threading;

namespace Welletec.Toolkit
{
    /// <summary>
    /// Implements the wrapper over System.String with simple thread safety.
    /// </summary>
    /// <remarks>
    /// In the current implementation, StringThreadSafeSlim can be in multiple states.
    /// For example, you can retrieve a string from several threads.
    /// Then, when one thread wants to change a string, it waits till all other threads are done with their retriving.
    /// After that, it gets privileged access and no other thead can retrive or change the current value of the string
    /// </remarks>
    internal class StringThreadSafeSlim
    {
        /// <summary>
        /// Writers wait until all current readers leave, and readers wait while a write is in
        /// progress.
        /// </summary>
        public void Assign(string newValue)
        {
            _rwLock.EnterWriteLock();
            try
            {
                // The string is copied
                // because we don't want _value and newValue to reference the same string.
                _value = String.Copy(newValue);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }


        /// <summary>
        /// Returns a copy of the string, or an empty string if there is no value.
        /// </summary>
        /// <returns>Copy of the string.</returns>
        public string GetCopy()
        {
            // Many threads may hold the read lock at once; an unassigned value reads back as an
            // empty string, never null.
            _rwLock.EnterReadLock();
            try
            {
                // The string is copied
                // because we don't want the caller to get a reference to the _value.
                return String.IsNullOrEmpty(_value) ? String.Empty : String.Copy(_value);
            }
            finally
            {
                _rwLock.ExitReadLock();
            }
        }



        /// <summary>
        /// Synchronizes access to a string from multiple threads.
        /// </summary>
        ReaderWriterLockSlim _rwLock = new ReaderWriterLockSlim();

        /// <summary>
        /// String for thread safe accessing
        /// </summary>
        string _value;
    }
}
