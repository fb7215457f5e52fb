using Autodesk.Revit.UI;
using System;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// IAppRevit
    /// </summary>
    public interface IAppRevit
    {
        /// <summary>
        /// Invoke method as async on Revit using an Action with <see cref="UIApplication"/>
        /// </summary>
        void InvokeRevit(Action<UIApplication> action);
    }
}
