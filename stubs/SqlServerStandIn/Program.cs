// SqlServerStandIn: a stand-in for SQL Server, which can't run on these machines.
// The library's stored procedures belong to the database, not to this project, so none of them is
// rebuilt here. This program speaks as much of the TDS protocol as Microsoft.Data.SqlClient needs
// to log in (in plain text, or over TLS 1.2 when the client asks for encryption) and to send
// `EXEC name v1, v2, ...;` batches and RPC calls. Each call is numbered and written to the journal
// file, one JSON array a line: [number, name, values...]. A batch is answered with one row that
// echoes it: Id (the number), Procedimiento (the name), then P1..Pn, the values in their order.
// Usage: SqlServerStandIn user password journal [port]   (port 14330 when none)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Answers a SQL Server client on the loopback address only. Each connection gets its own thread,
/// which reads the prelogin, wraps the socket in TLS 1.2 if the client asks, checks the one user
/// and password given at start, and then serves batches and RPCs until the client closes. Unlike
/// SQL Server, no procedure runs. Each call is appended to the journal under one counter shared by
/// all connections. A batch is echoed back as a single row, and an RPC gets only a return status of
/// 0.
/// </summary>
public sealed class SqlServerStandIn
{
    const int PacketSize = 4096;
    static readonly Regex Exec = new Regex(@"^\s*EXEC\s+([\w.\[\]]+)(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
    static readonly Regex Literal = new Regex(@"\G(NULL\b|[-+]?\d+(\.\d*)?([eE][-+]?\d+)?)", RegexOptions.IgnoreCase);
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly string user, password, journal;
    readonly TcpListener listener;
    readonly X509Certificate2 certificate = MakeCertificate();
    readonly object journalLock = new object();
    long calls;

    public static void Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: SqlServerStandIn user password journal [port]");
            Environment.Exit(2);
        }
        var server = new SqlServerStandIn(args.Length > 3 ? int.Parse(args[3]) : 14330, args[0], args[1], args[2]);
        Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + server.Port + ", journal " + Path.GetFullPath(args[2]));
        Thread.Sleep(Timeout.Infinite);
    }

    public SqlServerStandIn(int port, string user, string password, string journal)
    {
        this.user = user;
        this.password = password;
        this.journal = journal;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    // A self-signed certificate for localhost, put in the current user's Root store in place of
    // the one an earlier start put there, so that a client of the same user trusts it.
    static X509Certificate2 MakeCertificate()
    {
        using RSA rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost, OU=SqlServerStandIn", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        X509Certificate2 certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.RemoveRange(store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, certificate.Subject, false));
        store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
        return certificate;
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                byte[] prelogin = ReadMessage(stream, out _);
                bool encrypt = PreloginEncryption(prelogin) != 0;
                // A client encryption value other than 0 is answered with 0x01 (on), and 0 with
                // 0x02 (not supported). SQL Server would answer 0 with 0, which encrypts the login
                // packet only. The version in the reply is always 16.0, whatever the client
                // expects.
                Send(stream, 0x04, PreloginReply(encrypt ? (byte)0x01 : (byte)0x02));
                if (encrypt)
                {
                    var handshake = new HandshakeStream(stream);
                    var tls = new SslStream(handshake);
                    tls.AuthenticateAsServer(new SslServerAuthenticationOptions { ServerCertificate = certificate, EnabledSslProtocols = SslProtocols.Tls12 });
                    handshake.Handshaking = false;
                    stream = tls;
                }
                if (!Login(stream, ReadMessage(stream, out _)))
                    return;
                byte[] request;
                while ((request = ReadMessage(stream, out byte type)) != null)
                {
                    // Message types other than SQL batch (0x01) and RPC (0x03), such as an
                    // attention, are read and dropped with no reply, where SQL Server answers
                    // them.
                    if (type == 0x01)
                        Batch(stream, Encoding.Unicode.GetString(request, (int)U32(request, 0), request.Length - (int)U32(request, 0)));
                    else if (type == 0x03)
                        Rpc(stream, request);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("SqlServerStandIn: connection ended: " + ex.Message);
            }
        }
    }

    // One message: the payloads of its packets up to the one whose status has the end bit.
    static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        do
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
                return null;
            type = header[0];
            var payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            message.Write(payload);
        } while ((header[1] & 0x01) == 0);
        return message.ToArray();
    }

    // A message in packets of at most PacketSize bytes, each break starting a new packet.
    static void Send(Stream stream, byte type, byte[] payload, List<int> breaks = null)
    {
        byte id = 1;
        int offset = 0;
        do
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            int cut = breaks?.Find(b => b > offset && b < offset + length) ?? 0;
            if (cut > 0)
                length = cut - offset;
            bool last = offset + length == payload.Length;
            var packet = new byte[length + 8];
            packet[0] = type;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((length + 8) >> 8);
            packet[3] = (byte)(length + 8);
            packet[6] = id++;
            Array.Copy(payload, offset, packet, 8, length);
            stream.Write(packet);
            offset += length;
        } while (offset < payload.Length);
        stream.Flush();
    }

    static int PreloginEncryption(byte[] prelogin)
    {
        for (int i = 0; prelogin[i] != 0xFF; i += 5)
            if (prelogin[i] == 0x01)
                return prelogin[prelogin[i + 1] << 8 | prelogin[i + 2]];
        return 0;
    }

    static byte[] PreloginReply(byte encryption)
    {
        // VERSION 16.0, ENCRYPTION, INSTOPT 0, THREADID, MARS 0: five options of 5 bytes, the
        // terminator, then their data.
        byte[][] data = { new byte[] { 16, 0, 0, 0, 0, 0 }, new[] { encryption }, new byte[] { 0 }, BitConverter.GetBytes(Environment.CurrentManagedThreadId), new byte[] { 0 } };
        var reply = new MemoryStream();
        int offset = data.Length * 5 + 1;
        for (int option = 0; option < data.Length; option++)
        {
            reply.Write(new[] { (byte)option, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)data[option].Length });
            offset += data[option].Length;
        }
        reply.WriteByte(0xFF);
        foreach (byte[] value in data)
            reply.Write(value);
        return reply.ToArray();
    }

    bool Login(Stream stream, byte[] login)
    {
        string name = Encoding.Unicode.GetString(login, U16(login, 40), U16(login, 42) * 2);
        var secret = new byte[U16(login, 46) * 2];
        for (int i = 0; i < secret.Length; i++)
        {
            int b = login[U16(login, 44) + i] ^ 0xA5;
            secret[i] = (byte)((b << 4 | b >> 4) & 0xFF);
        }
        var reply = new Tokens();
        // The database, language and other login fields are read past without effect, where SQL
        // Server would act on them.
        if (name != user || Encoding.Unicode.GetString(secret) != password)
        {
            reply.Error(18456, 14, "Login failed for user '" + name + "'.");
            reply.Done(0x0002, 0, 0);
            Send(stream, 0x04, reply.ToArray());
            return false;
        }
        const string program = "SqlServerStandIn";
        // The login reply carries only a collation change and a LOGINACK with a fixed TDS version
        // and program name, where SQL Server also reports the database, language and packet size.
        reply.Byte(0xE3).U16(8).Byte(7).Byte(5).Bytes(Collation).Byte(0);
        reply.Byte(0xAD).U16(10 + program.Length * 2).Byte(1).Bytes(0x74, 0x00, 0x00, 0x04).BVarChar(program).Bytes(16, 0, 0, 0);
        reply.Done(0, 0, 0);
        Send(stream, 0x04, reply.ToArray());
        return true;
    }

    // A batch `EXEC name v1, v2, ...;` is journaled and echoed as one row; any other text gets
    // error 102.
    void Batch(Stream stream, string text)
    {
        var reply = new Tokens();
        Match exec = Exec.Match(text);
        int at = 0;
        List<object> values = exec.Success ? Values(exec.Groups[2].Value, out at) : null;
        if (values == null)
        {
            string rest = exec.Success ? exec.Groups[2].Value.Substring(at) : text;
            // Any batch other than one EXEC with literal values fails here with error 102, even
            // valid T-SQL that SQL Server would run.
            reply.Error(102, 15, "Incorrect syntax near '" + rest.Trim().Split(' ', '\t', '\r', '\n')[0] + "'.");
            reply.Done(0x0002, 0xC1, 0);
            Send(stream, 0x04, reply.ToArray());
            return;
        }
        long number = Journal(exec.Groups[1].Value, values);
        values.Insert(0, exec.Groups[1].Value);
        reply.Byte(0x81).U16(values.Count + 1);
        reply.U32(0).U16(0).Byte(0x38).BVarChar("Id");
        for (int i = 0; i < values.Count; i++)
        {
            reply.U32(0).U16(0x0001);
            // Column types follow the parsed values, not the procedure's parameters: a value that
            // parsed as an integer comes back as bigint, and any other value, decimals included,
            // as nvarchar.
            if (values[i] is long)
                reply.Bytes(0x26, 0x08);
            else
                reply.Byte(0xE7).U16(values[i] is string s && s.Length > 4000 ? 0xFFFF : 8000).Bytes(Collation);
            reply.BVarChar(i == 0 ? "Procedimiento" : "P" + i);
        }
        reply.Byte(0xD1).U32((uint)number);
        foreach (object value in values)
        {
            if (value is long n)
                reply.Byte(8).Bytes(BitConverter.GetBytes(n));
            else if (value == null)
                reply.U16(0xFFFF);
            else if (((string)value).Length > 4000)
                reply.Plp((string)value);
            else
                reply.U16(((string)value).Length * 2).Bytes(Encoding.Unicode.GetBytes((string)value));
        }
        reply.Done(0x0010, 0xC1, 1);
        Send(stream, 0x04, reply.ToArray(), reply.Breaks);
    }

    // The values of an EXEC: 'text' (with '' for a quote), NULL, numbers; null when the text is
    // anything else, with at on the place where it stops making sense.
    static List<object> Values(string text, out int at)
    {
        var values = new List<object>();
        at = SkipSpace(text, 0);
        while (at < text.Length && text[at] != ';')
        {
            if (text[at] == '\'')
            {
                var value = new StringBuilder();
                int i = at + 1;
                for (; i < text.Length && (text[i] != '\'' || i + 1 < text.Length && text[i + 1] == '\''); i++)
                    value.Append(text[i] == '\'' ? text[++i] : text[i]);
                if (i == text.Length)
                    return null;
                values.Add(value.ToString());
                at = i + 1;
            }
            else
            {
                Match literal = Literal.Match(text, at);
                if (!literal.Success)
                    return null;
                values.Add(literal.Value.ToUpperInvariant() == "NULL" ? null : long.TryParse(literal.Value, out long n) ? n : literal.Value);
                at += literal.Length;
            }
            at = SkipSpace(text, at);
            if (at < text.Length && text[at] == ',')
                at = SkipSpace(text, at + 1);
            else if (at < text.Length && text[at] != ';')
                return null;
        }
        if (at < text.Length)
            at = SkipSpace(text, at + 1);
        return at == text.Length ? values : null;
    }

    static int SkipSpace(string text, int at)
    {
        while (at < text.Length && char.IsWhiteSpace(text[at]))
            at++;
        return at;
    }

    // An RPC: its name and parameters go to the journal (binary as its length); the reply is a
    // return status of 0.
    void Rpc(Stream stream, byte[] rpc)
    {
        int i = (int)U32(rpc, 0);
        int length = U16(rpc, i);
        string name = length == 0xFFFF ? "#" + U16(rpc, i + 2) : Encoding.Unicode.GetString(rpc, i + 2, length * 2);
        i += length == 0xFFFF ? 6 : 4 + length * 2;
        var values = new List<object>();
        while (i < rpc.Length)
        {
            string parameter = Encoding.Unicode.GetString(rpc, i + 1, rpc[i] * 2);
            i += 2 + rpc[i] * 2;
            byte type = rpc[i++];
            object value;
            if (type == 0x26)
            {
                int size = rpc[i + 1];
                value = size == 0 ? null : size == 1 ? rpc[i + 2] : size == 2 ? BitConverter.ToInt16(rpc, i + 2) : size == 4 ? BitConverter.ToInt32(rpc, i + 2) : BitConverter.ToInt64(rpc, i + 2);
                i += 2 + size;
            }
            else if (type == 0xA5 || type == 0xE7)
            {
                bool plp = U16(rpc, i) == 0xFFFF;
                i += type == 0xE7 ? 7 : 2;
                byte[] bytes = plp ? Plp(rpc, ref i) : U16(rpc, i) == 0xFFFF ? null : rpc[(i + 2)..(i + 2 + U16(rpc, i))];
                if (!plp)
                    i += 2 + (bytes?.Length ?? 0);
                value = bytes == null ? null : type == 0xA5 ? bytes.Length : Encoding.Unicode.GetString(bytes);
            }
            else
                throw new IOException("RPC parameter type 0x" + type.ToString("X2") + " is not handled");
            values.Add(parameter + "=" + value);
        }
        Journal(name, values);
        var reply = new Tokens();
        reply.Byte(0x79).U32(0);
        reply.Byte(0xFE).U16(0).U16(0xE0).Bytes(new byte[8]);
        Send(stream, 0x04, reply.ToArray());
    }

    static byte[] Plp(byte[] data, ref int i)
    {
        if (BitConverter.ToUInt64(data, i) == ulong.MaxValue)
        {
            i += 8;
            return null;
        }
        var bytes = new MemoryStream();
        for (i += 8; U32(data, i) != 0; i += 4 + (int)U32(data, i))
            bytes.Write(data, i + 4, (int)U32(data, i));
        i += 4;
        return bytes.ToArray();
    }

    long Journal(string name, List<object> values)
    {
        lock (journalLock)
        {
            long number = ++calls;
            var entry = new List<object> { number, name };
            entry.AddRange(values);
            File.AppendAllText(journal, JsonSerializer.Serialize(entry) + "\n");
            return number;
        }
    }

    static int U16(byte[] data, int at) => data[at] | data[at + 1] << 8;

    static uint U32(byte[] data, int at) => BitConverter.ToUInt32(data, at);

    // The tokens of a reply, little-endian.
    sealed class Tokens
    {
        readonly MemoryStream bytes = new MemoryStream();
        public readonly List<int> Breaks = new List<int>();

        // What is left of the packet that the next byte goes into.
        int Room => PacketSize - 8 - ((int)bytes.Length - (Breaks.Count > 0 ? Breaks[^1] : 0)) % (PacketSize - 8);

        public Tokens Byte(byte value) { bytes.WriteByte(value); return this; }
        public Tokens Bytes(params byte[] values) { bytes.Write(values); return this; }
        public Tokens U16(int value) => Bytes((byte)value, (byte)(value >> 8));
        public Tokens U32(uint value) => Bytes(BitConverter.GetBytes(value));
        public Tokens BVarChar(string text) => Byte((byte)text.Length).Bytes(Encoding.Unicode.GetBytes(text));
        public Tokens UsVarChar(string text) => U16(text.Length).Bytes(Encoding.Unicode.GetBytes(text));

        // nvarchar(max) text in PLP form: the length, chunks, then 0. SqlClient fails on a length
        // or a character that is split between two packets, so each goes where it fits whole.
        public Tokens Plp(string text)
        {
            byte[] data = Encoding.Unicode.GetBytes(text);
            Fit(8).Bytes(BitConverter.GetBytes((ulong)data.Length));
            for (int at = 0; at < data.Length; )
            {
                int length = Math.Min(data.Length - at, (Fit(6).Room - 4) & ~1);
                U32((uint)length).Bytes(data[at..(at + length)]);
                at += length;
            }
            return Fit(4).U32(0);
        }

        Tokens Fit(int size)
        {
            if (Room < size)
                Breaks.Add((int)bytes.Length);
            return this;
        }

        public void Error(int number, byte severity, string message)
        {
            string server = Dns.GetHostName();
            Byte(0xAA).U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            U32((uint)number).Byte(1).Byte(severity).UsVarChar(message).BVarChar(server).BVarChar("").U32(1);
        }

        public void Done(int status, int command, ulong count) => Byte(0xFD).U16(status).U16(command).Bytes(BitConverter.GetBytes(count));

        public byte[] ToArray() => bytes.ToArray();
    }

    // While the TLS handshake runs, its records travel inside TDS packets of type 0x12; after it,
    // the TLS stream goes straight over the socket.
    sealed class HandshakeStream : Stream
    {
        readonly Stream inner;
        byte[] pending = Array.Empty<byte>();
        int taken;

        public HandshakeStream(Stream inner) => this.inner = inner;

        public bool Handshaking { get; set; } = true;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!Handshaking)
                return inner.Read(buffer, offset, count);
            if (taken == pending.Length)
            {
                pending = ReadMessage(inner, out _) ?? throw new IOException("closed during the handshake");
                taken = 0;
            }
            int length = Math.Min(count, pending.Length - taken);
            Array.Copy(pending, taken, buffer, offset, length);
            taken += length;
            return length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (Handshaking)
                Send(inner, 0x12, buffer[offset..(offset + count)]);
            else
                inner.Write(buffer, offset, count);
        }

        public override void Flush() => inner.Flush();
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
