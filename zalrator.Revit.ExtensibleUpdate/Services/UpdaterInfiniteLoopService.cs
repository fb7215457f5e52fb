using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleUpdate.Services
{
    /// <summary>
    /// Tells when an updater keeps being triggered again and again on the same elements of a document
    /// (its own changes trigger it once more), so that Execute can stop.
    /// </summary>
    public class UpdaterInfiniteLoopService
    {
        private const int MaxRepeat = 10;
        private static readonly TimeSpan RepeatTime = TimeSpan.FromSeconds(1);

        private Document document;
        private HashSet<ElementId> elementIds = new HashSet<ElementId>();
        private DateTime time;
        private int repeat;

        public bool HasInfiniteLoop(UpdaterData data)
        {
            var now = DateTime.Now;
            var ids = new HashSet<ElementId>(data.GetAddedElementIds().Concat(data.GetModifiedElementIds()));
            var same = data.GetDocument() == document && ids.SetEquals(elementIds) && now - time < RepeatTime;

            repeat = same ? repeat + 1 : 0;
            document = data.GetDocument();
            elementIds = ids;
            time = now;

            return repeat >= MaxRepeat;
        }
    }
}
