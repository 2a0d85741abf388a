/*
 * Reads the shipped settings.xml and XML/Default.xml from the test output folder and checks their
 * values. The write-back test edits a copy in a temporary folder, so the shipped file keeps its
 * values for every other test.
 */
using System;
using System.IO;
using MiriLor.Classes;
using MiriLor.Sensor;
using Xunit;

namespace MiriLor.Tests
{
    public class ConfigurationTests
    {
        private static string Shipped(string _file)
        {
            return Path.Combine(AppContext.BaseDirectory, _file);
        }

        [Fact]
        public void SettingsAreReadAndTheConnectedPortIsWrittenBack()
        {
            XMLAppConf shipped = new XMLAppConf(Shipped("settings.xml"));
            Assert.Equal(25, shipped.MainTimerValue);
            Assert.Equal(500, shipped.ProfileTimerValue);
            Assert.Equal("COM1", shipped.DefaultCom);

            // The copy lives in a fresh temporary folder that the finally block deletes even when
            // an assertion fails.
            string folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                string copy = Path.Combine(folder, "settings.xml");
                File.Copy(Shipped("settings.xml"), copy);
                XMLAppConf conf = new XMLAppConf(copy);
                conf.DefaultCom = "/dev/ttyS7";
                conf.writeXML();

                // A new instance re-reads the file, so the port must have been saved and both
                // timer values written back unchanged.
                XMLAppConf reread = new XMLAppConf(copy);
                Assert.Equal("/dev/ttyS7", reread.DefaultCom);
                Assert.Equal(25, reread.MainTimerValue);
                Assert.Equal(500, reread.ProfileTimerValue);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SensorConfigurationIsReadAndAMissingFileKeepsTheDefaultBaudRate()
        {
            XMLConfigurations conf = new XMLConfigurations(Shipped("XML/Default.xml"));
            Assert.Equal(115200, conf.BAUD_RATE);
            Assert.Equal(0.5, conf.SPIX_SIZE);

            // Missing.xml is expected not to exist; construction must not throw and BAUD_RATE must
            // still read 115200.
            XMLConfigurations missing = new XMLConfigurations(Shipped("XML/Missing.xml"));
            Assert.Equal(115200, missing.BAUD_RATE);
        }
    }
}
