/*
 * Extends the request model with one extra string, UserActivate, and can be built from an existing
 * ApiRequest by copying its values.
 */
namespace zalrator.Revit.Api.Models
{
    /// <summary>
    /// ApiLicenseRequest
    /// </summary>
    public class ApiLicenseRequest : ApiRequest
    {
        /// <summary>
        /// Backs UserActivate; it stays null until set, including after the copying constructor,
        /// which has no source value for it.
        /// </summary>
        private string _UserActivate;
        /// <summary>
        /// ApiLicenseRequest
        /// </summary>
        public ApiLicenseRequest() { }

        /// <summary>
        /// ApiLicenseRequest
        /// </summary>
        /// <param name="apiRequest"></param>
        public ApiLicenseRequest(ApiRequest apiRequest)
        {
            // Copies all nine base values one by one, so later changes to apiRequest do not reach
            // this object; a null apiRequest throws here.
            this.AppId = apiRequest.AppId;
            this.AppVersion = apiRequest.AppVersion;
            this.AppCount = apiRequest.AppCount;
            this.ProductId = apiRequest.ProductId;
            this.ProductVersion = apiRequest.ProductVersion;
            this.ProductLanguage = apiRequest.ProductLanguage;
            this.UserId = apiRequest.UserId;
            this.UserName = apiRequest.UserName;
            this.UserMachine = apiRequest.UserMachine;
        }

        /// <summary>
        /// UserActivate
        /// </summary>
        public string UserActivate { get => _UserActivate; set => _UserActivate = value; }
    }
}
