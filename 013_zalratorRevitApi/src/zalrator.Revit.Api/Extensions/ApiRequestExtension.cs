using zalrator.Revit.Api.Models;

namespace zalrator.Revit.Api.Extensions
{
    /// <summary>
    /// ApiRequestExtension
    /// </summary>
    public static class ApiRequestExtension
    {
        /// <summary>
        /// Create the ApiRequest of the app and its user
        /// </summary>
        public static ApiRequest CreateApiRequest(this IAppUser appUser)
        {
            return new ApiRequest
            {
                AppId = appUser.App(),
                AppVersion = appUser.AppVersion(),
                AppCount = appUser.AppCount(),
                ProductId = appUser.ProductId(),
                ProductVersion = appUser.ProductVersion(),
                ProductLanguage = appUser.ProductLanguage(),
                UserId = appUser.UserId(),
                UserName = appUser.UserName(),
                UserMachine = appUser.UserMachine(),
            };
        }

        /// <summary>
        /// Create the ApiLicenseRequest with the activation code typed by the user
        /// </summary>
        public static ApiLicenseRequest CreateApiLicenseRequest(this IAppUser appUser, string userActivate)
        {
            return new ApiLicenseRequest(CreateApiRequest(appUser)) { UserActivate = userActivate };
        }

        /// <summary>
        /// The response answers this request: same app and same user
        /// </summary>
        public static bool IsValidResponse(this ApiRequest apiRequest, ApiResponse apiResponse)
        {
            if (apiRequest == null || apiResponse == null)
                return false;

            return apiResponse.AppId == apiRequest.AppId && apiResponse.UserId == apiRequest.UserId;
        }
    }
}
