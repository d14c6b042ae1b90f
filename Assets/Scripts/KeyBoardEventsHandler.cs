using TORVILOR.BackKey;
using UnityEngine;

/// <summary>The persistent object that turns the phone's keys into game actions: the back key.</summary>
public class KeyBoardEventsHandler : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            BackKeyController.OnBackKey();
    }
}
