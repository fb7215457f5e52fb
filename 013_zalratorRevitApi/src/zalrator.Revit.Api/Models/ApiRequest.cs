/*
 * Holds the identity details of a request: the calling app, the host product, and the user and
 * machine. Every member is a plain get/set pair over a private field with no validation, so any
 * mix of nulls and values can be stored. ApiLicenseRequest builds on this type and copies these
 * values.
 */
namespace zalrator.Revit.Api.Models
{
    /// <summary>
    /// ApiRequest
    /// </summary>
    public class ApiRequest
    {
        /// <summary>
        /// Each string field starts null and stays null until its property is set; nothing in this
        /// class fills them in.
        /// </summary>
        private string _AppId;
        private string _AppVersion;
        /// <summary>
        /// This is the only non-string value; it defaults to 0 and accepts any int, including
        /// negative ones.
        /// </summary>
        private int _AppCount;
        private string _ProductId;
        private string _ProductVersion;
        private string _ProductLanguage;
        private string _UserId;
        private string _UserName;
        private string _UserMachine;

        /// <summary>
        /// ApiRequest
        /// </summary>
        public ApiRequest() { }

        /// <summary>
        /// AppId
        /// </summary>
        public string AppId { get => _AppId; set => _AppId = value; }

        /// <summary>
        /// AppVersion
        /// </summary>
        public string AppVersion { get => _AppVersion; set => _AppVersion = value; }

        /// <summary>
        /// AppCount
        /// </summary>
        public int AppCount { get => _AppCount; set => _AppCount = value; }

        /// <summary>
        /// ProductId
        /// </summary>
        public string ProductId { get => _ProductId; set => _ProductId = value; }

        /// <summary>
        /// ProductVersion
        /// </summary>
        public string ProductVersion { get => _ProductVersion; set => _ProductVersion = value; }

        /// <summary>
        /// ProductLanguage
        /// </summary>
        public string ProductLanguage { get => _ProductLanguage; set => _ProductLanguage = value; }

        /// <summary>
        /// UserId
        /// </summary>
        public string UserId { get => _UserId; set => _UserId = value; }

        /// <summary>
        /// UserName
        /// </summary>
        public string UserName { get => _UserName; set => _UserName = value; }

        /// <summary>
        /// UserMachine
        /// </summary>
        public string UserMachine { get => _UserMachine; set => _UserMachine = value; }
    }
}
