/*
 * Starts one of two batch files, one to add a firewall rule and one to delete it, from
 * PathManager.GetBatFolderPath through the shell, without waiting for it to finish.
 */
using System.Diagnostics;
using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    public class FirewallRuleModifier
    {
        static readonly string ADD_BAT_NAME = "AddFirewallRule.bat";
        static readonly string DELETE_BAT_NAME = "DeleteFirewallRule.bat";
        public static void AddFirewallRule()
        {
            Process process = new Process();

            // Folder and file name are joined by plain concatenation, so GetBatFolderPath must end
            // with a separator; GetFullPath then resolves any relative part against the current
            // directory.
            process.StartInfo.FileName = Path.GetFullPath(PathManager.GetBatFolderPath + ADD_BAT_NAME);
            process.StartInfo.Arguments = "";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.UseShellExecute = true;

            process.Start();
        }

        public static void DeleteFirewallRule()
        {
            Process process = new Process();

            process.StartInfo.FileName = Path.GetFullPath(PathManager.GetBatFolderPath + DELETE_BAT_NAME);
            process.StartInfo.Arguments = "";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.UseShellExecute = true;

            process.Start();
        }
    }
}
