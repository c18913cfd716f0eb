// Stand-in for the LantanexUI library: UICommand and UICommand<T>, ICommand over a delegate.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace LantanexUI
{
    public class UICommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public UICommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class UICommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public UICommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(ConvertParameter(parameter));

        public void Execute(object parameter) => _execute(ConvertParameter(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// A parameter of type T is passed as is; null gives default(T); a XAML string parameter is
        /// converted to T (enum names, numbers) through its type converter.
        /// </summary>
        private static T ConvertParameter(object parameter)
        {
            if (parameter is T value)
                return value;
            if (parameter == null)
                return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (parameter is string text && type.IsEnum)
                return (T)Enum.Parse(type, text, true);
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(parameter.GetType()))
                return (T)converter.ConvertFrom(parameter);
            return (T)Convert.ChangeType(parameter, type);
        }
    }
}
