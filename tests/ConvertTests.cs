/*
 * Checks the conversions between the simulation's coordinates (millimetres, z up) and the engine's
 * (metres, y up) for positions, yaw angles and full orientations, each by a round trip through
 * both directions.
 */
using EyeSim;
using UnityEngine;
using Xunit;
using Convert = EyeSim.Utils.Convert;

namespace Tests
{
    public class ConvertTests
    {
        [Fact]
        public void PositionsSwapTheUpAxisAndScaleToMetresBothWays()
        {
            // Worked: (500, 300, 40) mm is divided by 1000 and its last two axes swapped, giving
            // (0.5, 0.04, 0.3) in metres.
            Vector3 engine = Convert.EyeSimToUnityPosition(new Vector3(500, 300, 40));
            Assert.True(engine == new Vector3(0.5f, 0.04f, 0.3f));
            Assert.True(Convert.UnityToEyeSimPosition(engine) == new Vector3(500, 300, 40));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(90)]
        [InlineData(-135)]
        [InlineData(180)]
        public void YawRoundTripsThroughTheEngineAndPose2D(float yaw)
        {
            Quaternion engine = Convert.EyeSimYawToUnityOrientation(yaw);
            Assert.Equal(yaw == 180 ? 180 : yaw, Convert.UnityToEyeSimAngle(engine.eulerAngles.y), 3);
            // Pose2D reads the same yaw back from an engine rotation, so its phi agrees with the
            // converter to three decimals.
            Assert.Equal(yaw == 180 ? 180 : yaw, Pose2D.FromUnityCoordinates(Vector3.zero, engine).phi, 3);
        }

        [Fact]
        public void OrientationsRoundTripAndKeepTheYawSense()
        {
            Quaternion simulation = Quaternion.Euler(10, 20, 30);
            Quaternion engine = Convert.EyeSimToUnityOrientation(simulation);
            // Quaternion.Angle with a 0.01 degree slack is used rather than equality, since float
            // round-off in the two conversions leaves a tiny difference.
            Assert.True(Quaternion.Angle(simulation, Convert.UnityToEyeSimOrientation(engine)) < 0.01f);
            // A counter-clockwise yaw about the simulation's z is a yaw of the opposite sign about the engine's y.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, -30, 0), Convert.EyeSimToUnityOrientation(Quaternion.Euler(0, 0, 30))) < 0.01f);
        }
    }
}
