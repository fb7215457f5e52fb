namespace zalrator.AppLoader
{
    /// <summary>
    /// Api
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Controller
        /// </summary>
        public static Revit.Api.IApiController Controller { get; } = new Revit.Api.ApiController();

        /// <summary>
        /// CheckIsNotValid
        /// </summary>
        public static bool CheckIsNotValid => !CheckIsValid;

        /// <summary>
        /// CheckIsValid
        /// </summary>
        public static bool CheckIsValid => Controller.Check();

        /// <summary>
        /// IsFull
        /// </summary>
        public static bool IsFull => Controller.IsFull();
    }
}
