// Stand-in for the Umeng analytics SDK: there is no analytics server here, so the start is recorded and printed.
namespace Umeng
{
    public static class Analytics
    {
        public static string AppKey { get; private set; }

        public static string ChannelId { get; private set; }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            AppKey = appKey;
            ChannelId = channelId;
            System.Console.WriteLine("analytics: " + appKey + " " + channelId);
        }
    }
}
