/*
 * Checks Helper's wheel file round trip and its errors, and the texts of the wheel settings page.
 * Saving writes wheels.cnf into a per-instance temporary folder that Dispose deletes, and loading
 * reads it back; two tests write version 1 and version 2 rows by hand to check how they parse. The
 * last test builds the settings page through SettingsControlManager after making sure
 * Program.ServiceProvider is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using QuadaLor.Core;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// Wheel selection and calibration: the wheel file the wheel list reads and writes, and the
    /// texts the wheel settings page shows.
    /// </summary>
    public class WheelTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance (xUnit makes one instance per test), created by the
        /// save or by the tests that write the file themselves.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "WheelTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Checked because a test may fail before anything creates the folder.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedWheels_AreReadBackWithDirectionAndCalibrationType_OnlyDefinedOnes()
        {
            var oneWay = new WheelInfo { Name = "Cart wheel", Calibration = 512.25, OneDirectionalWheel = true, CalibrationType = WheelTriggerResolutionModes.High };
            var twoWay = new WheelInfo { Name = "Hand wheel", Calibration = 98.5, Direction = -1 };
            // A Reconstructed wheel: the load must leave it out, so only the two wheels defined
            // here come back.
            var rebuilt = new WheelInfo(ConfigurationTypeEnum.Reconstructed) { Name = "From a project" };

            // The error text doubles as the assertion message, so a failed save shows why.
            Assert.True(Helper.SaveWheelConfigurations(_folder, new List<WheelInfo> { oneWay, twoWay, rebuilt }, out var error), error);
            var wheels = Helper.LoadWheelConfigurations(_folder, out error);

            Assert.Null(error);
            // Two of the three saved wheels, in the order they were saved.
            Assert.Equal(2, wheels.Count);
            Assert.Equal(oneWay.Id, wheels[0].Id);
            Assert.Equal(512.25, wheels[0].Calibration);
            Assert.True(wheels[0].OneDirectionalWheel);
            Assert.Equal(WheelTriggerResolutionModes.High, wheels[0].CalibrationType);
            Assert.False(wheels[1].OneDirectionalWheel);
            Assert.Equal(-1, wheels[1].Direction);
            // A wheel saved without a calibration type reads back as Normal.
            Assert.Equal(WheelTriggerResolutionModes.Normal, wheels[1].CalibrationType);
        }

        [Fact]
        public void UnreadableCalibration_GivesAnErrorAndNoList()
        {
            Directory.CreateDirectory(_folder);
            // A version 1 row of four tab-separated fields where the calibration is 'abc', which
            // cannot be read as a number.
            File.WriteAllText(Path.Combine(_folder, "wheels.cnf"), $"VERSION:1\n{Guid.NewGuid()}\tWheel\tabc\t1\n");

            // One unreadable row makes the whole load return null rather than a list without that
            // wheel.
            Assert.Null(Helper.LoadWheelConfigurations(_folder, out var error));
            Assert.Contains("calibration value for wheel Wheel", error);
        }

        [Fact]
        public void VersionTwoRowWithoutCalibrationType_IsReadWithTheDefaultType()
        {
            Directory.CreateDirectory(_folder);
            // A version 2 row of five fields, its last one the one-directional flag, with no
            // calibration type field.
            File.WriteAllText(Path.Combine(_folder, "wheels.cnf"), $"VERSION:2\n{Guid.NewGuid()}\tWheel\t512.25\t1\tTrue\n");

            var wheels = Helper.LoadWheelConfigurations(_folder, out var error);

            Assert.Null(error);
            Assert.True(Assert.Single(wheels).OneDirectionalWheel);
            Assert.Equal(WheelTriggerResolutionModes.Normal, wheels[0].CalibrationType);
        }

        [Fact]
        public void WheelSettingsPage_ShowsCalibrationPerMetreAndDirection()
        {
            // The settings pages resolve their services from Program.ServiceProvider, built as Main builds it.
            ProgramContainer.Shared();
            var culture = Thread.CurrentThread.CurrentCulture;
            // Invariant culture so 512.25 is formatted with a point, as the expected text has; the
            // old culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var wheel = new WheelInfo { Name = "Cart wheel", Calibration = 512.25, OneDirectionalWheel = true };
                var page = SettingsControlManager.CreateSettings(new SettingsControlManager.SettingsData { SettingType = SettingsTypeEnum.WheelConfiguration, SettingObject = wheel, Clear = true }, 300);

                Assert.Equal("512.25 ticks/m", page.FindSetting("WheelCalibrationSetting").CurrentValue);
                Assert.Equal("One-directional", page.FindSetting("WheelOneDirectionalSetting").CurrentValue);

                // A new WheelInfo has no calibration and two-way direction, shown as 'Not
                // calibrated' and 'Two-way directional'.
                wheel = new WheelInfo();
                page = SettingsControlManager.CreateSettings(new SettingsControlManager.SettingsData { SettingType = SettingsTypeEnum.WheelConfiguration, SettingObject = wheel, Clear = true }, 300);
                Assert.Equal("Not calibrated", page.FindSetting("WheelCalibrationSetting").CurrentValue);
                Assert.Equal("Two-way directional", page.FindSetting("WheelOneDirectionalSetting").CurrentValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
