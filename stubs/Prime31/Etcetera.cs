// Stand-in for Prime31's Etcetera plugin (EtceteraAndroid): the store's review prompt, a device
// dialog that is not shown here.
namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void resetAskForReview()
        {
        }

        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
        {
        }
    }
}
