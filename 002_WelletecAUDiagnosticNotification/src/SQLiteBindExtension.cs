using System;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Класс, представляющий специализированную функцию регулярных выражений для SQLite
    /// </summary>
    [SQLiteFunction(Name = "REGEXP", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class RegExSQLiteFunction : SQLiteFunction
    {
        /// <summary>
        /// Вызывает функцию для заданной строки запроса
        /// </summary>
        /// <param name="args">Параметры вызова функции</param>
        /// <returns>Результат поиска</returns>
        public override object Invoke(object[] args)
        {
            // SQLite turns "X REGEXP Y" into regexp(Y, X), so args[0] is the pattern and args[1]
            // the tested value. An invalid pattern throws, and the query fails.
            return Regex.IsMatch(Convert.ToString(args[1]), Convert.ToString(args[0]));
        }
    }

    /// <summary>
    /// Binds a function using the name, argument count and type from its SQLiteFunction attribute.
    /// </summary>
    public static class SQLiteBindExtension
    {
        /// <summary>
        /// Привязывает функцию к подключению
        /// </summary>
        /// <param name="connection">Подключение</param>
        /// <param name="function">Функция</param>
        public static void BindFunction(this SQLiteConnection connection, SQLiteFunction function)
        {
            // Получаем SQLiteFunctionAttribute для получения имени и аргументов функции
            var functionAttributes = function.GetType().GetCustomAttributes(typeof(SQLiteFunctionAttribute), true).Cast<SQLiteFunctionAttribute>().ToArray();
            // Only the first attribute is used; a class without one cannot be bound.
            if (functionAttributes.Length == 0)
            {
                throw new InvalidOperationException("SQLiteFunction doesn't have SQLiteFunctionAttribute");
            }
            // The instance method of SQLiteConnection takes precedence over this extension method,
            // so this call does not recurse.
            connection.BindFunction(functionAttributes[0], function);
        }
    }
}
