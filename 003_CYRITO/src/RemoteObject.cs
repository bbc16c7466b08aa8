/*
 * Hosts shared values behind a named IPC remoting endpoint so other processes can query them.
 * CreateServer opens the channel and publishes RemoteObject in single-call mode, which creates a
 * fresh instance for every call. The properties therefore read and write static fields, so values
 * persist between calls within the server process. CreateClient registers a client channel and
 * reads IsStarted through a proxy, and CloseClient releases that channel.
 */
using System;
using System.Collections;
using System.Security.Principal;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;


namespace CYRITO
{
    public class RemoteObject : MarshalByRefObject
    {
        public const string VELTELOR_DND_CHANNEL = "VELTELOR_DND_CHANNEL", VELTELOR_DND_R_NAME = "DRATEZO";

        /// <summary>
        /// The backing field is static, so it outlives each single-call instance, and every
        /// instance in one process sees the same value.
        /// </summary>
        private static int count = 0;
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        private static string str = "";
        public string Str
        {
            get { return str; }
            set { str = value; }
        }

        private static bool isStarted = false;
        public bool IsStarted
        {
            get { return isStarted; }
            set { isStarted = value; }
        }

        private static string msgFromGateway = "";
        public string MsgFromGateway
        {
            get { return msgFromGateway; }
            set { msgFromGateway = value; }
        }

        private static IpcClientChannel clientChannel;

        public static void CreateServer()
        {
            try
            {
                // 채널 생성
                IDictionary props = new Hashtable();
                props["portName"] = VELTELOR_DND_CHANNEL;
                // Restricts connections to the identity the server runs as, named by its account
                // name.
                props["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
                IpcServerChannel ch = new IpcServerChannel(props, null);

                // 원격 호출 서비스에 채널 등록
                ChannelServices.RegisterChannel(ch,false);

                // 원격 개체 등록
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteObject), VELTELOR_DND_R_NAME, WellKnownObjectMode.SingleCall);

                Console.WriteLine("서버\u00A0시작\u00A0" + ch.GetChannelUri());

                // This is set only after both registrations succeed; if either one throws, the
                // catch leaves it false.
                isStarted = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }
            
        /// <summary>
        /// Registers the client side once, then asks the server: a proxy call reaches it only while
        /// a server process has the channel open.
        /// </summary>
        public static bool CreateClient()
        {
            string url = string.Format("ipc://{0}/{1}", VELTELOR_DND_CHANNEL, VELTELOR_DND_R_NAME);
            // The null check keeps at most one client channel registered until CloseClient clears
            // it.
            if (clientChannel == null)
            {
                clientChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(clientChannel, false);
            }
            if (RemotingConfiguration.IsWellKnownClientType(typeof(RemoteObject)) == null)
            {
                RemotingConfiguration.RegisterWellKnownClientType(typeof(RemoteObject), url);
            }
            try
            {
                // The proxy is only a reference, and the property read is the first real call, so
                // a missing server surfaces here as an exception and is reported as false.
                return ((RemoteObject)Activator.GetObject(typeof(RemoteObject), url)).IsStarted;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public static void CloseClient()
        {
            if (clientChannel != null)
            {
                // The well-known client type registration stays in place, so the next CreateClient
                // skips it and registers only a new channel.
                ChannelServices.UnregisterChannel(clientChannel);
                clientChannel = null;
            }
        }
    }
   
}
