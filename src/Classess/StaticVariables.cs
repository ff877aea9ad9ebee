/*
 * Holds process-wide web settings that the main window fills from config2.txt's lines.
 */
namespace NetworkUpdater.Classess
{
    public static class StaticVariables
    {
        public static string WebUrl { get; set; }
        public static string serial { get; set; }
        public static string UserName { get; set; }
        public static string Password { get; set; }
    }
}
