// Stand-in for the handheld's speaker (HandHeldProducts.Embedded.Hardware): a device this machine
// lacks. Play rings the terminal bell.
using System;

namespace HandHeldProducts.Embedded.Hardware
{
    public class Sound
    {
        public enum SoundTypes
        {
            Success
        }

        public void Play(SoundTypes eSound)
        {
            Console.Write('\a');
        }
    }
}
