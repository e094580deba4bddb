/*
 * Connects programs to both robots of two.sim and has them use the radio commands. The test checks
 * the ids, the status list, and that messages arrive in the order sent and stay queued until they
 * are read.
 */
using System.Linq;
using System.Text;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    public class RadioTests
    {
        [Fact]
        public void TwoRobotsProgramsTalkByRadio()
        {
            var robots = LoadSim("two.sim");
            using var first = ConnectTo(robots[0]);
            using var second = ConnectTo(robots[1]);
            // Each reply carries the id as an int32 at offset 0.
            int firstId = ReadInt(first.Call('i'), 0);                    // RADIOGetID
            int secondId = ReadInt(second.Call('i'), 0);
            Assert.Equal((robots[0].id, robots[1].id), (firstId, secondId));
            byte[] status = first.Call('I');                              // RADIOStatus: count, ids
            // The status reply holds three int32s at offsets 0, 4 and 8: the count 2, then each
            // id.
            Assert.Equal(new[] { 2, firstId, secondId }, Enumerable.Range(0, 3).Select(i => ReadInt(status, 4 * i)));

            // Sent without reading, because its reply only comes once a message arrives.
            second.Send('r');                                             // RADIOReceive waits for a message
            first.Send('R', Int(secondId), Text("hello"));                // RADIOSend
            first.Send('R', Int(secondId), Text("again"));
            // Four commands on robot 0: GetID, Status and the two sends, so both messages are out
            // before the read.
            Scene.StepUntil(() => robots[0].ExecutedCommands.Count == 4);
            // The waiting receive gets the first message: the sender's int32 id, then the text
            // bytes.
            byte[] message = second.Receive().data;
            Assert.Equal(firstId, ReadInt(message, 0));
            Assert.Equal("hello", Encoding.UTF8.GetString(message, 4, message.Length - 4));
            // "again" is still queued for the second robot, and nothing was sent to the first.
            Assert.Equal(1, ReadInt(second.Call('c'), 0));                // RADIOCheck: one waits
            Assert.Equal(0, ReadInt(first.Call('c'), 0));
            message = second.Call('r');
            Assert.Equal("again", Encoding.UTF8.GetString(message, 4, message.Length - 4));
        }
    }
}
