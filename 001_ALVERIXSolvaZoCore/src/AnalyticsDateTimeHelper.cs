/*
 * Supplies a network-corrected current UTC time for analytics timestamps. The first GetDateTime
 * call asks an NTP server over UDP through GetNetworkTimeAsync and stores the difference between
 * the local clock and the server's time. Later calls subtract that stored offset from
 * DateTime.UtcNow without contacting the server again. If the query fails, the offset stays at its
 * default of zero, so results fall back to the plain local UTC clock.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class AnalyticsDateTimeHelper
    {
        /// <summary>
        /// Local UTC minus server time; it is positive when the local clock runs ahead.
        /// </summary>
        static TimeSpan _timeSpan;
        static bool _initialized;
        
        // https://www.ntppool.org/en/use.html
        static readonly string NtpServer = new Uri(WebServiceUrl.Map("https://pool.ntp.org")).Host;
        const int NtpPort = 123;
        const int NtpDataLength = 48;

        private static async Task<bool> InitializeTimeOffset()
        {
            try
            {
                DateTime ntpTime = await GetNetworkTimeAsync().ConfigureAwait(false);
                // Example: local 12:00:05 against server 12:00:00 stores +5 s, which GetDateTime
                // later subtracts from each reading.
                _timeSpan = DateTime.UtcNow - ntpTime;
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"Error retrieving NTP time: {ex}");
                return false;
            }
        }

        public static async Task<DateTime> GetDateTime()
        {
            if (!_initialized)
            {
                if (await InitializeTimeOffset().ConfigureAwait(false))
                {
                    _initialized = true;
                }
                else
                {
                    // Marked initialized even on failure, so a failed lookup is not retried on
                    // later calls.
                    _initialized = true;
                    Debug.LogError($"Cannot get time from NTP server");
                    return DateTime.UtcNow;
                }
            }

            return DateTime.UtcNow - _timeSpan;
        }

        /// <summary>
        /// Returns the local UTC clock with no NTP offset applied.
        /// </summary>
        public static DateTime GetDataTimeLocal()
        {
            return DateTime.UtcNow;
        }
        
        private static async Task<DateTime> GetNetworkTimeAsync()
        {
            IPAddress[] ntpServerAddresses = await Dns.GetHostAddressesAsync(NtpServer).ConfigureAwait(false);
            // Only the first resolved address is tried.
            IPEndPoint ntpEndPoint = new IPEndPoint(ntpServerAddresses[0], NtpPort);

            using (Socket socket = new Socket(ntpEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = 5000;
                socket.SendTimeout = 5000;

                // The same 48-byte buffer is sent as the request and then overwritten in place by
                // the reply.
                byte[] ntpData = new byte[NtpDataLength];
                ntpData[0] = 0x1B;

                await socket.SendToAsync(new ArraySegment<byte>(ntpData), SocketFlags.None, ntpEndPoint).ConfigureAwait(false);
                Task<int> receiveTask = socket.ReceiveAsync(new ArraySegment<byte>(ntpData), SocketFlags.None);
                // The async receive is raced against a delay equal to ReceiveTimeout (5000 ms). If
                // the delay finishes first, a TimeoutException is thrown, which
                // InitializeTimeOffset catches and logs.
                if (await Task.WhenAny(receiveTask, Task.Delay(socket.ReceiveTimeout)).ConfigureAwait(false) != receiveTask)
                {
                    throw new TimeoutException("NTP server did not reply in time");
                }
                await receiveTask.ConfigureAwait(false);

                // Bytes 40–47 of an NTP reply are the transmit timestamp: 32-bit seconds and a
                // 32-bit fraction since 1900, in network byte order, hence the swap below.
                ulong intPart = BitConverter.ToUInt32(ntpData, 40);
                ulong fractPart = BitConverter.ToUInt32(ntpData, 44);

                intPart = SwapEndianness(intPart);
                fractPart = SwapEndianness(fractPart);

                // The fraction is in units of 1/2^32 s and is scaled to milliseconds; for example,
                // a fraction of 0x80000000 adds 500 ms.
                ulong milliseconds = (intPart * 1000ul) + (fractPart * 1000ul / 0x100000000L);
                DateTime networkTime = new DateTime(1900, 1, 1).AddMilliseconds((long)milliseconds);

                return networkTime;
            }
        }

        /// <summary>
        /// Reverses the four low bytes, so 0x11223344 becomes 0x44332211; bits above the low 32 are
        /// dropped.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) + ((x & 0x0000ff00) << 8) + ((x & 0x00ff0000) >> 8) + ((x & 0xff000000) >> 24));
        }
    }
}
