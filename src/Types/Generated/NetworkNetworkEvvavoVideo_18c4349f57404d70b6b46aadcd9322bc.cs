/*
 * Mirrors a video component's state and commands from the server to clients with Netcode for
 * GameObjects. On spawn the server seeds five network variables from the component's scale, speed,
 * volume, loop mode and mute flag, and FixedUpdate republishes them when they drift. The server
 * also subscribes to the component's load, unload, play, pause, stop and seek events and relays
 * each one as a client RPC. Clients instead apply the variables' current values, follow later
 * changes through change callbacks, and run the relayed actions. OnNetworkDespawn removes
 * whichever subscriptions that side added, and the component must sit on the same GameObject.
 */
using Unity.Netcode;
using UnityEngine;
using Evvavo.Video;

namespace Evvavo.Types.EvvavoVideo_d5793fbcf1404f45bdcd1c7b228be325
{
    public class NetworkEvvavoVideoBase : NetworkBehaviour
    {
        /// <summary>
        /// Found with GetComponent in OnNetworkSpawn, so it is null before spawn, and every handler
        /// here assumes the component exists.
        /// </summary>
        EvvavoVideoBase _targetBehaviour;
        
        /// <summary>
        /// With no permissions passed, Netcode's defaults let only the server write these five
        /// variables, and clients only read them; the server replaces these initial values on
        /// spawn.
        /// </summary>
        public NetworkVariable<float> ScaleSetter = new NetworkVariable<float>(0f);
        public NetworkVariable<float> SpeedSetter = new NetworkVariable<float>(0f);
        public NetworkVariable<float> VolumeSetter = new NetworkVariable<float>(0f);
        public NetworkVariable<bool> MuteSetter = new NetworkVariable<bool>(false);
        public NetworkVariable<EvvavoVideoBase.LoopBehaviourOptions> SetLoopBehaviour = new NetworkVariable<EvvavoVideoBase.LoopBehaviourOptions>(EvvavoVideoBase.LoopBehaviourOptions.Looped);

        public override void OnNetworkSpawn()
        {
            _targetBehaviour = GetComponent<EvvavoVideoBase>();
            // The two branches set up opposite directions: the server publishes and relays, while
            // clients listen and apply. A host takes only the server branch.
            if (IsServer)
            {
                ScaleSetter.Value = _targetBehaviour.Scale;
                SpeedSetter.Value = _targetBehaviour.Speed;
                VolumeSetter.Value = _targetBehaviour.Volume;
                SetLoopBehaviour.Value = _targetBehaviour.SetLoopBehaviour;
                MuteSetter.Value = _targetBehaviour.IsMuted;
                
                // Commands are relayed as one-shot RPCs rather than stored state, so a client that
                // joins later receives only commands sent after it joined.
                _targetBehaviour.LoadCalled += OnLoadCalled;
                _targetBehaviour.UnloadCalled += OnUnloadCalled;
                _targetBehaviour.PlayCalled += OnPlayCalled;
                _targetBehaviour.PauseCalled += OnPauseCalled;
                _targetBehaviour.StopCalled += OnStopCalled;
                _targetBehaviour.SeekCalled += OnSeekCalled;
            }
            else
            {
                ScaleSetter.OnValueChanged += OnScaleSetterChanged;
                SpeedSetter.OnValueChanged += OnSpeedSetterChanged;
                VolumeSetter.OnValueChanged += OnVolumeSetterChanged;
                SetLoopBehaviour.OnValueChanged += OnSetLoopBehaviourChanged;
                MuteSetter.OnValueChanged += OnMuteChanged;

                // Applying the current values once is needed because OnValueChanged fires only on
                // later changes; without this a client keeps its local values until the server's
                // value next changes.
                _targetBehaviour.ScaleSetter = ScaleSetter.Value;
                _targetBehaviour.SpeedSetter = SpeedSetter.Value;
                _targetBehaviour.VolumeSetter = VolumeSetter.Value;
                _targetBehaviour.SetLoopBehaviour = SetLoopBehaviour.Value;
                _targetBehaviour.IsMuted = MuteSetter.Value;
            }
        }

        void OnMuteChanged(bool previousValue, bool newValue)
        {
            _targetBehaviour.IsMuted = newValue;
        }

        /// <summary>
        /// Each server-side event handler forwards straight to its matching RPC, passing the seek
        /// time through unchanged.
        /// </summary>
        void OnSeekCalled(double time)
        {
            SeekClientRpc(time);
        }

        void OnStopCalled()
        {
            StopClientRpc();
        }

        void OnPauseCalled()
        {
            PauseClientRpc();
        }

