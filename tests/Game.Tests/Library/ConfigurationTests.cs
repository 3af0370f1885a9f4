/*
 * Reads the Configuration singleton twice to check that it is one instance, then compares its
 * values with the shipped settings, including an empty sheet download list and no share URL for
 * "Levels".
 */
using DaltaFen.Config;
using Xunit;

namespace Game.Tests.Library
{
    // Configuration
    public class ConfigurationTests
    {
        [Fact]
        public void SettingsLoadOnceFromTheShippedResourcesFile()
        {
            UnityEngine.EngineLoop.Reset();
            var config = Configuration.Instance;

            Assert.Same(config, Configuration.Instance);
            Assert.Equal("#unity", config.SlackDefaultChannel);
            Assert.Equal("DaltaFen", config.SlackDefaultUsername);
            Assert.True(config.ShowEditorNotifications);
            Assert.Empty(config.GoogleSheetsData.DownloadSheetData);
            Assert.Null(config.GoogleSheetsData.GetShareUrl("Levels"));
        }
    }
}
