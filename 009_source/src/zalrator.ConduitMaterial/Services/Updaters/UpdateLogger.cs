/*
 * Reads Api.CheckIsValid and discards the value, swallowing any exception so the updater runs that
 * call Check never fail because of it.
 */
using zalrator.Revit.Aps;

namespace zalrator.ConduitMaterial.Services.Updaters
{
    public static class UpdateLogger
    {
        public static void Check()
        {
            try
            {
                _ = Api.CheckIsValid;
            }
            catch
            {
            }
        }
    }
}
