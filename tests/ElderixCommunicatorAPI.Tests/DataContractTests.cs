using System.IO;
using System.Runtime.Serialization;
using Elderix.Communicator.API;
using Xunit;

namespace ElderixCommunicatorAPI.Tests
{
    public class DataContractTests
    {
        static T RoundTrip<T>(T value)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Rewinds so ReadObject starts at the written data.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void SipSettingsKeepTheirValuesAcrossTheWire()
        {
            SipSettings sent = new SipSettings { SipSoftPhoneUsername = "4711", IsSipSoftPhoneEnabled = true, Ringtone = "Chime" };

            SipSettings received = RoundTrip(sent);

            // VideoBitRate was never set. DataContractSerializer skips constructors when reading,
            // so this default only arrives if it was written.
            Assert.Equal(VideoBitrates.Bitrate1600kbps, received.VideoBitRate);
            Assert.Equal("4711", received.SipSoftPhoneUsername);
            Assert.True(received.IsSipSoftPhoneEnabled);
            Assert.Equal("Chime", received.Ringtone);
        }
    }
}
