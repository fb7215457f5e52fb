/*
 * Runs command-service updates on a timer. Initialize builds the view model, which fills the
 * command factory, then runs one update straight away; later ticks start further updates in the
 * background. Dispose stops the timer and shuts the command services down.
 */
using Autodesk.Windows;
using System;
using System.Threading.Tasks;

namespace zalrator.AppLoader.Services
{
    public class ApplicationUpdaterService : IDisposable
    {
        public static bool EnableApplicationAutoUpdate { get; set; } = true;
        public bool IsApplicationActive => ComponentManager.IsApplicationActive;
        private DispatcherTimerService dispatcherTimerService;
        Task task;
        public ApplicationUpdaterService()
        {
            Initialize();
        }
        public void Initialize()
        {
            dispatcherTimerService = new DispatcherTimerService(1000, false);
            dispatcherTimerService.Tick += OnTick;

            AddInManagerFactory.GetAddInManagerViewModel();
            AddInManagerFactory.CommandFactory.RunUpdateCommandServices();
        }

        public void Dispose()
        {
            dispatcherTimerService?.Dispose();

            AddInManagerFactory.CommandFactory?.ShutdownCommandServices();
        }

        private void OnTick(object sender, EventArgs e)
        {
            if (EnableApplicationAutoUpdate == false)
                return;

            if (Api.IsFull == false)
                return;

            // While an earlier update is still running the tick is skipped, so ticks never start a
            // second update alongside it.
            if (task != null && task.IsCompleted == false)
                return;

            task = Task.Run(() =>
            {
                AddInManagerFactory.CommandFactory.RunUpdateCommandServices();
            });
        }
    }
}
