// Stand-in for the Photon server: in-process, no network. It holds the open rooms, accepts or refuses
// connections, and lets the host have remote players join or leave the local player's room. Remote
// players run no code: RPCs meant for them are only kept in a list.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PhotonServer
{
    private static bool online = true;

    internal static readonly List<Room> rooms = new List<Room>();

    // "Server on/off": off refuses ConnectUsingSettings and drops an open connection.
    public static bool Online
    {
        get { return online; }
        set
        {
            online = value;
            if (!value)
            {
                PhotonNetwork.ConnectionLost();
            }
        }
    }

    // A remote player joins the local player's current (online) room.
    public static void Join(string playerName)
    {
        Room room = PhotonNetwork.room;
        if (room == null || PhotonNetwork.offlineMode)
        {
            Debug.Log("Photon server: " + playerName + " can't join, no online room.");
            return;
        }
        if (!room.open || (room.maxPlayers > 0 && room.playerCount >= room.maxPlayers))
        {
            Debug.Log("Photon server: " + playerName + " can't join, the room is closed or full.");
            return;
        }
        PhotonNetwork.RemotePlayerJoined(new PhotonPlayer(room.nextPlayerId++, false, playerName));
    }

    // That remote player leaves the room.
    public static void Leave(string playerName)
    {
        Room room = PhotonNetwork.room;
        if (room != null)
        {
            foreach (PhotonPlayer p in room.players)
            {
                if (!p.isLocal && p.name == playerName)
                {
                    PhotonNetwork.RemotePlayerLeft(p);
                    return;
                }
            }
        }
        Debug.Log("Photon server: no remote player " + playerName + " in the room.");
    }

    // An open, visible room of that size, not full, whose properties hold the expected ones.
    internal static Room FindRandomRoom(Hashtable expected, int maxPlayers)
    {
        foreach (Room room in rooms)
        {
            bool fits = room.open && room.visible
                && (maxPlayers == 0 || room.maxPlayers == maxPlayers)
                && (room.maxPlayers == 0 || room.playerCount < room.maxPlayers);
            if (fits && expected != null)
            {
                foreach (DictionaryEntry entry in expected)
                {
                    fits = fits && Equals(room.customProperties[entry.Key], entry.Value);
                }
            }
            if (fits)
            {
                return room;
            }
        }
        return null;
    }

    // An RPC for other clients reached the server; nobody there runs it.
    internal static void Receive(string methodName, object target)
    {
        Room room = PhotonNetwork.room;
        if (room != null && !PhotonNetwork.offlineMode)
        {
            room.forwardedRpcs.Add(methodName + " -> " + target);
        }
    }
}
