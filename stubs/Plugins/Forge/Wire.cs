// Stand-in for Forge Networking classic's transport: one TCP connection on this machine carrying
// length-prefixed messages, each a flat list of tagged values (the message kind first). A reader
// thread hands every message on; Networking applies it on the engine's thread at a frame's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace BeardedManStudios.Network
{
    internal enum Kind
    {
        Hello,          // client to server: join me
        Welcome,        // server to client: your player id
        Instantiate,    // first networked id, prefab path, owner id, position, rotation, receivers
        Destroy,        // networked id
        Rpc,            // networked id, method name, receivers, sender id, arguments...
        Sync,           // networked id, then field name and value pairs
        Owner,          // networked id, new owner id
        Scene,          // scene name, for clients to load
        CacheRequest,   // key
        CacheValue      // key, value
    }

    internal class Link
    {
        readonly TcpClient client;
        readonly NetworkStream stream;

        // On the server: the player at the other end, once it said Hello.
        public NetworkingPlayer Player;

        public Link(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        // Reads messages until the connection ends, then calls closed.
        public void Listen(Action<object[]> received, Action closed)
        {
            new Thread(() =>
            {
                var reader = new BinaryReader(stream);
                try
                {
                    while (true)
                        received(Decode(reader.ReadBytes(reader.ReadInt32())));
                }
                catch (Exception)
                {
                }
                closed();
            }) { IsBackground = true, Name = "Forge link" }.Start();
        }

        public void Send(params object[] message)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);
            writer.Write(0);
            foreach (object value in message)
                Write(writer, value);
            writer.Seek(0, SeekOrigin.Begin);
            writer.Write((int)body.Length - 4);
            lock (stream)
            {
                try
                {
                    stream.Write(body.GetBuffer(), 0, (int)body.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // The other end is gone; the reader reports it.
                }
            }
        }

        public void Close()
        {
            client.Close();
        }

        static void Write(BinaryWriter w, object value)
        {
            switch (value)
            {
                case null: w.Write((byte)0); break;
                case int i: w.Write((byte)1); w.Write(i); break;
                case float f: w.Write((byte)2); w.Write(f); break;
                case string s: w.Write((byte)3); w.Write(s); break;
                case bool b: w.Write((byte)4); w.Write(b); break;
                case ulong u: w.Write((byte)5); w.Write(u); break;
                case Vector3 v: w.Write((byte)6); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case Quaternion q: w.Write((byte)7); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                case Kind k: w.Write((byte)8); w.Write((byte)k); break;
                case NetworkReceivers r: w.Write((byte)9); w.Write((byte)r); break;
                default: throw new NotSupportedException("Forge stand-in: cannot send a " + value.GetType().Name);
            }
        }

        static object[] Decode(byte[] bytes)
        {
            var r = new BinaryReader(new MemoryStream(bytes));
            var values = new List<object>();
            while (r.BaseStream.Position < bytes.Length)
            {
                switch (r.ReadByte())
                {
                    case 0: values.Add(null); break;
                    case 1: values.Add(r.ReadInt32()); break;
                    case 2: values.Add(r.ReadSingle()); break;
                    case 3: values.Add(r.ReadString()); break;
                    case 4: values.Add(r.ReadBoolean()); break;
                    case 5: values.Add(r.ReadUInt64()); break;
                    case 6: values.Add(new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle())); break;
                    case 7: values.Add(new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle())); break;
                    case 8: values.Add((Kind)r.ReadByte()); break;
                    case 9: values.Add((NetworkReceivers)r.ReadByte()); break;
                    default: throw new InvalidDataException("Forge stand-in: unknown value tag");
                }
            }
            return values.ToArray();
        }
    }
}
