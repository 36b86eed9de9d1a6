// Stand-in for the Evvavo platform that loads the object: the types that it hands the scripts, with only the members that they call.
using System.Linq;
using UnityEngine;

namespace Evvavo.Public
{
    public enum PlatformMode
    {
        Vr,
        Desktop
    }

    public static class ProjectData
    {
        public static PlatformMode PlatformMode;
        public static bool IsDesktopEditor;
    }

    public static class CameraManager
    {
        public static Camera CurrentCamera;
    }

    public interface IEvvavoInputAware
    {
    }

    public interface IPointerClickAware
    {
        void OnPointerClick();
    }

    public interface IPointerInAware
    {
        void OnPointerIn();
    }

    public interface IPointerOutAware
    {
        void OnPointerOut();
    }
}

namespace Evvavo.PlatformAdapter.ControllerInteraction
{
    public enum ControllerHand
    {
        Left,
        Right
    }

    public class PointerInteractionContext
    {
        public ControllerHand Hand;
        public GameObject InteractHand;
    }

    public interface IPointerClickInteractionAware
    {
        void OnPointerClick(PointerInteractionContext context);
    }
}

namespace Evvavo.Raycasters
{
    public interface IPointableRaycaster
    {
        RaycastHit? NearObjectRaycastHit { get; }
    }

    // The platform's hand pointer: the nearest hit along the hand's forward.
    public class HandPointerRaycaster : MonoBehaviour, IPointableRaycaster
    {
        private readonly RaycastHit[] _hits = new RaycastHit[16];

        public RaycastHit? NearObjectRaycastHit
        {
            get
            {
                var count = Physics.RaycastNonAlloc(transform.position, transform.forward, _hits, 100f, ~0);
                return count == 0 ? (RaycastHit?)null : _hits.Take(count).OrderBy(hit => hit.distance).First();
            }
        }
    }
}
