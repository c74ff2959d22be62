namespace BadAtomXNA
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main()
        {
            using (BadAtomGame game = new BadAtomGame())
            {
                game.Run();
            }
        }
    }
#endif
}
