using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleUpdate
{
    /// <summary>
    /// Wraps each configured IRevitUpdater as a Revit IUpdater and registers it, with its triggers,
    /// in each document that is opened where the updater can register.
    /// </summary>
    public class RevitUpdaterBuilder : IDisposable
    {
        private readonly List<IRevitUpdater> revitUpdaters = new List<IRevitUpdater>();
        private readonly List<RevitUpdaterWrapper> updaters = new List<RevitUpdaterWrapper>();
        private readonly List<Document> documents = new List<Document>();
        private ControlledApplication controlledApplication;

        public RevitUpdaterBuilder ConfigureUpdater<T>() where T : IRevitUpdater, new()
        {
            revitUpdaters.Add(new T());
            return this;
        }

        public void Initialize(UIControlledApplication application)
        {
            foreach (var revitUpdater in revitUpdaters)
            {
                var settings = new RevitUpdaterSettings();
                revitUpdater.ConfigureSetting(settings);
                updaters.Add(new RevitUpdaterWrapper(application.ActiveAddInId, revitUpdater, settings));
            }
            revitUpdaters.Clear();

            if (controlledApplication is null)
            {
                controlledApplication = application.ControlledApplication;
                controlledApplication.DocumentOpened += OnDocumentOpened;
            }
        }

        private void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            Register(e.Document);
        }

        /// <summary>
        /// Registers the updaters in the document again: those that can register now are registered, the others not.
        /// </summary>
        public void Register(Document document)
        {
            if (!documents.Contains(document)) documents.Add(document);
            foreach (var updater in updaters)
            {
                var updaterId = updater.GetUpdaterId();
                if (UpdaterRegistry.IsUpdaterRegistered(updaterId, document))
                    UpdaterRegistry.UnregisterUpdater(updaterId, document);

                if (!updater.Updater.CanRegisterUpdater(document)) continue;

                UpdaterRegistry.RegisterUpdater(updater, document, true);
                var filter = updater.Updater.ElementFilter();
                foreach (var changeType in updater.Updater.ChangeTypes(document))
                    UpdaterRegistry.AddTrigger(updaterId, document, filter, changeType);
            }
        }

        public void Dispose()
        {
            if (controlledApplication != null)
                controlledApplication.DocumentOpened -= OnDocumentOpened;
            controlledApplication = null;

            foreach (var document in documents.Where(d => d.IsValidObject))
                foreach (var updater in updaters)
                    if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId(), document))
                        UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId(), document);
            documents.Clear();
            updaters.Clear();
        }

        private class RevitUpdaterWrapper : IUpdater
        {
            private readonly UpdaterId updaterId;
            private readonly RevitUpdaterSettings settings;
            public IRevitUpdater Updater { get; }

            public RevitUpdaterWrapper(AddInId addInId, IRevitUpdater revitUpdater, RevitUpdaterSettings settings)
            {
                this.updaterId = new UpdaterId(addInId, settings.UpdaterGuid);
                this.settings = settings;
                this.Updater = revitUpdater;
            }

            public void Execute(UpdaterData data) => Updater.Execute(data);
            public string GetAdditionalInformation() => settings.UpdaterInformation;
            public ChangePriority GetChangePriority() => settings.ChangePriority;
            public UpdaterId GetUpdaterId() => updaterId;
            public string GetUpdaterName() => settings.UpdaterName;
        }
    }
}
