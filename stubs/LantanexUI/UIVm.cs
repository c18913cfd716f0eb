// Stand-in for the LantanexUI library (also named CamoryUI): UIVm, the property-changed base of the view models.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace LantanexUI
{
    /// <summary>
    /// View model base: raises PropertyChanged, sets fields with an optional change callback and
    /// keeps one command per calling property.
    /// </summary>
    public class UIVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        private static bool? _isInDesignMode;

        /// <summary>
        /// True only inside a WPF designer. Outside a WPF process (no PresentationFramework) it is false.
        /// </summary>
        public bool IsInDesignMode
        {
            get
            {
                if (_isInDesignMode == null)
                {
                    try
                    {
                        _isInDesignMode = ReadDesignMode();
                    }
                    catch (Exception)
                    {
                        _isInDesignMode = false;
                    }
                }
                return _isInDesignMode.Value;
            }
        }

        // Kept apart so PresentationFramework is loaded only when this method is compiled.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReadDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject());
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertiesChanged(params string[] propertyNames)
        {
            if (propertyNames == null)
                return;
            foreach (var name in propertyNames)
            {
                OnPropertyChanged(name);
            }
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value differs; returns whether it changed.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(ref field, value, null, propertyName);
        }

        /// <summary>
        /// As SetValue, then calls onChanged(newValue, oldValue) after PropertyChanged.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, Action<T, T> onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            T oldValue = field;
            field = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke(value, oldValue);
            return true;
        }

        /// <summary>
        /// Returns the command kept for the calling property, creating it on first use.
        /// </summary>
        protected ICommand EnsureCommand(Action execute, [CallerMemberName] string propertyName = null)
        {
            return EnsureCommandCore(propertyName, () => new UICommand(execute));
        }

        protected ICommand EnsureCommand<T>(Action<T> execute, [CallerMemberName] string propertyName = null)
        {
            return EnsureCommandCore(propertyName, () => new UICommand<T>(execute));
        }

        private ICommand EnsureCommandCore(string propertyName, Func<ICommand> create)
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(propertyName ?? string.Empty, out ICommand command))
                {
                    command = create();
                    _commands[propertyName ?? string.Empty] = command;
                }
                return command;
            }
        }
    }
}
