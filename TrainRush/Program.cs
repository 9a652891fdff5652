namespace TrainRush
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (TrainGame game = new TrainGame())
            {
                game.Run();
                try { Settings.Get.Save(); } catch { }
            }
        }
    }
#endif
}
