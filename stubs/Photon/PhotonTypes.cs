// Replacement for the Photon PUN client: its small types (players, rooms, room options, lobby, peer
// states, the serialization stream and Photon's Hashtable).
using System;
using System.Collections.Generic;

public class PhotonPlayer
{
    public PhotonPlayer(int id, bool isLocal, string name)
    {
        ID = id;
        this.isLocal = isLocal;
        this.name = name;
    }

    public int ID { get; internal set; }
    public string name { get; set; }
    public bool isLocal { get; private set; }

    public override string ToString()
    {
        return "#" + ID + " '" + name + "'";
    }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId;
    private bool isOpen = true;

    internal Room(string name, int maxPlayers, ExitGames.Client.Photon.Hashtable customProperties)
    {
        this.name = name;
        this.maxPlayers = maxPlayers;
        this.customProperties = new ExitGames.Client.Photon.Hashtable();
        if (customProperties != null)
        {
            foreach (System.Collections.DictionaryEntry entry in customProperties)
            {
                this.customProperties[entry.Key] = entry.Value;
            }
        }
    }

    public string name { get; private set; }
    public int maxPlayers { get; set; }
    public ExitGames.Client.Photon.Hashtable customProperties { get; private set; }

    // A change goes to the server, which keeps it for matchmaking.
    public bool open
    {
        get { return isOpen; }
        set { isOpen = value; PhotonNetwork.RoomOpenChanged(this); }
    }

    public int playerCount
    {
        get { return players.Count; }
    }
}

public class RoomOptions
{
    public int maxPlayers;
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

/// <summary>
/// Has no name or lobby type in this stub, unlike PUN's TypedLobby.
/// </summary>
public class TypedLobby
{
}

/// <summary>
/// Only a few of PUN's peer states exist here.
/// </summary>
public enum PeerState
{
    PeerCreated,
    Connecting,
    ConnectedToMaster,
    JoinedLobby,
    Joined
}

// Written by the owner (SendNext), read in the same order elsewhere (ReceiveNext).
public class PhotonStream
{
    private readonly List<object> values;
    private int readIndex;

    public PhotonStream(bool write, object[] incomingData = null)
    {
        isWriting = write;
        values = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        if (!isWriting)
        {
            // This stub throws here, where PUN logs an error and drops the value.
            throw new InvalidOperationException("PhotonStream: SendNext on a reading stream.");
        }
        values.Add(obj);
    }

    public object ReceiveNext()
    {
        if (isWriting)
        {
            // This stub throws here, where PUN logs an error and returns null.
            throw new InvalidOperationException("PhotonStream: ReceiveNext on a writing stream.");
        }
        if (readIndex >= values.Count)
        {
            throw new InvalidOperationException("PhotonStream: read past the end of the stream.");
        }
        return values[readIndex++];
    }

    public object[] ToArray()
    {
        return values.ToArray();
    }
}

namespace ExitGames.Client.Photon
{
    public class Hashtable : System.Collections.Hashtable
    {
    }
}
