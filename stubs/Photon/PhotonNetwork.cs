/*
 * Stand-in for Photon PUN's network layer: one client and no other peer, in an offline room where
 * it is master. A view's owner follows from its view ID (actor = ViewID / 1000). An RPC runs here
 * when its target includes this client; what would reach only other clients, like every network
 * Instantiate, is printed to the console, as no other client is there to run it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Realtime
{
    public class Player
    {
        public Player(int actorNumber, string nickName) => (ActorNumber, NickName) = (actorNumber, nickName);

        public int ActorNumber { get; }
        public string NickName { get; }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class Room
    {
        public Dictionary<int, Player> Players { get; } = new();
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public static class PhotonNetwork
    {
        static int lastViewNumber;

        public static bool OfflineMode { get; set; }
        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; private set; }
        public static bool IsConnectedAndReady => OfflineMode;
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => InRoom;

        // Offline, creating a room enters it at once as its first actor.
        public static bool CreateRoom(string roomName)
        {
            if (!OfflineMode) return false;
            CurrentRoom = new Room();
            LocalPlayer = new Player(1, "Local");
            CurrentRoom.Players[1] = LocalPlayer;
            return true;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
            var view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
            var ids = Engine.SceneObjects.Select(o => o.GetComponent<PhotonView>()).Where(v => v != null && v != view).Select(v => v.ViewID).ToHashSet();
            do view.ViewID = LocalPlayer.ActorNumber * 1000 + ++lastViewNumber; while (ids.Contains(view.ViewID));
            Console.WriteLine($"[Photon] Instantiate {prefabName} as view {view.ViewID} at {position}, sent to the other clients");
            return go;
        }
    }

    public class PhotonView : MonoBehaviour
    {
        int viewID;

        public int ViewID
        {
            get => viewID;
            set => (viewID, OwnerActorNr) = (value, value / 1000);
        }

        public int OwnerActorNr { get; private set; }

        public Player Owner => PhotonNetwork.CurrentRoom?.Players.GetValueOrDefault(OwnerActorNr);

        public bool IsMine => OwnerActorNr == PhotonNetwork.LocalPlayer?.ActorNumber;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target is RpcTarget.Others or RpcTarget.OthersBuffered) Send(methodName, target.ToString(), parameters);
            else if (target != RpcTarget.MasterClient || PhotonNetwork.IsMasterClient) Execute(methodName, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (targetPlayer != null && targetPlayer == PhotonNetwork.LocalPlayer) Execute(methodName, parameters);
            else Send(methodName, targetPlayer?.ToString() ?? "nobody", parameters);
        }

        void Send(string methodName, string to, object[] parameters) =>
            Console.WriteLine($"[Photon] RPC {methodName}({string.Join(", ", parameters.Select(Format))}) on view {ViewID} sent to {to}");

        static string Format(object value) =>
            value is IEnumerable list and not string ? $"[{string.Join(", ", list.Cast<object>())}]" : $"{value}";

        // Finds the [PunRPC] method of that name, public or not, on this view's object.
        void Execute(string methodName, object[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var component in gameObject.components.OfType<MonoBehaviour>())
            {
                var method = component.GetType().GetMethods(flags).FirstOrDefault(m =>
                    m.Name == methodName && m.IsDefined(typeof(PunRPC)) && m.GetParameters().Length == parameters.Length);
                if (method == null) continue;
                method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, parameters, null);
                return;
            }
            Console.WriteLine($"[Error  :    Photon] No [PunRPC] method {methodName} on view {ViewID}");
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}
