// The host: does the engine's part and no more. It starts the stand-in's player with the command line.
public static class Program
{
    public static int Main(string[] args) => StandIn.Player.Run(args);
}
