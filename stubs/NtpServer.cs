// Stand-in for an NTP server, for the tests of the daily grant: it answers each 48-byte client
// request with the current UTC time until it is stopped. The game does not use it.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class NtpServer
{
    private UdpClient udp;
    private Thread thread;

    public NtpServer(string host, int port)
    {
        udp = new UdpClient(new IPEndPoint(IPAddress.Parse(host), port));
        thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                IPEndPoint client = null;
                byte[] request = udp.Receive(ref client);
                if (request.Length != 48)
                {
                    continue;
                }
                byte[] reply = new byte[48];
                reply[0] = 0x1C; // LI = 0, VN = 3, Mode = 4 (Server Mode)
                // Transmit timestamp: seconds since 1900 and their fraction, big-endian.
                long ticks = (DateTime.UtcNow - new DateTime(1900, 1, 1)).Ticks;
                BinaryPrimitives.WriteUInt32BigEndian(reply.AsSpan(40), (uint)(ticks / TimeSpan.TicksPerSecond));
                BinaryPrimitives.WriteUInt32BigEndian(reply.AsSpan(44), (uint)(((ulong)(ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond));
                udp.Send(reply, reply.Length, client);
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
            // Stopped.
        }
    }

    public void Stop()
    {
        udp.Close();
        thread.Join();
    }
}
