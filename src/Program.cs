namespace BadAtomXNA
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main()
        {
            using (BadAtomGame game = new BadAtomGame())
            {
                GamePadStandIn.AttachIfRequested(game);
                game.Run();
            }
        }
    }
#endif
}
