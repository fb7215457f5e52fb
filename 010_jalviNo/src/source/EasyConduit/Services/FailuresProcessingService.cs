/*
 * Subscribes to the application's FailuresProcessing event on construction and re-raises each
 * occurrence through its own event, passing the original sender and arguments. After Dispose
 * unsubscribes, the event stops firing.
 */
using System;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace jalviNo.Services;

public class FailuresProcessingService : IDisposable
{
    private readonly UIControlledApplication application;
    public FailuresProcessingService(UIControlledApplication application)
    {
        this.application = application;
        application.ControlledApplication.FailuresProcessing += OnFailuresProcessing;
    }
    public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;
    private void OnFailuresProcessing(object sender, FailuresProcessingEventArgs e)
    {
        FailuresProcessing?.Invoke(sender, e);
    }
    public void Dispose()
    {
        application.ControlledApplication.FailuresProcessing -= OnFailuresProcessing;
    }
}