        void OnPlayCalled()
        {
            PlayClientRpc();
        }

        void OnUnloadCalled()
        {
            UnloadClientRpc();
        }

        void OnLoadCalled()
        {
            LoadClientRpc();
        }

        /// <summary>
        /// Client-side change callbacks copy the new value into the component's setter property and
        /// ignore the old value.
        /// </summary>
        void OnScaleSetterChanged(float oldValue, float newValue)
        {
            _targetBehaviour.ScaleSetter = newValue;
        }

        void OnSpeedSetterChanged(float oldValue, float newValue)
        {
            _targetBehaviour.SpeedSetter = newValue;
        }

        void OnVolumeSetterChanged(float oldValue, float newValue)
        {
            _targetBehaviour.VolumeSetter = newValue;
        }
        
        void OnSetLoopBehaviourChanged(EvvavoVideoBase.LoopBehaviourOptions oldValue, EvvavoVideoBase.LoopBehaviourOptions newValue)
        {
            _targetBehaviour.SetLoopBehaviour = newValue;
        }

        /// <summary>
        /// Polling here, on the server only, is what carries the component's later changes to these
        /// five values into the network variables.
        /// </summary>
        private void FixedUpdate()
        {
            if (!IsServer)
            {
                return;
            }
            
            // The 0.001 tolerance skips tiny float differences: a stored 1.0 against a Scale of
            // 1.0005 sends nothing, while 1.002 is written and replicated.
            if (Mathf.Abs(ScaleSetter.Value - _targetBehaviour.Scale) > 0.001f)
            {
                ScaleSetter.Value = _targetBehaviour.Scale;
            }
            
            if (Mathf.Abs(SpeedSetter.Value - _targetBehaviour.Speed) > 0.001f)
            {
                SpeedSetter.Value = _targetBehaviour.Speed;
            }
            
            if (Mathf.Abs(VolumeSetter.Value - _targetBehaviour.Volume) > 0.001f)
            {
                VolumeSetter.Value = _targetBehaviour.Volume;
            }
            
            // Loop mode and mute compare exactly, with no tolerance.
            if (SetLoopBehaviour.Value != _targetBehaviour.SetLoopBehaviour)
            {
                SetLoopBehaviour.Value = _targetBehaviour.SetLoopBehaviour;
            }
            
            if (MuteSetter.Value != _targetBehaviour.IsMuted)
            {
                MuteSetter.Value = _targetBehaviour.IsMuted;
            }
        }

        [ClientRpc]
        private void PlayClientRpc()
        {
            // A ClientRpc also runs on a host, whose component already performed the action, so
            // the server instance returns early to avoid doing it twice.
            if (IsServer)
            {
                return;
            }
            
            _targetBehaviour.PlayAction();
        }

        [ClientRpc]
        private void PauseClientRpc()
        {
            if (IsServer)
            {
                return;
            }
            
            _targetBehaviour.PauseAction();
        }

        [ClientRpc]
        private void SeekClientRpc(double time)
        {
            if (IsServer)
            {
                return;
            }
            
            _targetBehaviour.Seek(time);
        }

        [ClientRpc]
        private void LoadClientRpc()
        {
            if (IsServer)
            {
                return;
            }
            
            _targetBehaviour.LoadVideo();
        }

        [ClientRpc]
        private void UnloadClientRpc()
        {
            if (IsServer)
            {
                return;
            }
            
            _targetBehaviour.UnloadVideo();
        }

        [ClientRpc]
        private void StopClientRpc()
        {
            if (IsServer)
            {
                return;
            }
            
            _targetBehaviour.StopAction();
        }

        /// <summary>
        /// Unsubscribes only what the matching OnNetworkSpawn branch added, so IsServer must give
        /// the same answer at spawn and at despawn.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            if (IsServer)
            {
                _targetBehaviour.LoadCalled -= OnLoadCalled;
                _targetBehaviour.UnloadCalled -= OnUnloadCalled;
                _targetBehaviour.PlayCalled -= OnPlayCalled;
                _targetBehaviour.PauseCalled -= OnPauseCalled;
                _targetBehaviour.StopCalled -= OnStopCalled;
                _targetBehaviour.SeekCalled -= OnSeekCalled;
            }
            else
            {
                ScaleSetter.OnValueChanged -= OnScaleSetterChanged;
                SpeedSetter.OnValueChanged -= OnSpeedSetterChanged;
                VolumeSetter.OnValueChanged -= OnVolumeSetterChanged;
                SetLoopBehaviour.OnValueChanged -= OnSetLoopBehaviourChanged;
                MuteSetter.OnValueChanged -= OnMuteChanged;
            }
        }
    }
}
