namespace zalrator.Revit.Api.Models
{
    /// <summary>
    /// ApiResponse: the reply of the check
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// AppId of the request answered
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// UserId of the request answered
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// IsValid: greater than zero full, less than zero demo, zero none
        /// </summary>
        public int IsValid { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Other: files to download and messages to show
        /// </summary>
        public ApiResponseOther[] Other { get; set; }

        /// <summary>
        /// Commands for the app to execute
        /// </summary>
        public ApiResponseCommand[] Commands { get; set; }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            return $"{UserId} {AppId} {IsValid} {Message}";
        }
    }

    /// <summary>
    /// ApiResponseOther
    /// </summary>
    public class ApiResponseOther
    {
        /// <summary>
        /// Url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Text
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// ApiResponseCommand
    /// </summary>
    public class ApiResponseCommand
    {
        /// <summary>
        /// Command name
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Parameters
        /// </summary>
        public object[] Parameters { get; set; }
    }
}
