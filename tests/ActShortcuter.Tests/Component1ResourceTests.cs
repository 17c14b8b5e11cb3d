using System.Drawing;
using System.Resources;
using Xunit;

namespace ActShortcuter.Tests
{
    public class Component1ResourceTests
    {
        [Fact]
        public void TrayIconIsEmbeddedUnderComponent1()
        {
            // Component1.InitializeComponent reads it through ComponentResourceManager(typeof(Component1)),
            // which looks up the resources named after the type.
            var resources = new ResourceManager("ActShortcuter.Component1", typeof(Check).Assembly);

            Assert.IsType<Icon>(resources.GetObject("notifyIcon1.Icon"));
        }
    }
}
