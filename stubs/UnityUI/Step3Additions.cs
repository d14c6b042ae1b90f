/*
 * Stand-in for UnityEngine.UI (additions of step 3): Toggle.SetIsOnWithoutNotify, which sets the
 * toggle, and its group, without raising onValueChanged; GraphicRaycaster; EventSystem.IsPointerOverGameObject, false,
 * since there is no raycasting (touches fed through Input never land on UI).
 */
namespace UnityEngine.UI
{
    public static class ToggleStep3Additions
    {
        public static void SetIsOnWithoutNotify(this Toggle toggle, bool value)
        {
            var listeners = toggle.onValueChanged;
            toggle.onValueChanged = new Toggle.ToggleEvent();
            toggle.isOn = value;
            toggle.onValueChanged = listeners;
        }
    }

    /// <summary>Takes a canvas's clicks; clicks are fed straight to objects here, so it holds nothing.</summary>
    public class GraphicRaycaster : EventSystems.UIBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public static class EventSystemStep3Additions
    {
        public static bool IsPointerOverGameObject(this EventSystem eventSystem)
        {
            return false;
        }
    }
}
