/*
 * Drives SensorClass and ConnectionSERIAL against SensorDevice through SensorStandIn: connecting,
 * threshold and distance reads, timer polling of distances and profiles, reply timeouts and ports
 * that cannot open. Each test builds its own SensorStandIn from VALUES plus the distances to
 * cycle, and xUnit makes a new instance per test, so both queues start empty. Events may be raised
 * off the test thread, hence the concurrent queues.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiriLor.Sensor;
using Xunit;

namespace MiriLor.Tests
{
    public class SensorTests
    {
        // Threshold 500 is 01F4, expo 300, 25.5 degrees, centroid 800, status 1, then distances.
        private static readonly string[] VALUES = { "500", "300", "25.5", "800", "1" };

        private readonly ConcurrentQueue<int> m_distances = new ConcurrentQueue<int>();
        private readonly ConcurrentQueue<SensorProfileFormat> m_profiles = new ConcurrentQueue<SensorProfileFormat>();

        private static SensorStandIn standIn(params string[] _distances)
        {
            return new SensorStandIn(VALUES.Concat(_distances).ToArray());
        }

        /// <summary>
        /// Builds, subscribes and connects the sensor as MainWindow's connect does.
        /// </summary>
        private SensorClass connect(string _port)
        {
            SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.Type_SERIAL, _port, 115200));
            sensor.OnMeasuredDataRecieve += data => m_distances.Enqueue(data.MeasuredValue);
            sensor.OnProfileRecieve += profile => m_profiles.Enqueue(profile);
            Assert.True(sensor.Connect());
            return sensor;
        }

        [Fact]
        public void ConnectsReadsTheThresholdAndDisconnects()
        {
            using (SensorStandIn device = standIn("12345"))
            {
                SensorClass sensor = connect(device.ProgramPort);
                Assert.Equal(500, SensorStandIn.Bounded(() => sensor.get_Threshold()));
                Assert.True(sensor.Disconnect());
            }
        }

        [Fact]
        public void GetDataRaisesTheDistanceOnceAndItShowsInMillimetres()
        {
            using (SensorStandIn device = standIn("12345"))
            {
                SensorClass sensor = connect(device.ProgramPort);
                SensorDataFormat data = SensorStandIn.Bounded(() => sensor.get_Data());

                // Exactly one entry shows get_Data raises OnMeasuredDataRecieve once as well as
                // returning; 12345 um formats as 12.345.
                Assert.Equal(new[] { 12345 }, m_distances);
                Assert.Equal("12.345", data.MeasuredValue.numberFormat());
            }
        }

        [Fact]
        public void DistancePollingDeliversEachReplyOnceInOrderUntilStopped()
        {
            using (SensorStandIn device = standIn("1000", "2000", "3000"))
            {
                SensorClass sensor = connect(device.ProgramPort);
                sensor.MainTimerInterval = 100;
                sensor.startTimer(TimerType.MainReadingRecieving);
                // Four replies from three distances show the cycle wraps: 1000, 2000, 3000, then
                // 1000 again.
                bool received = SpinWait.SpinUntil(() => m_distances.Count >= 4, SensorStandIn.WAIT);
                // stopTimer is bounded so a stop that blocks fails the test; the count taken
                // afterwards must stay the same through the 500 ms pause, so no reply is raised
                // after stopping.
                SensorStandIn.Bounded(() => { sensor.stopTimer(); return true; });
                int afterStop = m_distances.Count;
                Thread.Sleep(500);

                Assert.True(received);
                Assert.Equal(new[] { 1000, 2000, 3000, 1000 }, m_distances.Take(4));
                Assert.Equal(afterStop, m_distances.Count);
            }
        }

        [Fact]
        public void ProfilePollingDeliversTheProfileAndItsTail()
        {
            using (SensorStandIn device = standIn("54321"))
            {
                SensorClass sensor = connect(device.ProgramPort);
                sensor.startTimer(TimerType.ProfileXRecieving);
                bool received = SpinWait.SpinUntil(() => !m_profiles.IsEmpty, SensorStandIn.WAIT);
                SensorStandIn.Bounded(() => { sensor.stopTimer(); return true; });

                Assert.True(received);
                SensorProfileFormat profile = m_profiles.First();
                // SensorDevice sends 1604 profile bytes then a 12-byte big-endian tail: expo 300,
                // temperature 25 plus 128/256 = 25.5, centroid 800, status 1, and 54321 as the
                // next distance.
                Assert.Equal(1604, profile.ProfileData.Length);
                Assert.Equal(300, profile.Expo);
                Assert.Equal(25.5, profile.Temp);
                Assert.Equal(800, profile.Centroid);
                Assert.Equal(1, profile.Status);
                Assert.Equal(54321, profile.Distance);
            }
        }

        [Fact]
        public void DirectReadsWithNoSubscriberReturnTheirValues()
        {
            using (SensorStandIn device = standIn("4242"))
            {
                // No handlers are attached, so this checks both reads still return their values
                // when the events have no subscribers.
                SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.Type_SERIAL, device.ProgramPort, 115200));
                Assert.True(sensor.Connect());

                Assert.Equal(4242, SensorStandIn.Bounded(() => sensor.get_Data()).MeasuredValue);
                Assert.Equal(800, SensorStandIn.Bounded(() => sensor.get_CCDProfile()).Centroid);
            }
        }

        [Fact]
        public void AShortReplyTimesOutInsteadOfHanging()
        {
            using (SensorStandIn device = standIn("4242"))
            {
                ConnectionSERIAL connection = new ConnectionSERIAL(new ConnectionData(ConnectionType.Type_SERIAL, device.ProgramPort, 115200));
                Assert.True(connection.Connect());

                // The distance reply is 15 bytes; asking for 16 must fail rather than wait forever.
                Task<byte[]> reply = Task.Run(() => connection.ExecuteCommand(CommandProtocol.Get_Data, 16));
                // A timeout inside ExecuteCommand faults the task and Wait rethrows it wrapped in
                // AggregateException; had the call hung, Wait would return false, nothing would be
                // thrown and the test would fail.
                Assert.Throws<AggregateException>(() => reply.Wait(SensorStandIn.WAIT));
                connection.Disconnect();
            }
        }

        [Theory]
        [InlineData("/nonexistent/ttyMiriLor")]
        [InlineData("")]
        public void APortThatCannotBeOpenedLeavesTheSensorDisconnected(string _port)
        {
            // Either a path with no device behind it or an empty name; Connect is expected to
            // report false rather than throw.
            SensorClass sensor = new SensorClass(new ConnectionData(ConnectionType.Type_SERIAL, _port, 115200));

            Assert.False(sensor.Connect());
            // Reading after a failed connect is expected to throw; any exception type passes.
            Assert.ThrowsAny<Exception>(() => SensorStandIn.Bounded(() => sensor.get_Threshold()));
        }
    }
}
