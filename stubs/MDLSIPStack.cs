// SKELETON (to be replaced): stand-in for the mdlenspdll SIP stack library.
using System;

namespace mdlenspdll
{
    public delegate void CallBackSIPInboundCall(object sender, string sUniqueSIPEventID);

    public class SIPIncomingCallInformation
    {
        public string sSDPInfoFromInviteCIPAddressEquals = "";
        public string sSDPInfoFromInviteMAudioEquals = "";
        public string sInboundCallFromCallerIDNumberOnly = "";
        public string sMyFromInfo = "";
        public string sMyToInfo = "";
        public string sNegotiatedInboundAudioPort = "";
        public string sClientsSIPPort = "";
        public string sRegContact = "";
        public string sMyTerminationInfo = "";
    }

    public partial class MDLSIPStack
    {
        public int EV_NONE = 0;
        public int EV_CALL_DIALING = 1;
        public int EV_CALL_TRYING = 2;
        public int EV_CALL_RINGING = 3;
        public int EV_CALL_PROGRESS = 4;
        public int EV_CALL_CONNECTED = 5;
        public int EV_CALL_DISCONNECTED = 6;
        public int EV_BUSY_HERE = 7;
        public int EV_CALL_NOT_ANSWERED = 8;
        public int EV_MERGED_REQUEST = 9;
        public int EV_CALL_CANCELLED = 10;
        public int EV_NOTIFY = 11;
        public int EV_ACCEPTED = 12;
        public int EV_CALL_TRANSFERRED = 13;
        public int EV_NOT_FOUND = 14;
        public int EV_CALL_TIMEOUT = 15;
        public int EV_WAIT_FOR_FINAL_RESPONSE = 16;
        public int EV_EMPTY_RESPONSE = 17;
        public int LF_INFO = 1;
        public int LF_ERROR = 2;
        public int GET_UNIQUE_SIP_CALLERID_INFO = 1;

        public int iCallMessageResponse = 0;
        public string sOnClientOKAudioIPAddress = "";
        public string sDestAudioPort = "";
        public SIPIncomingCallInformation[] arrstrIncomingCallInformation = new SIPIncomingCallInformation[1000];
        public bool bTurnOffLogging = false;
        public string sPCM_ULAW_ALAW = "PCMU";
        public string sContactIPAddress = "";
        public MDLSIPStack pOriginalInstance = null;
        public string sExtendedTermInfo = "";
        public string sClientExtAndIPAddress = "";
        public string sViarPort = "";
        public string sObjectInstanceInboundUniquSIPCllerID = "";
        public MDLSIPStack oMDLSIPStackObjectInstanceInbound = null;
        public int iCurrentChannelNum = 0;
        public bool bThisObjectInstanceIsInbound = false;
        public bool bSIPClientIsInDB = false;
        public bool bRegisterOrUnregister = false;
        public event CallBackSIPInboundCall cbhSIPIncomingCall;
        public event EventHandler cbhSIPClientRegInfo;

        public void LogMessage(int iChannel, int iLine, int iLevel, string sText, bool bTurnOffLogging) { }
        public void CreateSIPChannel(int iChannel, string sKey, bool bFlag) { }
        public void DestroySIPChannel() { }
        public void SIPInvite(string sNumber, string sDomain, string sCallerID, string sPassword, string sCallerID2, bool bFlag, int iAudioPort, int iSIPPort, bool bFlag2) { }
        public void SIPBye(string sDomain, string sCallerID, string s, bool bFlag, int iSIPPort) { }
        public int WaitForEventNotification(int iTimeoutMs, int iEvent, string sTag) { return EV_NONE; }
        public int WaitForEventNotifications(int iTimeoutMs, int iEvent1, int iEvent2) { return EV_NONE; }
        public int WaitForEventFourNotifications(int iTimeoutMs, int iEvent1, int iEvent2, int iEvent3, int iEvent4) { return EV_NONE; }
        public void StartPrimarySIPPort() { }
        public int SetGetDeleteUniqueSIPIncomingCallInformation(string sID, int iMode, string s1, string s2, string s3, string s4, string s5, string s6, string s7, string s8, string s9, string s10, string s11, string s12) { return 0; }
        public bool GetIncomingCallEventNotification(string sID, int iTimeoutMs, int iEvent) { return false; }
        public void WaitForIncomingCallDisconnectNotification(string sID, int iTimeoutMs) { }
        public void SIPBye_Inbound(string sID, string sHost) { }
        public bool RegisterExtensionWithPhoneSystem(string sPhoneSystem, string sExtension, string sPassword, string sCallerID, string sKey) { return false; }
    }
}
