// Stand-in for Unity Netcode for GameObjects: a small working replacement in one process. Spawn pairs a server behaviour with its
// clients: a variable set on the server reaches each client's, and a [ClientRpc] method called on the server runs on every client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public abstract class NetworkVariableBase
    {
        internal readonly List<NetworkVariableBase> Clients = new List<NetworkVariableBase>();
    }

    public class NetworkVariable<T> : NetworkVariableBase
    {
        private T _value;

        public Action<T, T> OnValueChanged;

        public NetworkVariable(T value = default) => _value = value;

        public T Value
        {
            get => _value;
            // The set reaches each client copy at once and with no write-permission check, whereas
            // Netcode lets only permitted writers set a value and sends the change over the
            // network on a later tick.
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                var previous = _value;
                _value = value;
                OnValueChanged?.Invoke(previous, value);
                foreach (NetworkVariable<T> client in Clients)
                {
                    client.Value = value;
                }
            }
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        internal readonly List<NetworkBehaviour> Clients = new List<NetworkBehaviour>();

        public bool IsServer { get; internal set; }

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }
    }

    public static class NetworkManager
    {
        private static readonly Harmony Harmony = new Harmony("Unity.Netcode");
        private static readonly HashSet<MethodInfo> Patched = new HashSet<MethodInfo>();
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Spawn(NetworkBehaviour server, params NetworkBehaviour[] clients)
        {
            server.IsServer = true;
            server.Clients.AddRange(clients);
            var variables = Variables(server);
            foreach (var client in clients)
            {
                var copies = Variables(client);
                for (var i = 0; i < variables.Count; i++)
                {
                    variables[i].Clients.Add(copies[i]);
                }
            }

            var prefix = new HarmonyMethod(typeof(NetworkManager).GetMethod(nameof(SendToClients), BindingFlags.Static | BindingFlags.NonPublic));
            foreach (var method in server.GetType().GetMethods(Members).Where(method => method.IsDefined(typeof(ClientRpcAttribute))))
            {
                if (Patched.Add(method))
                {
                    Harmony.Patch(method, prefix);
                }
            }

            server.OnNetworkSpawn();
            foreach (var client in clients)
            {
                client.OnNetworkSpawn();
            }
        }

        /// <summary>
        /// Despawn here only runs the despawn callbacks and keeps the variable and RPC links to the
        /// clients, unlike Netcode, where a despawned object stops syncing.
        /// </summary>
        public static void Despawn(NetworkBehaviour server)
        {
            server.OnNetworkDespawn();
            server.Clients.ForEach(client => client.OnNetworkDespawn());
        }

        private static List<NetworkVariableBase> Variables(NetworkBehaviour behaviour) =>
            behaviour.GetType().GetFields(Members).Select(field => field.GetValue(behaviour)).OfType<NetworkVariableBase>().ToList();

        // Harmony prefix of every [ClientRpc] method: the call made on the server runs on each client too.
        private static void SendToClients(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args) =>
            __instance.Clients.ForEach(client => __originalMethod.Invoke(client, __args));
    }
}
