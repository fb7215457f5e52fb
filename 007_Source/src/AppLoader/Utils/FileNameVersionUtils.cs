using System.Text.RegularExpressions;

namespace zalrator.AppLoader
{
    public static class FileNameVersionUtils
    {
        public static bool TryGetAssemblyNameVersion(string fileNameVersion, out string fileName, out string fileVersion)
        {
            fileName = null;
            fileVersion = null;

            string pattern = @"^(.*?)\.((?:\.?[0-9]+){1,}(?:[-a-z0-9]+?\.?)*)\.dll";
            var match = Regex.Match(fileNameVersion, pattern);
            if (match.Success)
            {
                fileName = match.Groups[1].Value;
                fileVersion = match.Groups[2].Value;
                return true;
            }

            return false;
        }
    }
}
