// Replacement for the Photon PUN client: PhotonView (view IDs, ownership, RPCs), RPC targets and message
// info, GameObject.GetPhotonView() and Photon.MonoBehaviour. An RPC whose targets include this client runs
// at once; the part meant for other clients goes to the server stand-in, which passes it on.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public enum PhotonTargets
{
    All,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public class PhotonMessageInfo
{
    public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView photonView)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        this.photonView = photonView;
    }

    public PhotonPlayer sender { get; private set; }
    public double timestamp { get; private set; }
    public PhotonView photonView { get; private set; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> rpcMethods =
        new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

    // The owner's player ID; 0 for a scene view (owned by the master client).
    public int ownerId;

    private int id;

    public int viewID
    {
        get { return id; }
        set
        {
            PhotonView registered;
            if (id != 0 && views.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
            {
                views.Remove(id);
            }
            id = value;
            if (id != 0)
            {
                views[id] = this;
            }
        }
    }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        if (!views.TryGetValue(viewID, out view))
        {
            return null;
        }
        if (view == null)
        {
            views.Remove(viewID);
            return null;
        }
        return view;
    }

    private void Awake()
    {
        viewID = id;
    }

    private void OnDestroy()
    {
        PhotonView registered;
        if (id != 0 && views.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
        {
            views.Remove(id);
        }
    }

    // All and …Buffered run here at once, MasterClient here when this client is the master; the server passes
    // the RPC on to the others, and a …ViaServer one back to this client too, in order with everyone.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        bool viaServer = target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer;
        bool masterHere = target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient;
        if (!PhotonNetwork.offlineMode && !masterHere)
        {
            PhotonNetwork.SendRpc(id, methodName, (int)target, 0, args);
        }
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || masterHere || (viaServer && PhotonNetwork.offlineMode))
        {
            RunRpc(methodName, args, PhotonNetwork.player);
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        object[] args = parameters ?? new object[0];
        if (targetPlayer != null && targetPlayer.ID == PhotonNetwork.player.ID)
        {
            RunRpc(methodName, args, PhotonNetwork.player);
        }
        else if (targetPlayer != null && !PhotonNetwork.offlineMode)
        {
            PhotonNetwork.SendRpc(id, methodName, -1, targetPlayer.ID, args);
        }
    }

    // Runs the [RPC] methods of that name on every MonoBehaviour of this object, as sent by that player.
    internal void RunRpc(string methodName, object[] args, PhotonPlayer sender)
    {
        PhotonMessageInfo info = new PhotonMessageInfo(sender, Time.realtimeSinceStartup, this);
        bool found = false;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            List<MethodInfo> methods;
            if (behaviour == null || !RpcMethods(behaviour.GetType()).TryGetValue(methodName, out methods))
            {
                continue;
            }
            foreach (MethodInfo method in methods)
            {
                object[] callArgs = Arguments(method, args, info);
                if (callArgs == null)
                {
                    continue;
                }
                found = true;
                try
                {
                    method.Invoke(behaviour, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                break;
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView " + id + " (" + name + "): no [RPC] method " + methodName + " taking "
                + args.Length + " argument(s) of those types.");
        }
    }

    // The arguments for that method (with the message info appended when it asks for one), or null if they don't fit.
    private static object[] Arguments(MethodInfo method, object[] args, PhotonMessageInfo info)
    {
        ParameterInfo[] ps = method.GetParameters();
        bool wantsInfo = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length + (wantsInfo ? 1 : 0))
        {
            return null;
        }
        for (int i = 0; i < args.Length; i++)
        {
            Type type = ps[i].ParameterType;
            bool fits = args[i] == null ? !type.IsValueType : type.IsInstanceOfType(args[i]);
            if (!fits)
            {
                return null;
            }
        }
        if (!wantsInfo)
        {
            return args;
        }
        object[] withInfo = new object[ps.Length];
        args.CopyTo(withInfo, 0);
        withInfo[args.Length] = info;
        return withInfo;
    }

    // Methods marked [RPC] on a type and its bases, by name (looked up once per type).
    private static Dictionary<string, List<MethodInfo>> RpcMethods(Type type)
    {
        Dictionary<string, List<MethodInfo>> byName;
        if (rpcMethods.TryGetValue(type, out byName))
        {
            return byName;
        }
        byName = new Dictionary<string, List<MethodInfo>>();
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(flags))
            {
                if (!method.IsDefined(typeof(UnityEngine.RPC), true) || method.GetBaseDefinition() != method)
                {
                    continue;
                }
                List<MethodInfo> list;
                if (!byName.TryGetValue(method.Name, out list))
                {
                    list = new List<MethodInfo>();
                    byName[method.Name] = list;
                }
                list.Add(method);
            }
        }
        rpcMethods[type] = byName;
        return byName;
    }
}

public static class GameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                if (cachedView == null)
                {
                    cachedView = GetComponent<PhotonView>();
                }
                return cachedView;
            }
        }
    }
}
