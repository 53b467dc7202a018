/*
 * Covers how DomainSettings matches URLs and how ConfigResolver keeps an assembly's configuration
 * in a shared folder instead of beside the assembly, creating it once from a default text.
 */
using System;
using System.IO;
using CyneRex.Configurator;
using CyneRex.EventArguments.TrafficMonitor;
using Xunit;

namespace Tests.Smalllibs
{
    public class EventArgumentsConfiguratorTests
    {
        [Fact]
        public void DomainSettingsMatchHostSuffixOrWholeUrlPattern()
        {
            var byHost = new DomainSettings { Domain = "example.com" };
            Assert.True(byHost.IsMatch("http://www.example.com/page?q=other.org"));
            // Here the domain appears only in the path, and the host other.org does not match.
            Assert.False(byHost.IsMatch("http://other.org/example.com"));
            // Without a scheme the text is not an absolute URI and the parse throws
            // UriFormatException.
            Assert.Throws<UriFormatException>(() => byHost.IsMatch("example.com/page"));

            var byPattern = new DomainSettings { Domain = @"/ads/\d+", IsRegex = true };
            // With IsRegex set the pattern is searched in the whole URL, so /ads/42 matches and
            // /ads/x does not.
            Assert.True(byPattern.IsMatch("http://cdn.net/ads/42.js"));
            Assert.False(byPattern.IsMatch("http://cdn.net/ads/x.js"));
        }

        [Fact]
        public void ResolveCreatesTheSharedConfigOnceAndThenOpensIt()
        {
            var assembly = typeof(ConfigResolver).Assembly;
            // No config file sits next to the assembly, so Resolve has to use the shared copy.
            Assert.False(File.Exists(assembly.Location + ".config"));
            string shared = string.Format("{0}\\{1}.config", ConfigResolver.Instance.ConfigsPath, Path.GetFileName(assembly.Location));
            File.Delete(shared);
            const string first = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"k\" value=\"1\" /></appSettings></configuration>";
            try
            {
                var config = ConfigResolver.Instance.Resolve(assembly, first);
                Assert.Equal("1", config.AppSettings.Settings["k"].Value);

                // The second default is ignored because the shared file already exists, which
                // keeps the first text exactly and makes CreateIfNotExist return false.
                config = ConfigResolver.Instance.Resolve(assembly, "<configuration />");
                Assert.Equal("1", config.AppSettings.Settings["k"].Value);
                Assert.Equal(first, File.ReadAllText(shared));
                Assert.False(ConfigResolver.Instance.CreateIfNotExist(config, "<configuration />"));

                File.Delete(shared);
                // Once the file is deleted, CreateIfNotExist writes the given text and returns
                // true.
                Assert.True(ConfigResolver.Instance.CreateIfNotExist(config, first));
                Assert.Equal(first, File.ReadAllText(config.FilePath));
            }
            finally
            {
                File.Delete(shared);
            }
        }
    }
}
