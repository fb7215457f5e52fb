using System;

namespace zalrator.Revit.Api
{
    /// <summary>
    /// Define IAppUser with ProductId, UserId and UserName
    /// </summary>
    public interface IAppUser : IApp
    {
        #region User

        /// <summary>
        /// Get App Count
        /// </summary>
        int AppCount();

        /// <summary>
        /// Get ProductId Ex: {CED7CE96-66E0-3821-A7BF-0CD871FB733E}
        /// </summary>
        string ProductId();

        /// <summary>
        /// Get ProductVersion Ex: 24.3.0.0 (Version Patch)
        /// </summary>
        string ProductVersion();

        /// <summary>
        /// Get ProductLanguage Ex: English_USA.1252
        /// </summary>
        string ProductLanguage();

        /// <summary>
        /// Get UserId
        /// </summary>
        string UserId();

        /// <summary>
        /// Get UserName
        /// </summary>
        string UserName();

        /// <summary>
        /// Get User Machine
        /// </summary>
        string UserMachine();
        #endregion
    }
}
