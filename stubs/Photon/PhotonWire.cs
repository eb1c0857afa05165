// Replacement for the Photon PUN client and server: how the client and the server stand-in reach each other
// (the PHOTON_SERVER setting) and what travels between them. A message is an array of values, written with a
// length in front; each value carries a tag for its type (the types that the game's RPCs send).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Has no counterpart in PUN, which speaks Photon's own binary protocol. Here each message goes
/// over TCP as one frame: a four-byte length in front, then the tagged values.
/// </summary>
internal static class PhotonWire
{
    /// <summary>
    /// 5055 is Photon's usual UDP port. This stub listens for TCP on it.
    /// </summary>
    public const string DefaultServer = "localhost:5055";

    // PHOTON_SERVER as host:port, by default this machine and one port.
    public static IPEndPoint ServerEndPoint()
    {
        string setting = Environment.GetEnvironmentVariable("PHOTON_SERVER");
        if (string.IsNullOrEmpty(setting))
        {
            setting = DefaultServer;
        }
        int colon = setting.LastIndexOf(':');
        IPAddress[] addresses = Dns.GetHostAddresses(setting.Substring(0, colon));
        IPAddress address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
        return new IPEndPoint(address, int.Parse(setting.Substring(colon + 1)));
    }

    public static void Send(Stream stream, params object[] message)
    {
        MemoryStream body = new MemoryStream();
        Write(new BinaryWriter(body), message);
        byte[] frame = new byte[4 + body.Length];
        BitConverter.GetBytes((int)body.Length).CopyTo(frame, 0);
        body.ToArray().CopyTo(frame, 4);
        stream.Write(frame, 0, frame.Length);
    }

    // The next message as it came, or null when the connection has ended. The client reads on its own thread
    // and decodes on the game's (a player is looked up in the room).
    public static byte[] Receive(Stream stream)
    {
        byte[] length = ReadExactly(stream, 4);
        return length == null ? null : ReadExactly(stream, BitConverter.ToInt32(length, 0));
    }

    public static object[] Decode(byte[] body)
    {
        return (object[])Read(new BinaryReader(new MemoryStream(body)));
    }

    private static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0)
            {
                return null;
            }
            read += n;
        }
        return buffer;
    }

    private static void Write(BinaryWriter w, object value)
    {
        switch (value)
        {
            case null: w.Write('n'); break;
            case int i: w.Write('i'); w.Write(i); break;
            case float f: w.Write('f'); w.Write(f); break;
            case bool b: w.Write('b'); w.Write(b); break;
            case string s: w.Write('s'); w.Write(s); break;
            case Vector2 v: w.Write('2'); w.Write(v.x); w.Write(v.y); break;
            case Vector3 v: w.Write('3'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
            case Quaternion q: w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
            case PhotonPlayer p: w.Write('p'); w.Write(p.ID); break;
            case int[] ints:
                w.Write('I');
                w.Write(ints.Length);
                foreach (int i in ints)
                {
                    w.Write(i);
                }
                break;
            case object[] items:
                w.Write('a');
                w.Write(items.Length);
                foreach (object item in items)
                {
                    Write(w, item);
                }
                break;
            case Dictionary<int, int> links:
                w.Write('D');
                w.Write(links.Count);
                foreach (KeyValuePair<int, int> link in links)
                {
                    w.Write(link.Key);
                    w.Write(link.Value);
                }
                break;
            case Hashtable table:
                w.Write('h');
                w.Write(table.Count);
                foreach (DictionaryEntry entry in table)
                {
                    Write(w, entry.Key);
                    Write(w, entry.Value);
                }
                break;
            default:
                // Only the types listed above can be sent. Photon's serializer also handles
                // others, such as byte, long, double and arrays of them.
                throw new ArgumentException("Photon can't send a value of type " + value.GetType());
        }
    }

    private static object Read(BinaryReader r)
    {
        char tag = r.ReadChar();
        int count;
        switch (tag)
        {
            case 'n': return null;
            case 'i': return r.ReadInt32();
            case 'f': return r.ReadSingle();
            case 'b': return r.ReadBoolean();
            case 's': return r.ReadString();
            case '2': return new Vector2(r.ReadSingle(), r.ReadSingle());
            case '3': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 'q': return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            case 'p': return PhotonNetwork.PlayerWithId(r.ReadInt32());
            case 'I':
                int[] ints = new int[r.ReadInt32()];
                for (int i = 0; i < ints.Length; i++)
                {
                    ints[i] = r.ReadInt32();
                }
                return ints;
            case 'a':
                object[] items = new object[r.ReadInt32()];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = Read(r);
                }
                return items;
            case 'D':
                Dictionary<int, int> links = new Dictionary<int, int>();
                for (count = r.ReadInt32(); count > 0; count--)
                {
                    links.Add(r.ReadInt32(), r.ReadInt32());
                }
                return links;
            case 'h':
                ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
                for (count = r.ReadInt32(); count > 0; count--)
                {
                    table[Read(r)] = Read(r);
                }
                return table;
            default:
                throw new InvalidDataException("Photon: unknown value tag " + tag);
        }
    }
}
