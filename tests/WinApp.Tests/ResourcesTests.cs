using System.Drawing;
using Xunit;
using Zalnonor.SpatialManager.WinApp.Properties;

public class ResourcesTests
{
    [Fact]
    public void ResourcesAreFoundThroughThePlaceholderBaseName()
    {
        Assert.False(string.IsNullOrEmpty(Resources.strLayer));
        Bitmap bitmap = Resources.About;
        Assert.NotNull(bitmap);
    }
}
