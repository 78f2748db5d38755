/*
 * StartDownload blocks the calling thread while it connects, sends the request, consumes the
 * response headers and parses Content-Length. Reader then counts the body bytes it hands out, and
 * FileDownloadComplete and AvailableBytes compare that count with Content-Length.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO;

/// <summary>
/// Downloads over a raw socket: it sends an HTTP/1.1 GET (on port 80 unless the host names one)
/// and leaves the body unread for the caller through Reader.
/// </summary>
public class StreamingDownloader : IDisposable
{
    private uint contentLength;
    private int read;
    private NetworkStream networkStream;
    private Socket client;

    private string host = "serwer.com";
    private string uri = "/path/file.ext";

    public StreamingDownloader(string host, string uri, bool startDownload = true)
    {
        UnityEngine.Debug.Log(uri);
        this.host = host;
        this.uri = uri;

        if (startDownload)
        {
            // A failed start closes the socket here, since the caller gets no object to dispose.
            try
            {
                StartDownload();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
    }

    private AutoResetEvent autoEvent = new AutoResetEvent(false);
    public BinaryReaderWithCounter Reader { get; private set; }

    public void StartDownload()
    {
        // A second call does nothing, so each instance sends its request at most once.
        if (client != null)
        {
            return;
        }

        // Only spaces are escaped in the path. Connection: close asks the server to end the stream
        // after the body.
        string headers = "GET " + uri.Replace(" ", "%20") + " HTTP/1.1\r\nHost: " + host +
                         "\r\nUser-Agent: undefined\r\nConnection: close\r\n\r\n";

        client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

        // The host may carry a port (host:port); port 80 otherwise.
        Uri address = new Uri("http://" + host);
        IPAddress ipAddress;
        // A host name resolves to its first IPv4 address, to match the InterNetwork socket.
        if (!IPAddress.TryParse(address.Host, out ipAddress))
        {
            ipAddress = Array.Find(Dns.GetHostAddresses(address.Host), a => a.AddressFamily == AddressFamily.InterNetwork);
        }

        EndPoint remoteEP = new IPEndPoint(ipAddress, address.Port);
        SocketAsyncEventArgs args = new SocketAsyncEventArgs();
        args.RemoteEndPoint = remoteEP;
        args.Completed += SocketEventArgOnCompleted;

        bool pending = client.ConnectAsync(args);

        // ConnectAsync returns false when it completed synchronously, and in that case Completed
        // is not raised, so waiting would never end.
        if (pending == true)
        {
            // Wait for the Completed event.
            autoEvent.WaitOne();
        }

        SocketError success = args.SocketError;

        if (success != SocketError.Success)
        {
            throw new SocketException((int)success);
        }

        client.ReceiveBufferSize = 1024;
        networkStream = new NetworkStream(client);
        // A read that waits more than one second for data throws an IOException.
        networkStream.ReadTimeout = 1000;

        byte[] data = Encoding.UTF8.GetBytes(headers);
        networkStream.Write(data, 0, data.Length);

        // Header characters are read through ReadChar, which is not overridden, so they do not
        // count toward Reader.Read; the count starts at the body.
        Reader = new BinaryReaderWithCounter(networkStream, Encoding.UTF8);

        string headerstr = string.Empty;
        string line;
        // Each header line is read up to its CR, and the following LF is read and dropped. The
        // blank line that ends the headers stops the loop.
        do
        {
            line = string.Empty;
            char symbol = '\0';
            while (true)
            {
                symbol = Reader.ReadChar();

                if (symbol == '\r')
                {
                    break;
                }
                else
                    line += symbol;
            }

            symbol = Reader.ReadChar();

            headerstr += line + "\r\n";
        } while (line.Length > 0);

        UnityEngine.Debug.Log(headerstr);

        Regex rx = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
        // Takes the digits after "Content-Length:" and one whitespace character, ignoring case.
        // Without that header the match is empty and uint.Parse throws a FormatException.
        contentLength = uint.Parse(rx.Match(headerstr).Value);
    }

    private void SocketEventArgOnCompleted(object sender, SocketAsyncEventArgs socketAsyncEventArgs)
    {
        autoEvent.Set();
    }

    public bool FileDownloadComplete
    {
        get { return Reader.Read == contentLength; }
    }

    public long AvailableBytes
    {
        // Body bytes not yet counted; for example, a length of 100 after 40 bytes read gives 60.
        get { return contentLength - Reader.Read; }
    }

    public void Dispose()
    {
        if (client != null)
        {
            client.Close();
        }
    }

    /// <summary>
    /// Tracks how many bytes the overridden read methods have returned; other BinaryReader methods,
    /// such as ReadChar or ReadInt16, are not counted.
    /// </summary>
    public class BinaryReaderWithCounter : BinaryReader
    {
        private long read;
        private Encoding encoding;

        public BinaryReaderWithCounter(Stream input) : base(input)
        {
            encoding = Encoding.UTF8;
        }

        public BinaryReaderWithCounter(Stream input, Encoding encoding) : base(input, encoding)
        {
            this.encoding = encoding;
        }

        public long Read
        {
            get { return read; }
        }

        public override byte ReadByte()
        {
            read++;
            return base.ReadByte();
        }

        public override float ReadSingle()
        {
            read += 4;
            return base.ReadSingle();
        }

        public override byte[] ReadBytes(int count)
        {
            // Counts the bytes returned, which are fewer than asked at the end of the stream.
            var result = base.ReadBytes(count);
            read += result.Length;
            return result;
        }

        public override string ReadString()
        {
            var result = base.ReadString();
            // Adds the encoded length of the returned text, for example 3 for "abc" in UTF-8.
            read += encoding.GetBytes(result).Length;

            return result;
        }

        public override int ReadInt32()
        {
            read += 4;
            return base.ReadInt32();
        }
    }
}
