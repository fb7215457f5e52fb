using System;
using System.Windows.Input;

namespace zalrator.Revit.Mvvm
{
    public interface IRelayCommand : ICommand
    {
        void NotifyCanExecuteChanged();
    }

    public interface IRelayCommand<in T> : IRelayCommand
    {
        bool CanExecute(T parameter);
        void Execute(T parameter);
    }

    /// <summary>
    /// Command that runs an action (CommunityToolkit.Mvvm's RelayCommand is sealed, so the commands are written here).
    /// </summary>
    public class RelayCommand : IRelayCommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public bool CanExecute(object parameter) => canExecute?.Invoke() != false;
        public void Execute(object parameter) { if (CanExecute(parameter)) execute(); }
    }

    public class RelayCommand<T> : IRelayCommand<T>
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public bool CanExecute(T parameter) => canExecute?.Invoke(parameter) != false;
        public void Execute(T parameter) { if (CanExecute(parameter)) execute(parameter); }
        public bool CanExecute(object parameter) => parameter is T || parameter is null && default(T) is null ? CanExecute((T)parameter) : false;
        public void Execute(object parameter) { if (CanExecute(parameter)) execute((T)parameter); }
    }
}
