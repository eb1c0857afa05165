// Stand-in for the Photon server: its own process on this machine (`dotnet run --project host -- PhotonServer`),
// listening at the PHOTON_SERVER address until its standard input ends. It keeps the connected clients and the
// rooms (players in join order with a per-room ID from 1, the master: the earliest remaining player, the
// properties, the buffered events in order) and relays what the clients send; it makes up no client's answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class PhotonServer
{
    private class Client
    {
        public TcpClient tcp;
        public Stream stream;
        public string name = "";
        public int id;
        public ServerRoom room;
    }

    private class ServerRoom
    {
        public string name;
        public int maxPlayers;
        public bool open = true;
        public Hashtable properties;
        public int nextPlayerId = 1;
        public readonly List<Client> players = new List<Client>();
        public readonly List<object[]> buffered = new List<object[]>();
    }

    // Every message is handled under this lock, so each client gets the room's news in one order.
    private static readonly object gate = new object();
    private static readonly List<Client> clients = new List<Client>();
    private static readonly List<ServerRoom> rooms = new List<ServerRoom>();
    private static int roomCount;

    public static int Run()
    {
        IPEndPoint endPoint = PhotonWire.ServerEndPoint();
        TcpListener listener = new TcpListener(endPoint);
        try
        {
            listener.Start();
        }
        catch (SocketException e)
        {
            Console.WriteLine("Photon server stand-in: can't listen on " + endPoint + ": " + e.Message);
            return 1;
        }
        Console.WriteLine("Photon server stand-in listening on " + endPoint);
        new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        while (Console.ReadLine() != null)
        {
        }
        listener.Stop();
        lock (gate)
        {
            foreach (Client client in clients)
            {
                client.tcp.Close();
            }
        }
        return 0;
    }

    private static void Accept(TcpListener listener)
    {
        while (true)
        {
            TcpClient tcp;
            try
            {
                tcp = listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            tcp.NoDelay = true;
            Client client = new Client { tcp = tcp, stream = tcp.GetStream() };
            lock (gate)
            {
                clients.Add(client);
            }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    // Reads the client's messages until its connection closes, which counts as leaving its room.
    private static void Serve(Client client)
    {
        try
        {
            byte[] body;
            while ((body = PhotonWire.Receive(client.stream)) != null)
            {
                object[] message = PhotonWire.Decode(body);
                lock (gate)
                {
                    Handle(client, message);
                }
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        lock (gate)
        {
            Leave(client);
            clients.Remove(client);
            client.tcp.Close();
        }
    }

    private static void Handle(Client client, object[] m)
    {
        ServerRoom room = client.room;
        switch ((string)m[0])
        {
            case "name":
                client.name = (string)m[1];
                break;
            case "lobby":
                Send(client, "lobby");
                break;
            case "create":
                room = new ServerRoom { name = (string)m[1] ?? "Room " + ++roomCount, maxPlayers = (int)m[2], properties = (Hashtable)m[3] };
                rooms.Add(room);
                Enter(client, room, true);
                break;
            case "random":
                room = rooms.Find(r => Fits(r, (Hashtable)m[1], (int)m[2]));
                if (room == null)
                {
                    Send(client, "randomfailed");
                }
                else
                {
                    Enter(client, room, false);
                }
                break;
            case "leave":
                Leave(client);
                break;
            case "open":
                if (room != null)
                {
                    room.open = (bool)m[1];
                }
                break;
            case "rpc":
                if (room != null)
                {
                    Relay(client, room, (int)m[3], (int)m[4], new object[] { "rpc", client.id, m[1], m[2], m[5] });
                }
                break;
            case "inst":
                if (room != null)
                {
                    Relay(client, room, (int)PhotonTargets.OthersBuffered, 0, new object[] { "inst", client.id, m[1], m[2], m[3], m[4] });
                }
                break;
        }
    }

    // An open room of that size, not full, whose properties hold the expected ones.
    private static bool Fits(ServerRoom room, Hashtable expected, int maxPlayers)
    {
        bool fits = room.open
            && (maxPlayers == 0 || room.maxPlayers == maxPlayers)
            && (room.maxPlayers == 0 || room.players.Count < room.maxPlayers);
        if (expected != null)
        {
            foreach (DictionaryEntry entry in expected)
            {
                fits = fits && room.properties != null && Equals(room.properties[entry.Key], entry.Value);
            }
        }
        return fits;
    }

    // The player gets the room's state, then its buffered events in order; the others hear that it joined.
    private static void Enter(Client client, ServerRoom room, bool created)
    {
        client.id = room.nextPlayerId++;
        client.room = room;
        room.players.Add(client);
        int[] ids = room.players.ConvertAll(p => p.id).ToArray();
        object[] names = room.players.ConvertAll(p => (object)p.name).ToArray();
        Send(client, "joined", room.name, room.maxPlayers, room.properties, ids, names, room.players[0].id, client.id, created);
        foreach (object[] buffered in room.buffered)
        {
            Send(client, buffered);
        }
        SendOthers(room, client, "entered", client.id, client.name);
    }

    // The others hear who left and who the master is now; an empty room goes.
    private static void Leave(Client client)
    {
        ServerRoom room = client.room;
        if (room == null)
        {
            return;
        }
        room.players.Remove(client);
        client.room = null;
        if (room.players.Count == 0)
        {
            rooms.Remove(room);
            return;
        }
        SendOthers(room, client, "left", client.id, room.players[0].id);
    }

    // Sends an event to the players that the target names (a player ID when target is -1), keeping it for
    // later joiners when buffered.
    private static void Relay(Client sender, ServerRoom room, int target, int targetPlayer, object[] message)
    {
        PhotonTargets targets = (PhotonTargets)target;
        if (targets == PhotonTargets.AllBuffered || targets == PhotonTargets.OthersBuffered || targets == PhotonTargets.AllBufferedViaServer)
        {
            room.buffered.Add(message);
        }
        foreach (Client player in room.players)
        {
            bool to;
            switch (target < 0 ? (PhotonTargets?)null : targets)
            {
                case null:
                    to = player.id == targetPlayer;
                    break;
                case PhotonTargets.MasterClient:
                    to = player == room.players[0];
                    break;
                case PhotonTargets.AllViaServer:
                case PhotonTargets.AllBufferedViaServer:
                    to = true;
                    break;
                default:
                    to = player != sender;
                    break;
            }
            if (to)
            {
                Send(player, message);
            }
        }
    }

    private static void SendOthers(ServerRoom room, Client sender, params object[] message)
    {
        foreach (Client player in room.players)
        {
            if (player != sender)
            {
                Send(player, message);
            }
        }
    }

    // A broken connection is noticed and cleaned up by its own reading thread.
    private static void Send(Client client, params object[] message)
    {
        try
        {
            PhotonWire.Send(client.stream, message);
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }
}
