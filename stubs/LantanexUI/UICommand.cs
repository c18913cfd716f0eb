// Stand-in for the LantanexUI library: UICommand and UICommand<T>, ICommand over a delegate.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace LantanexUI
{
    public class UICommand : ICommand
    {
        private readonly Action _execute;

        public UICommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// Never raised: the command can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    public class UICommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public UICommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// Never raised: the command can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(ConvertParameter(parameter));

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
