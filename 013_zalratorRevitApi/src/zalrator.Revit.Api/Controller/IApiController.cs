using zalrator.Revit.Api.Services;
using System;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// Interface for ApiController.
    /// </summary>
    public interface IApiController : IApp, IDisposable
    {
        /// <summary>
        /// Start the controller.
        /// </summary>
        void Start();

        /// <summary>
        /// Execute commands.
        /// </summary>
        void Command();

        /// <summary>
        /// Finish the controller.
        /// </summary>
        void Finish();

        /// <summary>
        /// Check is Initialized.
        /// </summary>
        /// <returns></returns>
        bool Check();

        /// <summary>
        /// Check if is Full.
        /// </summary>
        /// <returns></returns>
        bool IsFull();

        /// <summary>
        /// Check if is Demo.
        /// </summary>
        /// <returns></returns>
        bool IsDemo();

        /// <summary>
        /// Check if is Valid.
        /// </summary>
        /// <returns></returns>
        bool IsValid();

        /// <summary>
        /// Show Text.
        /// </summary>
        /// <param name="text"></param>
        void Show(string text);

        /// <summary>
        /// Update Controller Uri.
        /// </summary>
        /// <param name="uri"></param>
        void UpdateUri(string uri);

        /// <summary>
        /// Activate Controller.
        /// </summary>
        /// <returns></returns>
        bool Activate();

        /// <summary>
        /// Get File Service.
        /// </summary>
        /// <returns></returns>
        IFileService GetFileService();
    }
}
