// Stand-in for the Xam.Plugin.SimpleAudioPlayer package, which the registry does not serve: there
// is no speaker here, so the player says on the console what it plays.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);

        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new ConsoleAudioPlayer();
    }

    internal class ConsoleAudioPlayer : ISimpleAudioPlayer
    {
        private long _length = -1;

        public bool Load(Stream audioStream)
        {
            if (audioStream == null)
                return false;
            _length = audioStream.Length;
            return true;
        }

        public void Play()
        {
            Console.WriteLine(_length < 0 ? "[speaker] nothing loaded to play" : $"[speaker] plays the loaded sound ({_length} bytes)");
        }
    }
}
