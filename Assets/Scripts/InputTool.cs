using UnityEngine.EventSystems;

/// <summary>Input helpers of the colouring scene.</summary>
public static class InputTool
{
    /// <summary>True while the mouse or touch is over a UI object, which then takes it instead of the picture.</summary>
    public static bool CheckMouseOnUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
