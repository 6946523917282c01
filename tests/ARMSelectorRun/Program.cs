using System;
using System.Linq;
using DRAREREX.LocalizationForm;

namespace DRAREREX.ARMSelector
{
    /// <summary>Вместо WPF-класса App (App.xaml.cs): только поле, которое читает Properties.Resources.</summary>
    public class App
    {
        public static UILocalizer LocHelper;
    }

    /// <summary>
    /// Шаги, которые делает окно ARMSelector, по аргументам: add, remove:имя, activate:имя, set:имя:Свойство=значение,
    /// loc (ресурсы из сборки локализации, как после проверки в App.Main). В конце печатает активный профиль и список.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Contains("loc"))
            {
                App.LocHelper = UILocalizer.Get();
                Console.WriteLine(App.LocHelper.GetResourceManager(typeof(Properties.Resources)).GetString("CFG_DEFAULT_CAPTION"));
            }
            var manager = new VHostConfigManager(@"SOFTWARE\BraviZa\Environment", "Config_");
            foreach (var step in args.Select(a => a.Split(new[] { ':' }, 3)))
            {
                if (step[0] == "add") manager.AddNewConfig();
                if (step[0] == "remove") manager.RemoveConfig(step[1]);
                if (step[0] == "activate") Console.WriteLine(manager.ActivateConfig(step[1]));
                if (step[0] == "set")
                {
                    var nv = step[2].Split(new[] { '=' }, 2);
                    var p = typeof(VHostConfig).GetProperty(nv[0]);
                    p.SetValue(manager.Configs[step[1]], Convert.ChangeType(nv[1], p.PropertyType), null);
                }
            }
            Console.WriteLine(manager.ActiveConfig + " " + string.Join(",", manager.Configs.Keys));
        }
    }
}
