/*
 * Checks that Check.CheckImageFile accepts image extensions in any letter case and rejects other
 * extensions, names without an extension, and null.
 */
using Xunit;

namespace ActShortcuter.Tests
{
    public class CheckTests
    {
        [Fact]
        public void CheckImageFile_TakesImageExtensionsInAnyCase()
        {
            Assert.True(Check.CheckImageFile(@"C:\pictures\a.png"));
            Assert.True(Check.CheckImageFile("b.JPG"));
            Assert.True(Check.CheckImageFile("c.Tiff"));
            Assert.False(Check.CheckImageFile("d.ico"));
            Assert.False(Check.CheckImageFile("e"));
            Assert.False(Check.CheckImageFile(null));
        }
    }
}
