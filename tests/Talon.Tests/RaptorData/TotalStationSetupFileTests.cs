using System;
using System.IO;
using System.Linq;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData;
using Xunit;

namespace Talon.Tests.RaptorData
{
    /// <summary>
    /// The total station setups of a project (Ref_Gnn.pos files) written and read back.
    /// </summary>
    public class TotalStationSetupFileTests : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "TotalStationSetupFileTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_directory, true);

        internal static TotalStationSetup Setup(params int[] ids)
            => new TotalStationSetup(ids.Select(o => (ITotalStationReferencePoint)new TotalStationReferencePoint { ID = o, X = 10 * o }).ToList());

        [Fact]
        public void SetupsReadBack_AreInTheOrderOfTheirFileNumbers()
        {
            // Setup 1 at the first station, setup 2 after the station was moved (sharing points 1 and 2).
            var project = ProjectTests.NewProject();
            Assert.True(project.SetProjectDirectory(_directory, true).IsSuccess);
            project.TotalStationSetups = new TotalStationSetupList { Setup(1, 2), Setup(1, 2, 3) };
            Assert.True(project.WriteTotalStationSetups(out var error), error);

            var reopened = ProjectTests.NewProject();
            Assert.True(reopened.SetProjectDirectory(_directory, false).IsSuccess);
            Assert.Equal(new[] { "1,2", "1,2,3" }, reopened.TotalStationSetups.Select(o => string.Join(",", o.Select(p => p.ID))));
        }

        [Fact]
        public void OldSetupFileOfAnImperialProjectIsReadInMeters()
        {
            // The oldest layout (no VERSION, no date, X and Y swapped), written in feet.
            Directory.CreateDirectory(_directory);
            File.WriteAllLines(Path.Combine(_directory, "Ref_G01.pos"), new[] { "UNITS:ft", "1 32.808399 65.616798 3.2808399" });
            var project = ProjectTests.NewProject();
            project.UnitSystemForTotalStation = UnitSystemEnum.Imperial;

            Assert.True(project.SetProjectDirectory(_directory, false).IsSuccess);

            var point = project.TotalStationSetups.Single().Single();
            Assert.Equal(new[] { 20.0, 10.0, 1.0 }, new[] { point.X, point.Y, point.Z }.Select(o => Math.Round(o, 6)));
        }
    }
}
