using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace DRAREREX.Misc
{
    /// <summary>
    /// Связывает свойства объекта (INotifyPropertyChanged) со значениями реестра: каждое изменение связанного
    /// свойства сразу пишется в его значение реестра. При связывании свойство получает значение по умолчанию
    /// (в реестр оно не пишется), Load читает все значения (нет значения - значение по умолчанию), Save пишет все.
    /// Значения хранятся строками.
    /// </summary>
    public class RegistryBinding
    {
        private class Binding
        {
            public PropertyInfo Property;
            public string KeyPath;
            public string ValueName;
            public string DefaultValue;
        }

        private readonly object _source;
        private readonly Dictionary<string, Binding> _bindings = new Dictionary<string, Binding>();
        private bool _loading;

        public RegistryBinding(INotifyPropertyChanged source)
        {
            _source = source;
            source.PropertyChanged += onPropertyChanged;
        }

        /// <summary>
        /// Связывает свойство из выражения вида () => obj.Property со значением valueName ключа keyPath.
        /// </summary>
        public void BindUsingFullPath<T>(Expression<Func<T>> property, string keyPath, string valueName, string defaultValue)
        {
            var info = (PropertyInfo)((MemberExpression)property.Body).Member;
            var b = _bindings[info.Name] = new Binding { Property = info, KeyPath = keyPath, ValueName = valueName, DefaultValue = defaultValue };
            assign(b, defaultValue);
        }

        public void Load()
        {
            foreach (var b in _bindings.Values)
                assign(b, DRAREREXRegInfo.GetValueUsingFullPath(b.KeyPath, b.ValueName, b.DefaultValue, false));
        }

        public void Save()
        {
            foreach (var b in _bindings.Values)
                write(b);
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Binding b;
            if (!_loading && e.PropertyName != null && _bindings.TryGetValue(e.PropertyName, out b))
                write(b);
        }

        private void assign(Binding b, string value)
        {
            // Присваивания при связывании и чтении не пишутся обратно в реестр.
            _loading = true;
            try
            {
                b.Property.SetValue(_source, b.Property.PropertyType == typeof(string) ? value
                    : string.IsNullOrEmpty(value) ? Activator.CreateInstance(b.Property.PropertyType)
                    : Convert.ChangeType(value, b.Property.PropertyType, CultureInfo.InvariantCulture), null);
            }
            finally
            {
                _loading = false;
            }
        }

        private void write(Binding b)
        {
            DRAREREXRegInfo.SetValueUsingFullPath(b.KeyPath, b.ValueName, Convert.ToString(b.Property.GetValue(_source, null), CultureInfo.InvariantCulture));
        }
    }
}
