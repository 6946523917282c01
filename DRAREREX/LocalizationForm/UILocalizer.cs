using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DRAREREX.AppSetting;

namespace DRAREREX.LocalizationForm
{
    /// <summary>
    /// Локализация интерфейса из сборки ресурсов &lt;папка языка&gt;\&lt;имя программы&gt;.resources.dll: в ней
    /// лежат ресурсы программы под теми же именами, что и встроенные (Properties.Resources, .resx форм).
    /// </summary>
    public class UILocalizer
    {
        private const string RESOURCE_FILE_SUFFIX = ".resources.dll";

        private static UILocalizer _instance;

        private readonly Assembly _resourceAssembly;

        public static UILocalizer Get()
        {
            return _instance ?? (_instance = new UILocalizer());
        }

        private UILocalizer()
        {
            _resourceAssembly = Assembly.LoadFrom(Path.Combine(IntellectSetting.Get().CurrentLocalizationPath,
                Assembly.GetEntryAssembly().GetName().Name + RESOURCE_FILE_SUFFIX));
        }

        /// <summary>
        /// ResourceManager над ресурсами типа (по его полному имени) из сборки локализации.
        /// </summary>
        public ResourceManager GetResourceManager(Type type)
        {
            return new ResourceManager(type.FullName, _resourceAssembly);
        }

        /// <summary>
        /// Применяет к форме и её компонентам (полям формы, по их именам, как дизайнер) ресурсы их классов из сборки
        /// локализации, как ComponentResourceManager.ApplyResources.
        /// </summary>
        public void Localize(Form form)
        {
            for (Type t = form.GetType(); t != typeof(Form); t = t.BaseType)
            {
                // Поля каждого класса формы берут ресурсы своего класса (у базовой формы свой .resx).
                var resources = new FormResourceManager(GetResourceManager(t));
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    var component = typeof(IComponent).IsAssignableFrom(field.FieldType) ? field.GetValue(form) : null;
                    if (component != null)
                        resources.ApplyResources(component, field.Name);
                }
            }
            new FormResourceManager(GetResourceManager(form.GetType())).ApplyResources(form, "$this");
        }

        /// <summary>
        /// ComponentResourceManager, берущий наборы ресурсов из сборки локализации (формы без ресурсов там: пусто).
        /// </summary>
        private class FormResourceManager : ComponentResourceManager
        {
            private readonly ResourceManager _resources;

            public FormResourceManager(ResourceManager resources)
            {
                _resources = resources;
            }

            public override ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
            {
                try
                {
                    return _resources.GetResourceSet(culture, createIfNotExists, tryParents);
                }
                catch (MissingManifestResourceException)
                {
                    return null;
                }
            }
        }
    }
}
