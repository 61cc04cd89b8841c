/*
 * Checks that the windowless task runner refuses to load under a non-Pro test edition, throwing
 * the Pro-only licence message, and clears the static test edition afterwards.
 */
using Xunit;
using Zalnonor.Common;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Properties;

public class ConsoleTaskRunnerTests
{
    [Fact]
    public void RunningTasksWithoutAWindowNeedsTheProEdition()
    {
        LicenseGuard.TestEdition = EditionEnum.SpMap_Manager;
        try
        {
            LicenseException error = Assert.Throws<LicenseException>(() => new ConsoleTaskRunner().LoadApp());
            Assert.Equal(Resources.strConsoleAvailableOnProEdition, error.Message);
        }
        finally
        {
            LicenseGuard.TestEdition = null;
        }
    }
}
