/*
 * Locates the repository and its build outputs from the test assembly's own folder, and starts
 * programs with redirected UTF-8 output for the tests. Root and Configuration are read once from
 * the base directory, and Built combines them into a project/bin/configuration/framework path.
 * Script and TempFolder prepare the files and folders that programs launched through Start then
 * use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ZChat.Tests
{
    /// <summary>
    /// Paths of the built parts, and running them as the README does.
    /// </summary>
    static class Repo
    {
        static readonly DirectoryInfo Output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

        public static readonly string Configuration = Output.Parent.Name;

        /// <summary>
        /// Four levels up from a folder such as tests/bin/Release/net48 is the repository root, and
        /// Configuration is then Release.
        /// </summary>
        public static readonly string Root = Output.Parent.Parent.Parent.Parent.FullName;

        public static string Path(params string[] parts)
        {
            return System.IO.Path.Combine(Root, System.IO.Path.Combine(parts));
        }

        public static string Built(string project, string framework, string file)
        {
            return Path(project, "bin", Configuration, framework, file);
        }

        public static Process Start(string program, string arguments, IDictionary<string, string> environment = null)
        {
            var info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            // Set before the caller's pairs, so an entry in environment can override it; a null
            // environment adds nothing.
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            foreach (var pair in environment ?? new Dictionary<string, string>())
            {
                info.EnvironmentVariables[pair.Key] = pair.Value;
            }
            return Process.Start(info);
        }

        /// <summary>
        /// Writes an executable shell script, to stand where a program is started.
        /// </summary>
        public static void Script(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            // Waits for chmod so the script is executable before any test starts it.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        public static string TempFolder()
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
