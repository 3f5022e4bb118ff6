/*
 * Covers the shared utilities with no server involved. It checks settings written by one
 * ConfigHelper and read by another, defaults when stored values do not parse, the bool, date, int
 * and long converters, size formatting, and log routing to separate info and error files. Parallel
 * runs are turned off for the whole assembly because the tests share the settings store, the
 * singletons and one CloudService process.
 */
using System;
using System.IO;
using TALRORO.Common.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class CommonTests
    {
        [Fact]
        public void SettingsWrittenByOneConfigHelperAreReadByAnother()
        {
            // XML-special characters plus a new GUID make the value unique and awkward. Reading it
            // back through a second instance therefore shows it was stored and escaped, not left
            // over from an earlier run.
            string value = "v<&>\"" + Guid.NewGuid();
            new ConfigHelper().SetValue("Tests_Key", value);
            Assert.Equal(value, new ConfigHelper().GetValue("Tests_Key"));
            // A key never written reads as an empty string, not null.
            Assert.Equal("", ConfigHelper.Instance.GetValue("Tests_Missing_" + Guid.NewGuid()));
        }

        [Fact]
        public void DefaultSettingsAndValuesWithDefaultComeFromTheStore()
        {
            ConfigHelper.Instance.SetValue("ConfigHelper_DefaultMaxSpace", "1073741824");
            // The download value cannot be parsed, so it falls back to 0, while the valid space
            // value is read as 1 GB.
            ConfigHelper.Instance.SetValue("ConfigHelper_DefaultMaxDownloadBytes", "x");
            long space, download;
            ConfigHelper.GetDefaultSettings(out space, out download);
            Assert.Equal(1073741824L, space);
            Assert.Equal(0L, download);
            // An empty stored value counts as missing, so GetValueWithDefault returns the
            // fallback.
            ConfigHelper.Instance.SetValue("supportEmail", "");
            Assert.Equal("fallback", DictUtil.GetValueWithDefault("supportEmail", "fallback"));
        }

        /// <summary>
        /// 'True' parses whatever the fallback is, '0' is false even with a true fallback, null
        /// returns the fallback, and 'yes' gives true with a true fallback.
        /// </summary>
        [Theory]
        [InlineData("True", false, true)]
        [InlineData("0", true, false)]
        [InlineData("yes", true, true)]
        [InlineData(null, false, false)]
        public void StrToBoolReadsTheFormsTheCallersStore(string text, bool fallback, bool expected)
        {
            Assert.Equal(expected, StringUtil.StrToBool(text, fallback));
        }

        [Fact]
        public void StrToDateReadsADGeneralizedTimeAsUtc()
        {
            // A directory timestamp in generalized time form is parsed with Kind set to Utc; text
            // that is not a date gives DateTime.MinValue instead of an exception.
            DateTime time = StringUtil.StrToDate("20261218093352.0Z");
            Assert.Equal(new DateTime(2026, 12, 18, 9, 33, 52), time);
            Assert.Equal(DateTimeKind.Utc, time.Kind);
            Assert.Equal(DateTime.MinValue, StringUtil.StrToDate("not a date"));
            // Bad text gives StrToInt's default; StrToLong also takes a long value directly.
            Assert.Equal(7, StringUtil.StrToInt("x", 7));
            Assert.Equal(12L, StringUtil.StrToLong(12L));
        }

        [Fact]
        public void FormatSizeClimbsToTheLargestWholeUnit()
        {
            // 1536 bytes is 1.5 KB; given MB as the starting unit, 2048 climbs to 2 GB.
            Assert.Equal("512 B", StringUtil.FormatSize(512));
            Assert.Equal("1.5 KB", StringUtil.FormatSize(1536));
            Assert.Equal("2 GB", StringUtil.FormatSize(2048, "MB"));
        }

        [Fact]
        public void LogsGoToInfoAndErrorFilesUnderTheLogRoot()
        {
            // A unique temporary root keeps this test's logs apart, and the finally block puts the
            // old root back so later tests log where they expect.
            string root = Path.Combine(Path.GetTempPath(), "logs" + Guid.NewGuid());
            string before = LogUtil.GetLogRoot();
            LogUtil.SetLogRoot(root);
            try
            {
                LogUtil.LogInfo("info line");
                LogUtil.LogError(new InvalidOperationException("error line"));
                Assert.Contains("info line", File.ReadAllText(Path.Combine(root, "info.log")));
                Assert.Contains("error line", FileSystemUtil.ReadText(Path.Combine(root, "err.log")));
                // The error goes only to err.log, not to the info log.
                Assert.DoesNotContain("error line", File.ReadAllText(Path.Combine(root, "info.log")));
            }
            finally
            {
                LogUtil.SetLogRoot(before);
            }
        }
    }
}
