using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace zalrator.AppLoader.Services
{
    public class CmdService
    {
        private ProcessStartInfo NewProcessStartInfo(string arguments)
        {
            arguments = arguments.Trim().Replace("\n", " & ");
            return new ProcessStartInfo
            {
                Verb = "runas",
                FileName = "cmd.exe",
                Arguments = "/C " + arguments,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
        }

        public string Run(string arguments, bool outputError = false)
        {
            Task<string> task = Task.Run(async () => {
                return await RunAsync(arguments, outputError);
            });
            return task.GetAwaiter().GetResult();
        }

        public Task<string> RunAsync(string arguments, bool outputError = false)
        {
            return Task.Run(async () => {
                var processStartInfo = NewProcessStartInfo(arguments);

                var proc = Process.Start(processStartInfo);
                var output = "";
                var errorRead = proc.StandardError.ReadToEndAsync();

                using (var stdout = proc.StandardOutput)
                    output = await stdout.ReadToEndAsync();

                if (outputError)
                    using (var stderr = proc.StandardError)
                    {
                        var error = await errorRead;
                        if(!string.IsNullOrEmpty(error))
                            output += $"ERROR\n" + error;
                    }

                return output;
            });
        }

        private string RunCommand(string arguments, bool readOutput = true, int wait = 1000)
        {
            string output = string.Empty;
            try
            {
                var startInfo = NewProcessStartInfo(arguments);

                var proc = Process.Start(startInfo);
                proc.BeginErrorReadLine();
                if (readOutput)
                    output = proc.StandardOutput.ReadToEnd();

                if (!readOutput)
                    proc.WaitForExit(wait);
            }
            catch
            {
            }
            return output;
        }
    }
}
