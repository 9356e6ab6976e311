/*
 * Gives the tests unique temp folders, a USB key folder made once by stubs/make-usbkey.sh and
 * switched on through the ZBTOOLS_USBKEY environment variable, a runner for external tools that
 * fails on a nonzero exit, and a helper that answers message boxes raised while an action runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ZBTools.Tests
{
    /// <summary>测试用的文件夹、替身加密锁与消息框处理</summary>
    internal static class TestEnv
    {
        public const string UnitName = "南京测试设计院有限公司";
        public const string LockNo = "LOCK001";
        public const string Uscc = "91320100MA1XYZ1234";

        /// <summary>
        /// Lazy, so the script runs only once per test process; every InsertKey(true) hands out the
        /// same folder.
        /// </summary>
        private static readonly Lazy<string> KeyDirLazy = new Lazy<string>(() =>
        {
            string dir = NewTempDir();
            Run(Path.Combine(RepoRoot, "stubs", "make-usbkey.sh"), string.Format("\"{0}\" \"{1}\" {2} {3}", dir, UnitName, LockNo, Uscc));
            return dir;
        });

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "stubs", "make-usbkey.sh"))) dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zbtools-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>插入（true）或拔出替身加密锁</summary>
        public static void InsertKey(bool inserted)
        {
            // Setting null removes the variable, which is how the key counts as pulled out; the
            // variable is process-wide, so every test in the process sees the change.
            Environment.SetEnvironmentVariable("ZBTOOLS_USBKEY", inserted ? KeyDirLazy.Value : null);
        }

        public static void Run(string file, string arguments)
        {
            var psi = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                // Standard output is drained and dropped; only standard error is kept, for the
                // failure message.
                p.StandardOutput.ReadToEnd();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(file + " failed: " + err);
            }
        }

        /// <summary>
        /// 执行 action，期间弹出的消息框以 answer 关闭；返回各消息框的文字
        /// </summary>
        public static List<string> CloseMessageBoxes(Action action, DialogResult answer = DialogResult.OK)
        {
            var texts = new List<string>();
            // A Windows Forms timer ticks on the UI thread, and a modal message box keeps pumping
            // messages, so ticks still fire while action waits on the box.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // OpenForms is copied first because closing a form removes it from that
                    // collection during the loop.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.GetType().FullName.Contains("MessageBox")) continue;
                        // The box text is read from its private string fields by reflection, with
                        // nulls dropped and the rest joined by newlines.
                        texts.Add(string.Join("\n", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                            .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)).Where(v => v != null)));
                        form.DialogResult = answer;
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }
}
