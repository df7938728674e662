/*
 * Runs the built SetupExpand under Mono against a fresh copy of stubs/setup and an empty-or-seeded
 * Mono registry folder, then asserts on its captured standard output. InstallFolder builds the
 * layout, and Run starts a program with MONO_REGISTRY_PATH pointing at the given folder. Each test
 * varies one input: registry contents, a missing plugin file, or a script replacing
 * ChromeSetup.exe. CustomActionTests reuse both helpers to run InstallHost with the install folder
 * as its argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace ZChat.Tests
{
    public class SetupExpandTests
    {
        /// <summary>
        /// Key path as Mono stores it, one folder per key under MONO_REGISTRY_PATH with a
        /// values.xml inside.
        /// </summary>
        const string ChromeKey = "LocalMachine/software/microsoft/windows/currentversion/uninstall/google chrome";

        /// <summary>
        /// A folder with SetupExpand.exe and the stand-ins beside it, as the README lays it out.
        /// </summary>
        internal static string InstallFolder()
        {
            var folder = Repo.TempFolder();
            File.Copy(Repo.Built("SetupExpand", "net48", "SetupExpand.exe"), Path.Combine(folder, "SetupExpand.exe"));
            var stubs = Repo.Path("stubs", "setup");
            foreach (var file in Directory.GetFiles(stubs, "*", SearchOption.AllDirectories))
            {
                // Skips the stubs prefix and its separator, so stubs/setup/VCPlugin/x lands at
                // folder/VCPlugin/x.
                var target = Path.Combine(folder, file.Substring(stubs.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return folder;
        }

        internal static string Run(string program, string argument, string registry)
        {
            // Program and argument are quoted so paths with spaces stay single arguments;
            // MONO_IOMAP=all lets Windows-style paths resolve on a case-sensitive file system.
            using (var process = Repo.Start("mono", "\"" + program + "\" \"" + argument + "\"",
                new Dictionary<string, string> { { "MONO_IOMAP", "all" }, { "MONO_REGISTRY_PATH", registry } }))
            {
                // Output is read to the end before waiting, because waiting first could block once
                // the child fills the pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        static string RunSetupExpand(string folder, string registry)
        {
            return Run(Path.Combine(folder, "SetupExpand.exe"), folder, registry);
        }

        /// <summary>
        /// Only the last case, with both InstallLocation and Version present, counts as already
        /// installed; a location alone still runs the installer.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void ChromeInstallerRunsUnlessTheRegistryHoldsChromesPathAndVersion(bool path, bool version)
        {
            var registry = Repo.TempFolder();
            if (path)
            {
                var key = Path.Combine(registry, ChromeKey);
                Directory.CreateDirectory(key);
                File.WriteAllText(Path.Combine(key, "values.xml"),
                    "<values><value name=\"InstallLocation\" type=\"string\">C:\\Chrome</value>"
                    + (version ? "<value name=\"Version\" type=\"string\">120.0</value>" : "") + "</values>");
            }

            var output = RunSetupExpand(InstallFolder(), registry);

            if (version)
            {
                Assert.Contains("检测到Chrome浏览器已经安装。", output);
                Assert.DoesNotContain("ChromeSetup stand-in", output);
            }
            else
            {
                Assert.Contains("ChromeSetup stand-in: ", output);
                Assert.Contains("Chrome浏览器安装完成", output);
            }
        }

        [Fact]
        public void ChromeInstallerThatWritesMuchStillFinishes()
        {
            var folder = InstallFolder();
            // The script prints 1,000,000 x characters and a newline, enough to fill an output
            // pipe that nobody reads.
            Repo.Script(Path.Combine(folder, "ChromeSetup", "ChromeSetup.exe"), "head -c 1000000 /dev/zero | tr '\\0' x; echo");

            var run = Task.Run(() => RunSetupExpand(folder, Repo.TempFolder()));

            // Run goes through a Task so a hang fails after 60 seconds instead of stalling the
            // test run.
            Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "SetupExpand hangs");
            Assert.Contains("Chrome浏览器安装完成", run.Result);
        }

        [Fact]
        public void PluginInstallerRunsWhenThePluginIsThere()
        {
            var output = RunSetupExpand(InstallFolder(), Repo.TempFolder());

            Assert.Contains("setupPlugin stand-in: ", output);
            Assert.Contains("启动RTX高级群插件安装程序", output);
        }

        [Theory]
        [InlineData("advancedgroupclient.rpi")]
        [InlineData("setupPlugin.bat")]
        public void PluginMissingAsksForAManualInstall(string missing)
        {
            var folder = InstallFolder();
            // Removing either file is enough for the plugin to count as missing.
            File.Delete(Path.Combine(folder, "VCPlugin", missing));

            var output = RunSetupExpand(folder, Repo.TempFolder());

            Assert.Contains("未找到RTX高级群插件安装程序,请手动安装", output);
            Assert.DoesNotContain("setupPlugin stand-in", output);
            Assert.DoesNotContain("启动RTX高级群插件安装程序", output);
        }
    }

    public class CustomActionTests
    {
        [Fact]
        public void AfterInstallRunsSetupExpandFromTheInstallFolder()
        {
            var folder = SetupExpandTests.InstallFolder();

            // Each installer prints the folder it received, so both lines must contain this
            // install folder.
            var output = SetupExpandTests.Run(Repo.Built("CustomAction/example", "net48", "InstallHost.exe"), folder, Repo.TempFolder());

            Assert.Contains("ChromeSetup stand-in: " + folder, output);
            Assert.Contains("setupPlugin stand-in: " + folder, output);
        }

        [Fact]
        public void AfterInstallPassesAFolderWithSpacesAsOneArgument()
        {
            // A folder name with a space checks that the path reaches SetupExpand as one argument.
            var folder = Path.Combine(Repo.TempFolder(), "Program Files");
            Directory.CreateDirectory(folder);
            // The script prints its argument count and first argument, so a split path would show
            // a count above 1.
            Repo.Script(Path.Combine(folder, "SetupExpand.exe"), "echo \"SetupExpand arguments: $#: $1\"");

            var output = SetupExpandTests.Run(Repo.Built("CustomAction/example", "net48", "InstallHost.exe"), folder, Repo.TempFolder());

            Assert.Contains("SetupExpand arguments: 1: " + folder, output);
        }
    }
}
