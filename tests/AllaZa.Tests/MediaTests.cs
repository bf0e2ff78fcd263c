using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using mdlenspdll;
using Xunit;

namespace AllaZa.Tests
{
    public class MediaTests
    {
        /// <summary>
        /// Builds a 172-byte RTP packet: a 12-byte header followed by 160 zero payload bytes. 0x80
        /// is version 2 with no padding, extension or CSRC list. The marker bit stays clear while
        /// iPayloadType is below 128. Sequence and timestamp are written big-endian.
        /// </summary>
        private static void SendRTP(UdpClient udpClient, int iPayloadType, int iSequence, int iTimestamp)
        {
            byte[] arrPacket = new byte[172];
            arrPacket[0] = 0x80;
            arrPacket[1] = (byte)iPayloadType;
            arrPacket[2] = (byte)(iSequence >> 8);
            arrPacket[3] = (byte)iSequence;
            arrPacket[4] = (byte)(iTimestamp >> 24);
            arrPacket[5] = (byte)(iTimestamp >> 16);
            arrPacket[6] = (byte)(iTimestamp >> 8);
            arrPacket[7] = (byte)iTimestamp;
            // Bytes 8 to 11 are the SSRC; only its low byte is set, so every packet comes from one
            // source.
            arrPacket[11] = 7;
            udpClient.Send(arrPacket, arrPacket.Length, "127.0.0.1", 50900);
        }

        [Fact]
        public void ReceivedPacketsAreCountedOntimeDelayedOrOutOfSequenceAndRecordedToAWav()
        {
            // The stack records into the Temp_ file. The finished WAV is expected under the same
            // name without Temp_.
            string sTempFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\PrileDor\\Recordings\\Temp_Rec[rules]Port[9].WAV";
            string sWavFile = TestForm1.AppDataPath("Recordings", "Rec[rules]Port[9].WAV");
            Directory.CreateDirectory(TestForm1.AppDataPath("Recordings"));
            // Removes any earlier result, so the file read below is this run's.
            File.Delete(sWavFile);
            MDLSIPStack stack = new MDLSIPStack();
            stack.sContactIPAddress = "127.0.0.1";
            stack.sPCM_ULAW_ALAW = "PCMA";
            stack.sRecFileName = sTempFile;
            stack.CreateRTPResource(50900);
            stack.StartRTPDTMFVRPort(50900, "");
            using (UdpClient udpClient = new UdpClient())
            {
                // Timestamps step by 160, which is 20 ms of 8000 Hz audio per packet. Sequence 4
                // is skipped and the timestamp jumps from 320 to 1280 rather than 480. The
                // type-101 packet shares timestamp 1440 with sequence 7.
                SendRTP(udpClient, 8, 1, 0);
                SendRTP(udpClient, 8, 2, 160);
                // Puts about 100 ms between packets 2 and 3, far more than the 20 ms their
                // timestamps step by.
                Thread.Sleep(100);
                SendRTP(udpClient, 8, 3, 320);
                SendRTP(udpClient, 8, 5, 1280);
                SendRTP(udpClient, 101, 6, 1440);
                SendRTP(udpClient, 8, 7, 1440);
                // Gives the receiver time to handle every packet before the port is stopped.
                Thread.Sleep(300);
            }
            // Stopped before the counts are read, so nothing else is counted.
            stack.StopRTPPort(50900);
            stack.CloseRTPPort();
            Assert.Equal(3, stack.iRTPReceiveOntimePackets);
            Assert.Equal(1, stack.iRTPReceiveDelayedPackets);
            Assert.Equal(1, stack.iRTPPacketBadSequenceNumber);
            // Called twice: the second call finds no Temp_ file and must leave the finished WAV as
            // it is.
            stack.CreateWAVEHeaderAndFinalRecording();
            stack.CreateWAVEHeaderAndFinalRecording();
            Assert.False(File.Exists(sTempFile));
            byte[] arrWav = File.ReadAllBytes(sWavFile);
            // Only the five payload-type-8 packets are recorded, 160 bytes each: 46 + 5 * 160 =
            // 846. Offset 20 is the WAVE format tag (6 is A-law) and offset 24 is the sample rate.
            Assert.Equal(46 + 5 * 160, arrWav.Length);
            Assert.Equal(6, BitConverter.ToInt16(arrWav, 20));
            Assert.Equal(8000, BitConverter.ToInt32(arrWav, 24));
            File.Delete(sWavFile);
        }

        [Fact]
        public void OutboundCallPlaysPromptAndDigitsAndCountsAndRecordsTheEchoedAudio()
        {
            Directory.CreateDirectory(TestForm1.AppDataPath("Prompts"));
            Directory.CreateDirectory(TestForm1.AppDataPath("Recordings"));
            // Re-lists on each call, so the waits below see new files.
            Func<string[]> arrRecordings = () => Directory.GetFiles(TestForm1.AppDataPath("Recordings"), "Rec[5551000]*");
            Array.ForEach(arrRecordings(), File.Delete);
            TestForm1.WritePrompt(1, 2000);
            using (Sipp sipp = new Sipp("-sn uas -rtp_echo"))
            using (TestForm1 form = new TestForm1())
            {
                form.sSendDTMFText = "123";
                form.Show();
                form.Call("rbStartCalls_Click", null, EventArgs.Empty);
                Assert.True(TestForm1.Pump(() => arrRecordings().Length > 0, 30000));
                form.Call("rbStopDialing_Click", null, EventArgs.Empty);
                dynamic rbStatus = form.Field("rbStatus");
                Assert.True(TestForm1.Pump(() => rbStatus.TextBoxText == "Stopped", 30000));
                MDLSIPStack channel = ((MDLSIPStack[])form.Field("arrCSIPChannel"))[1];
                // 90 packets of 20 ms are 1.8 s, the low end of the duration range below.
                Assert.True(channel.iRTPReceiveOntimePackets >= 90, "on time " + channel.iRTPReceiveOntimePackets);
                Process pSox = Process.Start(new ProcessStartInfo("soxi", "\"" + arrRecordings().First() + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                string sInfo = pSox.StandardOutput.ReadToEnd();
                pSox.WaitForExit();
                Assert.Contains("8000", sInfo);
                Assert.Contains("u-law", sInfo);
                // The soxi Duration value reads like "00:00:02.00". Characters 6 to 10 are
                // "02.00", so this holds only for recordings under a minute.
                double dSeconds = double.Parse(sInfo.Split(new[] { "Duration       : " }, StringSplitOptions.None)[1].Substring(6, 5), System.Globalization.CultureInfo.InvariantCulture);
                // Brackets the 2000 given to WritePrompt for the echoed prompt.
                Assert.InRange(dSeconds, 1.8, 2.2);
                Array.ForEach(arrRecordings(), File.Delete);
                form.Close();
            }
        }
    }
}
