// A stand-in for Photon PUN (PhotonView and RPCs), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBufferedViaServer
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream i_Stream, PhotonMessageInfo i_Info);
    }

    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo i_Info);
    }

    /// <summary>
    /// Carries nothing in this stub, unlike PUN, whose message info gives the sender, the view and
    /// the send time.
    /// </summary>
    public struct PhotonMessageInfo
    {
    }

    // Nothing is observed for a single client in the process; a stream only holds what was written into it.
    public class PhotonStream
    {
        private readonly bool m_IsWriting;
        private readonly List<object> m_Data = new List<object>();
        private int m_ReadIndex = 0;

        internal PhotonStream(bool i_IsWriting)
        {
            m_IsWriting = i_IsWriting;
        }

        public bool IsWriting { get { return m_IsWriting; } }

        /// <summary>
        /// Appends even when the stream is being read, unlike PUN, which logs an error and writes
        /// nothing; the in-process server fills reading streams this way.
        /// </summary>
        public void SendNext(object i_Value)
        {
            m_Data.Add(i_Value);
        }

        public object ReceiveNext()
        {
            return m_Data[m_ReadIndex++];
        }
    }

    public class PhotonView : MonoBehaviour
    {
        private static readonly Dictionary<int, PhotonView> m_Views = new Dictionary<int, PhotonView>();
        private static readonly Dictionary<Type, List<MethodInfo>> m_RpcMethods = new Dictionary<Type, List<MethodInfo>>();
        private static int m_LastViewID = 0;

        private int m_ViewID = 0;
        private Player m_Owner = null;
        private object[] m_InstantiationData = null;

        // Views placed in a scene get their id as they wake, or when it is first read.
        public int ViewID
        {
            get
            {
                if (m_ViewID == 0)
                {
                    Register();
                }
                return m_ViewID;
            }
        }

        public object[] InstantiationData { get { return m_InstantiationData; } }

        // Mine when this client owns it, or when its owner is gone (or it has none) and this client is the master.
        public bool IsMine
        {
            get
            {
                if (m_Owner != null && m_Owner.IsLocal)
                {
                    return true;
                }

                Room room = PhotonNetwork.CurrentRoom;
                bool ownerActive = m_Owner != null && room != null && room.Players.ContainsValue(m_Owner);
                return !ownerActive && PhotonNetwork.IsMasterClient;
            }
        }

        public static PhotonView Get(Component i_Component)
        {
            return i_Component.GetComponent<PhotonView>();
        }

        public static PhotonView Find(int i_ViewID)
        {
            PhotonView view;
            if (m_Views.TryGetValue(i_ViewID, out view) && view != null)
            {
                return view;
            }
            return null;
        }

        // The other clients are not played here: the ownership is granted at once.
        public void RequestOwnership()
        {
            m_Owner = PhotonNetwork.LocalPlayer;
        }

        public void TransferOwnership(Player i_NewOwner)
        {
            m_Owner = i_NewOwner;
        }

        // Runs on this client's views for the targets that include it; the others would get it through the server.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not executed.");
                return;
            }

            object[] args = parameters ?? new object[0];
            switch (target)
            {
                case RpcTarget.All:
                    ExecuteRpc(methodName, args);
                    break;

                case RpcTarget.MasterClient:
                    if (PhotonNetwork.IsMasterClient)
                    {
                        ExecuteRpc(methodName, args);
                    }
                    break;

                // Runs on the next frame, as the server's echo would, but nothing is kept for
                // players who join later, unlike PUN, which buffers the call in the room.
                case RpcTarget.AllBufferedViaServer:
                    PhotonServer.Enqueue(() =>
                    {
                        if (this != null && PhotonNetwork.InRoom)
                        {
                            ExecuteRpc(methodName, args);
                        }
                    });
                    break;
            }
        }

        internal void SetupInstance(Player i_Owner, object[] i_Data)
        {
            m_Owner = i_Owner;
            m_InstantiationData = i_Data;
            Register();
        }

        private void Awake()
        {
            if (m_ViewID == 0 || Find(m_ViewID) != this)
            {
                Register();
            }
        }

        private void OnDestroy()
        {
            PhotonView view;
            if (m_Views.TryGetValue(m_ViewID, out view) && ReferenceEquals(view, this))
            {
                m_Views.Remove(m_ViewID);
            }
        }

        private void Register()
        {
            // One counter for the whole process hands out every id, unlike PUN, which gives out
            // ids in ranges tied to the actor number of the creating player.
            m_ViewID = ++m_LastViewID;
            m_Views[m_ViewID] = this;
        }

        private void ExecuteRpc(string i_MethodName, object[] i_Args)
        {
            bool found = false;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in GetRpcMethods(behaviour.GetType()))
                {
                    if (method.Name == i_MethodName && Accepts(method, i_Args))
                    {
                        found = true;
                        try
                        {
                            method.Invoke(behaviour, i_Args);
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                        break;
                    }
                }
            }

            if (!found)
            {
                Debug.LogError("PhotonView with ID " + ViewID + " has no [PunRPC] method \"" + i_MethodName + "\" that takes " + i_Args.Length + " argument(s) of the given types.");
            }
        }

        private static bool Accepts(MethodInfo i_Method, object[] i_Args)
        {
            ParameterInfo[] parameters = i_Method.GetParameters();
            // Arguments must match the parameters one to one, so a trailing PhotonMessageInfo
            // parameter never matches here, unlike PUN, which fills that parameter in.
            if (parameters.Length != i_Args.Length)
            {
                return false;
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (i_Args[i] == null ? (type.IsValueType && Nullable.GetUnderlyingType(type) == null) : !type.IsInstanceOfType(i_Args[i]))
                {
                    return false;
                }
            }
            return true;
        }

        // Every [PunRPC] method of the type and its bases, an override counted once.
        private static List<MethodInfo> GetRpcMethods(Type i_Type)
        {
            List<MethodInfo> methods;
            if (m_RpcMethods.TryGetValue(i_Type, out methods))
            {
                return methods;
            }

            methods = new List<MethodInfo>();
            HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
            for (Type type = i_Type; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.IsDefined(typeof(PunRPC), true) && seen.Add(method.GetBaseDefinition()))
                    {
                        methods.Add(method);
                    }
                }
            }
            m_RpcMethods[i_Type] = methods;
            return methods;
        }
    }
}
