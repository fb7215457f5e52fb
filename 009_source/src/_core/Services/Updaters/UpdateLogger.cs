using zalrator.Revit.Aps;
using zalrator.Revit.Aps.Configurators;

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
