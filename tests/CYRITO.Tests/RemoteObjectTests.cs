using System;
using CYRITO;
using Xunit;

namespace CYRITO.Tests
{
    public class RemoteObjectTests
    {
        /// <summary>
        /// Runs inside the gateway domain through DoCallBack, which returns nothing, so the
        /// server's values come back as that domain's data.
        /// </summary>
        static void ReadServerValues()
        {
            RemoteObject server = new RemoteObject();
            AppDomain.CurrentDomain.SetData("Str", server.Str);
            AppDomain.CurrentDomain.SetData("Count", server.Count);
        }

        [Fact]
        public void ClientInAnotherDomainReachesTheServersValues()
        {
            AppDomain gateway = AppDomain.CreateDomain("gateway", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                gateway.DoCallBack(RemoteObject.CreateServer);
                Assert.True(RemoteObject.CreateClient());

                RemoteObject client = new RemoteObject { Str = "userinfo_changed", Count = 7 };
                gateway.DoCallBack(ReadServerValues);
                Assert.Equal("userinfo_changed", gateway.GetData("Str"));
                Assert.Equal(7, gateway.GetData("Count"));
                Assert.Equal("", client.MsgFromGateway);
            }
            finally
            {
                RemoteObject.CloseClient();
                AppDomain.Unload(gateway);
            }
        }

        [Fact]
        public void CreateClientAnswersFalseWithoutServer()
        {
            // With no server domain, CreateClient answers false, and CloseClient is still called
            // after it.
            Assert.False(RemoteObject.CreateClient());
            RemoteObject.CloseClient();
        }
    }
}
