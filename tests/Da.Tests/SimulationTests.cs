using System;
using System.Linq;
using Xunit;

namespace Da.Tests
{
    public class SimulationTests
    {
        private static readonly SampleAnalysis demo = SampleAnalysis.Demo.Value;

        private static Simulation.SimulationEvent Revision(Simulation.DiffSimulation period, int tag, string code) =>
            period.events.rawArrayUnsafe.Single(e => e.ddp is Simulation.SimulationStep.Revision r && r.item1.Tag == tag && e.activityId == demo.Act(code));

        [Fact]
        public void ASlipOnTheDrivingPathDelaysTheTargetByItsMinutesAndOneOffItDoesNot()
        {
            var period = demo.Period(0);

            Assert.Equal(744 * 60, period.initialTargetFinish);
            Assert.Equal(720 * 60, period.targetFinishAfterGo);
            Assert.Equal(768 * 60, period.finalTargetFinish);
            Assert.Equal(48 * 60, Revision(period, SyntheticEvent.Tags.ForecastDurationChanged, "A1020").impact);
            Assert.Equal(0, Revision(period, SyntheticEvent.Tags.ForecastDurationChanged, "A1030").impact);
            Assert.Equal(0, Revision(period, SyntheticEvent.Tags.OriginalDurationChanged, "A1070").impact);
            Assert.Equal(48 * 60, period.revisionImpact);
            Assert.Equal(792 * 60, demo.Period(1).finalTargetFinish);
            Assert.Equal(24 * 60, demo.Period(1).revisionImpact);
        }
    }
}
