// Replacement for the Photon PUN client: PhotonNetwork, the static entry point. Offline mode runs rooms
// locally; online it talks to the server stand-in (PhotonServer, its own process) at the PHOTON_SERVER address.
// What arrives is handled once a frame (PhotonMono) while isMessageQueueRunning is true. Callbacks are Unity
// messages sent to every live MonoBehaviour.
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    private static bool offline;
    private static PeerState state = PeerState.PeerCreated;
    private static Room currentRoom;
    private static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, true, "");
    private static PhotonMono mono;
    private static int nextViewId = 1000;
    private static int roomCount;
    private const int AnswerTimeout = 2000;

    // The connection to the server: its socket, the connect still under way, and what its reading thread received
    // (an empty message when the connection ended).
    private static TcpClient socket;
    private static Task connectTask;
    private static bool connectSeen;
    private static ConcurrentQueue<byte[]> inbox;
    // The server's answers to the lobby join and the room operations still to come, and the frame of the last ask.
    private static int answersAwaited;
    private static int askFrame;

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
        set
        {
            if (value != localPlayer.name)
            {
                localPlayer.name = value;
                Send("name", value);
            }
        }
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
        socket = new TcpClient { NoDelay = true };
        connectSeen = false;
        try
        {
            connectTask = socket.ConnectAsync(PhotonWire.ServerEndPoint());
        }
        catch (SocketException e)
        {
            connectTask = Task.FromException(e);
        }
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
        // The server counts a closed connection as leaving the room.
        socket.Close();
        socket = null;
        inbox = null;
        answersAwaited = 0;
        state = PeerState.PeerCreated;
        bool leftRoom = currentRoom != null;
        currentRoom = null;
        localPlayer.ID = -1;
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
        currentRoom = null;
        if (!offline)
        {
            Send("leave");
            localPlayer.ID = -1;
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
        RoomOptions options = roomOptions ?? new RoomOptions();
        if (!offline)
        {
            Ask("create", roomName, options.maxPlayers, options.customRoomProperties ?? new Hashtable());
            return true;
        }
        roomCount++;
        EnterOfflineRoom(new Room(roomName ?? "Room " + roomCount, options.maxPlayers, options.customRoomProperties));
        Engine.BroadcastToAll("OnCreatedRoom");
        Engine.BroadcastToAll("OnJoinedRoom");
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom"))
        {
            return false;
        }
        if (!offline)
        {
            Ask("random", expectedCustomRoomProperties ?? new Hashtable(), (int)expectedMaxPlayers);
            return true;
        }
        EnterOfflineRoom(new Room("Offline room", expectedMaxPlayers, expectedCustomRoomProperties));
        Engine.BroadcastToAll("OnJoinedRoom");
        return true;
    }

    // The master makes a room object: here with new view IDs, and on every other client in the room (one that
    // joins later too) the same prefab at the same place with the same view IDs.
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (currentRoom == null || !isMasterClient)
        {
            Debug.LogError("PhotonNetwork: InstantiateSceneObject needs the master client in a room.");
            return null;
        }
        GameObject go = Spawn(prefabName, position, rotation, null);
        if (go != null && !offline)
        {
            PhotonView[] views = go.GetComponentsInChildren<PhotonView>();
            Send("inst", prefabName, position, rotation, System.Array.ConvertAll(views, v => v.viewID));
        }
        return go;
    }

    private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int[] viewIds)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork: no prefab named \"" + prefabName + "\" in Resources.");
            return null;
        }
        GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>();
        for (int i = 0; i < views.Length; i++)
        {
            while (viewIds == null && PhotonView.Find(nextViewId) != null)
            {
                nextViewId++;
            }
            views[i].ownerId = 0;
            views[i].viewID = viewIds != null && i < viewIds.Length ? viewIds[i] : nextViewId++;
        }
        return go;
    }

    // An RPC for other clients goes to the server, which passes it on as the target says (-1: to targetPlayer).
    internal static void SendRpc(int viewId, string methodName, int target, int targetPlayer, object[] args)
    {
        if (currentRoom == null)
        {
            Debug.Log("PhotonNetwork: RPC " + methodName + " can only be sent in a room.");
            return;
        }
        Send("rpc", viewId, methodName, target, targetPlayer, args);
    }

    // A player of the current room by ID (arriving messages name players by their IDs).
    internal static PhotonPlayer PlayerWithId(int id)
    {
        if (id == localPlayer.ID)
        {
            return localPlayer;
        }
        PhotonPlayer found = currentRoom == null ? null : currentRoom.players.Find(p => p.ID == id);
        return found ?? new PhotonPlayer(id, false, "");
    }

    // The room was opened or closed here: the server keeps it for matchmaking.
    internal static void RoomOpenChanged(Room changed)
    {
        if (changed == currentRoom && !offline)
        {
            Send("open", changed.open);
        }
    }

    // Called by PhotonMono once a frame: finishes a pending connection, then handles what arrived, in order,
    // while the message queue runs.
    internal static void Tick()
    {
        if (state == PeerState.Connecting)
        {
            // The answer to a connect comes with a later frame than the one that asked.
            if (!connectSeen || !SpinWait.SpinUntil(() => connectTask.IsCompleted, AnswerTimeout))
            {
                connectSeen = true;
                return;
            }
            if (!socket.Connected)
            {
                socket.Close();
                socket = null;
                state = PeerState.PeerCreated;
                Engine.BroadcastToAll("OnFailedToConnectToPhoton");
                return;
            }
            StartReading();
            state = PeerState.ConnectedToMaster;
            Send("name", localPlayer.name);
            Ask("lobby");
            Engine.BroadcastToAll("OnConnectedToPhoton");
            return;
        }
        ConcurrentQueue<byte[]> queue = inbox;
        byte[] body;
        while (isMessageQueueRunning && queue == inbox && queue != null)
        {
            if (!queue.TryDequeue(out body))
            {
                // An answer asked for in an earlier frame is waited for (the host runs frames faster than real time).
                if (answersAwaited == 0 || Time.frameCount <= askFrame || !SpinWait.SpinUntil(() => !queue.IsEmpty, AnswerTimeout))
                {
                    break;
                }
                continue;
            }
            if (body.Length == 0)
            {
                Engine.BroadcastToAll("OnConnectionFail");
                Disconnect();
                return;
            }
            Handle(PhotonWire.Decode(body));
        }
    }

    private static void StartReading()
    {
        ConcurrentQueue<byte[]> queue = new ConcurrentQueue<byte[]>();
        inbox = queue;
        Stream stream = socket.GetStream();
        new Thread(() =>
        {
            try
            {
                byte[] body;
                while ((body = PhotonWire.Receive(stream)) != null)
                {
                    queue.Enqueue(body);
                }
            }
            catch (IOException)
            {
            }
            catch (System.ObjectDisposedException)
            {
            }
            queue.Enqueue(new byte[0]);
        }) { IsBackground = true }.Start();
    }

    // One message from the server (PhotonServer.Handle says what each is).
    private static void Handle(object[] m)
    {
        string kind = (string)m[0];
        if (kind == "lobby" || kind == "randomfailed" || kind == "joined")
        {
            answersAwaited--;
        }
        if (kind == "lobby")
        {
            if (state == PeerState.ConnectedToMaster)
            {
                state = PeerState.JoinedLobby;
                Engine.BroadcastToAll("OnJoinedLobby");
            }
            return;
        }
        if (kind == "randomfailed")
        {
            Engine.BroadcastToAll("OnPhotonRandomJoinFailed");
            return;
        }
        if (kind == "joined")
        {
            Room joined = new Room((string)m[1], (int)m[2], (Hashtable)m[3]);
            int[] ids = (int[])m[4];
            object[] names = (object[])m[5];
            localPlayer.ID = (int)m[7];
            for (int i = 0; i < ids.Length; i++)
            {
                joined.players.Add(ids[i] == localPlayer.ID ? localPlayer : new PhotonPlayer(ids[i], false, (string)names[i]));
            }
            joined.masterId = (int)m[6];
            currentRoom = joined;
            state = PeerState.Joined;
            if ((bool)m[8])
            {
                Engine.BroadcastToAll("OnCreatedRoom");
            }
            Engine.BroadcastToAll("OnJoinedRoom");
            return;
        }
        // The rest is news of the current room; what is still on its way from a room this client left is dropped.
        if (currentRoom == null)
        {
            return;
        }
        switch (kind)
        {
            case "entered":
                PhotonPlayer entered = new PhotonPlayer((int)m[1], false, (string)m[2]);
                currentRoom.players.Add(entered);
                Engine.BroadcastToAll("OnPhotonPlayerConnected", entered);
                break;
            case "left":
                PhotonPlayer left = PlayerWithId((int)m[1]);
                currentRoom.players.Remove(left);
                if (currentRoom.masterId != (int)m[2])
                {
                    currentRoom.masterId = (int)m[2];
                    Engine.BroadcastToAll("OnMasterClientSwitched", PlayerWithId(currentRoom.masterId));
                }
                Engine.BroadcastToAll("OnPhotonPlayerDisconnected", left);
                break;
            case "rpc":
                PhotonView view = PhotonView.Find((int)m[2]);
                if (view == null)
                {
                    Debug.LogError("PhotonNetwork: RPC " + m[3] + " for view " + m[2] + ", which does not exist here.");
                    return;
                }
                view.RunRpc((string)m[3], (object[])m[4], PlayerWithId((int)m[1]));
                break;
            case "inst":
                Spawn((string)m[2], (Vector3)m[3], (Quaternion)m[4], (int[])m[5]);
                break;
        }
    }

    private static void Ask(params object[] message)
    {
        Send(message);
        answersAwaited++;
        askFrame = Time.frameCount;
    }

    // To the server, when connected; a broken connection is reported by the reading thread.
    private static void Send(params object[] message)
    {
        if (offline || socket == null || inbox == null)
        {
            return;
        }
        try
        {
            PhotonWire.Send(socket.GetStream(), message);
        }
        catch (IOException)
        {
        }
        catch (System.InvalidOperationException)
        {
        }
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

    private static void EnterOfflineRoom(Room newRoom)
    {
        localPlayer.ID = 1;
        newRoom.players.Add(localPlayer);
        newRoom.masterId = localPlayer.ID;
        currentRoom = newRoom;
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

// The hidden object whose Update drives PhotonNetwork (the connection and what arrives).
internal class PhotonMono : MonoBehaviour
{
    private void Update()
    {
        PhotonNetwork.Tick();
    }
}
