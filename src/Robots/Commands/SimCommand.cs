namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Base for the SIM commands, which act on the simulation as a whole on behalf of a robot's
    /// program.
    /// </summary>
    public abstract class SimCommand : BaseRobotCommand
    {
        protected readonly Robot robot;

        protected SimCommand(Robot robot)
        {
            this.robot = robot;
        }
    }
}
