using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace zalrator.AppLoader.Services
{
    public class DotnetSdkService
    {
        private const string DOTNET_NEW_UNINSTALL = "dotnet new uninstall {0}";
        private const string DOTNET_NEW_INSTALL = "dotnet new install {0}";
        private const string DOTNET_NEW_HELP = "dotnet new {0} --help";
        private const string DOTNET_NEW_SOLUTION_WITH_PARAMETERS = @"
            cd ""{1}""
            mkdir {2}
            cd {2}
            dotnet new {0} -n {2} {3}";
        private const string DOTNET_HELP = "dotnet new -h";
        private const string DOTNET_LIST = "dotnet new list {0}";
        private const string DOTNET_LIST_SDKS = "dotnet --list-sdks";

        readonly CmdService cmd = new CmdService();

        public bool IsValid => !string.IsNullOrEmpty(Help());
        public string Help()
        {
            return Run(DOTNET_HELP);
        }
        public string List(string search = "")
        {
            return Run(DOTNET_LIST, search);
        }
        public string ListSdk()
        {
            return Run(DOTNET_LIST_SDKS);
        }
        public string Help(string dotnet)
        {
            return Run(DOTNET_NEW_HELP, dotnet);
        }
        public string NewWithComanyAndAuthors(string dotnet, string folder, string name, string company, string authors)
        {
            return New(dotnet, folder, name, "--Company", company, "--Authors", authors);
        }
        public string New(string dotnet, string folder, string name, params object[] args)
        {
            using (new CurrentDirectory(folder))
            {
                var parameters = CreateCommandParameters(args);
                return Run(DOTNET_NEW_SOLUTION_WITH_PARAMETERS, dotnet, folder, name, parameters);
            }
        }
        public string Install(string dotnet)
        {
            return Run(DOTNET_NEW_INSTALL, dotnet);
        }
        public string Uninstall(string dotnet)
        {
            return Run(DOTNET_NEW_UNINSTALL, dotnet);
        }

        private string CreateCommandParameters(params object[] args)
        {
            var result = "";
            if (args.Length < 2)
                return result;

            for (int i = 0; i < args.Length; i += 2)
            {
                var item1 = args[i];
                var item2 = args[i + 1];

                if (item2 is string)
                    item2 = '"' + item2.ToString() + '"';
                result += $"{item1} {item2} ";
            }
            return result;
        }

        private string Run(string dotnet, params object[] args)
        {
            string arguments = FormatCommand(dotnet, args);
            return cmd.Run(arguments);
        }
        private string FormatCommand(string dotnet, params object[] args)
        {
            return string.Format(dotnet, args);
        }

        /// <summary>
        /// HasDotnetSdkVersionGreater
        /// </summary>
        public bool HasDotnetSdkVersionGreater(Version version)
        {
            var dotnetSdkVersions = GetDotnetSdkVersions();
            return HasDotnetSdkVersionGreater(version, dotnetSdkVersions);
        }

        /// <summary>
        /// Internal
        /// </summary>
        internal bool HasDotnetSdkVersionGreater(Version version, DotnetSdkVersion[] dotnetSdkVersions)
        {
            var lastDotnetSdkVersion = dotnetSdkVersions.Where(e => e.Version >= version).FirstOrDefault();
            if (lastDotnetSdkVersion != null)
                return true;
            return false;
        }

        /// <summary>
        /// GetDotnetSdkVersions
        /// </summary>
        public DotnetSdkVersion[] GetDotnetSdkVersions()
        {
            return GetDotnetSdkVersions(ListSdk());
        }

        /// <summary>
        /// Internal
        /// </summary>
        internal DotnetSdkVersion[] GetDotnetSdkVersions(string listSdk)
        {
            var parsed = new List<DotnetSdkVersion>();
            var pattern = @"\s*(.+)\s+\[(.+)\]";

            var matches = Regex.Matches(listSdk, pattern);
            foreach (Match match in matches)
            {
                var version = match.Groups[1].Value;
                var path = match.Groups[2].Value;
                parsed.Add(new DotnetSdkVersion(version, path));
            }
            return parsed.ToArray();
        }

        /// <summary>
        /// DotnetSdkVersion
        /// </summary>
        public class DotnetSdkVersion
        {
            public DotnetSdkVersion(string version, string path)
            {
                VersionName = version;
                Path = path;
            }
            public Version Version => GetVersion();
            Version GetVersion()
            {
                if (Version.TryParse(VersionName.Split('-').FirstOrDefault(), out var version))
                    return version;
                return new Version();
            }
            public string VersionName { get; }
            public string Path { get; }

            public override string ToString()
            {
                return VersionName + " [" + Path + "]";
            }
        }
    }
}
