/*
 * Plays an embedded MP3 twice, one second apart, through the shared CrossSimpleAudioPlayer
 * instance.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.SimpleAudioPlayer;

using Essentials = Xamarin.Essentials;

namespace Jalrevio.Scanner.NeroSimple.Utils
{
    internal class SoundBartender
    {
        public SoundBartender()
        {
        }

        public async Task MakeBeep()
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The resource name must match the embedded file's manifest name exactly.
            var stream = assembly.GetManifestResourceStream("Jalrevio.Scanner.NeroSimple.Resources.IndustrialBeep.mp3");

            var player = CrossSimpleAudioPlayer.Current;
            player.Load(stream);

            /* Let it rip! */
            player.Play();

            // The one-second wait sets the gap between the two plays.
            await Task.Delay(1000);

            player.Play();
        }
    }
}
