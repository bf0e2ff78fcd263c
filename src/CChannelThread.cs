/*
 * Turns a boxed channel number into destination and source extensions by adding it to fixed bases.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace AllaZa
{
    class CChannelThread
    {
        public void VoIPChannel(object data)
        {
            // Data must be a boxed int, or the cast throws; channel 3 gives 5551003 and 50003.
            int CurrentChannelValue = (Int32)data;
            int baseDestinationExtension = 5551000 + CurrentChannelValue;
            int baseSourceExtension = 50000 + CurrentChannelValue;
        }
        public Form1 pForm1 = new Form1();
    }
}
