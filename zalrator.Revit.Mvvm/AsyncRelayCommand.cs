using System;
using System.Threading.Tasks;

namespace zalrator.Revit.Mvvm
{
    public interface IAsyncRelayCommand : IRelayCommand
    {
        Task ExecuteAsync(object parameter);
    }

    /// <summary>
    /// Command that runs an asynchronous function; it cannot execute again while it runs.
    /// </summary>
    public class AsyncRelayCommand : IAsyncRelayCommand
    {
        private readonly Func<object, Task> execute;
        private readonly Func<object, bool> canExecute;

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute is null ? (Func<object, bool>)null : _ => canExecute()) { }

        protected AsyncRelayCommand(Func<object, Task> execute, Func<object, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        private bool isRunning;
        public event EventHandler CanExecuteChanged;
        public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public bool CanExecute(object parameter) => !isRunning && canExecute?.Invoke(parameter) != false;
        public async void Execute(object parameter) => await ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter)
        {
            if (!CanExecute(parameter)) return;
            isRunning = true;
            NotifyCanExecuteChanged();
            try
            {
                await execute(parameter);
            }
            finally
            {
                isRunning = false;
                NotifyCanExecuteChanged();
            }
        }
    }

    public class AsyncRelayCommand<T> : AsyncRelayCommand
    {
        public AsyncRelayCommand(Func<T, Task> execute, Predicate<T> canExecute = null)
            : base(p => execute((T)p), canExecute is null ? (Func<object, bool>)null : p => (p is T || p is null && default(T) is null) && canExecute((T)p)) { }
    }
}
