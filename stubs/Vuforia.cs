// Stand-in for Vuforia (the AR camera): TrackableBehaviour with its Status and event handlers,
// ITrackableEventHandler, VuforiaARController (WorldCenter), CameraDevice (focus mode) and
// TrackerManager's StateManager. There is no camera: the host reports what the camera sees with
// TrackableBehaviour.HostReport (a card seen at a pose on the table, or lost). Every frame each card
// with a pose is placed relative to the world centre card, which stays at the origin (Vuforia's
// SPECIFIC_TARGET world centre mode); with no world centre a card is placed at its table pose.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, LIMITED, DETECTED, TRACKED, EXTENDED_TRACKED }

        static readonly List<TrackableBehaviour> reported = new List<TrackableBehaviour>();
        static bool tickerAdded;

        Status m_Status = Status.NO_POSE;
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        Vector3 tablePosition;

        public Status CurrentStatus { get { return m_Status; } }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!handlers.Contains(handler)) handlers.Add(handler);
        }

        /// <summary>Host: the camera sees this card at tablePosition (TRACKED etc.) or lost it (NO_POSE).
        /// The handlers are told when the status changes, as Vuforia does.</summary>
        public void HostReport(Status status, Vector3 tablePosition)
        {
            if (!tickerAdded) { tickerAdded = true; EngineHost.AddTicker(PoseAll); }
            if (!reported.Contains(this)) reported.Add(this);
            var previous = m_Status;
            m_Status = status;
            if (HasPose)
            {
                this.tablePosition = tablePosition;
                Pose();
            }
            if (previous == status) return;
            foreach (var h in handlers.ToArray())
            {
                var o = h as Object;
                if (!ReferenceEquals(o, null) && o == null) continue;
                h.OnTrackableStateChanged(previous, status);
            }
        }

        bool HasPose { get { return m_Status != Status.NO_POSE; } }

        void Pose()
        {
            var centre = VuforiaARController.Instance.WorldCenter;
            transform.position = centre == null ? tablePosition
                : centre == this ? Vector3.zero
                : tablePosition - centre.tablePosition;
        }

        static void PoseAll()
        {
            reported.RemoveAll(t => t == null);
            foreach (var t in reported)
                if (t.HasPose) t.Pose();
        }
    }

    public class VuforiaARController
    {
        public static VuforiaARController Instance { get; } = new VuforiaARController();

        public TrackableBehaviour WorldCenter { get; private set; }

        public void SetWorldCenter(TrackableBehaviour trackable) { WorldCenter = trackable; }
    }

    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_CONTINUOUSAUTO }

        public static CameraDevice Instance { get; } = new CameraDevice();

        public FocusMode focusMode { get; private set; }

        public bool SetFocusMode(FocusMode mode) { focusMode = mode; return true; }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();

        readonly StateManager stateManager = new StateManager();

        public StateManager GetStateManager() { return stateManager; }
    }

    public class StateManager
    {
        /// <summary>The TrackableBehaviours of the scene.</summary>
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            return Object.FindObjectsOfType<TrackableBehaviour>();
        }
    }
}
