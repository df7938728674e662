/*
 * Installs prerequisites from folders beside the executable, in a fixed sequence. Main first
 * checks the Chrome uninstall entry under HKEY_LOCAL_MACHINE. If Chrome is not found there, it
 * runs the bundled ChromeSetup.exe. It then runs the plugin's setupPlugin.bat. RunSetup waits for
 * each child process to exit, so the Chrome step finishes before the plugin step starts.
 */
namespace SetupExpand
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Threading;
    using Microsoft.Win32;

    class Program
    {
        /// <summary>
        /// The final six-second sleep keeps the last messages on screen before the process ends.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("本程序正在检测所需程序...");
            Console.WriteLine();
            ChromeSetup();
            Console.WriteLine();

            VCPlugin();
            Console.WriteLine();
            Thread.Sleep(6000);
        }

        /// <summary>
        /// Polls for processes named RTX every 1.5 seconds and blocks until none remain. The
        /// printed flag keeps the warning to a single line however long the wait lasts. If RTX is
        /// not running, it returns at once.
        /// </summary>
        static void CheckRTXRunning()
        {
            var printed = false;

            while (true)
            {
                var ps = Process.GetProcessesByName("RTX");
                if (ps.Length <= 0) break;
                if (!printed)
                {
                    Console.WriteLine("检测到RTX客户端正在运行，请先退出！");
                    printed = true;
                }
                Thread.Sleep(1500);
            }
        }

        /// <summary>
        /// Copies the ini from the base directory to the root of C:, overwriting any existing copy.
        /// If the source is absent, it prints a notice and returns without the three-second pause.
        /// </summary>
        static void CopyIniFile()
        {
            var fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "advancedGroupClient.ini");
            if (!File.Exists(fn))
            {
                Console.WriteLine("没有找到配置文件advancedGroupClient.ini!");
                return;
            }
            var fi = new FileInfo(fn);
            fi.CopyTo(@"c:\advancedGroupClient.ini", true);
            Console.WriteLine("配置文件advancedGroupClient.ini,已经复制到C盘");
            Thread.Sleep(3000);
        }


        static void VCPlugin()
        {
            Console.WriteLine();
            var setupPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"VCPlugin\advancedgroupclient.rpi");
            var batSetupPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"VCPlugin\setupPlugin.bat");
            Console.WriteLine("RTX高级群插件安装程序路径：" + setupPath);
            Console.WriteLine();

            if (File.Exists(setupPath) && File.Exists(batSetupPath))
            {
                // The .rpi file only gates the run; what gets executed is setupPlugin.bat beside
                // it, so both must be there.
                RunSetup(batSetupPath);
                // RunSetup has already waited for the batch file to exit by the time this message
                // appears.
                Console.WriteLine("启动RTX高级群插件安装程序");
            }
            else
            {
                Console.WriteLine("未找到RTX高级群插件安装程序,请手动安装");
                Thread.Sleep(3000);
            }
        }


        static void ChromeSetup()
        {
            if (!IsInstallChrome())
            {

                Console.WriteLine("未检测到Chrome浏览器程序，开始安装...");
                Console.WriteLine();
                var setupPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"ChromeSetup\ChromeSetup.exe");
                Console.WriteLine("Chrome浏览器安装程序路径：" + setupPath);
                Console.WriteLine();

                if (File.Exists(setupPath))
                {
                    RunSetup(setupPath);
                    // Printed only after the installer process has exited.
                    Console.WriteLine("Chrome浏览器安装完成");
                }
                else
                {
                    Console.WriteLine("未找到Chrome安装程序,请手动安装");
                    Thread.Sleep(3000);
                }
            }
            else
            {
                Console.WriteLine("检测到Chrome浏览器已经安装。");
            }
        }



        /// <summary>
        /// Blocks the caller until the child exits. With UseShellExecute false, the path is started
        /// directly rather than through the shell. If the file no longer exists, nothing runs and
        /// the method returns silently.
        /// </summary>
        static void RunSetup(string setupPath)
        {
            if (File.Exists(setupPath))
            {
                var proc = new Process();
                var procStartInfo = new ProcessStartInfo(setupPath);
                procStartInfo.UseShellExecute = false;
                procStartInfo.CreateNoWindow = false;
                // Standard output is not redirected: the child writes to this console.
                procStartInfo.RedirectStandardOutput = false;
                proc.StartInfo = procStartInfo;
                proc.Start();

                proc.WaitForExit();
                proc.Close();
            }
        }

        // Get Chrome Installed Information (ChromePath, ChromeVersion)
        public static bool IsInstallChrome()
        {
            var isInstall = false;
            var str_ChromePath = string.Empty;
            var str_ChromeVersion = string.Empty;

            GetChromePath(out str_ChromePath, out str_ChromeVersion);

            // Both values are required. For example, a key with InstallLocation set but no Version
            // value yields false.
            if ((string.IsNullOrEmpty(str_ChromePath) == false) && (string.IsNullOrEmpty(str_ChromeVersion) == false))
            {
                isInstall = true;
            }

            return isInstall;
        }

        /// <summary>
        /// Any failure inside the try is swallowed and leaves both outputs empty. A missing key
        /// makes OpenSubKey return null, so the following GetValue call throws. A missing value
        /// makes GetValueKind throw. If InstallLocation is missing, Version is never read.
        /// </summary>
        private static void GetChromePath(out string str_ChromePath, out string str_ChromeVersion)
        {
            var strWorkPath = string.Empty;
            var strWorkVer = string.Empty;
            var strKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Google Chrome";
            var strPathValue = "InstallLocation";
            var strChromeVerValue = "Version";

            object oWorkPath = null;
            object oWorkVersion = null;
            RegistryValueKind regValueKind;

            RegistryKey regLocalMachine = null;
            RegistryKey regKey = null;

            try
            {
                regLocalMachine = Registry.LocalMachine;
                regKey = regLocalMachine.OpenSubKey(strKeyPath, false);

                oWorkPath = regKey.GetValue(strPathValue);
                regValueKind = regKey.GetValueKind(strPathValue);

                // Only plain REG_SZ values are accepted; other kinds, such as ExpandString, leave
                // the path empty.
                if (regValueKind == RegistryValueKind.String)
                {
                    strWorkPath = oWorkPath.ToString();
                }

                oWorkVersion = regKey.GetValue(strChromeVerValue);
                regValueKind = regKey.GetValueKind(strChromeVerValue);

                if (regValueKind == RegistryValueKind.String)
                {
                    strWorkVer = oWorkVersion.ToString();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs whether or not the lookup threw, so both handles are closed on every path.
                if (regLocalMachine != null)
                {
                    regLocalMachine.Close();
                    regLocalMachine = null;
                }

                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
            }

            // The outputs are assigned after the try, so callers always receive non-null strings,
            // which are empty when the lookup failed.
            str_ChromePath = strWorkPath;
            str_ChromeVersion = strWorkVer;
        }
    }
}
