using System.Collections;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace ActShortcuter.Tests
{
    public class InstallTests
    {
        const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        // Each step opens and closes the key, as install.Rollback does, so every handle sees the
        // others' writes.
        static object RunValue(object set = null, bool delete = false)
        {
            using var run = Registry.CurrentUser.CreateSubKey(RunKey);
            if (delete)
            {
                run.DeleteValue("ActShortcutter", false);
            }
            if (set != null)
            {
                run.SetValue("ActShortcutter", set);
            }
            return run.GetValue("ActShortcutter");
        }

        [Fact]
        public void Rollback_WritesRunValueOnlyWhenAbsent()
        {
            var before = RunValue();
            try
            {
                RunValue(delete: true);
                new install().Rollback(new Hashtable());
                Assert.EndsWith(@"\ActShortcutter.exe", (string)RunValue());

                RunValue("kept.exe");
                new install().Rollback(new Hashtable());
                Assert.Equal("kept.exe", RunValue());
            }
            finally
            {
                RunValue(before, delete: true);
            }
        }

        [Fact]
        public void AutostartNameIsTheOneUninstallDeletes()
        {
            // App.Application_Startup writes the Run value under Application.ProductName, which is
            // the product of the program's assembly; Uninstall deletes "ActShortcutter".
            var product = typeof(install).Assembly.GetCustomAttribute<AssemblyProductAttribute>();

            Assert.Equal("ActShortcutter", product.Product);
        }
    }
}
