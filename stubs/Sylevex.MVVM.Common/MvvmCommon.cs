// Stand-in for the maker's MVVM library Sylevex.MVVM.Common (not available):
// ViewModelBase, BaseCommand and IniAccess with the members the project calls, as working code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Sylevex.MVVM.Common
{
    /// <summary>
    /// 视图模型基类
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 命令
    /// </summary>
    public class BaseCommand : ICommand
    {
        private readonly Action<object> execute;

        public BaseCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute?.Invoke(parameter);
        }
    }

    /// <summary>
    /// INI 文件读写
    /// </summary>
    public class IniAccess
    {
        private readonly string path;

        public IniAccess(string path)
        {
            this.path = path;
        }

        public T ReadValue<T>(string section, string key, T defaultValue)
        {
            try
            {
                string text = Read(section, key);
                if (text == null)
                {
                    return defaultValue;
                }
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public void WriteValue<T>(string section, string key, T value)
        {
            var lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            string line = key + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
            int start = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            else
            {
                int i = start + 1;
                for (; i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
                {
                    if (KeyOf(lines[i]) == key)
                    {
                        lines[i] = line;
                        File.WriteAllLines(path, lines);
                        return;
                    }
                }
                lines.Insert(i, line);
            }
            File.WriteAllLines(path, lines);
        }

        private string Read(string section, string key)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            bool inSection = false;
            foreach (var raw in File.ReadAllLines(path))
            {
                string l = raw.Trim();
                if (l.StartsWith("["))
                {
                    inSection = l.Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && KeyOf(l) == key)
                {
                    return l.Substring(l.IndexOf('=') + 1).Trim();
                }
            }
            return null;
        }

        private static string KeyOf(string line)
        {
            int i = line.IndexOf('=');
            return i < 0 ? null : line.Substring(0, i).Trim();
        }
    }
}
