using System;
using System.Collections.Generic;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Класс локизации значений перечислений
    /// </summary>
    class EnumLocHelper<T>
    {

        #region Fields
        protected static EnumLocHelper<T> _instance = null;
        private readonly Dictionary<T, string> _locValues = new Dictionary<T, string>();
        #endregion

        /// <summary>
        /// Добавление пары перечесление=локализованное значение
        /// </summary>
        /// <param name="key">значение перечисления</param>
        /// <param name="value">локализованное значение</param>
        protected void addLocValue(T key, string value)
        {
            // The indexer is used so that adding the same key again overwrites the value instead
            // of throwing.
            _locValues[key] = value;
        }

        /// <summary>
        /// Возвратить локализованное значение по паре оригинального перечисления
        /// </summary>
        /// <param name="value">перечисление</param>
        public string ToString(T value)
        {
            // An empty string is returned rather than a placeholder, so that a missing value
            // cannot be confused with one that is present.
            if (!_locValues.ContainsKey(value))
                return string.Empty; // "Неопределенный" - нельзя если не хватает значений: оно перекроет 1-е пустое
            return _locValues[value];
        }

        /// <summary>
        /// Возвратить локализованное значение по числу (соответствующему паре оригинального перечисления)
        /// </summary>
        /// <param name="value">перечисление</param>
        public string ToString(int value)
        {
            // The cast on the next line is only valid when T is an enum with an int underlying
            // type; otherwise IsDefined or the unboxing throws.
            if (!Enum.IsDefined(typeof(T), value))
                return string.Empty; // если не хватило определения то нет и ошибки
            return ToString((T)((object)value));
        }
    }
}
