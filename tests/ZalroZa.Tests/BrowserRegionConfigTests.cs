using System;
using Xunit;
using ZalroZa.Utils;

namespace ZalroZa.Tests
{
    /// <summary>
    /// The helper's region rule: the add-in passes "RU" or "EU" as the third argument.
    /// </summary>
    public class BrowserRegionConfigTests
    {
        [Theory]
        [InlineData("EU")]
        [InlineData(" eu ")]
        public void OnlyEuInAnyCaseGivesEu(string word)
        {
            Assert.Equal(PluginRegion.EU, new RegionConfig(word).Region);
        }

        [Theory]
        [InlineData("RU")]
        [InlineData("")]
        [InlineData("EUR")]
        public void AnyOtherWordGivesRu(string word)
        {
            Assert.Equal(PluginRegion.RU, new RegionConfig(word).Region);
        }

        [Fact]
        public void NullThrows()
        {
            Assert.Throws<NullReferenceException>(() => new RegionConfig(null));
        }
    }
}
