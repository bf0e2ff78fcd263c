// Replaces the mdlenspdll SIP stack library (MDLSIPStack): SIP signalling over UDP (RFC 3261) with digest
// authentication (RFC 2617), written from Form1's calls. Outbound calls use a UDP SIP port per channel; the primary
// port 5060 answers inbound calls, REGISTER and OPTIONS; RegisterExtensionWithPhoneSystem registers the tester.
// The RTP media half of this class is in MDLSIPStack.Media.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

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
        internal string sUniqueID = "";
        internal string sInvite = "";
        internal string sLocalTag = "";
        internal bool bAcked = false;
        internal bool bDisconnected = false;
        internal DateTime dtEnded = DateTime.MaxValue;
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
        public int SET_UNIQUE_SIP_CALLERID_INFO = 2;
        public int DELETE_UNIQUE_SIP_CALLERID_INFO = 3;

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

        private const int T1 = 500;
        private const int T2 = 4000;
        private static readonly object oLogLock = new object();
        private readonly object oLock = new object();
        private Socket sockSIP = null;
        private int iLocalPort = 0;
        private bool bClosed = false;
        private readonly List<int> lstEvents = new List<int>();
        private readonly List<SIPTransmission> lstTransmissions = new List<SIPTransmission>();
        private string sCallID = "";
        private string sInviteUri = "";
        private string sFromHeader = "";
        private string sToHeader = "";
        private string sRemoteTarget = "";
        private string sUser = "";
        private string sAuthPassword = "";
        private int iCSeq = 0;
        private int iAudioPortOffered = 0;
        private bool bAuthTried = false;
        private bool bCallEnded = false;
        private IPEndPoint epPeer = null;

        private class SIPTransmission
        {
            public string sKey;
            public string sMessage;
            public IPEndPoint epTo;
            public DateTime dtNext;
            public DateTime dtEnd;
            public int iInterval;
            public int iSent;
            public bool bInvite;
        }

        public void LogMessage(int iChannel, int iLine, int iLevel, string sText, bool bTurnOffLogging)
        {
            if (bTurnOffLogging)
            {
                return;
            }
            try
            {
                string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PrileDor", "SIPLogs");
                lock (oLogLock)
                {
                    Directory.CreateDirectory(sFolder);
                    File.AppendAllText(Path.Combine(sFolder, "SIPLog_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " Channel[" + iChannel + "] Line[" + iLine + "] " + (iLevel == LF_ERROR ? "ERROR" : "INFO") + ": " + sText + "\r\n");
                }
            }
            catch (Exception)
            {
            }
        }

        // ---------------------------------------------------------------- outbound calls

        public void CreateSIPChannel(int iChannel, string sKey, bool bFlag)
        {
            iCurrentChannelNum = iChannel;
            Open(0, true);
        }

        public void DestroySIPChannel()
        {
            bClosed = true;
            if (sockSIP != null)
            {
                sockSIP.Close();
            }
        }

        public void SIPInvite(string sNumber, string sDomain, string sCallerID, string sPassword, string sCallerID2, bool bFlag, int iAudioPort, int iSIPPort, bool bFlag2)
        {
            lock (oLock)
            {
                lstEvents.Clear();
                lstTransmissions.Clear();
                sExtendedTermInfo = "";
                sOnClientOKAudioIPAddress = "";
                sDestAudioPort = "";
                bAuthTried = false;
                bCallEnded = false;
                sCallID = NewID() + "@" + sContactIPAddress;
                sInviteUri = "sip:" + sNumber + "@" + sDomain;
                sFromHeader = "<sip:" + sCallerID + "@" + sDomain + ">;tag=" + NewID();
                sToHeader = "<" + sInviteUri + ">";
                sRemoteTarget = sInviteUri;
                sUser = sCallerID;
                sAuthPassword = sPassword;
                iAudioPortOffered = iAudioPort;
                iCSeq = 1;
                epPeer = new IPEndPoint(Resolve(sDomain), iSIPPort);
                AddEvent(EV_CALL_DIALING);
                SendInvite("");
            }
        }

        private void SendInvite(string sAuthorization)
        {
            string sInvite = Request("INVITE", sInviteUri, sFromHeader, sToHeader, sCallID, iCSeq, "Contact: <sip:" + sUser + "@" + sContactIPAddress + ":" + iLocalPort + ">\r\n" + sAuthorization, Sdp(iAudioPortOffered));
            Transmit("INVITE", sInvite, epPeer, true, 0);
        }

        public void SIPBye(string sDomain, string sCallerID, string s, bool bFlag, int iSIPPort)
        {
            lock (oLock)
            {
                iCSeq++;
                Transmit("BYE", Request("BYE", sRemoteTarget, sFromHeader, sToHeader, sCallID, iCSeq, "", ""), EndPointOf(sRemoteTarget, epPeer), false, 0);
            }
        }

        public int WaitForEventNotification(int iTimeoutMs, int iEvent, string sTag)
        {
            return WaitForEvent(iTimeoutMs, iEvent);
        }

        public int WaitForEventNotifications(int iTimeoutMs, int iEvent1, int iEvent2)
        {
            return WaitForEvent(iTimeoutMs, iEvent1, iEvent2);
        }

        public int WaitForEventFourNotifications(int iTimeoutMs, int iEvent1, int iEvent2, int iEvent3, int iEvent4)
        {
            return WaitForEvent(iTimeoutMs, iEvent1, iEvent2, iEvent3, iEvent4);
        }

        private int WaitForEvent(int iTimeoutMs, params int[] arrEvents)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(iTimeoutMs);
            lock (oLock)
            {
                while (true)
                {
                    foreach (int iEvent in lstEvents)
                    {
                        if (Array.IndexOf(arrEvents, iEvent) >= 0)
                        {
                            return iEvent;
                        }
                    }
                    int iLeftMs = (int)(dtEnd - DateTime.Now).TotalMilliseconds;
                    if (iLeftMs <= 0)
                    {
                        return EV_NONE;
                    }
                    Monitor.Wait(oLock, Math.Min(iLeftMs, 1000));
                }
            }
        }

        private void AddEvent(int iEvent)
        {
            lstEvents.Add(iEvent);
            iCallMessageResponse = iEvent;
            Monitor.PulseAll(oLock);
        }

        private int EventOf(int iCode)
        {
            switch (iCode)
            {
                case 100: return EV_CALL_TRYING;
                case 180: return EV_CALL_RINGING;
                case 200: return EV_CALL_CONNECTED;
                case 202: return EV_ACCEPTED;
                case 404: return EV_NOT_FOUND;
                case 408: return EV_CALL_TIMEOUT;
                case 480: return EV_CALL_NOT_ANSWERED;
                case 482: return EV_MERGED_REQUEST;
                case 486: return EV_BUSY_HERE;
                case 487: return EV_CALL_CANCELLED;
                case 600: return EV_BUSY_HERE;
            }
            if (iCode < 200)
            {
                return EV_CALL_PROGRESS;
            }
            if (iCode < 300)
            {
                return EV_CALL_CONNECTED;
            }
            if (iCode < 400)
            {
                return EV_CALL_TRANSFERRED;
            }
            if (iCode < 500)
            {
                return EV_CALL_NOT_ANSWERED;
            }
            return iCode < 600 ? EV_CALL_TIMEOUT : EV_BUSY_HERE;
        }

        private void EndCall(string sTermInfo, int iEvent)
        {
            if (bCallEnded)
            {
                return;
            }
            bCallEnded = true;
            sExtendedTermInfo = sTermInfo;
            AddEvent(iEvent);
            if (iEvent != EV_CALL_DISCONNECTED)
            {
                AddEvent(EV_CALL_DISCONNECTED);
                iCallMessageResponse = iEvent;
            }
        }

        private void OnChannelResponse(string sMessage, string sFirstLine, int iCode, string sMethod)
        {
            if (Header(sMessage, "Call-ID") != sCallID)
            {
                return;
            }
            if (sMethod == "BYE" && iCode >= 200)
            {
                EndCall(sFirstLine, EV_CALL_DISCONNECTED);
            }
            if (sMethod != "INVITE")
            {
                return;
            }
            if (iCode < 200)
            {
                if (!bCallEnded && lstEvents.IndexOf(EV_CALL_CONNECTED) < 0)
                {
                    AddEvent(EventOf(iCode));
                }
                return;
            }
            if (iCode < 300)
            {
                sToHeader = Header(sMessage, "To");
                string sContact = Header(sMessage, "Contact");
                if (sContact != "")
                {
                    sRemoteTarget = UriOf(sContact);
                }
                string sCSeqNumber = Header(sMessage, "CSeq").Split(' ')[0];
                Send(Request("ACK", sRemoteTarget, sFromHeader, sToHeader, sCallID, Convert.ToInt32(sCSeqNumber), "", ""), EndPointOf(sRemoteTarget, epPeer));
                if (lstEvents.IndexOf(EV_CALL_CONNECTED) < 0 && !bCallEnded)
                {
                    sOnClientOKAudioIPAddress = SdpValue(sMessage, "c=IN IP4 ");
                    sDestAudioPort = SdpValue(sMessage, "m=audio ");
                    AddEvent(EV_CALL_CONNECTED);
                }
                return;
            }
            Send(FailureAck(sMessage), epPeer);
            bool bCurrentInvite = Header(sMessage, "CSeq").StartsWith(iCSeq + " ");
            if ((iCode == 401 || iCode == 407) && !bAuthTried && bCurrentInvite && !bCallEnded)
            {
                bAuthTried = true;
                iCSeq++;
                SendInvite(Authorization(sMessage, iCode, sUser, sAuthPassword, "INVITE", sInviteUri));
            }
            else if (bCurrentInvite)
            {
                EndCall(sFirstLine, EventOf(iCode));
            }
        }

        private void OnChannelRequest(string sMessage, string sMethod, string sFirstLine, IPEndPoint epFrom)
        {
            bool bThisCall = Header(sMessage, "Call-ID") == sCallID;
            if (sMethod == "ACK")
            {
                return;
            }
            if (sMethod == "BYE" && !bThisCall)
            {
                Send(Response(sMessage, "481 Call/Transaction Does Not Exist", "", ""), epFrom);
                return;
            }
            Send(Response(sMessage, sMethod == "REFER" ? "202 Accepted" : "200 OK", "", ""), epFrom);
            if (!bThisCall)
            {
                return;
            }
            if (sMethod == "BYE")
            {
                EndCall(sFirstLine, EV_CALL_DISCONNECTED);
            }
            else if (sMethod == "NOTIFY")
            {
                AddEvent(EV_NOTIFY);
            }
            else if (sMethod == "REFER")
            {
                AddEvent(EV_CALL_TRANSFERRED);
            }
        }

        // ---------------------------------------------------------------- the primary SIP port

        public void StartPrimarySIPPort()
        {
            Open(5060, true);
        }

        public int SetGetDeleteUniqueSIPIncomingCallInformation(string sID, int iMode, string s1, string s2, string s3, string s4, string s5, string s6, string s7, string s8, string s9, string s10, string s11, string s12)
        {
            lock (oLock)
            {
                int iIndex = Array.FindIndex(arrstrIncomingCallInformation, oInfo => oInfo != null && oInfo.sUniqueID == sID);
                if (iMode == GET_UNIQUE_SIP_CALLERID_INFO)
                {
                    return iIndex;
                }
                if (iMode == DELETE_UNIQUE_SIP_CALLERID_INFO)
                {
                    if (iIndex >= 0)
                    {
                        arrstrIncomingCallInformation[iIndex] = null;
                    }
                    return iIndex;
                }
                if (iIndex < 0)
                {
                    iIndex = Array.FindIndex(arrstrIncomingCallInformation, oInfo => oInfo == null || oInfo.dtEnded < DateTime.Now.AddMinutes(-10));
                }
                if (iIndex < 0)
                {
                    return -1;
                }
                SIPIncomingCallInformation oEntry = new SIPIncomingCallInformation();
                oEntry.sUniqueID = sID;
                oEntry.sSDPInfoFromInviteCIPAddressEquals = s1;
                oEntry.sSDPInfoFromInviteMAudioEquals = s2;
                oEntry.sInboundCallFromCallerIDNumberOnly = s3;
                oEntry.sMyFromInfo = s4;
                oEntry.sMyToInfo = s5;
                oEntry.sNegotiatedInboundAudioPort = s6;
                oEntry.sClientsSIPPort = s7;
                oEntry.sRegContact = s8;
                oEntry.sMyTerminationInfo = s9 ?? "";
                oEntry.sInvite = s10;
                oEntry.sLocalTag = s11;
                arrstrIncomingCallInformation[iIndex] = oEntry;
                return iIndex;
            }
        }

        public bool GetIncomingCallEventNotification(string sID, int iTimeoutMs, int iEvent)
        {
            MDLSIPStack oPrimary = oMDLSIPStackObjectInstanceInbound ?? pOriginalInstance ?? this;
            return oPrimary.WaitForInboundCall(sID, iTimeoutMs, iEvent == EV_CALL_DISCONNECTED);
        }

        public void WaitForIncomingCallDisconnectNotification(string sID, int iTimeoutMs)
        {
            WaitForInboundCall(sID, iTimeoutMs, true);
        }

        private bool WaitForInboundCall(string sID, int iTimeoutMs, bool bDisconnected)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(iTimeoutMs);
            lock (oLock)
            {
                while (true)
                {
                    SIPIncomingCallInformation oEntry = FindCall(sID);
                    if (oEntry == null || (bDisconnected ? oEntry.bDisconnected : oEntry.bAcked))
                    {
                        return oEntry != null;
                    }
                    int iLeftMs = (int)(dtEnd - DateTime.Now).TotalMilliseconds;
                    if (iLeftMs <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(oLock, Math.Min(iLeftMs, 1000));
                }
            }
        }

        public void SIPBye_Inbound(string sID, string sHost)
        {
            lock (oLock)
            {
                SIPIncomingCallInformation oEntry = FindCall(sID);
                if (oEntry == null || oEntry.bDisconnected)
                {
                    return;
                }
                iCSeq++;
                string sBye = Request("BYE", oEntry.sRegContact, oEntry.sMyToInfo, oEntry.sMyFromInfo, sID, iCSeq, "", "");
                Transmit("BYE:" + sID, sBye, new IPEndPoint(Resolve(sHost), Convert.ToInt32(oEntry.sClientsSIPPort)), false, 0);
            }
        }

        private SIPIncomingCallInformation FindCall(string sID)
        {
            return Array.Find(arrstrIncomingCallInformation, oInfo => oInfo != null && oInfo.sUniqueID == sID);
        }

        private void EndInboundCall(SIPIncomingCallInformation oEntry, string sTermInfo)
        {
            if (oEntry != null && !oEntry.bDisconnected)
            {
                oEntry.bDisconnected = true;
                oEntry.dtEnded = DateTime.Now;
                oEntry.sMyTerminationInfo = sTermInfo;
                Monitor.PulseAll(oLock);
            }
        }

        private Action OnPrimaryRequest(string sMessage, string sMethod, string sFirstLine, IPEndPoint epFrom)
        {
            string sID = Header(sMessage, "Call-ID");
            SIPIncomingCallInformation oEntry = FindCall(sID);
            if (sMethod == "INVITE")
            {
                if (oEntry != null)
                {
                    Send(Response(sMessage, "100 Trying", "", ""), epFrom);
                    return null;
                }
                string sLocalTag = NewID();
                string sAudioPort = FreeAudioPort().ToString();
                string sFromUri = UriOf(Header(sMessage, "From"));
                string sContact = Header(sMessage, "Contact");
                SetGetDeleteUniqueSIPIncomingCallInformation(sID, SET_UNIQUE_SIP_CALLERID_INFO, SdpValue(sMessage, "c=IN IP4 "), SdpValue(sMessage, "m=audio "), sFromUri.Split(';')[0], Header(sMessage, "From"), Header(sMessage, "To") + ";tag=" + sLocalTag, sAudioPort, epFrom.Port.ToString(), sContact != "" ? UriOf(sContact) : sFromUri, "", sMessage, sLocalTag, null);
                Send(Response(sMessage, "100 Trying", "", ""), epFrom);
                Send(Response(sMessage, "180 Ringing", sLocalTag, ""), epFrom);
                string sUserPart = Regex.Match(Header(sMessage, "To"), "sip:([^@>;]*)@").Groups[1].Value;
                string sOK = Response(sMessage, "200 OK", sLocalTag, "Contact: <sip:" + sUserPart + "@" + sContactIPAddress + ":" + iLocalPort + ">\r\n", Sdp(Convert.ToInt32(sAudioPort)));
                Transmit("200:" + sID, sOK, epFrom, false, 200);
                return null;
            }
            if (sMethod == "ACK")
            {
                if (oEntry == null || oEntry.bAcked || oEntry.bDisconnected)
                {
                    return null;
                }
                lstTransmissions.RemoveAll(oTx => oTx.sKey == "200:" + sID);
                oEntry.bAcked = true;
                Monitor.PulseAll(oLock);
                return () => cbhSIPIncomingCall?.Invoke(this, sID);
            }
            if (sMethod == "CANCEL")
            {
                Send(Response(sMessage, oEntry == null ? "481 Call/Transaction Does Not Exist" : "200 OK", "", ""), epFrom);
                if (oEntry != null && lstTransmissions.RemoveAll(oTx => oTx.sKey == "200:" + sID && oTx.iSent == 0) > 0)
                {
                    Send(Response(oEntry.sInvite, "487 Request Terminated", oEntry.sLocalTag, ""), epFrom);
                    EndInboundCall(oEntry, sFirstLine);
                }
                return null;
            }
            if (sMethod == "BYE")
            {
                Send(Response(sMessage, oEntry == null ? "481 Call/Transaction Does Not Exist" : "200 OK", "", ""), epFrom);
                EndInboundCall(oEntry, sFirstLine);
                return null;
            }
            if (sMethod == "REGISTER")
            {
                string sContact = Header(sMessage, "Contact");
                string sExpires = Header(sMessage, "Expires");
                if (Param(sContact, "expires") != "")
                {
                    sExpires = Param(sContact, "expires");
                }
                if (sExpires == "")
                {
                    sExpires = "3600";
                }
                Send(Response(sMessage, "200 OK", NewID(), (sContact != "" ? "Contact: " + sContact + "\r\n" : "") + "Expires: " + sExpires + "\r\n"), epFrom);
                string sExtension = Regex.Match(Header(sMessage, "To"), "sip:([^@>;]*)@").Groups[1].Value;
                Match mVia = Regex.Match(Header(sMessage, "Via"), @"SIP/2\.0/\w+\s+[^:;\s]+(?::(\d+))?");
                bool bRegister = sContact.Trim() != "*" && Convert.ToInt32(sExpires) != 0;
                string sRegInfo = sExtension + "@" + epFrom.Address;
                string sViaPort = mVia.Groups[1].Success ? mVia.Groups[1].Value : "5060";
                return () =>
                {
                    sClientExtAndIPAddress = sRegInfo;
                    sViarPort = sViaPort;
                    bRegisterOrUnregister = bRegister;
                    cbhSIPClientRegInfo?.Invoke(this, EventArgs.Empty);
                };
            }
            Send(Response(sMessage, "200 OK", "", sMethod == "OPTIONS" ? "Allow: INVITE, ACK, CANCEL, BYE, OPTIONS, REGISTER\r\n" : ""), epFrom);
            return null;
        }

        private int FreeAudioPort()
        {
            using (Socket sockPort = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                sockPort.Bind(new IPEndPoint(Resolve(sContactIPAddress), 0));
                return ((IPEndPoint)sockPort.LocalEndPoint).Port;
            }
        }

        // ---------------------------------------------------------------- registering with the phone system

        public bool RegisterExtensionWithPhoneSystem(string sPhoneSystem, string sExtension, string sPassword, string sCallerID, string sKey)
        {
            Open(0, false);
            try
            {
                string sUri = "sip:" + sPhoneSystem;
                string sAor = "<sip:" + sExtension + "@" + sPhoneSystem + ">";
                string sFrom = sAor + ";tag=" + NewID();
                string sID = NewID() + "@" + sContactIPAddress;
                IPEndPoint epRegistrar = new IPEndPoint(Resolve(sPhoneSystem), 5060);
                string sAuthorization = "";
                for (int iTry = 1; iTry <= 2; iTry++)
                {
                    string sResponse = Transact(Request("REGISTER", sUri, sFrom, sAor, sID, iTry, "Contact: <sip:" + sExtension + "@" + sContactIPAddress + ":5060>\r\nExpires: 3600\r\n" + sAuthorization, ""), epRegistrar, iTry + " REGISTER");
                    int iCode = sResponse == null ? 0 : Convert.ToInt32(sResponse.Split(' ')[1]);
                    if (iCode >= 200 && iCode < 300)
                    {
                        return true;
                    }
                    if (iCode != 401 && iCode != 407)
                    {
                        return false;
                    }
                    sAuthorization = Authorization(sResponse, iCode, sExtension, sPassword, "REGISTER", sUri);
                }
                return false;
            }
            finally
            {
                DestroySIPChannel();
            }
        }

        /// <summary>Sends a request and retransmits it until its final response comes (returned) or 32 s pass (null).</summary>
        private string Transact(string sRequest, IPEndPoint epTo, string sCSeq)
        {
            byte[] arrBuffer = new byte[65535];
            DateTime dtEnd = DateTime.Now.AddMilliseconds(64 * T1);
            int iInterval = T1;
            Send(sRequest, epTo);
            while (DateTime.Now < dtEnd)
            {
                if (!sockSIP.Poll(iInterval * 1000, SelectMode.SelectRead))
                {
                    Send(sRequest, epTo);
                    iInterval = Math.Min(iInterval * 2, T2);
                    continue;
                }
                EndPoint epFrom = new IPEndPoint(IPAddress.Any, 0);
                string sMessage = Encoding.UTF8.GetString(arrBuffer, 0, sockSIP.ReceiveFrom(arrBuffer, ref epFrom));
                Log("Received from " + epFrom, sMessage);
                if (sMessage.StartsWith("SIP/2.0 ") && Header(sMessage, "CSeq") == sCSeq && !sMessage.StartsWith("SIP/2.0 1"))
                {
                    return sMessage;
                }
            }
            return null;
        }

        // ---------------------------------------------------------------- transport, timers and messages

        private void Open(int iPort, bool bReceiveLoop)
        {
            bClosed = false;
            sockSIP = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            sockSIP.Bind(new IPEndPoint(Resolve(sContactIPAddress), iPort));
            iLocalPort = ((IPEndPoint)sockSIP.LocalEndPoint).Port;
            if (sContactIPAddress == "")
            {
                sContactIPAddress = "127.0.0.1";
            }
            if (bReceiveLoop)
            {
                Thread thReceive = new Thread(ReceiveLoop);
                thReceive.IsBackground = true;
                thReceive.Start();
            }
        }

        private void ReceiveLoop()
        {
            byte[] arrBuffer = new byte[65535];
            Socket sockThis = sockSIP;
            while (!bClosed)
            {
                try
                {
                    Action aRaise = null;
                    if (sockThis.Poll(50000, SelectMode.SelectRead))
                    {
                        EndPoint epFrom = new IPEndPoint(IPAddress.Any, 0);
                        string sMessage = Encoding.UTF8.GetString(arrBuffer, 0, sockThis.ReceiveFrom(arrBuffer, ref epFrom));
                        if (sMessage.Trim() != "")
                        {
                            lock (oLock)
                            {
                                aRaise = OnMessage(sMessage, (IPEndPoint)epFrom);
                            }
                        }
                    }
                    lock (oLock)
                    {
                        RunTimers();
                    }
                    aRaise?.Invoke();
                }
                catch (Exception ex)
                {
                    if (!bClosed && !(ex is ThreadAbortException))
                    {
                        LogMessage(iCurrentChannelNum, 0, LF_ERROR, "SIP receive: " + ex.Message, bTurnOffLogging);
                    }
                }
            }
        }

        private Action OnMessage(string sMessage, IPEndPoint epFrom)
        {
            Log("Received from " + epFrom, sMessage);
            string sFirstLine = sMessage.Substring(0, sMessage.IndexOf("\r\n"));
            string sCSeq = Header(sMessage, "CSeq");
            if (sFirstLine.StartsWith("SIP/2.0 "))
            {
                int iCode = Convert.ToInt32(sFirstLine.Split(' ')[1]);
                string sMethod = sCSeq.Substring(sCSeq.IndexOf(' ') + 1).Trim();
                lstTransmissions.RemoveAll(oTx => oTx.sMessage.Contains("\r\nCSeq: " + sCSeq + "\r\n") && (oTx.bInvite || iCode >= 200) && oTx.sMessage.Contains("\r\nCall-ID: " + Header(sMessage, "Call-ID") + "\r\n"));
                if (sMethod == "BYE" && iCode >= 200)
                {
                    EndInboundCall(FindCall(Header(sMessage, "Call-ID")), sFirstLine);
                }
                OnChannelResponse(sMessage, sFirstLine, iCode, sMethod);
                return null;
            }
            string sRequestMethod = sFirstLine.Split(' ')[0];
            if (iLocalPort == 5060)
            {
                return OnPrimaryRequest(sMessage, sRequestMethod, sFirstLine, epFrom);
            }
            OnChannelRequest(sMessage, sRequestMethod, sFirstLine, epFrom);
            return null;
        }

        private void Transmit(string sKey, string sMessage, IPEndPoint epTo, bool bInvite, int iDelayMs)
        {
            SIPTransmission oTx = new SIPTransmission();
            oTx.sKey = sKey;
            oTx.sMessage = sMessage;
            oTx.epTo = epTo;
            oTx.bInvite = bInvite;
            oTx.iInterval = T1;
            oTx.dtNext = DateTime.Now.AddMilliseconds(iDelayMs);
            oTx.dtEnd = oTx.dtNext.AddMilliseconds(64 * T1);
            lstTransmissions.Add(oTx);
            RunTimers();
        }

        private void RunTimers()
        {
            foreach (SIPTransmission oTx in lstTransmissions.ToArray())
            {
                if (DateTime.Now < oTx.dtNext)
                {
                    continue;
                }
                if (DateTime.Now >= oTx.dtEnd)
                {
                    lstTransmissions.Remove(oTx);
                    if (oTx.sKey == "INVITE")
                    {
                        EndCall("", EV_CALL_TIMEOUT);
                    }
                    else if (oTx.sKey == "BYE")
                    {
                        EndCall("", EV_CALL_DISCONNECTED);
                    }
                    else
                    {
                        EndInboundCall(FindCall(oTx.sKey.Substring(4)), "");
                    }
                    continue;
                }
                Send(oTx.sMessage, oTx.epTo);
                oTx.iSent++;
                oTx.dtNext = DateTime.Now.AddMilliseconds(oTx.iInterval);
                oTx.iInterval = oTx.bInvite ? oTx.iInterval * 2 : Math.Min(oTx.iInterval * 2, T2);
            }
        }

        private void Send(string sMessage, IPEndPoint epTo)
        {
            Log("Sent to " + epTo, sMessage);
            byte[] arrData = Encoding.UTF8.GetBytes(sMessage);
            sockSIP.SendTo(arrData, epTo);
        }

        private void Log(string sDirection, string sMessage)
        {
            LogMessage(iCurrentChannelNum, 0, LF_INFO, "SIP " + sDirection + " (port " + iLocalPort + "):\r\n" + sMessage.TrimEnd(), bTurnOffLogging);
        }

        private string Request(string sMethod, string sUri, string sFrom, string sTo, string sID, int iSequence, string sExtraHeaders, string sBody)
        {
            return sMethod + " " + sUri + " SIP/2.0\r\nVia: SIP/2.0/UDP " + sContactIPAddress + ":" + iLocalPort + ";branch=z9hG4bK" + NewID() + ";rport\r\nMax-Forwards: 70\r\nFrom: " + sFrom + "\r\nTo: " + sTo + "\r\nCall-ID: " + sID + "\r\nCSeq: " + iSequence + " " + sMethod + "\r\n" + sExtraHeaders + "User-Agent: QVT\r\n" + Body(sBody);
        }

        private static string Response(string sRequest, string sStatus, string sToTag, string sExtraHeaders, string sBody = "")
        {
            StringBuilder sbResponse = new StringBuilder("SIP/2.0 " + sStatus + "\r\n");
            foreach (string sLine in Head(sRequest))
            {
                if (Regex.IsMatch(sLine, @"^(Via|v|From|f|Call-ID|i|CSeq)\s*:", RegexOptions.IgnoreCase))
                {
                    sbResponse.Append(sLine + "\r\n");
                }
            }
            string sTo = Header(sRequest, "To");
            sbResponse.Append("To: " + sTo + (sToTag != "" && Param(sTo, "tag") == "" ? ";tag=" + sToTag : "") + "\r\n");
            return sbResponse + sExtraHeaders + "User-Agent: QVT\r\n" + Body(sBody);
        }

        /// <summary>The ACK of a final failure response to an INVITE: in the INVITE's transaction (its Via and CSeq number).</summary>
        private string FailureAck(string sResponse)
        {
            return "ACK " + sInviteUri + " SIP/2.0\r\nVia: " + Header(sResponse, "Via") + "\r\nMax-Forwards: 70\r\nFrom: " + Header(sResponse, "From") + "\r\nTo: " + Header(sResponse, "To") + "\r\nCall-ID: " + Header(sResponse, "Call-ID") + "\r\nCSeq: " + Header(sResponse, "CSeq").Split(' ')[0] + " ACK\r\n" + Body("");
        }

        private static string Body(string sBody)
        {
            return (sBody != "" ? "Content-Type: application/sdp\r\n" : "") + "Content-Length: " + Encoding.UTF8.GetByteCount(sBody) + "\r\n\r\n" + sBody;
        }

        private string Sdp(int iAudioPort)
        {
            string sPayload = sPCM_ULAW_ALAW == "PCMA" ? "8" : "0";
            return "v=0\r\no=QVT " + iAudioPort + " 1 IN IP4 " + sContactIPAddress + "\r\ns=QVT\r\nc=IN IP4 " + sContactIPAddress + "\r\nt=0 0\r\nm=audio " + iAudioPort + " RTP/AVP " + sPayload + " 101\r\na=rtpmap:" + sPayload + " " + (sPayload == "8" ? "PCMA" : "PCMU") + "/8000\r\na=rtpmap:101 telephone-event/8000\r\na=fmtp:101 0-15\r\na=sendrecv\r\n";
        }

        private static string[] Head(string sMessage)
        {
            int iEnd = sMessage.IndexOf("\r\n\r\n");
            return (iEnd < 0 ? sMessage : sMessage.Substring(0, iEnd)).Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        /// <summary>The value of the first header of that name (or its compact form); "" when absent.</summary>
        private static string Header(string sMessage, string sName)
        {
            string sCompact = sName == "Call-ID" ? "i" : sName == "From" ? "f" : sName == "To" ? "t" : sName == "Via" ? "v" : sName == "Contact" ? "m" : sName;
            foreach (string sLine in Head(sMessage))
            {
                int iColon = sLine.IndexOf(':');
                if (iColon > 0)
                {
                    string sLineName = sLine.Substring(0, iColon).Trim();
                    if (string.Compare(sLineName, sName, true) == 0 || string.Compare(sLineName, sCompact, true) == 0)
                    {
                        return sLine.Substring(iColon + 1).Trim();
                    }
                }
            }
            return "";
        }

        private static string Param(string sValue, string sName)
        {
            Match mParam = Regex.Match(sValue, @"(?:^|[\s,;])" + sName + @"\s*=\s*(?:""([^""]*)""|([^\s,;>""]*))", RegexOptions.IgnoreCase);
            return mParam.Success ? mParam.Groups[1].Value + mParam.Groups[2].Value : "";
        }

        private static string UriOf(string sNameAddress)
        {
            int iStart = sNameAddress.IndexOf('<');
            return iStart >= 0 ? sNameAddress.Substring(iStart + 1, sNameAddress.IndexOf('>') - iStart - 1) : sNameAddress.Split(';')[0].Trim();
        }

        private static string SdpValue(string sMessage, string sPrefix)
        {
            Match mLine = Regex.Match(sMessage, "^" + sPrefix + @"(\S+)", RegexOptions.Multiline);
            return mLine.Success ? mLine.Groups[1].Value : "";
        }

        private static IPEndPoint EndPointOf(string sUri, IPEndPoint epDefault)
        {
            Match mUri = Regex.Match(sUri, @"^sips?:(?:[^@]*@)?([^:;>]+)(?::(\d+))?");
            IPAddress ipAddress;
            if (!mUri.Success || !IPAddress.TryParse(mUri.Groups[1].Value, out ipAddress))
            {
                return epDefault;
            }
            return new IPEndPoint(ipAddress, mUri.Groups[2].Success ? Convert.ToInt32(mUri.Groups[2].Value) : 5060);
        }

        private static IPAddress Resolve(string sHost)
        {
            IPAddress ipAddress;
            if (sHost == null || sHost == "")
            {
                return IPAddress.Any;
            }
            if (IPAddress.TryParse(sHost, out ipAddress))
            {
                return ipAddress;
            }
            return Array.Find(Dns.GetHostAddresses(sHost), ipFound => ipFound.AddressFamily == AddressFamily.InterNetwork);
        }

        private static string NewID()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        /// <summary>The Authorization (401) or Proxy-Authorization (407) header line answering a digest challenge (RFC 2617, MD5).</summary>
        private static string Authorization(string sResponse, int iCode, string sUser, string sPassword, string sMethod, string sUri)
        {
            string sChallenge = Header(sResponse, iCode == 407 ? "Proxy-Authenticate" : "WWW-Authenticate");
            string sRealm = Param(sChallenge, "realm");
            string sNonce = Param(sChallenge, "nonce");
            string sOpaque = Param(sChallenge, "opaque");
            bool bQop = Regex.IsMatch(Param(sChallenge, "qop"), @"\bauth\b");
            string sCNonce = NewID();
            string sHA1 = MD5Hex(sUser + ":" + sRealm + ":" + sPassword);
            string sHA2 = MD5Hex(sMethod + ":" + sUri);
            string sDigest = MD5Hex(sHA1 + ":" + sNonce + ":" + (bQop ? "00000001:" + sCNonce + ":auth:" : "") + sHA2);
            return (iCode == 407 ? "Proxy-Authorization" : "Authorization") + ": Digest username=\"" + sUser + "\", realm=\"" + sRealm + "\", nonce=\"" + sNonce + "\", uri=\"" + sUri + "\", response=\"" + sDigest + "\", algorithm=MD5" + (bQop ? ", qop=auth, nc=00000001, cnonce=\"" + sCNonce + "\"" : "") + (sOpaque != "" ? ", opaque=\"" + sOpaque + "\"" : "") + "\r\n";
        }

        private static string MD5Hex(string sText)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                return BitConverter.ToString(md5Hash.ComputeHash(Encoding.UTF8.GetBytes(sText))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
