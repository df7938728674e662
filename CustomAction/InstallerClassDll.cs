using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Diagnostics;

namespace CustomAction
{
	/// <summary>
	/// RunInstaller(true) lets the installer tools find and run this class as a custom action.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class InstallerClassDll : System.Configuration.Install.Installer
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private string SetupExpand = "SetupExpand.exe";

		public InstallerClassDll()
		{
			InitializeComponent();
		}

		//インストールの後に実行されるメソッド : セットアップEXEを実行する。
		protected override void OnAfterInstall(IDictionary savedState)
		{
			base.OnAfterInstall(savedState);
			// The setup's custom action data must pass in "rootpath"; if it is missing,
			// Path.Combine throws on the null value.
			string rootPath = Context.Parameters["rootpath"];
			string setupPath = Path.Combine(rootPath, SetupExpand);
			RunSetupExpand(rootPath, setupPath);
		}
		//インストールの前に実行されるメソッド
		protected override void OnBeforeInstall(IDictionary savedState)
		{
			base.OnBeforeInstall(savedState);
		}
		//セットアップEXEを実行する。
		private void RunSetupExpand(string rootPath,string setupPath)
		{
			//ファイルが存在しているかチェック.
			if (File.Exists(setupPath))
			{
				//上記のファイルを実行する.
				Process process = new Process();
				ProcessStartInfo startInfo = new ProcessStartInfo(setupPath);
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = false;
				startInfo.RedirectStandardOutput = false;
				process.StartInfo = startInfo;
				// Setting Arguments here still takes effect because the process holds this same
				// start-info object. The path goes in quoted, so a folder with spaces stays one
				// argument; trailing backslashes are doubled so they do not escape the closing quote.
				startInfo.Arguments = "\"" + rootPath + new string('\\', rootPath.Length - rootPath.TrimEnd('\\').Length) + "\"";
				process.Start();
				// Installation does not continue until the program exits.
				process.WaitForExit();
				process.Close();
			}
		}


		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );

		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
