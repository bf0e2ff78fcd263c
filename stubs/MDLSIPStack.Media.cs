// Stands in for the RTP media part of the mdlenspdll SIP stack library, written from Form1's calls:
// RTP (RFC 3550) with G.711 PCMU (payload type 0) or PCMA (8) audio and RFC 4733 DTMF (telephone-event, 101),
// paced by one shared 20 ms media clock; received audio is counted and recorded to a G.711 WAV.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace mdlenspdll
{
    public partial class MDLSIPStack
    {
        public int iRTPReceiveOntimePackets = 0;
        public int iRTPReceiveDelayedPackets = 0;
        public int iRTPPacketBadSequenceNumber = 0;
        public int iTimerChannel = 0;
        public string sRecFileName = "";

        private const int RTP_EVENT_PAYLOAD_TYPE = 101;
        private static readonly object oMediaClock = new object();
        private static readonly Stopwatch swMediaClock = Stopwatch.StartNew();
        private static Thread thrMediaClock = null;
        private static int iTimerChannelCount = 0;

        private UdpClient udpRTP = null;
        private Thread thrRTPReceive = null;
        private volatile bool bRTPReceiving = false;
        private FileStream fsRecording = null;
        private ushort usSendSequence = (ushort)Guid.NewGuid().GetHashCode();
        private uint uiSendTimestampBase = (uint)Guid.NewGuid().GetHashCode();
        private uint uiSendSSRC = (uint)Guid.NewGuid().GetHashCode();
        private long lSendTick = long.MinValue / 2;
        private bool bReceivedAny = false;
        private uint uiReceiveSSRC = 0;
        private ushort usReceiveSequence = 0;
        private uint uiReceiveFirstTimestamp = 0;
        private double dReceiveMinTransit = double.NaN;

        private static long MediaTick()
        {
            return swMediaClock.ElapsedMilliseconds / 20;
        }

        public void StartPrimaryMediaTimer()
        {
            lock (oMediaClock)
            {
                if (thrMediaClock != null)
                {
                    return;
                }
                thrMediaClock = new Thread(() =>
                {
                    while (thrMediaClock == Thread.CurrentThread)
                    {
                        long lNextMs = (MediaTick() + 1) * 20;
                        while (swMediaClock.ElapsedMilliseconds < lNextMs)
                        {
                            Thread.Sleep((int)Math.Max(1, lNextMs - swMediaClock.ElapsedMilliseconds));
                        }
                        lock (oMediaClock)
                        {
                            Monitor.PulseAll(oMediaClock);
                        }
                    }
                });
                thrMediaClock.IsBackground = true;
                thrMediaClock.Start();
            }
        }

        public void StopPrimaryMediaTimer()
        {
            lock (oMediaClock)
            {
                thrMediaClock = null;
            }
        }

        public void CreateRTPResource(int iPort)
        {
            CloseRTPPort();
            udpRTP = new UdpClient(new IPEndPoint(sContactIPAddress == "" ? IPAddress.Any : IPAddress.Parse(sContactIPAddress), iPort));
            udpRTP.Client.ReceiveTimeout = 100;
            iTimerChannel = Interlocked.Increment(ref iTimerChannelCount);
        }

        public void StartRTPDTMFVRPort(int iPort, string sKey)
        {
            bReceivedAny = false;
            bRTPReceiving = true;
            thrRTPReceive = new Thread(ReceiveRTP);
            thrRTPReceive.IsBackground = true;
            thrRTPReceive.Start();
        }

        private void ReceiveRTP()
        {
            IPEndPoint ipFrom = new IPEndPoint(IPAddress.Any, 0);
            while (bRTPReceiving)
            {
                try
                {
                    byte[] arrPacket = udpRTP.Receive(ref ipFrom);
                    CountAndRecordRTPPacket(arrPacket, swMediaClock.Elapsed.TotalMilliseconds);
                }
                catch (SocketException)
                {
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private void CountAndRecordRTPPacket(byte[] arrPacket, double dArrivalMs)
        {
            if (arrPacket.Length < 12 || (arrPacket[0] & 0xC0) != 0x80)
            {
                return;
            }
            int iPayloadType = arrPacket[1] & 0x7F;
            ushort usSequence = (ushort)(arrPacket[2] << 8 | arrPacket[3]);
            uint uiTimestamp = ReadUInt32(arrPacket, 4);
            uint uiSSRC = ReadUInt32(arrPacket, 8);
            bool bNewStream = !bReceivedAny || uiSSRC != uiReceiveSSRC;
            bool bBadSequence = !bNewStream && usSequence != (ushort)(usReceiveSequence + 1);
            usReceiveSequence = usSequence;
            if (bNewStream)
            {
                bReceivedAny = true;
                uiReceiveSSRC = uiSSRC;
                dReceiveMinTransit = double.NaN;
            }
            if (iPayloadType != 0 && iPayloadType != 8)
            {
                return;
            }
            if (double.IsNaN(dReceiveMinTransit))
            {
                uiReceiveFirstTimestamp = uiTimestamp;
                dReceiveMinTransit = dArrivalMs;
            }
            double dTransit = dArrivalMs - (int)(uiTimestamp - uiReceiveFirstTimestamp) / 8d;
            dReceiveMinTransit = Math.Min(dReceiveMinTransit, dTransit);
            if (bBadSequence)
            {
                iRTPPacketBadSequenceNumber++;
            }
            else if (dTransit - dReceiveMinTransit > 20d)
            {
                iRTPReceiveDelayedPackets++;
            }
            else
            {
                iRTPReceiveOntimePackets++;
            }
            int iStart = 12 + 4 * (arrPacket[0] & 0x0F);
            if ((arrPacket[0] & 0x10) != 0 && arrPacket.Length >= iStart + 4)
            {
                iStart += 4 + 4 * (arrPacket[iStart + 2] << 8 | arrPacket[iStart + 3]);
            }
            int iEnd = arrPacket.Length - ((arrPacket[0] & 0x20) != 0 ? arrPacket[arrPacket.Length - 1] : 0);
            if (iEnd > iStart)
            {
                if (fsRecording == null)
                {
                    fsRecording = new FileStream(sRecFileName, FileMode.Append, FileAccess.Write);
                }
                fsRecording.Write(arrPacket, iStart, iEnd - iStart);
            }
        }

        public void PlayG711MediaFile(string sFile, int iLocalPort, string sDestIP, int iDestPort, string sKey)
        {
            if (!File.Exists(sFile))
            {
                LogMessage(iCurrentChannelNum, 0, LF_ERROR, "Prompt file not found [" + sFile + "]", bTurnOffLogging);
                return;
            }
            byte[] arrFile = File.ReadAllBytes(sFile);
            int iPos = 12;
            while (iPos + 8 <= arrFile.Length)
            {
                int iSize = BitConverter.ToInt32(arrFile, iPos + 4);
                if (arrFile[iPos] == 'd' && arrFile[iPos + 1] == 'a' && arrFile[iPos + 2] == 't' && arrFile[iPos + 3] == 'a')
                {
                    int iEnd = iPos + 8 + Math.Min(iSize, arrFile.Length - iPos - 8);
                    for (int iOffset = iPos + 8; iOffset < iEnd; iOffset += 160)
                    {
                        byte[] arrPayload = new byte[160];
                        for (int iIndex = 0; iIndex < 160; iIndex++)
                        {
                            arrPayload[iIndex] = iOffset + iIndex < iEnd ? arrFile[iOffset + iIndex] : (sPCM_ULAW_ALAW == "PCMA" ? (byte)0xD5 : (byte)0xFF);
                        }
                        SendRTPPacket(arrPayload, iTimerChannel, sDestIP, iDestPort);
                    }
                    return;
                }
                iPos += 8 + iSize + (iSize & 1);
            }
        }

        public void SendDTMFDigits(char cDigit, int iTimerChannel, string sDestIP, int iDestPort)
        {
            int iEvent = "0123456789*#ABCD".IndexOf(char.ToUpper(cDigit));
            if (iEvent < 0)
            {
                return;
            }
            uint uiEventTimestamp = WaitForSendTick();
            for (int iPacket = 1; iPacket <= 8; iPacket++)
            {
                if (iPacket > 1)
                {
                    WaitForSendTick();
                }
                int iDuration = Math.Min(iPacket, 5) * 160;
                byte[] arrEvent = { (byte)iEvent, (byte)(iPacket > 5 ? 0x80 | 10 : 10), (byte)(iDuration >> 8), (byte)iDuration };
                SendRTP(RTP_EVENT_PAYLOAD_TYPE, iPacket == 1, uiEventTimestamp, arrEvent, sDestIP, iDestPort);
            }
            for (int iGap = 0; iGap < 5; iGap++)
            {
                WaitForSendTick();
            }
        }

        public void SendRTPPacket(byte[] arrPayload, int iTimerChannel, string sDestIP, int iDestPort)
        {
            SendRTP(sPCM_ULAW_ALAW == "PCMA" ? 8 : 0, false, WaitForSendTick(), arrPayload, sDestIP, iDestPort);
        }

        private uint WaitForSendTick()
        {
            lock (oMediaClock)
            {
                lSendTick = Math.Max(lSendTick + 1, MediaTick());
                while (MediaTick() < lSendTick)
                {
                    Monitor.Wait(oMediaClock, 20);
                }
                return uiSendTimestampBase + (uint)(lSendTick * 160);
            }
        }

        private void SendRTP(int iPayloadType, bool bMarker, uint uiTimestamp, byte[] arrPayload, string sDestIP, int iDestPort)
        {
            byte[] arrPacket = new byte[12 + arrPayload.Length];
            arrPacket[0] = 0x80;
            arrPacket[1] = (byte)(iPayloadType | (bMarker ? 0x80 : 0));
            arrPacket[2] = (byte)(usSendSequence >> 8);
            arrPacket[3] = (byte)usSendSequence++;
            WriteUInt32(arrPacket, 4, uiTimestamp);
            WriteUInt32(arrPacket, 8, uiSendSSRC);
            Buffer.BlockCopy(arrPayload, 0, arrPacket, 12, arrPayload.Length);
            udpRTP.Send(arrPacket, arrPacket.Length, new IPEndPoint(IPAddress.Parse(sDestIP), iDestPort));
        }

        private static uint ReadUInt32(byte[] arrBytes, int iOffset)
        {
            return (uint)(arrBytes[iOffset] << 24 | arrBytes[iOffset + 1] << 16 | arrBytes[iOffset + 2] << 8 | arrBytes[iOffset + 3]);
        }

        private static void WriteUInt32(byte[] arrBytes, int iOffset, uint uiValue)
        {
            for (int iIndex = 0; iIndex < 4; iIndex++)
            {
                arrBytes[iOffset + iIndex] = (byte)(uiValue >> (24 - 8 * iIndex));
            }
        }

        public void StopRTPPort(int iPort)
        {
            bRTPReceiving = false;
            if (thrRTPReceive != null)
            {
                thrRTPReceive.Join(1000);
                thrRTPReceive = null;
            }
            if (fsRecording != null)
            {
                fsRecording.Close();
                fsRecording = null;
            }
        }

        public void CloseRTPPort()
        {
            StopRTPPort(0);
            if (udpRTP != null)
            {
                udpRTP.Close();
                udpRTP = null;
            }
        }

        public void CreateWAVEHeaderAndFinalRecording()
        {
            StopRTPPort(0);
            if (!File.Exists(sRecFileName))
            {
                return;
            }
            byte[] arrData = File.ReadAllBytes(sRecFileName);
            File.Delete(sRecFileName);
            using (BinaryWriter bwWriter = new BinaryWriter(File.Create(sRecFileName.Remove(sRecFileName.LastIndexOf("Temp_"), 5))))
            {
                bwWriter.Write(new char[] { 'R', 'I', 'F', 'F' });
                bwWriter.Write(38 + arrData.Length);
                bwWriter.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                bwWriter.Write(18);
                bwWriter.Write((short)(sPCM_ULAW_ALAW == "PCMA" ? 6 : 7));
                bwWriter.Write((short)1);
                bwWriter.Write(8000);
                bwWriter.Write(8000);
                bwWriter.Write((short)1);
                bwWriter.Write((short)8);
                bwWriter.Write((short)0);
                bwWriter.Write(new char[] { 'd', 'a', 't', 'a' });
                bwWriter.Write(arrData.Length);
                bwWriter.Write(arrData);
            }
        }
    }
}
