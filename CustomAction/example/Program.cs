using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using CustomAction;

// Does the installer host's part for the custom action: the install folder named on the
// command line becomes "rootpath", and the install steps run as installutil calls them.
class Program
{
    static void Main(string[] args)
    {
        var installer = new InstallerClassDll();
        installer.Context = new InstallContext();
        installer.Context.Parameters["rootpath"] = args[0];
        var savedState = new Hashtable();
        foreach (var step in new[] { "OnBeforeInstall", "OnAfterInstall" })
        {
            typeof(InstallerClassDll).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(installer, new object[] { savedState });
        }
    }
}
