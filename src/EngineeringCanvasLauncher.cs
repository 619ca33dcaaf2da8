/*
 * Finds the bundled canvas executable, preferring a nested component folder over a sibling one,
 * and starts it with this launcher's arguments re-quoted plus two environment variables for
 * display name and project files folder. Duplicate environment names are removed first. On any
 * failure it logs the exception beside the launcher, shows a dialog unless a test flag is present,
 * and returns 1.
 */
using System; using System.Diagnostics; using System.IO; using System.Runtime.InteropServices; using System.Windows.Forms;
static class EngineeringCanvasLauncher {
  [DllImport("Kernel32.dll", SetLastError=true, CharSet=CharSet.Unicode)]
  private static extern bool SetEnvironmentVariable(string name, string value);
  [STAThread]
  static int Main(string[] args) {
    try {
      string root = AppDomain.CurrentDomain.BaseDirectory;
      string embedded = Path.Combine(root, "程序组件", "PortableSidebarTool");
      if (!Directory.Exists(embedded)) embedded = Path.Combine(root, "PortableSidebarTool");
      string target = Path.Combine(embedded, "全视画布.exe");
      if (!File.Exists(target)) throw new FileNotFoundException("内置画布入口不存在，请保持整个工程画布目录完整。", target);
      // Runs before the start info reads the environment, so the copied variables hold no
      // case-insensitive duplicates.
      NormalizeDuplicateEnvironmentNames();
      var info = new ProcessStartInfo(target) { WorkingDirectory=Path.GetDirectoryName(target), UseShellExecute=false,
        Arguments=string.Join(" ", Array.ConvertAll(args, Quote)) };
      info.EnvironmentVariables["QUANSHI_CANVAS_DISPLAY_NAME"] = "工程画布";
      info.EnvironmentVariables["QUANSHI_CANVAS_FILES_ROOT"] = Path.Combine(root, "项目文件");
      // Returns 0 once the child starts, without waiting for it to exit.
      Process.Start(info); return 0;
    } catch (Exception ex) {
      // A failed log write is ignored so the dialog and exit code still follow.
      try { File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"启动错误.log"), ex.ToString()); } catch {}
      if (Array.IndexOf(args,"--startup-test")<0 && Array.IndexOf(args,"--window-test")<0)
        MessageBox.Show(ex.Message,"工程画布启动失败",MessageBoxButtons.OK,MessageBoxIcon.Error);
      return 1;
    }
  }
  private static void NormalizeDuplicateEnvironmentNames() {
    var keep = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
    foreach (System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables()) {
      // A name already seen under case-insensitive comparison is deleted by setting it to null; if
      // deletion fails, the launch aborts.
      string name=(string)entry.Key; if (!keep.Add(name) && !SetEnvironmentVariable(name,null)) throw new InvalidOperationException("无法处理重复环境变量："+name);
    }
  }
  /// <summary>
  /// For example, a"b becomes "a\"b", and an empty argument becomes "". On Windows a child reads
  /// backslashes literally unless they come before a quote, so only those are doubled; elsewhere the
  /// line is split shell-style and every backslash is doubled.
  /// </summary>
  private static string Quote(string value){return "\""+(Environment.OSVersion.Platform==PlatformID.Win32NT
    ? System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(value,@"(\\*)""","$1$1\\\""),@"(\\+)\z","$1$1")
    : value.Replace("\\","\\\\").Replace("\"","\\\""))+"\"";}
}
