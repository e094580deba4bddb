using System.Linq;
using EyeSim;
using EyeSim.Robots;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    public class ServoTests
    {
        // arm.sim: TextArm (arm.robi) with the crate under its gripper, DiffArm (diffarm.robi), TestArm (arm.json).
        static Robot Arm(string name) =>
            ProgramClient.LoadSim("arm.sim").Single(r => r.gameObject.name.StartsWith(name));

        [Fact]
        public void ServosMoveTheArmAndTheGripperCarriesTheCrate()
        {
            Robot arm = Arm("TextArm");
            Transform gripper = arm.GetComponentInChildren<GripperComponent>().transform;
            Transform crate = Object.FindObjectsByType<InanimateObject>(FindObjectsSortMode.None).Single().transform;
            Vector3 held = crate.position - gripper.position;

            using ProgramClient program = ConnectTo(arm);
            program.Send('s', Int(9), Int(255));   // SERVOSet: close the gripper on the crate
            program.Send('s', Int(2), Int(0));     // swing limb 0 to -90 degrees
            Scene.StepUntil(() => arm.ExecutedCommands.Count == 2);
            Player.Step(150, Scene.Frame);
            Assert.Equal(-90f, arm.GetComponentInChildren<RevoluteComponent>().currentAngle, 2);
            Assert.True(Vector3.Distance(new Vector3(0.5f, 0.06f, 0.4f), gripper.position) < 0.01f, gripper.position.ToString());
            Assert.True(Vector3.Distance(gripper.position + held, crate.position) < 1e-3f, crate.position.ToString());
            // TestArm had no command: its joints keep the start angle and extension that arm.json gives.
            Robot jsonArm = Object.FindObjectsByType<Robot>(FindObjectsSortMode.None).Single(r => r.name.StartsWith("TestArm"));
            Assert.Equal(30f, jsonArm.GetComponentInChildren<RevoluteComponent>().currentAngle, 2);
            Assert.Equal(0.01f, jsonArm.GetComponentInChildren<PrismaticComponent>().currentExtension, 4);

            program.Send('s', Int(9), Int(0));     // open: the crate stays where it was put down
            program.Send('S', Int(2), Int(-10), Int(10));   // SERVORange: 0..255 now spans -10..10 degrees
            program.Send('s', Int(2), Int(255));
            Vector3 putDown = crate.position;
            Scene.StepUntil(() => arm.ExecutedCommands.Count == 5);
            Player.Step(150, Scene.Frame);
            Assert.Equal(10f, arm.GetComponentInChildren<RevoluteComponent>().currentAngle, 2);
            Assert.Equal(putDown, crate.position);
        }

        [Fact]
        public void TheJsonArmsGripperIsTheServoAfterItsJoints()
        {
            Robot arm = Arm("TestArm");
            Transform gripper = arm.GetComponentsInChildren<Transform>().Single(t => t.name == "Gripper_Grip");
            Transform crate = Object.FindObjectsByType<InanimateObject>(FindObjectsSortMode.None).Single().transform;
            crate.position = gripper.position;
            Vector3 start = gripper.position;

            using ProgramClient program = ConnectTo(arm);
            program.Send('s', Int(3), Int(255));   // close the gripper on the crate
            program.Send('s', Int(2), Int(255));   // extend the slide from 10 to 50 mm
            Scene.StepUntil(() => arm.ExecutedCommands.Count == 2);
            Player.Step(150, Scene.Frame);
            Assert.True(Vector3.Distance(start + new Vector3(0f, 0.04f, 0f), gripper.position) < 1e-3f, gripper.position.ToString());
            Assert.True(Vector3.Distance(gripper.position, crate.position) < 1e-3f, crate.position.ToString());
        }

        // Servo numbers are 1-based: a text arm has four per limb and the gripper after them, a JSON arm one per joint
        // and the gripper after them.
        [Theory]
        [InlineData("TextArm", 5, typeof(PrismaticComponent))]
        [InlineData("DiffArm", 2, typeof(RevoluteComponent))]
        [InlineData("TestArm", 2, typeof(PrismaticComponent))]
        public void EachArmBuilderNumbersItsServos(string name, int servo, System.Type joint)
        {
            Robot arm = Arm(name);
            using ProgramClient program = ConnectTo(arm);
            program.Send('s', Int(servo), Int(255));
            Scene.StepUntil(() => arm.ExecutedCommands.Count == 1);
            Player.Step(150, Scene.Frame);

            Component moved = arm.GetComponentInChildren(joint);
            float position = moved is RevoluteComponent r ? r.currentAngle : ((PrismaticComponent)moved).currentExtension;
            float limit = moved is RevoluteComponent r2 ? r2.maxAngle : ((PrismaticComponent)moved).maxExtension;
            Assert.Equal(limit, position, 3);
        }
    }
}
