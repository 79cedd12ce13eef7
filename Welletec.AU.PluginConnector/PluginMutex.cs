using System;
using System.Threading;

namespace Welletec.AU.PluginConnector
{
    /// <summary>
    /// Маркер работы плагина: пока он существует, приложение не должно обновляться
    /// или закрываться (проверка через Mutex.TryOpenExisting(WorkMutexName)).
    /// Маркер снимается из любого потока, поэтому освобождение владельцем не требуется:
    /// маркером служит сам открытый дескриптор именованного мьютекса.
    /// </summary>
    public static class PluginMutex
    {
        public const string WorkMutexName = @"Local\Welletec.AU.PluginWork";

        /// <summary>
        /// Ставит маркер работы.
        /// </summary>
        public static Mutex AddWorkMutex()
        {
            return new Mutex(false, WorkMutexName);
        }

        /// <summary>
        /// Снимает маркер работы (закрывает дескриптор; вызов из любого потока).
        /// </summary>
        public static void RemoveWorkMutex(Mutex m)
        {
            m?.Dispose();
        }
    }
}
