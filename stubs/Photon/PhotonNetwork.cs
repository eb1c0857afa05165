// Replacement for the Photon PUN client: PhotonNetwork, the static entry point. Offline mode runs rooms
// locally; online it talks to the in-process server stand-in (PhotonServer). Callbacks are Unity messages
// sent to every live MonoBehaviour.
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    private const int ConnectFrames = 3;

    private static bool offline;
    private static PeerState state = PeerState.PeerCreated;
    private static int connectFramesLeft;
    private static Room currentRoom;
    private static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, true, "");
    private static PhotonMono mono;
    private static int nextViewId = 1000;
    private static int roomCount;
    // Online, the lobby join and each room operation is a round trip to the server: one answer a frame, in order.
    private static readonly System.Collections.Generic.Queue<System.Action> answers = new System.Collections.Generic.Queue<System.Action>();

    public static bool isMessageQueueRunning = true;

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && state != PeerState.PeerCreated)
            {
                Debug.LogError("PhotonNetwork: can't start offline mode while connected or connecting.");
                return;
            }
            offline = value;
            currentRoom = null;
            localPlayer.ID = value ? 1 : -1;
        }
    }

    public static bool connected
    {
        get { return offline || state == PeerState.ConnectedToMaster || state == PeerState.JoinedLobby || state == PeerState.Joined; }
    }

    public static bool connecting
    {
        get { return !offline && state == PeerState.Connecting; }
    }

    public static PeerState connectionStateDetailed
    {
        get
        {
            if (offline)
            {
                return currentRoom != null ? PeerState.Joined : PeerState.ConnectedToMaster;
            }
            return state;
        }
    }

    public static bool inRoom
    {
        get { return currentRoom != null; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? currentRoom.players.ToArray() : new PhotonPlayer[] { localPlayer }; }
    }

    public static bool isMasterClient
    {
        get { return offline || (currentRoom != null && currentRoom.masterId == localPlayer.ID); }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != PeerState.PeerCreated)
        {
            Debug.LogError("PhotonNetwork: ConnectUsingSettings while already connected or connecting.");
            return false;
        }
        offlineMode = false;
        EnsureMono();
        state = PeerState.Connecting;
        connectFramesLeft = ConnectFrames;
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            bool wasInRoom = currentRoom != null;
            offlineMode = false;
            if (wasInRoom)
            {
                Engine.BroadcastToAll("OnLeftRoom");
            }
            Engine.BroadcastToAll("OnDisconnectedFromPhoton");
            return;
        }
        if (state == PeerState.PeerCreated)
        {
            return;
        }
        bool leftRoom = LeaveServerRoom();
        state = PeerState.PeerCreated;
        answers.Clear();
        if (leftRoom)
        {
            Engine.BroadcastToAll("OnLeftRoom");
        }
        Engine.BroadcastToAll("OnDisconnectedFromPhoton");
    }

    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            return false;
        }
        if (offline)
        {
            currentRoom = null;
        }
        else
        {
            LeaveServerRoom();
            state = PeerState.JoinedLobby;
        }
        Engine.BroadcastToAll("OnLeftRoom");
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanEnterRoom("CreateRoom"))
        {
            return false;
        }
        Answer(delegate
        {
            roomCount++;
            RoomOptions options = roomOptions ?? new RoomOptions();
            Room newRoom = new Room(roomName ?? "Room " + roomCount, options.maxPlayers, options.customRoomProperties);
            if (!offline)
            {
                PhotonServer.rooms.Add(newRoom);
            }
            EnterRoom(newRoom);
            Engine.BroadcastToAll("OnCreatedRoom");
            Engine.BroadcastToAll("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom"))
        {
            return false;
        }
        Answer(delegate
        {
            Room found = null;
            if (offline)
            {
                found = new Room("Offline room", expectedMaxPlayers, expectedCustomRoomProperties);
            }
            else
            {
                found = PhotonServer.FindRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);
                if (found == null)
                {
                    Engine.BroadcastToAll("OnPhotonRandomJoinFailed");
                    return;
                }
            }
            EnterRoom(found);
            Engine.BroadcastToAll("OnJoinedRoom");
        });
        return true;
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (currentRoom == null || !isMasterClient)
        {
            Debug.LogError("PhotonNetwork: InstantiateSceneObject needs the master client in a room.");
            return null;
        }
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork: no prefab named \"" + prefabName + "\" in Resources.");
            return null;
        }
        GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>())
        {
            while (PhotonView.Find(nextViewId) != null)
            {
                nextViewId++;
            }
            view.ownerId = 0;
            view.viewID = nextViewId++;
        }
        return go;
    }

    // Called by PhotonMono once a frame: gives the next answer of the server, or finishes a pending connection.
    internal static void Tick()
    {
        if (answers.Count > 0)
        {
            answers.Dequeue()();
            return;
        }
        if (state != PeerState.Connecting || --connectFramesLeft > 0)
        {
            return;
        }
        if (!PhotonServer.Online)
        {
            state = PeerState.PeerCreated;
            Engine.BroadcastToAll("OnFailedToConnectToPhoton");
            return;
        }
        state = PeerState.ConnectedToMaster;
        Engine.BroadcastToAll("OnConnectedToPhoton");
        answers.Enqueue(delegate
        {
            if (state == PeerState.ConnectedToMaster)
            {
                state = PeerState.JoinedLobby;
                Engine.BroadcastToAll("OnJoinedLobby");
            }
        });
    }

    // Offline a room operation is answered at once; online the answer comes with a later frame.
    private static void Answer(System.Action answer)
    {
        if (offline)
        {
            answer();
        }
        else
        {
            answers.Enqueue(answer);
        }
    }

    // The server stand-in went off: an open connection is lost.
    internal static void ConnectionLost()
    {
        if (!offline && connected)
        {
            Engine.BroadcastToAll("OnConnectionFail");
            Disconnect();
        }
    }

    // A remote player joined or left the current room (PhotonServer).
    internal static void RemotePlayerJoined(PhotonPlayer remote)
    {
        currentRoom.players.Add(remote);
        Engine.BroadcastToAll("OnPhotonPlayerConnected", remote);
    }

    internal static void RemotePlayerLeft(PhotonPlayer remote)
    {
        currentRoom.players.Remove(remote);
        Engine.BroadcastToAll("OnPhotonPlayerDisconnected", remote);
    }

    private static bool CanEnterRoom(string operation)
    {
        if (currentRoom != null)
        {
            Debug.LogError("PhotonNetwork: " + operation + " while in a room; leave it first.");
            return false;
        }
        if (!offline && state != PeerState.JoinedLobby && state != PeerState.ConnectedToMaster)
        {
            Debug.LogError("PhotonNetwork: " + operation + " needs a connection.");
            return false;
        }
        return true;
    }

    private static void EnterRoom(Room newRoom)
    {
        localPlayer.ID = offline ? 1 : newRoom.nextPlayerId++;
        newRoom.players.Add(localPlayer);
        if (newRoom.masterId < 1)
        {
            newRoom.masterId = localPlayer.ID;
        }
        currentRoom = newRoom;
        if (!offline)
        {
            state = PeerState.Joined;
        }
    }

    // Leaves the online room (the server closes it: remote players run no code). True if there was one.
    private static bool LeaveServerRoom()
    {
        if (currentRoom == null)
        {
            return false;
        }
        PhotonServer.rooms.Remove(currentRoom);
        currentRoom = null;
        localPlayer.ID = -1;
        return true;
    }

    private static void EnsureMono()
    {
        if (mono == null)
        {
            GameObject go = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(go);
            mono = go.AddComponent<PhotonMono>();
        }
    }
}

// The hidden object whose Update drives PhotonNetwork (pending connections).
internal class PhotonMono : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.Tick();
    }
}
