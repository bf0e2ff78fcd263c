// SKELETON (to be replaced): RTP media part of the mdlenspdll SIP stack stand-in.
using System;

namespace mdlenspdll
{
    public partial class MDLSIPStack
    {
        public int iRTPReceiveOntimePackets = 0;
        public int iRTPReceiveDelayedPackets = 0;
        public int iRTPPacketBadSequenceNumber = 0;
        public int iTimerChannel = 0;
        public string sRecFileName = "";
        public void StartPrimaryMediaTimer() { }
        public void StopPrimaryMediaTimer() { }
        public void CreateRTPResource(int iPort) { }
        public void StartRTPDTMFVRPort(int iPort, string sKey) { }
        public void PlayG711MediaFile(string sFile, int iLocalPort, string sDestIP, int iDestPort, string sKey) { }
        public void SendDTMFDigits(char cDigit, int iTimerChannel, string sDestIP, int iDestPort) { }
        public void SendRTPPacket(byte[] arrPayload, int iTimerChannel, string sDestIP, int iDestPort) { }
        public void StopRTPPort(int iPort) { }
        public void CloseRTPPort() { }
        public void CreateWAVEHeaderAndFinalRecording() { }
    }
}
