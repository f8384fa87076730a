/*
 * Reads weights through the scale classes against stub drivers. Each stub's pan load comes from a
 * file in a shared temp folder, named after the configured port. Scale points the stubs at that
 * folder and configures the port, and each test writes its own port file.
 */
using System;
using System.IO;
using RalsaZo.Library.Peripherals.Models;
using RalsaZo.Library.Peripherals.Scales;
using Xunit;

namespace RalsaZo.Tests.Peripherals
{
    // Reads the P05.DLL and LePeso.dll stand-ins (stubs/P05, stubs/LePeso), whose pan load is a file per port.
    public class ScaleTests
    {
        /// <summary>
        /// Created once when the class loads and kept between runs. Its files are overwritten but
        /// never deleted.
        /// </summary>
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scale-stub-tests")).FullName;

        static BaseScale Scale(ScaleModelsEnum model, string port)
        {
            Environment.SetEnvironmentVariable("SCALE_STUB_DIR", Folder);
            var scale = BaseScale.Create(model);
            scale.Configure(new ScaleConfiguration { SerialPort = port });
            return scale;
        }

        [Fact]
        public void ToledoPrixReadsItsLoadAndAPortWithNoScaleFails()
        {
            File.WriteAllText(Path.Combine(Folder, "COM8"), "0,875");
            // The comma in 0,875 is the decimal mark, which gives 0.875.
            Assert.Equal(0.875m, Scale(ScaleModelsEnum.ToledoPrix, "COM8").ReadWeight().Weight);

            // No file is written for COM99, so it acts as a port with no scale behind it.
            var ex = Assert.Throws<Exception>(() => Scale(ScaleModelsEnum.UranoPOP, "COM99").ReadWeight());
            Assert.Contains("Não foi possível abrir a porta serial", ex.Message);
        }

        [Fact]
        public void ToledoPrixReadRefusedByTheDriverIsNoZeroWeight()
        {
            File.WriteAllText(Path.Combine(Folder, "COM9"), "1500");

            // The driver refuses this load, so the read must throw instead of reporting zero.
            var ex = Assert.Throws<Exception>(() => Scale(ScaleModelsEnum.ToledoPrix, "COM9").ReadWeight());
            Assert.Contains("Não foi possível ler o peso", ex.Message);
        }
    }
}
